/*
 * Integration tests for ProjectSampleManager, run against a live database. They cover saving,
 * listing and deleting samples, and drawing panelists into a sample with unique IDs, client survey
 * URLs and encrypted portal links. They also cover drawing with exclusions, client IDs, custom
 * rows, reinvites and release, as well as routing to another sample, reminders for samples and
 * send-outs, push notifications and email-open tracking. The TestData helpers create the fixtures:
 * NewProject, NewPanelists and Draw, while Enter and End move a respondent through the survey.
 * Each test then checks the counts and URLs that the manager returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using PMSLIB;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class ProjectsSampleTests
    {
        [Fact]
        public void SamplesAreDefinedEditedListedAndDeleted()
        {
            Project p = NewProject(Unique("Smp"));
            ProjectSampleManager sm = new ProjectSampleManager();
            // A new sample returns its generated ID, which is greater than zero.
            int id = sm.ProjectSampleSave(new ProjectSample { ProjectId = p.ID, SampleName = "Extra", SampleSize = 40, NumberNeeded = 8, MarketId = 3, CompletesPointsSample = 25, IsActive = true });
            Assert.True(id > 0);
            ProjectSample saved = sm.ProjectSampleGetAll(Filter("ID", id)).Single();
            saved.SampleName = "Extra renamed";
            // Saving the fetched entity after renaming it updates the same row and returns the
            // same ID.
            Assert.Equal(id, sm.ProjectSampleSave(saved));
            List<ProjectSample> samples = sm.ProjectSampleGetAll(Filter("ProjectId", p.ID));
            // Samples are listed in creation order: first the sample NewProject made, then the
            // added one.
            Assert.Equal(new[] { p.ProjectSample[0].SampleName, "Extra renamed" }, samples.Select(s => s.SampleName));
            Assert.Equal(p.ProjectName, samples[1].ProjectName);
            Assert.Equal(40, samples[1].SampleSize);
            // Neither sample is a custom one, so both are counted.
            Assert.Equal(2, sm.ProjectSampleGetAll_WithoutCustomSample(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("@ProjectId", p.ID.ToString()) }).Count);

            // Column 1 of the bind table holds the project name.
            Assert.Contains(sm.ProjectIDNameBind().Select(), r => r[1].ToString() == p.ProjectName);
            Assert.Contains(sm.ProjectIDNameBind(new List<KeyValuePair<string, string>>()), kv => kv.Key == p.ID.ToString());
            // The status bind returns key/value pairs as strings, where status "3" is named
            // "Completed".
            Assert.Equal("Completed", sm.SurveyStatusIDNameBind().Single(kv => kv.Key == "3").Value);
            Assert.Equal(p.ID.ToString(), sm.GetProjectIDbySampleID(id));
            Assert.Equal("3", sm.GetMarketFromProject(p.ID));
            // The sample's points come back as text, taken from the CompletesPointsSample value of
            // 25 set above.
            Assert.Equal("25", sm.GetSamplepointsBySampleID(id, p.ID));
            // Returns "1" for an existing project and "0" for the unknown ID -1.
            Assert.Equal("1", sm.projectexist(p.ID));
            Assert.Equal("0", sm.projectexist(-1));

            Draw(p.ProjectSample[0], NewPanelists(2));
            Draw(saved, NewPanelists(1));
            // Passes the two sample IDs as one comma-separated string. The result has one entry
            // for the project, with both sample names joined by ", ", and a count of 3 panelists
            // (2 + 1).
            SampleListCount byIds = sm.ProjectSampleByIdsGet(p.ProjectSample[0].ID + "," + id);
            Assert.Equal(new KeyValuePair<string, string>(p.ProjectName, p.ProjectSample[0].SampleName + ", Extra renamed"), byIds.projectsampleList.Single());
            Assert.Equal(3, byIds.PanelistCount);

            // Setting a pre-screener on one sample returns that sample's ID.
            Assert.Equal(id, sm.UpdatePreScreenerInProjectSample(9, p.ID, id, 7));
            Assert.Equal(9, sm.ProjectSampleGetAll(Filter("ID", id))[0].PreScreenerId);
            // Passing null for the whole project clears the pre-screener on both samples and
            // returns 2.
            Assert.Equal(2, sm.UpdatePreScreenerInMultipalProjectSample(null, p.ID, 7));
            Assert.Null(sm.ProjectSampleGetAll(Filter("ID", id))[0].PreScreenerId);

            // A mail is scheduled for the sample, so the check below finds one scheduled row.
            ScheduleMail(p.ID, id);
            Assert.Single(sm.IsSampleExistsEmailSchedule(id).Rows);

            Assert.True(sm.DeleteSample(id));
            // After deletion the lookup returns null rather than an empty list, and the drawn
            // count reads "0".
            Assert.Null(sm.ProjectSampleGetAll(Filter("ID", id)));
            Assert.Equal("0", sm.Sampledrawn(id));
        }

        [Fact]
        public void ADrawnSampleGivesEachPanelistOneUniqueIdAndALinkThatDecryptsBack()
        {
            Project p = NewProject(Unique("Draw"));
            ProjectSample s = p.ProjectSample[0];
            int[] pan = NewPanelists(3);
            ProjectSampleManager sm = new ProjectSampleManager();
            // pan[0] appears twice in the list but is drawn once, so the sample ends up with three
            // rows.
            Assert.True(sm.PanelistSurveyPanelistSave(new[] { pan[0], pan[1], pan[2], pan[0] }, p.ID, s.ID, 10, ClientUrl, PortalUrl, ""));
            // Drawing pan[1] again with a different URL adds no row. The loop below still finds
            // the first URL in every row.
            Assert.True(sm.PanelistSurveyPanelistSave(new[] { pan[1] }, p.ID, s.ID, 10, "http://client.example/plain", PortalUrl, ""));

            DataTable rows = sm.SampleReminderPanelistGet(s.ID);
            Assert.Equal(pan, rows.Select().Select(r => Convert.ToInt32(r["PanelistID"])).OrderBy(i => i));
            string[] ids = rows.Select().Select(r => r["UniqueID"].ToString()).ToArray();
            Assert.Equal(3, ids.Distinct().Count());
            foreach (DataRow r in rows.Rows)
            {
                string uid = r["UniqueID"].ToString();
                // Each unique ID is two capital letters, then capital letters or digits, then two
                // more capital letters.
                Assert.Matches("^[A-Z]{2}[0-9A-Z]+[A-Z]{2}$", uid);
                // The uniqueid placeholder in the client URL is replaced with the panelist's
                // unique ID.
                Assert.Equal("http://client.example/survey?rid=" + uid, r["SurveyUrl"]);
                string portal = r["PanelStationUrl"].ToString();
                Assert.StartsWith("http://portal.example/Survey/ID=", portal);
                Assert.Equal(uid, EncryptedQueryString.Decrypt(portal.Substring(32, portal.Length - 32 - 5)));
            }
            Assert.Equal("3", sm.Sampledrawn(s.ID));

            Assert.True(sm.PanelistSurveyPanelistSave(new[] { NewPanelists(1)[0] }, p.ID, s.ID, 10, "http://client.example/plain", PortalUrl, ""));
            DataRow plain = sm.SampleReminderPanelistGet(s.ID).Select().Last();
            // When the client URL has no placeholder, "?ID=" and the unique ID are appended to it.
            Assert.Equal("http://client.example/plain?ID=" + plain["UniqueID"], plain["SurveyUrl"]);
        }

        [Fact]
        public void DrawingVariantsIncludeExclusiveCustomClientIdsReinviteAndRelease()
        {
            Project p = NewProject(Unique("Var"), 3);
            ProjectSample s1 = p.ProjectSample[0], s2 = p.ProjectSample[1], s3 = p.ProjectSample[2];
            int[] pan = NewPanelists(4);
            ProjectSampleManager sm = new ProjectSampleManager();
            // pan[0] and pan[1] are first drawn into s1, so that the draw into s2 can exclude
            // them.
            Draw(s1, pan[0], pan[1]);

            // Passing s1's ID as the exclusion list leaves pan[0] out, so only pan[2] is drawn
            // into s2.
            Assert.True(sm.PanelistSurveyPanelistSave(new[] { pan[0], pan[2] }, p.ID, s2.ID, 0, ClientUrl, PortalUrl, s1.ID.ToString(), true, true));
            Assert.Equal(new[] { pan[2] }, sm.SampleReminderPanelistGet(s2.ID).Select().Select(r => Convert.ToInt32(r["PanelistID"])));
            // This overload returns the panelists of the listed samples, which are pan[0] and
            // pan[1] here. For the unknown sample ID "-5" it returns null.
            Assert.Equal(new[] { pan[0], pan[1] }, sm.PanelistSurveyPanelistSave(s2.ID, p.ID, s1.ID.ToString()).OrderBy(i => i));
            Assert.Null(sm.PanelistSurveyPanelistSave(s2.ID, p.ID, "-5"));
            // Drawing pan[3] with 1 instead of 0 as the fourth argument still leaves s2 with a
            // single row.
            Assert.True(sm.PanelistSurveyPanelistSave(new[] { pan[3] }, p.ID, s2.ID, 1, ClientUrl, PortalUrl, ""));
            Assert.Single(sm.SampleReminderPanelistGet(s2.ID).Rows);

            string[] clientIds = { Unique("C1"), Unique("C2") };
            ProjectDynamicLink upload = new ProjectDynamicLink { ProjectDynamicTableType = clientIds.Select(c => new ProjectDynamicLink { ProjectId = p.ID, IDsLinkByClient = c, CreatedBy = 7, CreatedDate = DateTime.Now }).ToList() };
            new ProjectDynamicLinkManager().ProjectDynamicLinkLSave(upload);
            // Five IDs are requested but only two were uploaded, so both are returned in upload
            // order.
            string[] given = sm.IdsAndLinkbyCientGet(p.ID, 5, s3.ID).Select().Select(r => r["IDsLinkByClient"].ToString()).ToArray();
            Assert.Equal(clientIds, given);
            // The placeholder is written as <#UniqueID#> here and is still replaced. Each
            // handed-out client ID becomes the UniqueID of one drawn panelist.
            Assert.True(sm.PanelistSurveyPanelistSave(new[] { pan[0], pan[1] }, p.ID, s3.ID, 0, ClientUrl.Replace("<#uniqueid#>", "<#UniqueID#>"), PortalUrl, "", IsIdsorLink: true, IdsOrLinks: given));
            DataTable s3rows = sm.SampleReminderPanelistGet(s3.ID);
            Assert.Equal(clientIds, s3rows.Select().Select(r => r["UniqueID"].ToString()));
            Assert.Equal("http://client.example/survey?rid=" + clientIds[0], s3rows.Rows[0]["SurveyUrl"]);
            // Once both client IDs are used, none are left to hand out.
            Assert.Equal(0, sm.IdsAndLinkbyCientGet(p.ID, 5, s3.ID).Rows.Count);

            DataTable custom = new DataTable();
            foreach (string c in new[] { "PanelistID", "UniqueID", "SurveyURL", "ClientSurveyUrl" }) custom.Columns.Add(c);
            int[] cp = NewPanelists(2);
            string given0 = Unique("G");
            // The first row brings its own unique ID and survey URL. The second row leaves both
            // empty.
            custom.Rows.Add(cp[0], given0, "http://client.example/own?x=<#uniqueid#>", "");
            custom.Rows.Add(cp[1], "", "", "");
            int customSample = sm.ProjectSampleSave(new ProjectSample { ProjectId = p.ID, SampleName = "Custom", IsActive = true });
            DataTable mailed = sm.PanelistSurveyPanelistSaveCustomSample(custom, p.ID, customSample, 0, ClientUrl, PortalUrl, "");
            Assert.Equal(2, mailed.Rows.Count);
            // The row's own URL is used, with its placeholder replaced by the given unique ID.
            Assert.Equal("http://client.example/own?x=" + given0, mailed.Select("PanelistID = " + cp[0])[0]["SurveyUrl"]);
            // The project now has four samples, but the custom one is left out of this count.
            Assert.Equal(3, sm.ProjectSampleGetAll_WithoutCustomSample(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("@ProjectId", p.ID.ToString()) }).Count);
            DataTable given2 = new DataTable();
            foreach (string c in new[] { "PanelistID", "UniqueID", "ClientSurveyUrl" }) given2.Columns.Add(c);
            string given1 = Unique("H");
            given2.Rows.Add(NewPanelists(1)[0], given1, "http://client.example/h");
            // This overload takes only the portal URL. The ID in the portal link, once the
            // 32-character prefix and ".aspx" are removed, decrypts to the given unique ID.
            DataRow added = sm.PanelistSurveyPanelistSaveCustomSample(given2, p.ID, customSample, 0, PortalUrl).Rows[0];
            Assert.Equal(given1, EncryptedQueryString.Decrypt(added["PanelStationUrl"].ToString().Substring(32).Replace(".aspx", "")));

            DataTable again = new DataTable();
            foreach (string c in new[] { "PanelistID", "UniqueID", "SurveyURL" }) again.Columns.Add(c);
            DataRow first = sm.SampleReminderPanelistGet(s1.ID).Rows[0];
            again.Rows.Add(first["PanelistID"], first["UniqueID"], "");
            // Reinvites the first panelist of s1 with the same unique ID and an empty survey URL.
            DataSet reinvited = sm.PanelistSurveyReinvitePanelist(again, p.ID, s1.ID, 0, "http://client.example/new", PortalUrl, "");
            // The new base URL has no placeholder, so "?ID=" and the unique ID are appended, and
            // the reinvited row has survey status 1.
            Assert.Equal("http://client.example/new?ID=" + first["UniqueID"], reinvited.Tables[0].Rows[0]["SurveyUrl"]);
            Assert.Equal(1, Convert.ToInt32(reinvited.Tables[0].Rows[0]["PanelistSurveyStatus"]));

            // The second panelist of s1 enters the survey. After release only that panelist is
            // still counted as drawn.
            Enter(sm.SampleReminderPanelistGet(s1.ID).Rows[1]);
            Assert.True(sm.DeletePanelistSurveyForReleasePanelist(s1.ID));
            Assert.Equal("1", sm.Sampledrawn(s1.ID));
        }

        [Fact]
        public void RoutingOffersAPanelistAnotherLiveSample()
        {
            Project from = NewProject(Unique("RouteA"));
            Project to = NewProject(Unique("RouteB"));
            int pan = NewPanelists(1)[0];
            string uid = Draw(from.ProjectSample[0], pan)[0]["UniqueID"].ToString();
            ProjectSampleManager sm = new ProjectSampleManager();
            ProjectManager pm = new ProjectManager();
            // Before routing, the respondent is not eligible for any other sample.
            Assert.Equal("", pm.GetEligibleSurvey(uid));

            // Marks the panelist as eligible to be routed into the other project's sample.
            Assert.True(sm.SavePanelistIdsforRouting(to.ProjectSample[0].ID, new List<SamplingPanelists> { new SamplingPanelists { PanelistId = pan } }));
            // The eligible sample comes back as its ID in string form.
            Assert.Equal(to.ProjectSample[0].ID.ToString(), pm.GetEligibleSurvey(uid));
            Assert.Equal(to.ID, Convert.ToInt32(pm.GetEligibleSurveys(uid).Rows[0]["ProjectID"]));
            // Table 0 lists live samples open to the respondent, not including the one they came
            // from. Table 1 holds the respondent's panelist ID.
            DataSet live = sm.GetliveProjectsandSamples(uid);
            Assert.Contains(live.Tables[0].Select(), r => Convert.ToInt32(r["SampleID"]) == to.ProjectSample[0].ID);
            Assert.DoesNotContain(live.Tables[0].Select(), r => Convert.ToInt32(r["SampleID"]) == from.ProjectSample[0].ID);
            Assert.Equal(pan, Convert.ToInt32(live.Tables[1].Rows[0][0]));

            string routed = Unique("Routed");
            // Records the routed survey under a new unique ID. After this, the original ID has no
            // eligible survey left.
            Assert.True(sm.PanelistSurveySaveRouting(pan, routed, to.ProjectSample[0].ID, "http://client.example/b", "http://portal.example/b", uid));
            Assert.Equal(to.ID, Convert.ToInt32(pm.GetSurveySatus(routed).Rows[0]["ProjectID"]));
            Assert.Equal("", pm.GetEligibleSurvey(uid));
        }

        [Fact]
        public void SampleRemindersGoToPanelistsWhoseSurveyIsOpen()
        {
            Project p = NewProject(Unique("Remind"), 2);
            ProjectSample s = p.ProjectSample[0];
            int[] pan = NewPanelists(3);
            // Three panelists are drawn into the first sample and one into the second. rows[2]
            // then completes with status 3, and only pan[0] answers the profiling question with
            // "Pune".
            DataRow[] rows = Draw(s, pan);
            Draw(p.ProjectSample[1], NewPanelists(1));
            Enter(rows[2]);
            End(rows[2]["UniqueID"].ToString(), 3);
            int question = NewQuestion(Unique("City"), 8, 17);
            Answer(pan[0], question, "Pune");
            ProjectSampleManager sm = new ProjectSampleManager();

            DataRow counts = sm.SampleReminderCountGet(s.ID).Rows[0];
            // The two panelists who have not completed are eligible for a reminder, and the one
            // who completed is counted as completed.
            Assert.Equal(2, Convert.ToInt32(counts["ReminderEligible"]));
            Assert.Equal(1, Convert.ToInt32(counts["Completed"]));
            // Across all samples 3 are eligible: 2 in the first sample plus the 1 in the second.
            Assert.Equal(3, Convert.ToInt32(sm.SampleReminderCountForAllSampleGet(p.ID).Rows[0]["ReminderEligible"]));
            Assert.Equal(2, sm.SampleReminderPanelistGet(s.ID).Rows.Count);
            Assert.Equal(3, sm.SampleReminderPanelistGetForAllSamples(p.ID).Rows.Count);
            // An empty expression returns every eligible panelist of the sample.
            Assert.Equal(new[] { pan[0], pan[1] }, sm.ReminderPanelistGetForCombinedExpression("", s.ID, p.ID));
            // The expression is a query returning panelist IDs. It narrows the eligible list to
            // those it selects, which is only pan[0] here.
            string filter = "SELECT d.PanelistId FROM PanelistProfilingData d WHERE d.QuestionId = " + question + " AND d.Answer = 'Pune'";
            List<int> chosen = sm.ReminderPanelistGetForCombinedExpression(filter, s.ID, p.ID);
            Assert.Equal(new[] { pan[0] }, chosen);

            Assert.True(sm.ReminderPanelistSave(chosen, p.ID, s.ID));
            DataRow reminder = sm.SampleReminderGet(s.ID).Rows[0];
            Assert.Equal(1, Convert.ToInt32(reminder["PanelistCount"]));
            // The reminded panelist's row shows a ReminderCount of 1.
            Assert.Equal(1, Convert.ToInt32(sm.SampleReminderPanelistGet(s.ID).Select("PanelistID = " + pan[0])[0]["ReminderCount"]));
            // Sample ID 0 makes the lookup and the save work across the whole project, which adds
            // a second reminder row.
            Assert.True(sm.ReminderPanelistSave(sm.ReminderPanelistGetForCombinedExpression("", 0, p.ID), p.ID, 0));
            Assert.Equal(2, sm.SampleReminderGetForAllSamples(p.ID).Rows.Count);
            Assert.Equal(1, Convert.ToInt32(sm.SampleReminderCountGet(s.ID).Rows[0]["RemindersSent"]));
        }

        [Fact]
        public void SendOutRemindersGoToTheSendOutsPanelistsWhoHaveNotOpenedIt()
        {
            int campaign = NewCampaign(Unique("PE "), 3, 5), sendOut = NewSendOut(campaign);
            int[] pan = NewPanelists(3);
            DataTable sent = new SendOutPECampaignManager().PEAdhocSendOutSave(sendOut, campaign, Ids(pan));
            // pan[2] has opened the send-out mail, so only pan[0] and pan[1] remain eligible.
            Assert.True(new SendOutPECampaignManager().IsEmailOpenedUpdatePE(Convert.ToInt32(sent.Select("PanelistID = " + pan[2])[0]["PanelistCampaignID"])));
            ProjectSampleManager sm = new ProjectSampleManager();

            // Table 0 holds the eligible count and table 1 the number of reminders sent.
            DataSet counts = sm.SendOutReminderCountGet(sendOut);
            Assert.Equal(2, Convert.ToInt32(counts.Tables[0].Rows[0]["ReminderEligible"]));
            Assert.Equal(0, Convert.ToInt32(counts.Tables[1].Rows[0]["RemindersSent"]));
            List<int> open = sm.SendOutReminderPanelistGetForCombinedExpression("", sendOut, campaign);
            Assert.Equal(new[] { pan[0], pan[1] }, open);
            // An expression selecting only pan[1]'s ID restricts the eligible list to that
            // panelist.
            Assert.Equal(new[] { pan[1] }, sm.SendOutReminderPanelistGetForCombinedExpression("SELECT " + pan[1], sendOut, campaign));
            Assert.True(sm.SendOutReminderPanelistSave(open, campaign, sendOut));
            Assert.Equal(2, Convert.ToInt32(sm.SendOutReminderGet(sendOut).Rows[0]["PanelistCount"]));
            // One reminder covering two panelists counts as one reminder sent.
            Assert.Equal(1, Convert.ToInt32(sm.SendOutReminderCountGet(sendOut).Tables[1].Rows[0]["RemindersSent"]));
        }

        [Fact]
        public void PushNotificationsAreRecordedPerDeviceToken()
        {
            Project p = NewProject(Unique("Push"));
            int sample = p.ProjectSample[0].ID;
            DataTable tokens = new DataTable();
            tokens.Columns.Add("PanelistID", typeof(int));
            tokens.Columns.Add("DeviceToken", typeof(string));
            int[] pan = NewPanelists(2);
            tokens.Rows.Add(pan[0], "token-a");
            tokens.Rows.Add(pan[1], "token-b");
            // Writes one notification row per device token, which is checked directly in the
            // table.
            new ProjectSampleManager().InsertNotificationintoDatabase(tokens, "A new survey", sample);
            Assert.Equal("2", Sql("SELECT COUNT(*) FROM PanelistNotifications WHERE SampleID = @p0 AND Message = 'A new survey'", sample));
            Assert.Equal("token-b", Sql("SELECT DeviceToken FROM PanelistNotifications WHERE SampleID = @p0 AND PanelistID = @p1", sample, pan[1]));
        }

        [Fact]
        public void OpeningTheSurveyMailIsRecordedForTheUniqueId()
        {
            Project p = NewProject(Unique("Open"));
            DataRow[] rows = Draw(p.ProjectSample[0], NewPanelists(2));
            string uid = rows[0]["UniqueID"].ToString();
            ProjectSampleManager sm = new ProjectSampleManager();
            // Marks only this unique ID's mail as opened. The other drawn panelist stays unopened,
            // so the sample counts one opened email.
            Assert.True(sm.IsEmailOpenedUpdateSurvey(uid));
            Assert.True(Convert.ToBoolean(new ProjectManager().GetSurveySatus(uid).Rows[0]["IsEmailOpened"]));
            Assert.False(Convert.ToBoolean(new ProjectManager().GetSurveySatus(rows[1]["UniqueID"].ToString()).Rows[0]["IsEmailOpened"]));
            Assert.Equal(1, Convert.ToInt32(sm.SampleReminderCountGet(p.ProjectSample[0].ID).Rows[0]["EmailOpened"]));
        }
    }
}
