/*
 * Exercises CampaignManager against the database, along with SettingsManager and
 * CampaignDashboardManager. Each test makes its own campaigns with NewCampaign, and a new market
 * where markets matter. It changes them through the manager's save methods and checks what Get,
 * the pick lists and the report queries read back. The asserts fix the status names: 2 reads back
 * as Live, 3 as Paused and 4 as Closed, while a new or cloned campaign is In Progress. Campaign
 * type 5 reads as Profile Enrichment and type 1 as Panel Building.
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
    public class CampaignTests
    {
        [Fact]
        public void CampaignSavedWithItsQuestionnaireReadsBackWithIt()
        {
            string name = Unique("Cmp-");
            // The arguments after the name are market, type, leads, CPA and question ids, as the
            // asserts below read them back; description, points, recruitment type and quality
            // follow-up are expected without being passed.
            int id = NewCampaign(name, 1, 5, 200, 1.5m, 9101, 9102, 9103);
            var manager = new CampaignManager();
            Campaign campaign = manager.Get(id);
            Assert.Equal(name, campaign.CampaignName);
            Assert.Equal("About " + name, campaign.CampaignDescription);
            Assert.Equal(5, campaign.CampaignTypeId);
            Assert.Equal("Profile Enrichment", campaign.CampaignType);
            Assert.Equal(25, campaign.Points);
            Assert.Equal(200, campaign.LeadsRequired);
            Assert.Equal(1.5m, campaign.Cpa);
            Assert.Equal("Online", campaign.RecruitmentType);
            Assert.True(campaign.QualityFollowUp);
            Assert.Equal("In Progress", campaign.Status);
            // DisplayOrder puts the last question first.
            Assert.Equal(new[] { 9103, 9102, 9101 }, campaign.CampaignQuestionnaire.Select(q => q.QuestionId));

            // A basic re-save with one more question keeps the settings and adds the question once.
            campaign.CampaignName = name + "-2";
            campaign.CampaignQuestionnaire.Add(new CampaignQuestionnaire { QuestionId = 9104, DisplayOrder = 9, IsActive = true });
            // 9101 is already in the questionnaire, so this entry checks that a re-save doesn't
            // duplicate it. The result keeps 9101 in its old place and puts 9104 last, whatever
            // their DisplayOrder values of 8 and 9.
            campaign.CampaignQuestionnaire.Add(new CampaignQuestionnaire { QuestionId = 9101, DisplayOrder = 8, IsActive = true });
            // Saving an existing campaign returns its own id, not a new row's.
            Assert.Equal(id, new CampaignManager().SavePECampaign(campaign));
            Campaign again = manager.Get(id);
            Assert.Equal(name + "-2", again.CampaignName);
            Assert.Equal(200, again.LeadsRequired);
            Assert.Equal(new[] { 9103, 9102, 9101, 9104 }, again.CampaignQuestionnaire.Select(q => q.QuestionId));

            // Delete is a soft delete through the same save.
            manager.Delete(again);
            // Get still finds the row after Delete; only IsActive has changed.
            Assert.False(manager.Get(id).IsActive);
        }

        [Fact]
        public void SingleColumnSavesStatusXmlAndClone()
        {
            string name = Unique("Cols-");
            // Zero leads and zero CPA, since this test is about the single-column saves and not
            // the budget.
            int id = NewCampaign(name, 1, 1, 0, 0, 9201);
            var manager = new CampaignManager();
            Assert.True(manager.CampaignURLSave(id, "http://pms.local/c/" + id));
            Assert.True(manager.CampaignClientLinkSave(id, "http://client.local/" + id));
            Assert.True(manager.CampaignPreScreenerUrlSave(id, "http://pms.local/ps/" + id));
            Assert.True(manager.CampaignPixelCodeSave(id, "<img src='px'/>"));
            // The form with a modifier and a trailing true records who changed it: the campaign
            // reads back Live with ModifiedBy 5.
            Assert.True(manager.CampaignStatusSave(id, 2, 5, true));
            Campaign campaign = manager.Get(id);
            Assert.Equal("http://pms.local/c/" + id, campaign.CampaignUrl);
            Assert.Equal("http://client.local/" + id, campaign.ClientLink);
            Assert.Equal("http://pms.local/ps/" + id, campaign.PreScreenerUrl);
            Assert.Equal("<img src='px'/>", campaign.PixelCode);
            Assert.Equal("Live", campaign.Status);
            Assert.Equal(5, campaign.ModifiedBy);

            // The cast to int? selects the two-argument overload, which sets only the status; 3
            // reads back as Paused.
            Assert.True(manager.CampaignStatusSave((int?)id, 3));
            Assert.Equal("Paused", manager.Get(id).Status);

            // CampaignXMLSave returns a success flag and a message. A status of 0 leaves the
            // status alone, and the message mentions only the XML.
            KeyValuePair<bool, string> xml = manager.CampaignXMLSave(id, "<campaign step='2'/>", 0);
            Assert.True(xml.Key);
            Assert.Equal("Campaign XML saved", xml.Value);
            // A non-zero status, here 4, is also applied and named in the message; the later XML
            // replaces the first.
            xml = manager.CampaignXMLSave(id, "<campaign step='3'/>", 4);
            Assert.Equal("Campaign XML saved and status set to Closed", xml.Value);
            campaign = manager.Get(id);
            Assert.Equal("<campaign step='3'/>", campaign.CampaignXML);
            Assert.Equal("Closed", campaign.Status);
            // Id 0 matches no campaign, and the message reports that with the id.
            Assert.Equal("Campaign 0 not found", manager.CampaignXMLSave(0, "<x/>", 0).Value);

            // The clone is named after the source plus " - Copy", and is found below by searching
            // type 1 for that name; 9 becomes its creator.
            Assert.True(manager.CloneCampaign(id, 9));
            var copy = manager.CampaignIDNameGet("1", name + " - Copy");
            Assert.Single(copy);
            Campaign clone = manager.Get(int.Parse(copy[0].Key));
            Assert.Equal("In Progress", clone.Status);
            Assert.Equal(9, clone.CreatedBy);
            // The clone starts with an empty campaign URL and In Progress, but keeps the source's
            // questionnaire.
            Assert.Equal("", clone.CampaignUrl);
            Assert.Equal(new[] { 9201 }, clone.CampaignQuestionnaire.Select(q => q.QuestionId));
        }

        [Fact]
        public void PickListsByTypeSearchAndMarket()
        {
            string tag = Unique("Pick-");
            int market = NewMarket().ID;
            var manager = new CampaignManager();
            // For a market with no campaigns this returns true; after the two campaigns below are
            // added it returns false.
            Assert.True(manager.CampaignGetByMarketID(market));
            int pe = NewCampaign(tag + "-pe", market, 5);
            int pb = NewCampaign(tag + "-pb", market, 2);

            Assert.Contains(manager.CampaignIDNameGet("PE"), p => p.Key == pe.ToString() && p.Value == tag + "-pe");
            Assert.DoesNotContain(manager.CampaignIDNameGet("PE"), p => p.Key == pb.ToString());
            // The type list "1,2,3" together with the tag as search text keeps the type-2 campaign
            // and leaves out the type-5 one.
            Assert.Equal(new[] { pb.ToString() }, manager.CampaignIDNameGet("1,2,3", tag).Select(p => p.Key));
            // The market-specific list takes the type as a string and the market id as a byte.
            Assert.Equal(new[] { pe.ToString() }, manager.CampaignIDNameGetMarketSpecific("5", (byte)market).Select(p => p.Key));
            Assert.Contains(manager.CampaignPBIDNameGet(), p => p.Key == pb.ToString());
            Assert.DoesNotContain(manager.CampaignPBIDNameGet(), p => p.Key == pe.ToString());
            Assert.False(manager.CampaignGetByMarketID(market));
        }

        [Fact]
        public void ReportRecipientsComeFromSettings()
        {
            var settings = new SettingsManager();
            var manager = new CampaignManager();
            string tag = Unique("to-");
            foreach (string key in new[] { "PBEmailIDs", "PEEmailIDs" })
            {
                // Single requires exactly one settings row per key; its value is overwritten and
                // stored back with SettingsAdd.
                Settings setting = settings.SettingsValueGet(new Settings { Key = key }).Single();
                setting.Value = key + "-" + tag + "@pms.local,team@pms.local";
                Assert.True(settings.SettingsAdd(setting));
            }
            // The getters return the stored comma-separated string unchanged.
            Assert.Equal("PBEmailIDs-" + tag + "@pms.local,team@pms.local", manager.PBEmailIDsGet());
            Assert.Equal("PEEmailIDs-" + tag + "@pms.local,team@pms.local", manager.PEEmailIDsGet());
        }

        [Fact]
        public void LandingPageClicksFeedTheMetricsAndDetails()
        {
            string name = Unique("Land-");
            int market = NewMarket().ID;
            int id = NewCampaign(name, market, 1, 4, 2.5m);
            var manager = new CampaignManager();
            // The campaign is made Live (2) before the clicks, and the home details below are
            // asked for status 2.
            Assert.True(manager.CampaignStatusSave(id, 2, 1));
            var click = Params("@CampaignId", id, "@IPAddress", "10.0.0.1");
            // Each load returns key-value pairs that include the new HistoryId; loading the same
            // click again, with 2 as the second argument, yields a higher id.
            string first = manager.SurveyPageLoad(click, 0).Single(p => p.Key == "HistoryId").Value;
            string second = manager.SurveyPageLoad(click, 2).Single(p => p.Key == "HistoryId").Value;
            Assert.True(int.Parse(second) > int.Parse(first));
            // Swapping the IP makes the third click come from a second address: three clicks in
            // all, two of them unique.
            click[1] = new KeyValuePair<string, object>("@IPAddress", "10.0.0.2");
            manager.SurveyPageLoad(click, 0);

            DataTable home = manager.PBHomeDetailsGet("1", 2, DateTime.Today);
            DataRow row = home.Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["CampaignId"]) == id);
            Assert.Equal(3, Convert.ToInt32(row["NoOfClicks"]));
            Assert.Equal(0, Convert.ToInt32(row["SOI"]));
            // The same query for 3 instead of 2 leaves out this Live campaign.
            Assert.Empty(manager.PBHomeDetailsGet("1", 3, DateTime.Today).Rows.Cast<DataRow>()
                .Where(r => Convert.ToInt32(r["CampaignId"]) == id));

            CampaignDashboard card = new CampaignDashboardManager().Get(id, DateTime.Today, DateTime.Today);
            Assert.Equal(id, card.CampaignId);
            Assert.Equal(name, card.CampaignName);
            Assert.Equal(new MarketManager().MarketSearchByID(market).Single().MarketName, card.MarketName);
            Assert.Equal("Panel Building", card.CampaignType);
            Assert.Equal("Live", card.Status);
            Assert.Equal(3, card.NoOfClicks);
            Assert.Equal(2, card.UniqueClicks);
            // TotalBudget is leads times CPA: 4 × 2.5 = 10.
            Assert.Equal(10m, card.TotalBudget);
            Assert.Equal("src-" + name, card.UtmSource);
            // A range ending yesterday excludes today's three clicks.
            Assert.Equal(0, new CampaignDashboardManager().Get(id, DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1)).NoOfClicks);
            // Raises the campaign's ID by 40000 to check the dashboard for a large id with no date
            // range, then moves it back. The AUTO_INCREMENT reset keeps the raised id from
            // deciding where the table's later ids begin.
            int high = id + 40000;
            Sql("UPDATE Campaign SET ID = @p0 WHERE ID = @p1", high, id);
            Assert.Equal(high, new CampaignDashboardManager().Get(high, null, null).CampaignId);
            Sql("UPDATE Campaign SET ID = @p0 WHERE ID = @p1; ALTER TABLE Campaign AUTO_INCREMENT = 1", id, high);

            // Looks up by UTM source, medium and campaign name; the source matches the card's
            // "src-" + name, and another source finds nothing.
            DataTable byUtm = manager.getCampaignDetails("src-" + name, "email", name);
            Assert.Equal(id, Convert.ToInt32(byUtm.Rows.Cast<DataRow>().Single()["ID"]));
            Assert.Equal("Live", manager.getCampaignDetails(id).Rows[0]["Status"]);
            Assert.Empty(manager.getCampaignDetails("other", "email", name).Rows.Cast<DataRow>());

            DataTable budget = manager.CampaignBudgetUtilization(id);
            Assert.Equal(10m, Convert.ToDecimal(budget.Rows[0]["TotalBudget"]));
            // Only clicks were recorded, so the money used is 0 against the budget of 10.
            Assert.Equal(0m, Convert.ToDecimal(budget.Rows[0]["BudgetUtilisationInMoney"]));
        }
    }
}
