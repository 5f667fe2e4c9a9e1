/*
 * Exercises the campaign theme manager against the database: themes are saved, updated, looked up
 * by type, language and campaign, and deleted, and defaults and fallbacks are checked along the
 * way. Most tests give their themes a fresh language id from NewLanguageId, so any query filtered
 * by that language sees only that test's rows. SaveTheme asserts a positive id, so a theme
 * clashing with an existing one of the same name, type and language fails at setup rather than
 * later. The market test instead uses languages 1 and 2 from the starting rows, and two tests
 * create a campaign through NewCampaign before linking themes to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class CampaignThemeTests
    {
        /// <summary>A language id of this test's own, so that its themes are the only ones in it.</summary>
        static int NewLanguageId()
        {
            // Next(800000) yields 0 to 799999, so ids fall between 100000 and 899999.
            return 100000 + new Random().Next(800000);
        }

        /// <summary>
        /// No ThemeId is set, so this always adds a new theme; a refused save comes back as -1 and
        /// fails the assertion below.
        /// </summary>
        static int SaveTheme(CampaignThemeManager manager, int type, int languageId, string name, bool isDefault)
        {
            int id = manager.SaveCampaignTheme(new CampaignTheme
            {
                Type = type, LanguageId = languageId, ThemeName = name, ThemeURL = "http://pms.local/themes/" + name,
                IsDefault = isDefault, CreatedBy = 3
            });
            Assert.True(id > 0);
            return id;
        }

        [Fact]
        public void ThemesAreSavedUpdatedListedAndDeleted()
        {
            var manager = new CampaignThemeManager();
            int lang = NewLanguageId();
            string name = Unique("Theme-");
            int a = SaveTheme(manager, 1, lang, name, false);
            int b = SaveTheme(manager, 2, lang, name + "-ps", false);
            // Only ThemeId and the four HTML fragments are set; the read-back checks that name and
            // URL kept their saved values.
            manager.UpdateCampaignTheme(new CampaignTheme
                { ThemeId = a, HeaderHTML = "<h1>H</h1>", RightbarHTML = "<p>R</p>", LefttbarHTML = "<p>L</p>", FooterHTML = "<p>F</p>" });

            // With type 1, only theme a matches; Single fails if the type-2 theme b leaks into the
            // result.
            CampaignTheme theme = manager.GetCampaignTheme(lang, 1).Single();
            Assert.Equal(a, theme.ThemeId);
            Assert.Equal(name, theme.ThemeName);
            // The combined name is the name, a space and the id in parentheses, e.g. "Theme-x"
            // with id 7 gives "Theme-x (7)".
            Assert.Equal(name + " (" + a + ")", theme.ThemeNameWithID);
            Assert.Equal("http://pms.local/themes/" + name, theme.ThemeURL);
            Assert.Equal("<h1>H</h1>", theme.HeaderHTML);
            Assert.Equal("<p>R</p>", theme.RightbarHTML);
            Assert.Equal("<p>L</p>", theme.LefttbarHTML);
            Assert.Equal("<p>F</p>", theme.FooterHTML);
            // Without a type, both themes of the language come back; the ids are sorted so the
            // check does not depend on result order.
            Assert.Equal(new[] { a, b }, manager.GetCampaignTheme(lang).Select(t => t.ThemeId).OrderBy(i => i));

            // Renamed in place; a second theme of the same name, type and language is refused.
            Assert.Equal(a, manager.SaveCampaignTheme(new CampaignTheme { ThemeId = a, Type = 1, LanguageId = lang, ThemeName = name + "-x", ModifiedBy = 4 }));
            // The duplicate is reported as -1, not as an exception, and it clashes only because
            // the rename above is already stored.
            Assert.Equal(-1, manager.SaveCampaignTheme(new CampaignTheme { Type = 1, LanguageId = lang, ThemeName = name + "-x" }));

            // The search matches on whichever fields are set; the "(id)" fragment matches the
            // combined name of theme b alone.
            Assert.Equal(new[] { a }, manager.GetAllCampaignTheme(new CampaignTheme { ThemeName = name + "-x" }).Select(t => t.ThemeId));
            Assert.Equal(new[] { b }, manager.GetAllCampaignTheme(new CampaignTheme { ThemeNameWithID = "(" + b + ")" }).Select(t => t.ThemeId));
            // The preview lookup returns the theme only when both language and type match, so type
            // 2 gives nothing for theme a.
            Assert.Equal(new[] { a }, manager.GetThemeForTemPreviewCampaign(a, lang, 1).Select(t => t.ThemeId));
            Assert.Empty(manager.GetThemeForTemPreviewCampaign(a, lang, 2));

            // Once deleted, the theme is missing both from the typed lookup and from a search by
            // its id.
            manager.DeleteCampaignTheme(a);
            Assert.Empty(manager.GetCampaignTheme(lang, 1));
            Assert.Empty(manager.GetAllCampaignTheme(new CampaignTheme { ThemeId = a }));
        }

        [Fact]
        public void ActiveThemeOfATypeAndLanguageIsTheLatestDefault()
        {
            var manager = new CampaignThemeManager();
            int lang = NewLanguageId();
            string name = Unique("Active-");
            // Two type-1 defaults are saved in turn; the later one becomes active, and the
            // non-default third theme does not displace it.
            int first = SaveTheme(manager, 1, lang, name + "-1", true);
            int second = SaveTheme(manager, 1, lang, name + "-2", true);
            int other = SaveTheme(manager, 2, lang, name + "-ps", true);
            SaveTheme(manager, 1, lang, name + "-3", false);

            // The filters are indexed name/value pairs with @Type first, so replacing entry 0
            // below switches the type and keeps the language.
            var filters = Params("@Type", 1, "@LanguageId", lang);
            CampaignTheme active = manager.GetActiveTheme(filters).Single();
            Assert.Equal(second, active.ThemeId);
            Assert.True(active.IsDefault);
            // Saving the second default cleared the flag on the first, leaving one default for
            // this type and language.
            Assert.False(manager.GetCampaignTheme(lang, 1).Single(t => t.ThemeId == first).IsDefault);
            filters[0] = new KeyValuePair<string, object>("@Type", 2);
            Assert.Equal(other, manager.GetActiveTheme(filters).Single().ThemeId);

            // The pre-screener page of a market in that language gets the default pre-screener theme.
            Assert.Equal(new[] { other }, manager.GetThemeForPreScreener(1, lang).Select(t => t.ThemeId));
        }

        /// <summary>Market 2 speaks languages 1 (its default) and 2 (db/data.sql).</summary>
        [Fact]
        public void MarketDefaultsComeFromTheMarketsDefaultLanguage()
        {
            var manager = new CampaignThemeManager();
            string name = Unique("Market-");
            // Language 1 is shared with the starting rows, so these defaults are saved last and
            // become the latest defaults for each type.
            int page = SaveTheme(manager, 1, 1, name + "-page", true);
            int prescreener = SaveTheme(manager, 2, 1, name + "-ps", true);
            // The second argument is the theme type: 1 returns the page theme and 2 the
            // pre-screener theme, both looked up in language 1.
            Assert.Equal(page, manager.GetDefaultThemeId(2, 1));
            Assert.Equal(prescreener, manager.GetDefaultThemeId(2, 2));
            // With language 0, the lookup still finds the language-1 pre-screener default.
            Assert.Equal(new[] { prescreener }, manager.GetThemeForPreScreener(2, 0).Select(t => t.ThemeId));

            // A page type with a theme only in the market's second language takes that language.
            int type = 1000 + new Random().Next(100000);
            int campaignId = NewCampaign(name, 2, 1);
            // The random type has no theme yet, so language 1 comes back; a theme of that type
            // saved in language 2 switches the answer to 2.
            Assert.Equal(1, manager.GetDefaultLanguageForCampaign(type, campaignId));
            SaveTheme(manager, type, 2, name + "-hi", false);
            Assert.Equal(2, manager.GetDefaultLanguageForCampaign(type, campaignId));
        }

        [Fact]
        public void CampaignGetsItsThemeOrTheDefault()
        {
            var manager = new CampaignThemeManager();
            int lang = NewLanguageId();
            string name = Unique("CmpTheme-");
            int campaignId = NewCampaign(name, 1, 1);
            int byDefault = SaveTheme(manager, 1, lang, name + "-default", true);
            int chosen = SaveTheme(manager, 1, lang, name + "-chosen", false);
            int replaced = SaveTheme(manager, 1, lang, name + "-replaced", false);

            // Inserting a second theme for the same campaign replaces the first: only chosen is
            // returned, and the campaign record's CampaignThemeId follows it.
            Assert.True(manager.InsertCampaignTheme(replaced, campaignId, 2, 2));
            Assert.True(manager.InsertCampaignTheme(chosen, campaignId, 2, 2));
            Assert.Equal(new[] { chosen }, manager.GetThemeForCampaign(lang, 1, campaignId).Select(t => t.ThemeId));
            Assert.Equal(new[] { chosen }, manager.GetCampaignTheme(lang, 1, campaignId).Select(t => t.ThemeId));
            Assert.Equal(chosen, new CampaignManager().Get(campaignId).CampaignThemeId);
            // The row value arrives as an object and is converted before comparing.
            DataTable withTheme = manager.GetCampaignWithTheme(Filter("@CampaignId", campaignId));
            Assert.Equal(chosen, Convert.ToInt32(withTheme.Rows.Cast<DataRow>().Single()["ThemeId"]));

            // A null first argument means the campaign's own theme is used, a theme id overrides
            // it, and 0 with campaign 0 falls back to the default theme for the language and type.
            Assert.Equal(chosen, manager.GetThemeForCampaignWithDefault(null, lang, 1, campaignId).Single().ThemeId);
            Assert.Equal(replaced, manager.GetThemeForCampaignWithDefault(replaced, lang, 1, campaignId).Single().ThemeId);
            Assert.Equal(byDefault, manager.GetThemeForCampaignWithDefault(0, lang, 1, 0).Single().ThemeId);

            // No theme takes the campaign's themes away: it falls back to the default.
            Assert.True(manager.InsertCampaignTheme(0, campaignId, 2, 2));
            // Theme id 0 removes the campaign's link, so the campaign lookup is empty and the
            // defaulted lookup returns byDefault.
            Assert.Empty(manager.GetThemeForCampaign(lang, 1, campaignId));
            Assert.Equal(byDefault, manager.GetThemeForCampaignWithDefault(null, lang, 1, campaignId).Single().ThemeId);
            // Campaign id 0 is refused with false rather than an exception.
            Assert.False(manager.InsertCampaignTheme(chosen, 0, 2, 2));
        }
    }
}
