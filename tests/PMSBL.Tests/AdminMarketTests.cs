/*
 * Checks that market, language, static-page and latest-news data saved through the managers is
 * read back correctly by their lookup methods. Each test makes its own market with
 * TestData.NewMarket, changes it through a manager, then reads it through several lookups. Each
 * lookup is checked two ways: the test's market must appear where it belongs and must be missing
 * after a change, so other rows in the shared tables do not change the result. The language checks
 * depend on the starting rows for markets 2 and 3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>
    /// Markets with their country, languages per market and latest news. Countries, languages and
    /// the market-language links are starting rows (db/data.sql): market 2 (India) speaks English
    /// and Hindi and has IdForMobile 2; market 3 (United States) has no IdForMobile.
    /// </summary>
    public class AdminMarketTests
    {
        [Fact]
        public void MarketIsSavedWithItsCountryAndReadBackWithIt()
        {
            MarketManager manager = new MarketManager();
            Market market = NewMarket(2);
            // NewMarket(2) gives a market whose country is India; the country's name and code come
            // back with the market.
            Assert.Equal("India", market.Country.CountryName);
            Assert.Equal("IN", market.Country.CountryCode);
            // The country-code search matches on the market's country, so this market is found
            // under "IN" but not under "GB".
            Assert.Contains(manager.MarketSearchByCountryCode("IN"), m => m.ID == market.ID);
            Assert.DoesNotContain(manager.MarketSearchByCountryCode("GB"), m => m.ID == market.ID);

            // Only the country's ID is set. The reload below still reports "Germany", so the name
            // is looked up from the stored id when read, not taken from this object.
            market.Country = new Country { ID = 4 };
            market.HelpDeskEmailId = "help@" + market.MarketName.Replace(" ", "") + ".local";
            Assert.True(manager.SaveMarketByID(market));
            Market saved = manager.MarketSearchByID(market.ID).Single();
            Assert.Equal("Germany", saved.Country.CountryName);
            Assert.Equal(market.HelpDeskEmailId, saved.HelpDeskEmailId);
            Assert.Contains(manager.MarketGet(), m => m.ID == market.ID && m.Country.ID == 4);
            // MarketGet also takes a filter from TestData.Filter; filtering on CountryID 4 must
            // still find the moved market.
            Assert.Contains(manager.MarketGet(Filter("CountryID", 4)), m => m.ID == market.ID);
            Assert.Contains(new CountryManager().GetCountry(), c => c.ID == 4 && c.CountryName == "Germany");
        }

        [Fact]
        public void DeletedMarketLeavesTheLiveListsButKeepsItsRow()
        {
            MarketManager manager = new MarketManager();
            Market market = NewMarket(1);
            // GetSeedValue returns key/value pairs keyed by the market id as text, so the id is
            // compared as a string.
            string id = market.ID.ToString();
            Assert.Contains(manager.GetSeedValue(), p => p.Key == id && p.Value == market.MarketName);
            // The overload taking a SqlCommand by ref is given an empty command here and must
            // return the same pairs.
            SqlCommand command = new SqlCommand();
            Assert.Contains(manager.GetSeedValue(ref command), p => p.Key == id);
            Assert.Contains(manager.MarketGet(true), m => m.ID == market.ID);

            // MarketDelete is a soft delete: the market drops out of GetSeedValue and
            // MarketGet(true), but MarketGet(false) and MarketSearchByID still return its row with
            // IsActive false.
            market.IsActive = false;
            Assert.True(manager.MarketDelete(market));
            Assert.DoesNotContain(manager.GetSeedValue(), p => p.Key == id);
            Assert.DoesNotContain(manager.MarketGet(true), m => m.ID == market.ID);
            Assert.Contains(manager.MarketGet(false), m => m.ID == market.ID);
            Assert.False(manager.MarketSearchByID(market.ID).Single().IsActive);
        }

        [Fact]
        public void RedemptionSettingsAreKeptBySaveMarket()
        {
            MarketManager manager = new MarketManager();
            Market market = NewMarket(3);
            // The threshold, conversion and joining-point values are written only by
            // MarketRedemptionSave.
            market.IncentiveThreshold = 500;
            market.IncentiveThreshold2 = 1000;
            market.IncentiveThreshold3 = 2000;
            market.ConversionRate = 0.25m;
            market.JoiningPoints = 50;
            market.IsOfflineIncentivesOn = true;
            Assert.True(manager.MarketRedemptionSave(market));

            market.MarketName += " renamed";
            // SaveMarket changes the name but must leave the redemption values alone: thresholds
            // stay at 500 and 2000, the rate at 0.25 and the joining points at 50.
            Assert.True(manager.SaveMarket(market));
            // Getthresholdvalue takes the market id as a string and returns a table whose first
            // row holds the thresholds.
            DataRow row = manager.Getthresholdvalue(market.ID.ToString()).Rows[0];
            Assert.Equal(500, Convert.ToInt32(row["IncentiveThreshold"]));
            Assert.Equal(2000, Convert.ToInt32(row["IncentiveThreshold3"]));
            Market saved = manager.MarketSearchByID(market.ID).Single();
            Assert.Equal(market.MarketName, saved.MarketName);
            Assert.Equal(0.25m, saved.ConversionRate);
            Assert.Equal(50, saved.JoiningPoints);

            // MarketSocial and MarketGoogleAnalytics each return a table for one market; their
            // first row must name this market, with the name SaveMarket just wrote.
            Assert.Equal(market.ID, Convert.ToInt32(manager.MarketSocial(market.ID).Rows[0]["MarketId"]));
            Assert.Equal(market.MarketName, manager.MarketGoogleAnalytics(market.ID).Rows[0]["MarketName"]);
        }

        [Fact]
        public void LanguagesOfAMarket()
        {
            LanguageManager languages = new LanguageManager();
            Assert.Contains(languages.GetLanguage(), l => l.LanguageName == "Hindi");
            Assert.Equal("hi-IN", languages.GetLanguage(Filter("ID", 2)).Single().LanguageCulture);
            // GetLanguageCultureByMarketId pairs language name with culture, and
            // GetLanguageByMarketId pairs name with id, for market 2 in the order English, Hindi.
            Assert.Equal(new[] { "English:en-GB", "Hindi:hi-IN" }, languages.GetLanguageCultureByMarketId(2).Select(p => p.Key + ":" + p.Value));
            Assert.Equal(new[] { "English:1", "Hindi:2" }, languages.GetLanguageByMarketId(2).Select(p => p.Key + ":" + p.Value));
            Assert.Equal(2, languages.GetLanguageByMarketIdPS(2).Rows.Count);
            // With page id 0 every language of the market is offered.
            Assert.Equal(new[] { "English", "Hindi" }, languages.GetLanguageByStaticPages(2, 0).Select(p => p.Key));
            StaticPagesManager pages = new StaticPagesManager();
            string pageName = Unique("Page ");
            // After an English page exists for market 2, only the languages still lacking a
            // version of that page are offered, so Hindi (id 2) is the only one left.
            Assert.True(pages.SaveStaticPages(new StaticPages { PageName = pageName, PageContent = "<p>en</p>", LanguageId = 1, Market = new Market { ID = 2 }, IsActive = true }));
            int pageId = pages.StaticPagesGet().Single(p => p.PageName == pageName).ID;
            Assert.Equal(new[] { "Hindi:2" }, languages.GetLanguageByStaticPages(2, pageId).Select(p => p.Key + ":" + p.Value));
            // The Hindi version points to the first page through ParentID. Once it is saved, no
            // language of the market is left to offer.
            Assert.True(pages.SaveStaticPages(new StaticPages { ParentID = pageId, PageName = pageName, PageContent = "<p>hi</p>", LanguageId = 2, Market = new Market { ID = 2 }, IsActive = true }));
            Assert.Empty(languages.GetLanguageByStaticPages(2, pageId));

            MarketLanguageManager marketLanguages = new MarketLanguageManager();
            // MarketLanguageManager reads the market-language links; market 3 is linked to
            // language 3 in the starting rows.
            Assert.Contains(marketLanguages.GetLanguage(), ml => ml.MarketId == 3 && ml.LanguageId == 3);
            Assert.Equal(new[] { 1, 2 }, marketLanguages.GetLanguage(Filter("MarketId", 2)).Select(ml => ml.LanguageId));
            // LanguageByMarketGet returns a DataTable; Select() with no arguments gives all its
            // rows.
            Assert.Contains(marketLanguages.LanguageByMarketGet().Select(), r => r["MarketName"].ToString() == "India" && r["LanguageName"].ToString() == "Hindi");
            Assert.Equal(2, marketLanguages.GetLanguageByMarket(2).Rows.Count);
        }

        [Fact]
        public void MobileLanguageListComesWithTheMarketsIdForMobile()
        {
            MarketLanguageManager manager = new MarketLanguageManager();
            // The key is the market's IdForMobile as text. The value pairs are ordered id then
            // name, the reverse of LanguageManager.GetLanguageByMarketId.
            KeyValuePair<string, List<KeyValuePair<string, string>>> pairs = manager.GetLanguage(2);
            Assert.Equal("2", pairs.Key);
            Assert.Equal(new[] { "1:English", "2:Hindi" }, pairs.Value.Select(p => p.Key + ":" + p.Value));

            KeyValuePair<string, List<Language>> languages = manager.GetLanguages(2);
            Assert.Equal("2", languages.Key);
            Assert.Equal(new[] { "en-GB", "hi-IN" }, languages.Value.Select(l => l.LanguageCulture));

            // Market 3 has no IdForMobile, so the list of languages comes back null.
            Assert.Null(manager.GetLanguages(3).Value);
            // An unknown market id gives an empty key and a null list rather than throwing.
            Assert.Equal(new KeyValuePair<string, List<Language>>("", null), manager.GetLanguages(-1));
        }

        [Fact]
        public void LatestNewsIsOneTextPerMarketAndLanguage()
        {
            Market market = NewMarket(1);
            MarketLanguageManager manager = new MarketLanguageManager();
            Assert.True(manager.MarketLatestNewsSave(1, market.ID, "First news"));
            // A second save for the same market and language replaces the first text. The read
            // below finds one row holding "Second news".
            Assert.True(manager.MarketLatestNewsSave(1, market.ID, "Second news"));
            Assert.True(manager.MarketLatestNewsSave(2, market.ID, "Hindi news"));

            DataTable news = manager.LatestNewsByMarketGet(market.ID, 1);
            Assert.Equal("Second news", news.Rows.Cast<DataRow>().Single()["LatestNews"]);
            // No news was saved in language 3, so that lookup is empty.
            Assert.Equal(0, manager.LatestNewsByMarketGet(market.ID, 3).Rows.Count);
        }
    }
}
