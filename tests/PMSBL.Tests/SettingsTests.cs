/*
 * Tests of SettingsManager and Common.GetSettingValue against the database: key-value settings are
 * saved, updated, read by id, by key or by a comma-separated list of keys, and deleted, and the
 * error log and project log are read and written. Keys are made unique so that runs do not
 * collide.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSBL.Manager;
using PMSDAL;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreSavedReadByKeyAndDeleted()
        {
            SettingsManager manager = new SettingsManager();
            string key = Unique("Key");
            Assert.True(manager.SettingsAdd(new Settings { Key = key, Value = "first", IsActive = true }));

            // Reading by key returns a list; reading by id returns a single setting.
            Settings saved = manager.SettingsValueGet(new Settings { Key = key })[0];
            Assert.Equal("first", saved.Value);
            Assert.Equal(saved.Value, manager.SettingsValueGet(saved.ID).Value);

            saved.Value = "second";
            // SettingsAdd with the id set updates the value.
            Assert.True(manager.SettingsAdd(saved));
            Assert.Equal("second", manager.SettingsValueGet(saved.ID).Value);

            Assert.True(manager.SettingsDelete(saved));
            // Once the setting is deleted, the read by id returns null.
            Assert.Null(manager.SettingsValueGet(saved.ID));
        }

        [Fact]
        public void MultipleValuesComeBackInTheOrderOfTheKeys()
        {
            SettingsManager manager = new SettingsManager();
            string first = Unique("A"), second = Unique("B");
            manager.SettingsAdd(new Settings { Key = first, Value = "1", IsActive = true });
            manager.SettingsAdd(new Settings { Key = second, Value = "2", IsActive = true });

            // Keys are comma-separated; values come back in key order (second, then first), and a
            // missing key is skipped.
            var values = manager.SettingsMultipleValueGet(new Settings { Key = second + "," + first + "," + Unique("Missing") });
            Assert.Equal(new[] { "2", "1" }, values.ConvertAll(s => s.Value));
            // When no key is found, the result is null rather than an empty list.
            Assert.Null(manager.SettingsMultipleValueGet(new Settings { Key = Unique("Missing") }));
        }

        [Fact]
        public void GetSettingValueReadsAppSettingsFirstThenTheDatabase()
        {
            SettingsManager manager = new SettingsManager();
            string key = Unique("Stored");
            manager.SettingsAdd(new Settings { Key = key, Value = "from the database", IsActive = true });
            manager.SettingsAdd(new Settings { Key = "SecurityKey", Value = "from the database", IsActive = true });

            Assert.Equal("from the database", Common.GetSettingValue(key));
            // For SecurityKey the appSettings entry wins over the database row saved above, and an
            // unknown key gives an empty string.
            Assert.Equal("PMS-local-secret-key-24b", Common.GetSettingValue("SecurityKey"));
            Assert.Equal(string.Empty, Common.GetSettingValue(Unique("Nowhere")));
        }

        [Fact]
        public void ErrorLogAndProjectLog()
        {
            SettingsManager manager = new SettingsManager();
            Assert.Equal("Error log started", manager.ErrorlogGet("PMSBL"));
            Assert.Equal(string.Empty, manager.ErrorlogGet(Unique("NoLogger")));

            string line = Unique("Project log line ");
            manager.insertlogs(line);
            SqlCommand count = new SqlCommand("SELECT COUNT(*) FROM ProjectLog WHERE Log = @Log");
            count.Parameters.AddWithValue("@Log", line);
            // ExecuteScalar returns the count as text.
            Assert.Equal("1", new SqlHelper().ExecuteScalar(count));
        }
    }
}
