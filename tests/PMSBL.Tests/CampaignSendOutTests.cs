/*
 * Drives the panelist campaign flow end to end: panelists register through a recruitment campaign,
 * answer questions of a PE campaign and are picked into send-outs, and their mail results, opens
 * and landing-page visits feed send-out counts and campaign metrics. Each test builds a market,
 * questions and campaigns of its own through TestData, so panelist lookups are filtered to the
 * test's own ids. Order matters: send-outs pick from earlier registrations, placeholders depend on
 * encrypted ids and sent results saved before them, and metrics read everything recorded earlier
 * in the same test. Further tests cover the panelist portal lists and the pop-up profiler's
 * scheduler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Entity.PSWebService;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>Send-outs, the panelist portal and the landing page for panelists: the panelists
    /// register through a recruitment campaign of a market of the test's own.</summary>
    public class CampaignSendOutTests
    {
        /// <summary>
        /// Makes count questions named from Unique("Q") and returns their ids, which become the
        /// questions of a PE or pop-up campaign.
        /// </summary>
        static int[] NewQuestions(int count) => Enumerable.Range(0, count).Select(i => NewQuestion(Unique("Q"))).ToArray();

        /// <summary>Registers a panelist through the campaign; returns its panelist campaign.</summary>
        static MobileAPIRegistration Register(int campaignId, string tag)
        {
            MobileAPIRegistration registration = new PanelistProfilingDataManager().RegisterPanelist(
                "First" + tag, "Last", tag + "@panel.local", "1990-05-01", "F", campaignId);
            Assert.True(registration.PanelistCampaignID > 0);
            Assert.True(registration.Panalist.ID > 0);
            return registration;
        }

        static void Answer(int panelistId, params int[] questionIds)
        {
            // Saves the answer "1" for each given question; the tests count a question as filled
            // once it has an answer here.
            Assert.True(new PanelistProfilingDataManager().PanelistProfileSave(questionIds
                .Select(q => new PanelistProfilingData { PanelistId = panelistId, QuestionId = (short)q, Answer = "1" }).ToList()));
        }

        [Fact]
        public void SendOutPicksPanelistsRecordsResultsAndOpens()
        {
            string tag = Unique("Send-");
            int market = NewMarket().ID;
            int[] questions = NewQuestions(2);
            int recruitment = NewCampaign(tag + "-rec", market, 1);
            int pe = NewCampaign(tag + "-pe", market, 5, 0, 0, questions);
            int p1 = Register(recruitment, tag + "-1").Panalist.ID;
            int p2 = Register(recruitment, tag + "-2").Panalist.ID;
            int p3 = Register(recruitment, tag + "-3").Panalist.ID;
            // Only p3 answers both PE questions, which keeps it out of send-outs that leave out
            // panelists who filled the campaign.
            Answer(p3, questions);

            var manager = new SendOutPECampaignManager();
            // Each send-out is created first with SendOutSave, and its id is passed to the call
            // that picks panelists.
            int sendOut = manager.SendOutSave(pe, 7, 0);
            Assert.True(sendOut > 0);
            // With -1 as the limit and the filled flag false, p1 and p2 are expected but p3, who
            // filled the campaign, is not.
            DataTable picked = manager.PanelistCampaignPESendOutSave(sendOut, pe, -1, DateTime.Today, DateTime.Today, false);
            // Rows of other panelists are ignored; the map keeps each own panelist's
            // PanelistCampaignID, the id that later mail results, opens and the landing page use.
            var ours = picked.Rows.Cast<DataRow>().Where(r => new[] { p1, p2, p3 }.Contains(Convert.ToInt32(r["PanelistID"])))
                .ToDictionary(r => Convert.ToInt32(r["PanelistID"]), r => Convert.ToInt32(r["PanelistCampaignID"]));
            Assert.Equal(new[] { p1, p2 }, ours.Keys.OrderBy(k => k));
            Assert.Equal(tag + "-1@panel.local", picked.Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["PanelistID"]) == p1)["Email"]);
            // Those who filled the campaign come too when asked for.
            DataTable withFilled = manager.PanelistCampaignPESendOutSave(manager.SendOutSave(pe, 7, 0), pe, -1, DateTime.Today, DateTime.Today, true);
            Assert.Contains(withFilled.Rows.Cast<DataRow>(), r => Convert.ToInt32(r["PanelistID"]) == p3);
            // p1 and p2 have been sent the campaign twice now: a limit of one earlier send leaves them out.
            DataTable limited = manager.PanelistCampaignPESendOutSave(manager.SendOutSave(pe, 7, 0), pe, 1, DateTime.Today, DateTime.MinValue, true);
            Assert.DoesNotContain(limited.Rows.Cast<DataRow>(), r => Convert.ToInt32(r["PanelistID"]) == p1);
            // p3 is still picked, having been sent the campaign only once, in the previous
            // send-out.
            Assert.Contains(limited.Rows.Cast<DataRow>(), r => Convert.ToInt32(r["PanelistID"]) == p3);

            // An ad hoc send-out to chosen panelists, its mail links' ids, sending and an open.
            int adhoc = manager.SendOutSave(pe, 7, 0);
            // The ad hoc send-out takes the chosen panelist ids and returns their existing
            // panelist campaign ids in the order p1, p2.
            DataTable chosen = manager.PEAdhocSendOutSave(adhoc, pe, Ids(p1, p2));
            Assert.Equal(new[] { ours[p1], ours[p2] }, chosen.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PanelistCampaignID"])));
            var encrypted = new DataTable();
            encrypted.Columns.Add("PanelistCampaignID", typeof(int));
            encrypted.Columns.Add("EncryptedID", typeof(string));
            // Only p1 is given an encrypted id; its placeholder and recipient rows are expected to
            // carry it.
            encrypted.Rows.Add(ours[p1], "enc-" + ours[p1]);
            Assert.True(manager.EncryptedIDSave(encrypted));
            // The send-out's mail gives one placeholder row a recipient not yet sent to.
            Emails mail = new EmailManager().EmailSave(new Emails { Subject = tag, CampaignId = pe, SendOutPEId = adhoc, IsActive = true });
            DataTable placeholders = manager.SendOutPEMailPlaceholdersGet(mail.ID);
            Assert.Equal(new[] { tag + "-1@panel.local", tag + "-2@panel.local" }, placeholders.Rows.Cast<DataRow>().Select(r => (string)r["Email"]));
            Assert.Equal("enc-" + ours[p1], placeholders.Rows[0]["EncryptedID"]);
            // The same value 501 goes to both result calls; p1 is saved as sent and p2, through
            // the other call, as failed.
            Assert.True(manager.SendOutEmailSentResultSave(501, Ids(ours[p1]), true));
            Assert.True(manager.SendOutEmailSentResultSave_SYMELOR(501, Ids(ours[p2]), false));
            Assert.True(manager.IsEmailOpenedUpdatePE(ours[p1]));

            // Recipients come back in p1, p2 order, with p1 sent and opened and p2 not opened.
            DataTable recipients = manager.SendOutPanelistListGet(pe, adhoc);
            DataRow first = recipients.Rows[0];
            Assert.Equal("enc-" + ours[p1], first["EncryptedID"]);
            Assert.True(Convert.ToBoolean(first["IsEmailSent"]));
            Assert.True(Convert.ToBoolean(first["IsEmailOpened"]));
            Assert.False(Convert.ToBoolean(recipients.Rows[1]["IsEmailOpened"]));
            // Once p1 has a successful sent result it drops out of the placeholders; p2, saved as
            // failed, stays.
            Assert.Equal(new[] { tag + "-2@panel.local" }, manager.SendOutPEMailPlaceholdersGet(mail.ID).Rows.Cast<DataRow>().Select(r => (string)r["Email"]));
            Assert.Equal(new[] { p1, p2 }, manager.PanelistIDBySendOut(adhoc).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["PanelistID"])));

            // The outbound link of the mail leads to the landing page (mode 1) as p1.
            List<KeyValuePair<string, string>> landing = new CampaignManager().SurveyPageLoad(Filter("@PanelistCampaignId", ours[p1]), 1);
            Assert.Equal(p1.ToString(), landing.Single(p => p.Key == "PanelistId").Value);
            Assert.Equal(pe.ToString(), landing.Single(p => p.Key == "CampaignId").Value);

            // Counts for the ad hoc send-out: two recipients, p1 sent and p2 failed, p1 opened,
            // and the landing load above expected as the one click.
            DataRow counts = manager.PECampaignSendOutCountBySendOutID(adhoc).Rows[0];
            Assert.Equal(2, Convert.ToInt32(counts["Total"]));
            Assert.Equal(1, Convert.ToInt32(counts["Sent"]));
            Assert.Equal(1, Convert.ToInt32(counts["Failed"]));
            Assert.Equal(1, Convert.ToInt32(counts["Opened"]));
            Assert.Equal(1, Convert.ToInt32(counts["Clicked"]));

            // Three invited although p1 and p2 were in several send-outs, one open from p1, and
            // one completion from p3, who answered every question.
            DataRow metrics = new CampaignManager().PECampaignMetricsGet(pe, DateTime.Today, DateTime.Today).Rows[0];
            Assert.Equal(3, Convert.ToInt32(metrics["Invited"]));
            Assert.Equal(1, Convert.ToInt32(metrics["Opened"]));
            Assert.Equal(1, Convert.ToInt32(metrics["Completed"]));
        }

        [Fact]
        public void PanelistPortalListsShowProgress()
        {
            string tag = Unique("Portal-");
            int market = NewMarket().ID;
            int[] questions = NewQuestions(3);
            int recruitment = NewCampaign(tag + "-rec", market, 1);
            int pe = NewCampaign(tag + "-pe", market, 5, 0, 0, questions);
            var campaigns = new CampaignManager();
            // The PE campaign's status is saved before any portal list is read.
            Assert.True(campaigns.CampaignStatusSave(pe, 2, 1));
            MobileAPIRegistration registration = Register(recruitment, tag);
            int panelist = registration.Panalist.ID;
            Answer(panelist, questions[0]);

            CampaignFeaturesRatio open = campaigns.PECampaignIDNameGetByPanelistID(panelist).Single(c => c.CampaignId == pe);
            Assert.Equal(tag + "-pe", open.CampaignName);
            Assert.Equal(3, open.TotalFeatures);
            Assert.Equal(1, open.FeaturesFilled);
            // One of three questions answered: 1 * 100 / 3 is expected as the whole number 33.
            Assert.Equal(33, open.PercentageOfComplete);
            // Other campaigns may count too, so only a lower bound is asserted here; the exact
            // drop by one is checked after filling.
            int pending = campaigns.PECampaignCountGetByPanelistID(panelist);
            Assert.True(pending >= 1);
            // The dashboard bar sums over campaigns, so it holds at least this campaign's three
            // features with one filled.
            CampaignFeaturesRatio bar = campaigns.GetPanelistDashboardProgressBarData(panelist);
            Assert.True(bar.TotalFeatures >= 3 && bar.FeaturesFilled >= 1);

            int languageId;
            // Only the joined recruitment campaign is listed; its language id comes back through
            // the out parameter and must match the registration's.
            CampaignFeaturesRatio joined = campaigns.GetCampaignListByPanelist(panelist, out languageId).Single();
            Assert.Equal(recruitment, joined.CampaignId);
            Assert.Equal(registration.PanelistCampaignID, joined.PanelistCampaignId);
            Assert.Equal(registration.LanguageId, languageId);

            var names = campaigns.CampaignForPanelistCampaignId(registration.PanelistCampaignID);
            // The pairs are expected keyed first by the campaign id, then by the panelist id, each
            // valued with the recruitment campaign's name.
            Assert.Equal(new[] { recruitment.ToString(), panelist.ToString() }, names.Select(p => p.Key));
            Assert.All(names, p => Assert.Equal(tag + "-rec", p.Value));

            // Portal links to a panelist campaign open the landing page in mode 3.
            List<KeyValuePair<string, string>> landing = campaigns.SurveyPageLoad(Filter("@PanelistCampaignId", registration.PanelistCampaignID), 3);
            Assert.Equal(panelist.ToString(), landing.Single(p => p.Key == "PanelistId").Value);
            // With mode 3 the panelist campaign id leads to the recruitment campaign, not the PE
            // one.
            Assert.Equal(recruitment.ToString(), landing.Single(p => p.Key == "CampaignId").Value);

            // Filling the rest takes the campaign off the list.
            Answer(panelist, questions[1], questions[2]);
            Assert.DoesNotContain(campaigns.PECampaignIDNameGetByPanelistID(panelist), c => c.CampaignId == pe);
            Assert.Equal(pending - 1, campaigns.PECampaignCountGetByPanelistID(panelist));

            // Sign-ups show on the campaign's card.
            CampaignDashboard card = new CampaignDashboardManager().Get(recruitment, null, null);
            Assert.Equal(1, card.SOI);
        }

        [Fact]
        public void PopUpProfilerIsListedCountedAndClosedByTheScheduler()
        {
            string tag = Unique("Popup-");
            int market = NewMarket().ID;
            // Panelists register through this pop-up campaign directly, with no recruitment
            // campaign.
            int popup = NewCampaign(tag, market, 6, 0, 0, NewQuestions(2));
            var campaigns = new CampaignManager();
            // The status is saved with the extra true argument, and the campaign must then be
            // listed among the market's active pop-up profilers.
            Assert.True(campaigns.CampaignStatusSave(popup, 2, 1, true));
            Assert.Contains(campaigns.ActivePopupProfiler(market.ToString()).Rows.Cast<DataRow>(), r => Convert.ToInt32(r["ID"]) == popup);

            int panelistCampaign = Register(popup, tag).PanelistCampaignID;
            // A browser and device pair is recorded against the panelist campaign and is expected
            // as one mobile browser click.
            campaigns.ProfilerClickMobileBrowserInfo(panelistCampaign, "Safari 17", "iPhone");
            // Both dates are DateTime.MinValue here; the one registration is expected as one
            // shown.
            DataRow metrics = campaigns.PEPopupProfilerCampaignMetricsGet(popup, DateTime.MinValue, DateTime.MinValue).Rows[0];
            Assert.Equal(1, Convert.ToInt32(metrics["Shown"]));
            Assert.Equal(1, Convert.ToInt32(metrics["MobileBrowserClicks"]));

            // Past its end date the scheduler closes it.
            Campaign campaign = campaigns.Get(popup);
            // Moving the end date to yesterday and saving lets the scheduler run close the
            // campaign, after which it leaves the active list.
            campaign.CampaignEndDate = DateTime.Now.AddDays(-1);
            campaigns.Save(campaign);
            Assert.True(campaigns.RunProfilerScheduler());
            Assert.Equal("Closed", campaigns.Get(popup).Status);
            Assert.DoesNotContain(campaigns.ActivePopupProfiler(market.ToString()).Rows.Cast<DataRow>(), r => Convert.ToInt32(r["ID"]) == popup);
        }
    }
}
