/*
 * Checks three static helpers of the shared Common class: turning an enum into name pairs, listing
 * an enum's values keyed by number behind a placeholder at key 0, and the session-expiry flag read
 * from the current HTTP context.
 */
using System;
using System.Collections.Generic;
using Common = PanelManagementSystem.Common;
using Xunit;

namespace PMSBL.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// The values are 1, 2 and 4 with no 0, which leaves key 0 free for the placeholder, so the
        /// result has 3 + 1 = 4 entries.
        /// </summary>
        enum Sample { First = 1, Second = 2, Fourth = 4 }

        enum WithZero { None = 0, One = 1 }

        [Fact]
        public void BindToEnumPairsEachNameWithItsValueName()
        {
            List<KeyValuePair<string, string>> pairs = Common.BindToEnum(typeof(Sample));
            Assert.Equal(new[] { "First", "Second", "Fourth" }, pairs.ConvertAll(p => p.Key));
            Assert.Equal(new[] { "First", "Second", "Fourth" }, pairs.ConvertAll(p => p.Value));
        }

        [Fact]
        public void GetAllListsValuesInLowerCaseAfterThePlaceholder()
        {
            IDictionary<int, string> all = Common.GetAll<Sample>();
            Assert.Equal("----Select----", all[0]);
            Assert.Equal("fourth", all[4]);
            Assert.Equal(4, all.Count);
            // Both a non-enum type and an enum with a 0 member are refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Common.GetAll<int>());
            Assert.Throws<ArgumentException>(() => Common.GetAll<WithZero>());
        }

        [Fact]
        public void SessionIsExpiredUntilItHoldsSomething()
        {
            // Any context left by earlier code is cleared before a new session is started, so the
            // session begins empty and reads as expired.
            System.Web.HttpContext.Current = null;
            var session = TestHttpContext.Start();
            Assert.True(Common.IsSessionExpired);
            session["UserId"] = 1;
            Assert.False(Common.IsSessionExpired);
        }
    }
}
