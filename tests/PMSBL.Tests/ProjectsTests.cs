/*
 * Exercises ProjectManager and a few neighbouring managers against a live database, one xUnit fact
 * per feature area. Each test builds its own project, samples, panelists and questions through the
 * statically imported TestData helpers. Unique names keep other tests' rows out of its exact-count
 * assertions. Most tests follow one order: draw panelists into a sample, Enter them into the
 * survey, End them with a status, then read the counts, exports, quotas, links or mails derived
 * from those rows. Status 2 reads back as "Live" for a project and "Started" for a respondent, and
 * status 3 is counted as Completed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    public class ProjectsTests
    {
        [Fact]
        public void ProjectsAddSavesTheProjectWithItsSamplesAndGetByIDLoadsThem()
        {
            string name = Unique("Prj");
            // The second argument becomes StatusID. The assertions expect two samples by default,
            // each carrying the saved project's ID and named after the project with an "-S1",
            // "-S2" suffix.
            Project loaded = NewProject(name, 2);
            Assert.Equal(name, loaded.ProjectName);
            Assert.Equal(2, loaded.StatusID);
            Assert.Equal(2, loaded.ProjectSample.Count);
            Assert.All(loaded.ProjectSample, s => Assert.Equal(loaded.ID, s.ProjectId));
            Assert.Equal(name + "-S1", loaded.ProjectSample[0].SampleName);

            // Without a filter, ProjectGetAll fills each project's samples. The filtered overload
            // returns the project with ProjectSample left null, which the last assertion pins
            // down.
            Assert.Contains(new ProjectManager().ProjectGetAll(), p => p.ID == loaded.ID && p.ProjectSample.Count == 2);
            List<Project> filtered = new ProjectManager().ProjectGetAll(Filter("ProjectName", name));
            Assert.Single(filtered);
            Assert.Null(filtered[0].ProjectSample);
        }

        [Fact]
        public void ProjectListAndDashboardFindTheProject()
        {
            string name = Unique("List");
            Project p = NewProject(name);
            ProjectManager pm = new ProjectManager();

            // FilterProjects takes the "@"-prefixed parameter name, unlike the plain column name
            // used by ProjectGetAll.
            Assert.Equal(p.ID, pm.FilterProjects(Filter("@ProjectName", name)).Single().ID);
            // These counts span every project in the database, so only lower bounds are checked:
            // at least this live project, and a total never below the live count.
            DataRow counts = pm.ProjectStatusCountOnProjectList("2", "3").Rows[0];
            Assert.True(Convert.ToInt32(counts["LiveProjects"]) >= 1 && Convert.ToInt32(counts["TotalProjects"]) >= Convert.ToInt32(counts["LiveProjects"]));
            Assert.Contains(pm.ProjectIDNameBind(), kv => kv.Key == p.ID.ToString() && kv.Value == name);
            Assert.Contains(pm.ProjectIDNameOnDashboardGet(7), x => x.ID == p.ID && x.ProjectName == name);
            List<Project> found = pm.ProjectIDNameOnDashboardGet(name);
            Assert.Equal(p.ID, found.Single().ID);
            // With no access list set, the project comes back for user 7 in role 2 "PM". After
            // naming 12 as creator and "12, 8" as allowed users, user 8 still sees it, user 1 as
            // PM is filtered out, and role 1 "SuperAdmin" sees it regardless.
            Assert.Single(pm.FilterProjectNameBasedOnRole(found, "7", 2, "PM"));
            found[0].UsersAllowAccess = "12, 8";
            found[0].CreatedBy = 12;
            Assert.Single(pm.FilterProjectNameBasedOnRole(found, "8", 2, "PM"));
            Assert.Empty(pm.FilterProjectNameBasedOnRole(found, "1", 2, "PM"));
            Assert.Single(pm.FilterProjectNameBasedOnRole(found, "1", 1, "SuperAdmin"));
            Assert.Equal(name, pm.ProjectGetInformation(p.ID.ToString()).Rows[0]["ProjectName"]);
            Assert.NotEmpty(pm.SurveyTopicBind());
            // GetProjectStatus lists every project, so the row is picked out by ID; status 2 shows
            // as "Live".
            Assert.Contains(pm.GetProjectStatus().Select(), r => Convert.ToInt32(r["ProjectID"]) == p.ID && r["StatusName"].ToString() == "Live");
            Assert.Equal(2, pm.ProjectStatusGet(p.ID));
        }

        [Fact]
        public void FieldProgressCountsAndPanelistExport()
        {
            // Sample s1 gets three panelists and s2 one, which gives the project total of 4 and
            // the s1 total of 3 checked below.
            Project p = NewProject(Unique("Field"), 2, needed: 5);
            ProjectSample s1 = p.ProjectSample[0], s2 = p.ProjectSample[1];
            int[] pan = NewPanelists(4);
            DataRow[] rows = Draw(s1, pan[0], pan[1], pan[2]);
            Draw(s2, pan[3]);
            // Enter answers with the status it set: "2" for a first entry, counted below as
            // Started.
            Assert.Equal("2", Enter(rows[0]));
            Enter(rows[1]);
            // Ending with status 3 answers a list whose second entry is "Updated"; this respondent
            // becomes the single Completed.
            Assert.Equal("Updated", End(rows[1]["UniqueID"].ToString(), 3, p.ID)[1]);
            // A unique ID that was never drawn gets "0" instead of a status.
            Assert.Equal("0", Enter(NoSuchRow()));
            string tester = Unique("T");
            // The positional fields are the tester ID, the project ID, "test" and a trailing "1".
            // They save a test respondent that GetPanelistType reports as "Test". It stays out of
            // the project Total of 4 but shows as Started in PanelistSurveyTestingCount.
            Assert.Equal("2", new ProjectManager().PanelistSurveySave(new List<string> { tester, "0", "", p.ID.ToString(), "", "test", "", "", "", "1" }));
            Assert.Equal(1, new ProjectManager().PanelistsurveytestingGet(tester, p.ID));
            Assert.Equal("Test", new ProjectManager().GetPanelistType(tester, p.ID));
            int question = NewQuestion(Unique("Age"), 8, 17);
            // The answer "34" for pan[0] later appears in the export under a column named "Q" plus
            // the question ID.
            Answer(pan[0], question, "34");

            ProjectManager pm = new ProjectManager();
            DataRow all = pm.ProjectStatusCountByProjectID(p).Rows[0];
            // Total 4 is three drawn in s1 plus one in s2. Completed 1 is rows[1], and Started 1
            // is rows[0].
            Assert.Equal(4, Convert.ToInt32(all["Total"]));
            Assert.Equal(1, Convert.ToInt32(all["Completed"]));
            Assert.Equal(1, Convert.ToInt32(all["Started"]));
            // Table 0 holds the internal split with all four respondents. Table 1 holds the
            // external split, which is empty because no external sample exists for this project.
            DataSet split = pm.ProjectStatusCount_External_Internal_ByProjectID(p);
            Assert.Equal(4, Convert.ToInt32(split.Tables[0].Rows[0]["Total"]));
            Assert.Equal(0, Convert.ToInt32(split.Tables[1].Rows[0]["Total"]));
            Assert.Equal(3, Convert.ToInt32(pm.ProjectStatusCountBySampleID(s1.ID).Rows[0]["Total"]));
            Assert.Equal(1, Convert.ToInt32(pm.PanelistSurveyTestingCount(p).Rows[0]["Started"]));

            Assert.Equal(4, pm.PanelistToExcelGet(p).Rows.Count);
            // The sample-scoped export returns one row per s1 panelist, three in all, each with
            // its answers in "Q<id>" columns.
            DataTable withAnswers = pm.PanelistToExcelGet(p.ID, s1.ID, question.ToString());
            Assert.Equal(3, withAnswers.Rows.Count);
            Assert.Equal("34", withAnswers.Select("PanelistID = " + pan[0])[0]["Q" + question]);
            // Passing sample 0 together with the extra 17 argument still yields the answer column.
            Assert.True(pm.PanelistToExcelGet(p.ID, 0, question.ToString(), 17).Columns.Contains("Q" + question));
            Assert.Equal(1, pm.PanelistToExcelGet(s2.ID).Rows.Count);
            // Every s1 panelist was drawn internally, so the external-sample export is empty.
            Assert.Equal(0, pm.PanelistToExcelGetInExternalSample(s1.ID).Rows.Count);

            DataRow overview = pm.ProjectSampleOverviewGetByProjectID(p.ID).Select("SampleID = " + s1.ID)[0];
            Assert.Equal(3, Convert.ToInt32(overview["Invited"]));
            Assert.Equal(1, Convert.ToInt32(overview["Completed"]));
            // Remaining 4 is s1's five needed minus its one complete.
            Assert.Equal(4, Convert.ToInt32(pm.GetSamplesQuotaByProjectID(p.ID).Select("SampleID = " + s1.ID)[0]["Remaining"]));
            DataRow quota = pm.GetProjectQuotaByProjectID(p.ID).Rows[0];
            // The project quota of 10 matches two samples of five needed each. Achieved 1 is the
            // single complete.
            Assert.Equal(10, Convert.ToInt32(quota["Quota"]));
            Assert.Equal(1, Convert.ToInt32(quota["Achieved"]));
            Assert.Equal(2, pm.SampleQuota(p.ID).Rows.Count);
        }

        /// <summary>
        /// Builds a row shaped like a drawn one (UniqueID, PanelistID, SurveyUrl) whose UniqueID
        /// was never issued, so Enter must report "0".
        /// </summary>
        static DataRow NoSuchRow()
        {
            DataTable t = new DataTable();
            foreach (string c in new[] { "UniqueID", "PanelistID", "SurveyUrl" }) t.Columns.Add(c);
            return t.Rows.Add(Unique("None"), "1", "");
        }

        [Fact]
        public void QuotaMonitorSavesAndReadsTheSampleCriteriaQuotas()
        {
            Project p = NewProject(Unique("Quota"));
            ProjectSample s = p.ProjectSample[0];
            int[] pan = NewPanelists(2);
            DataRow[] rows = Draw(s, pan);
            Question gender = QuestionsTests.NewQuestion(Unique("Gender"), 8, 17, "Female", "Male");
            int question = gender.ID, f = gender.AnswerChoice[0].ID, m = gender.AnswerChoice[1].ID;
            // The criteria text names each option as Q<question> = A$<choice>. For question 40
            // with choices 7 and 8 it reads "(Q40 = A$7) OR (Q40 = A$8)", and one element is added
            // per option.
            Crit.Criteria(s.ID, "(Q" + question + " = A$" + f + ") OR (Q" + question + " = A$" + m + ")",
                Crit.Element(question, "=", "Female", f, 8, 17), Crit.Element(question, "=", "Male", m, 8, 17));
            Answer(pan[0], question, f.ToString());
            Answer(pan[1], question, m.ToString());
            // Only pan[0], who answered Female, enters and completes. That makes Female's
            // AchievedCount 1 and TotalPanelist 1.
            Enter(rows[0]);
            End(rows[0]["UniqueID"].ToString(), 3);

            ProjectManager pm = new ProjectManager();
            DataTable criteriaRows = pm.GetSampleCriteriaByProjectIDSampleID(p.ID, s.ID);
            Assert.Equal(2, criteriaRows.Rows.Count);
            DataRow female = criteriaRows.Select("Options = 'Female'")[0];
            Assert.Equal(1, Convert.ToInt32(female["AchievedCount"]));
            Assert.Equal(1, Convert.ToInt32(female["TotalPanelist"]));
            // The nested form returns one criteria row in table 0 and its two elements in table 1.
            DataSet nested = pm.GetSampleNestedCriteriaByProjectIDSampleID(p.ID, s.ID);
            Assert.Single(nested.Tables[0].Rows);
            Assert.Equal(2, nested.Tables[1].Rows.Count);

            // A random quota ID keeps this test's monitor rows apart from any other rows already
            // in the shared database.
            int quotaId = new Random().Next(1000, 1000000);
            // The criteria rows just read are reused as save input after the quota, quota ID and
            // project ID are filled in.
            foreach (DataRow r in criteriaRows.Rows) { r["Quota"] = 1; r["QuotaId"] = quotaId; r["ProjectId"] = p.ID; }
            Assert.True(pm.SaveProjectQuotaMonitorDetails(criteriaRows, p.ID, s.ID, quotaId));
            DataTable saved = pm.GetProjectQuotaMonitorDetailsProjectIDQuotaID(p.ID, quotaId, false);
            Assert.Equal(2, saved.Rows.Count);
            Assert.Equal("Female", saved.Rows[0]["Options"]);
            Assert.Equal(1, Convert.ToInt32(saved.Rows[0]["Quota"]));
            // The criteria-level quota of 2 is the sum of both options' quota of 1.
            Assert.Equal(2, Convert.ToInt32(pm.GetProjectQuotaMonitorCriteriaByProjectIDQuotaID(p.ID, quotaId).Rows[0]["Quota"]));
            // The status is 0 while every option has a quota. Setting Male's quota to 0 and saving
            // again turns it to 1.
            Assert.Equal(0, pm.GetProjectQuotaMonitorStatus(quotaId));
            criteriaRows.Select("Options = 'Male'")[0]["Quota"] = 0;
            pm.SaveProjectQuotaMonitorDetails(criteriaRows, p.ID, s.ID, quotaId);
            Assert.Equal(1, pm.GetProjectQuotaMonitorStatus(quotaId));
            pm.DeleteProjectQuotaMonitorByProjectIDQuotaID(p.ID, quotaId);
            // After the delete, the detail lookup for this quota ID returns no rows.
            Assert.Equal(0, pm.GetProjectQuotaMonitorDetailsProjectIDQuotaID(p.ID, quotaId, false).Rows.Count);
        }

        [Fact]
        public void VendorPortalShowsTheVendorsExternalSamplesByItsKey()
        {
            int vendor = NewVendor(Unique("Vendor"));
            // The portal methods below take the vendor's key rather than its ID, so the key is
            // looked up by ID first.
            string key = new VendorManager().VendorSearchByName(Filter("ID", vendor)).Single().VendorKey;
            Project p = NewProject(Unique("Vendor"));
            ProjectSample s = p.ProjectSample[0];
            Assert.NotEqual("", new ExternalSampleManager().ExternalSampleSave(new ExternalSample { ExternalVendorId = vendor, ProjectId = p.ID, ProjectSampleId = s.ID, SampleName = "ext", IsActive = true }));
            string respondent = Unique("R");
            // The values "live" and a trailing "0" save a live respondent in the sample that now
            // has an external vendor sample. Ending it with 3 makes it the vendor's one Completed.
            Assert.Equal("2", new ProjectManager().PanelistSurveySave(new List<string> { respondent, "0", "", p.ID.ToString(), s.ID.ToString(), "live", "", "", "", "0" }));
            End(respondent, 3);

            ProjectManager pm = new ProjectManager();
            DataRow row = pm.ProjectSampleOverviewGetByVendorID(key).Rows.Cast<DataRow>().Single();
            Assert.Equal(p.ID, Convert.ToInt32(row["ProjectID"]));
            Assert.Equal(1, Convert.ToInt32(row["Completed"]));
            Assert.Single(pm.ProjectSampleOverviewGetByVendorProjectID(key, p.ID).Rows);
            // The project's status 2 matches one row, while status 3 matches none.
            Assert.Single(pm.ProjectSampleOverviewGetByVendorProjectStatusID(key, p.ID, 2).Rows);
            Assert.Empty(pm.ProjectSampleOverviewGetByVendorStatusID(key, 3).Rows);
            Assert.Equal(respondent, pm.ExportByVendorID(key, p.ID, 3).Rows[0]["UniqueID"]);
            // An unknown key returns an empty table.
            Assert.Empty(pm.ProjectSampleOverviewGetByVendorID(Guid.NewGuid().ToString()).Rows);
            // Unlike the internally drawn panelists in the field-progress test, this respondent
            // appears in the external-sample export.
            Assert.Equal(1, pm.PanelistToExcelGetInExternalSample(s.ID).Rows.Count);
        }

        [Fact]
        public void ProjectSetUpLinksRedirectsGroupsCloneAndDeDupe()
        {
            ProjectManager pm = new ProjectManager();
            // Each call hands out a new, larger group ID; the first one becomes the group shared
            // by both projects.
            int group = pm.ProjectGroupIDGet();
            Assert.True(group > 0 && pm.ProjectGroupIDGet() > group);
            Project a = NewProject(Unique("SetA"), groupId: group, marketId: 4);
            Project b = NewProject(Unique("SetB"), groupId: group, marketId: 4);

            // The stored client URL is read back here, and later through GETSurveyUrl for a's
            // sample.
            Assert.True(pm.UpdateClientSurveyURL(a.ID, ClientUrl));
            Assert.Equal(ClientUrl, pm.GetProjectLinkbyID(a.ID.ToString()).Rows[0]["ClientSurveyURL"]);
            string complete = pm.RedirectLink(a.ID).Rows[0]["CompleteLink"].ToString();
            // The complete link carries the <#uniqueid#> token.
            Assert.Contains("<#uniqueid#>", complete);
            // Project 0 with a group returns the group's two projects. The form with no arguments
            // lists at least those.
            Assert.Equal(2, pm.RedirectLink(0, group).Rows.Count);
            Assert.True(pm.RedirectLink().Rows.Count >= 2);
            Assert.Equal(2, pm.Projectredirectscheck(a.ID));
            Assert.Equal(4, pm.GetEndpagelinks(a.ID).Rows.Count);
            // No manager sets a project's end links (they are made from PortalURL): a client's own link stands in.
            Sql("UPDATE Project SET CompleteLink = 'http://x.example/c' WHERE ID = @p0", a.ID);
            // With one argument CloneLink reads a's links. With two it copies a's link onto b,
            // which RedirectLink(b) then returns.
            Assert.Equal(a.ID, Convert.ToInt32(pm.CloneLink(a.ID).Rows[0]["ProjectID"]));
            Assert.Equal("http://x.example/c", pm.CloneLink(a.ID, b.ID).Rows[0]["CompleteLink"]);
            Assert.Equal("http://x.example/c", pm.RedirectLink(b.ID).Rows[0]["CompleteLink"]);
            Assert.Equal(a.ProjectSample[0].SampleName, pm.ReuseSRFDetail(a.ID).Rows[0]["SampleName"]);

            // a's de-dupe project is b, the other project in its group.
            Assert.Equal(b.ID.ToString(), pm.GetDeDupeProject(a.ID));
            // The string is split on the given separator and each part is trimmed, so "12; 15"
            // gives "12" and "15".
            Assert.Equal(new[] { "12", "15" }, pm.DeDupeProjectsGet("12; 15", ";").Select().Select(r => r["Data"].ToString()));
            Assert.Equal(2, pm.ProjectGroupIDGetALL(group.ToString()).Rows.Count);
            Assert.True(pm.ProjectGroupIDGetALL().Rows.Count >= 2);
            // This returns true only for market 4, the market both projects in the group were made
            // with.
            Assert.True(pm.CheckSameMarketInGroup(4, group));
            Assert.False(pm.CheckSameMarketInGroup(5, group));

            // The check stays false until a panelist is drawn.
            Assert.False(pm.CheckIfSampleDrawnForProject(a.ID));
            Draw(a.ProjectSample[0], NewPanelists(1));
            Assert.True(pm.CheckIfSampleDrawnForProject(a.ID));
            ScheduleMail(a.ID, a.ProjectSample[0].ID);
            Assert.Single(pm.IsProjectInEmailSchedule(a.ID).Rows);
            // ScheduleMail was called only for a, so b has no schedule row.
            Assert.Empty(pm.IsProjectInEmailSchedule(b.ID).Rows);
            Assert.Equal(ClientUrl, pm.GETSurveyUrl(a.ProjectSample[0].ID).Rows[0]["ClientSurveyURL"]);
            Assert.Equal(3, pm.API_Ratecardget(30, 10, 0));
            Assert.Equal(90, pm.API_Ratecardget(10, 20, 1));
        }

        [Fact]
        public void SampleCriteriaAndOtherCriteriaOfASample()
        {
            Project p = NewProject(Unique("Crit"));
            int sample = p.ProjectSample[0].ID;
            int question = NewQuestion(Unique("Q"), 3);
            string expression = "(Q" + question + " = A$1)";
            // The element uses choice ID 0, and the same expression is then saved as a type-2
            // "other" criteria.
            Crit.Criteria(sample, expression, Crit.Element(question, "=", "1", 0, 3));
            int other = new SelectionCriteriaOthersManager().SelectionCriteriaOthersSave(new SelectionCriteriaOthers { SampleId = sample, ProjectId = p.ID, CriteriaType = 2, CombinedFinalExpression = expression }).ID;

            ProjectManager pm = new ProjectManager();
            Assert.Equal(expression, pm.FilterCriteriaOfSample(sample).Rows[0]["CombinedFinalExpression"]);
            // Reminder argument 0 matches the row before any reminder is linked.
            Assert.Single(pm.GetFilterCriteriaByType(sample, p.ID, 2, 0).Rows);
            // Linking reminder 555 makes type-2 lookups with 555 return the row tagged
            // "SampleReminder", while 556 finds nothing.
            Assert.True(new ProjectSampleManager().UpdateCriteriaOthers(555, other));
            Assert.Equal("SampleReminder", pm.GetFilterCriteriaByType(sample, p.ID, 2, 555).Rows[0]["ReminderType"]);
            Assert.Empty(pm.GetFilterCriteriaByType(sample, p.ID, 2, 556).Rows);
        }

        [Fact]
        public void APanelistEntersAndLeavesASurvey()
        {
            Project p = NewProject(Unique("Enter"), needed: 5, marketId: 2);
            ProjectSample s = p.ProjectSample[0];
            int[] pan = NewPanelists(2);
            DataRow[] rows = Draw(s, pan);
            string uid = rows[0]["UniqueID"].ToString(), other = rows[1]["UniqueID"].ToString();
            ProjectManager pm = new ProjectManager();

            Assert.Equal("2", Enter(rows[0]));
            Assert.Equal(s.ID, pm.GetSampleIDByUniqueID(uid));
            Assert.Equal("Internal", pm.GetPanelistType(uid, p.ID));
            Assert.Equal(0, pm.PanelistsurveytestingGet(uid, p.ID));
            Assert.Equal("Started", pm.GetSurveySatus(uid).Rows[0]["StatusName"]);
            // The final true marks an app click. Without it, the "Mozilla/5.0" agent is still
            // reported as a mobile browser.
            Assert.Equal(1, Convert.ToInt32(pm.GetSurveySatusIsMobile(uid, "Acme", "A1", "Mozilla/5.0", true).Rows[0]["IsMobAppClick"]));
            Assert.True(Convert.ToBoolean(pm.GetSurveySatusIsMobile(uid, "Acme", "A1", "Mozilla/5.0").Rows[0]["IsMobileBrowser"]));
            Assert.True(pm.PanelistSurveyPreviouspageurlsave(uid, "http://client.example/p2", true));
            // Both panelists are given the same IP. The first keeps IsValid 1 and the second gets
            // 0. Terminating the second sets status 8, after which validation answers "Survey
            // already ended".
            Assert.True(pm.UpdatePanelistSurveyIPAddress(uid, "198.51.100.7"));
            Assert.Equal(1, Convert.ToInt32(pm.UserValidtionstatus(uid).Rows[0]["IsValid"]));
            Enter(rows[1]);
            pm.UpdatePanelistSurveyIPAddress(other, "198.51.100.7");
            Assert.Equal(0, Convert.ToInt32(pm.UserValidtionstatus(other).Rows[0]["IsValid"]));
            Assert.True(pm.UserValidationterminate(other));
            Assert.Equal(8, Convert.ToInt32(pm.GetSurveySatus(other).Rows[0]["PanelistSurveyStatus"]));
            Assert.Equal("Survey already ended", pm.ProjectStatusupdateValidation(other, p.ID, 3)[1]);

            // uid is still Started, so validation passes with "1". A project ID it does not belong
            // to is reported instead.
            Assert.Equal("1", pm.ProjectStatusupdateValidation(uid, p.ID, 3)[0]);
            Assert.Equal("Unique id of another project", pm.ProjectStatusupdateValidation(uid, p.ID + 100000, 3)[1]);
            Assert.Contains(uid, pm.GetCompletesUrl(uid).Rows[0]["CompleteLink"].ToString());
            List<string> ended = End(uid, 5, p.ID);
            // The result layout is: success flag, message, unique ID, panelist ID, new status,
            // sample ID and project name.
            Assert.Equal(new[] { "1", "Updated", uid, pan[0].ToString(), "5", s.ID.ToString(), p.ProjectName }, ended);
            // Re-entering after the end reports the stored status 5 rather than starting again.
            Assert.Equal("5", Enter(rows[0]));

            // The bulk update takes a UniqueID/StatusID table and answers each row with Updated 1
            // or 0; an unknown ID gets 0.
            DataTable bulk = new DataTable();
            bulk.Columns.Add("UniqueID", typeof(string));
            bulk.Columns.Add("StatusID", typeof(int));
            bulk.Rows.Add(uid, 6);
            bulk.Rows.Add("no-such-id", 3);
            DataTable result = pm.PanelistSurveyStatusupdate(bulk);
            Assert.Equal(1, Convert.ToInt32(result.Select("UniqueID = '" + uid + "'")[0]["Updated"]));
            Assert.Equal(0, Convert.ToInt32(result.Select("UniqueID = 'no-such-id'")[0]["Updated"]));
            // Status 6 reads back as "Quality Fail".
            Assert.Equal("Quality Fail", pm.GetSurveySatus(uid).Rows[0]["StatusName"]);

            int vendor = NewVendor(Unique("V"));
            // Once an external sample with vendor links exists for s, uid is treated as external.
            // Status 4 then picks the terminate link with <#uniqueid#> replaced by uid.
            new ExternalSampleManager().ExternalSampleSave(new ExternalSample { ExternalVendorId = vendor, ProjectId = p.ID, ProjectSampleId = s.ID, IsActive = true,
                ExternalVendorCompletesLink = "http://vendor.example/c?id=<#uniqueid#>", ExternalVendorTerminatesLink = "http://vendor.example/t?id=<#uniqueid#>" });
            Assert.Equal("http://vendor.example/t?id=" + uid, pm.GetUrlForExternalsample(4, uid));
            Assert.Equal("External", pm.GetPanelistType(uid, 0));
            // A random template type keeps these three pages the only ones of their type.
            int type = new Random().Next(1000, 1000000);
            FinishingPageTemplateManager pages = new FinishingPageTemplateManager();
            Assert.True(pages.FinishingPageTemplateSave(new FinishingPageTemplate { TemplateType = type, LanguageID = 4, TemplateContent = "<p>Danke</p>", IsActive = true }));
            Assert.True(pages.FinishingPageTemplateSave(new FinishingPageTemplate { TemplateType = type, LanguageID = 2, TemplateContent = "<p>Dhanyavaad</p>", IsActive = true }));
            // Of languages 4 and 2 the language-2 page is returned; once a language-1 page exists,
            // it wins.
            Assert.Equal("<p>Dhanyavaad</p>", pm.GetFinishingPageTemplate(uid, type));
            Assert.True(pages.FinishingPageTemplateSave(new FinishingPageTemplate { TemplateType = type, LanguageID = 1, TemplateContent = "<p>Thanks</p>", IsActive = true }));
            Assert.Equal("<p>Thanks</p>", pm.GetFinishingPageTemplate(uid, type));
        }

        [Fact]
        public void StatusValidationReportsAUniqueIdNoSampleIssued()
        {
            Project p = NewProject(Unique("Valid"));
            string stranger = Unique("Nobody");
            List<string> values = new ProjectManager().ProjectStatusupdateValidation(new PanelistSurvey { UniqueId = stranger, PanelistSurveyStatus = 3, ProjectId = p.ID });
            // For a unique ID never issued, the list holds flag "0", the message, the ID, zero
            // panelist, status and sample fields, and an empty project name. Both overloads return
            // the same list.
            Assert.Equal(new[] { "0", "Unique id not issued", stranger, "0", "0", "0", "" }, values);
            Assert.Equal(values, new ProjectManager().ProjectStatusupdateValidation(stranger, p.ID, 3));
            // End refuses the same ID and creates no survey row.
            Assert.Equal("0", End(stranger, 3, p.ID)[0]);
            Assert.Equal(0, new ProjectManager().GetSurveySatus(stranger).Rows.Count);
        }

        [Fact]
        public void PerQuestionCaptureIsWrittenThroughItsOwnConnection()
        {
            Project p = NewProject(Unique("Capture"));
            string uid = Draw(p.ProjectSample[0], NewPanelists(1))[0]["UniqueID"].ToString();
            PanelistSurvey ps = new PanelistSurvey { UniqueId = uid, PanelistSurveyStatus = 2, ProjectId = p.ID };
            // Each call adds one capture row per question ID and keeps the answer string as given,
            // for example "3,4".
            new ProjectManager().capturepaneliststatusfeaturesdetails(ps, "12", "3,4", "internal");
            new ProjectManager().capturepaneliststatusfeaturesdetails(ps, "13", "7", "internal");
            Assert.Equal("2", Sql("SELECT COUNT(*) FROM PanelistSurveyDataCapture WHERE UniqueID = @p0 AND ProjectID = @p1", uid, p.ID));
            Assert.Equal("3,4", Sql("SELECT Ansid FROM PanelistSurveyDataCapture WHERE UniqueID = @p0 AND QId = '12'", uid));
        }

        [Fact]
        public void CompletingTheProjectMailsTheProjectTeam()
        {
            // Lower-cased unique addresses let the mail checks find this test's messages.
            string a = Unique("pm-a").ToLower() + "@pms.local", b = Unique("pm-b").ToLower() + "@pms.local";
            int creator = NewUser(email: a).ID;
            int member = NewUser(email: b).ID;
            // The directory "htmlfile" under the "filepath" setting is created and settings are
            // loaded before any mail is produced.
            Directory.CreateDirectory(Path.Combine(ConfigurationManager.AppSettings["filepath"], "htmlfile"));
            new SettingsManager().GetSettings();
            MailDir("new");

            // The creator and the member listed in UsersAllowAccess form the team. NumberNeeded 2
            // sets the completion point.
            Project p = new ProjectManager().ProjectGetByID(new ProjectManager().ProjectsAdd(new Project { ProjectName = Unique("Done"), StatusID = 2, IsActive = true, CreatedBy = creator,
                UsersAllowAccess = member + ",0", ProjectSample = new List<ProjectSample> { new ProjectSample { SampleName = "S", NumberNeeded = 2, IsActive = true } } }));
            ProjectManager pm = new ProjectManager();
            // The team addresses come creator first, then member, joined by a comma; the ",0"
            // entry adds nothing.
            Assert.Equal(a + "," + b, pm.SMMailIDsGet(p.ID));
            DataRow[] rows = Draw(p.ProjectSample[0], NewPanelists(3));
            foreach (DataRow r in rows) Enter(r);
            // One complete (3) and one status 4 leave the project at 2 with no mail. The third
            // respondent ends with 3 as the second complete, reaching NumberNeeded 2. The project
            // moves to status 3 and the creator's mail names the member and the project.
            End(rows[0]["UniqueID"].ToString(), 3);
            End(rows[1]["UniqueID"].ToString(), 4);
            Assert.Null(Message(a, 5));
            Assert.Equal(2, pm.ProjectStatusGet(p.ID));
            Assert.Equal(p.ProjectName, End(rows[2]["UniqueID"].ToString(), 3, p.ID)[6]);
            Assert.Equal(3, pm.ProjectStatusGet(p.ID));
            string mail = Message(a);
            Assert.NotNull(mail);
            Assert.Contains(b, mail);
            Assert.Contains(p.ProjectName, mail);
        }
    }
}
