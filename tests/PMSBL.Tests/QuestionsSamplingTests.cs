/*
 * Integration tests of the sampling side of the business layer, run against a live database:
 * prescreeners with their questionnaire XML and the panelists who take them, buckets of panelists,
 * selection criteria with quota monitors, and quota distributions that split a query's panelists
 * by percentage. Each test builds its own rows through the TestData helpers and the Sample helper
 * below, with names made unique, so tests do not see each other's data. Order matters within a
 * test, because the prescreener, project or sample id that one save returns is the key for later
 * saves and reads. Assertions check both what a save returns and what the matching get reads back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using PMSDAL;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>Prescreeners, buckets, selection criteria and quotas.</summary>
    public class QuestionsSamplingTests
    {
        /// <summary>A sample of the project with its prescreener (ProjectSampleManager).</summary>
        static int Sample(int projectId, int prescreenerId = 0, bool external = false)
        {
            ProjectSampleManager samples = new ProjectSampleManager();
            // Saves an active sample of the project and keeps the id the database gives.
            int id = samples.ProjectSampleSave(new ProjectSample { ProjectId = projectId, SampleName = "Sample", IsExternalSample = external, IsActive = true });
            // With no prescreener (0) the saved id is returned as it is; otherwise the sample is
            // linked to the prescreener and the value that update returns is passed back, which
            // callers then use as the sample id.
            return prescreenerId == 0 ? id : samples.UpdatePreScreenerInProjectSample(prescreenerId, projectId, id, 1);
        }

        [Fact]
        public void PrescreenerIsMaintainedFoundAndTakenByAPanelist()
        {
            TestHttpContext.Start();
            string name = Unique("Screener");
            int project = NewProject(name).ID, panelist = NewPanelist();
            var manager = new PreScreenerManager();
            // Saving with no PreScreenerID creates a row; the name is unique to this run, so the
            // by-name lookup below can expect exactly one match.
            int id = manager.PreScreenerSave(new PreScreener { PreScreenerName = name, ProjectID = project, IsActive = true, PreScreenerTestLink = "http://test/" + name });
            Assert.True(id > 0);
            Question q1 = QuestionsTests.NewQuestion(name + "A", 8, 2, "Yes", "No");
            Question q2 = QuestionsTests.NewQuestion(name + "B", 1, 2);
            // The XML lists q2 before q1 but gives q1 Sequence 1, so reading it back shows whether
            // Sequence or position decides the order.
            var xml = manager.PreScreenerXMLSave(new PreScreener { PreScreenerID = id, MarketID = 1, ModifiedBy = "3",
                PrescreenerXML = "<PreScreener><Question QuestionId=\"" + q2.ID + "\" Sequence=\"2\" /><Question QuestionId=\"" + q1.ID + "\" Sequence=\"1\" Mandatory=\"1\" /></PreScreener>" });
            // The save reports success in Key and a message in Value.
            Assert.True(xml.Key);
            Assert.Equal("Prescreener questionnaire saved", xml.Value);
            // Saving with the id set updates that row and returns the same id; only the live link
            // and ModifiedBy are set, yet the reads below expect the name and questionnaire to
            // remain, so fields left unset are not overwritten.
            Assert.Equal(id, manager.PreScreenerSave(new PreScreener { PreScreenerID = id, PreScreenerLiveLink = "http://live/" + name, ModifiedBy = "3" }));

            PreScreener found = manager.PreScreenerGetByPreScreenerId(id, true);
            Assert.Equal(name, found.PreScreenerName);
            Assert.Equal("http://live/" + name, found.PreScreenerLiveLink);
            Assert.Contains(q1.ID.ToString(), found.PrescreenerXML);
            Assert.Equal(id, manager.PreScreenerGetByName(name).Single().PreScreenerID);
            Assert.Contains(manager.PreScreenerGet(), p => p.PreScreenerID == id);
            Assert.Equal(id, manager.PreScreenerGetByProjectId(project).Single().PreScreenerID);
            Assert.Equal(id, manager.GetActivePreScreenerByProjectId(project).Single().PreScreenerID);

            List<XQuestion> questions = new XQuestionManager().QuestionGetByPrescreen(id, 1);
            // Order follows Sequence: q1 (Sequence 1) comes before q2 (Sequence 2).
            Assert.Equal(new[] { q1.ID, q2.ID }, questions.Select(q => q.ID));
            // The first question's choices come back in the order they were saved.
            Assert.Equal(new[] { "Yes", "No" }, questions[0].AnswerChoice.Select(a => a.AnswerChoiceText));

            // A clone names its source in ClonedPreScreenerID and is saved inactive.
            int clone = manager.PreScreenerSave(new PreScreener { PreScreenerName = name + " copy", ProjectID = project, IsCloned = true, ClonedPreScreenerID = id, IsActive = false });
            // The clone gets its own copy of both questions of the source.
            Assert.Equal(2, new XQuestionManager().QuestionGetByPrescreen(clone, 1).Count);
            // The clone is inactive, so it is left out of the active list and only the source
            // remains.
            Assert.Equal(new[] { id }, manager.GetActivePreScreenerByProjectId(project).Select(p => p.PreScreenerID));

            // A panelist's pass: the test record, the status with start and end, the answers.
            int sample = Sample(project, id);
            string uid = Unique("U");
            // Records a panelist's test pass of the prescreener for the sample, together with the
            // survey URL; later calls look the pass up by its unique id.
            Assert.True(manager.SavePreScreenerTestingStatus(panelist, uid, project, sample, 1, "http://survey/" + uid) > 0);
            PreScreenerPanelistSurveySample taking = manager.GetPreScreenerByPanelistUniqueId(uid);
            Assert.Equal(id, taking.ID);
            Assert.Equal("http://survey/" + uid, taking.SurveyURL);
            Assert.True(manager.UpdatePreScreenerStatusInPanelistSurvey(2, uid, true) > 0);
            Assert.True(manager.UpdatePreScreenerStatusInPanelistSurvey(3, uid, false) > 0);
            // An unknown unique id changes nothing and returns 0.
            Assert.Equal(0, manager.UpdatePreScreenerStatusInPanelistSurvey(3, uid + "x", false));
            // Passing the unique id still yields the same questionnaire XML as the plain lookup.
            Assert.Equal(found.PrescreenerXML, manager.PreScreenerGetByPreScreenerId(id, true, uid).PrescreenerXML);

            var data = new PreScreenerPanelistDataManager();
            // Builds one answer to q2 for this pass; the two saves below differ only in the answer
            // text.
            Func<string, PreScreenerPanelistData> answer = a => new PreScreenerPanelistData { PreScreenerId = id, PanelistUniqueId = uid, PanelistId = panelist, ProjectId = project, QuestionId = q2.ID, Answer = a };
            Assert.Equal(1, data.PreScreenerPanelistSave(new List<PreScreenerPanelistData> { answer("first") }, id, uid));
            // A second save for the same prescreener and unique id replaces the earlier answer
            // instead of adding to it, so one row holding "second" remains.
            Assert.Equal(1, data.PreScreenerPanelistSave(new List<PreScreenerPanelistData> { answer("second") }, id, uid));
            var saved = data.PreScreenerPanelistGet(Filter("PanelistUniqueId", uid));
            Assert.Equal("second", saved.Single().Answer);

            // An external sample: its respondent's survey link comes with the sample.
            int external = Sample(project, id, true);
            string extUid = Unique("E");
            // Panelist id 0 is used because an external respondent has only the unique id.
            manager.SavePreScreenerTestingStatus(0, extUid, project, external, 1, "http://ext/" + extUid);
            // The lookup goes by the external sample and the respondent's unique id, and it
            // returns the URL given when the testing status was saved.
            PreScreenerPanelistSurveySample ext = manager.GetPreScreenerByExternalSampleId(external, extUid);
            Assert.True(ext.IsExternalSample);
            Assert.Equal("http://ext/" + extUid, ext.SurveyURL);
            Assert.Equal(extUid, ext.PanelistUniqueId);
        }

        [Fact]
        public void BucketsAndThePanelistsInThem()
        {
            string name = Unique("Bucket");
            var buckets = new BucketsManager();
            // One BucketSave call saves both buckets, each with a criteria expression, a priority
            // and the included flag.
            Assert.True(buckets.BucketSave(new Buckets { BucketTableList = new List<BucketTable> {
                new BucketTable { BucketName = name + "A", Criteria = "Age > 30", IsIncluded = true, IsActive = true, Priority = 1 },
                new BucketTable { BucketName = name + "B", Criteria = "Age <= 30", IsIncluded = true, IsActive = true, Priority = 2 } } }));
            Buckets a = buckets.BucketsAllGet(Filter("BucketName", name + "A")).Single();
            Buckets b = buckets.BucketsGet().Single(x => x.BucketName == name + "B");
            // Buckets saved through BucketSave are expected in bucket group 1.
            Assert.Contains(buckets.BucketsGetbyBucketGroupID(1), x => x.ID == a.ID);

            // BucketNewSave instead puts the bucket in a group of its own.
            Assert.True(buckets.BucketNewSave(new Buckets { BucketTableList = new List<BucketTable> { new BucketTable { BucketName = name + "C", IsActive = true, Priority = 3 } } }));
            // Takes the last group row as the one just made, which depends on BucketGroupGet
            // returning groups in the order they were created.
            DataRow group = buckets.BucketGroupGet().Rows.Cast<DataRow>().Last();
            Assert.Equal(name + "C", buckets.BucketsGetbyBucketGroupID(Convert.ToInt32(group["ID"])).Single().BucketName);

            var panelists = new PanelistBucketManager();
            int[] ids = NewPanelists(3);
            int p1 = ids[0], p2 = ids[1], p3 = ids[2];
            // All three panelists start in bucket A.
            foreach (var pair in new[] { Tuple.Create(p1, a.ID), Tuple.Create(p2, a.ID), Tuple.Create(p3, a.ID) })
                Assert.True(panelists.PanelistBucketSave(new PanelistBucket { BucketId = (byte)pair.Item2, PanelistId = pair.Item1, PanelistIdArr = new[] { pair.Item1 } }).ID > 0);
            // Saving p3 with bucket B moves it there, and the result carries the new bucket's
            // name.
            PanelistBucket moved = panelists.PanelistBucketSave(new PanelistBucket { BucketId = (byte)b.ID, PanelistId = p3 });
            Assert.Equal(name + "B", moved.BucketName);
            // After the move, bucket A holds two of the three panelists: p1 and p2.
            Assert.Equal(2, panelists.PanelistBucketGet(Filter("BucketId", a.ID)).Count(x => ids.Contains(x.PanelistId)));
            Assert.Contains(panelists.PanelistBucketGet(), x => x.PanelistId == p3);

            // Given the ids, the result holds one entry per bucket with that bucket's panelists
            // gathered in PanelistIdArr: A has p1 and p2, B has p3.
            List<PanelistBucket> grouped = panelists.PanelistBucketGet(new[] { p1, p2, p3, 0 });
            Assert.Equal(new[] { p1, p2 }, grouped.Single(x => x.BucketId == a.ID).PanelistIdArr);
            Assert.Equal(new[] { p3 }, grouped.Single(x => x.BucketId == b.ID).PanelistIdArr);
        }

        [Fact]
        public void SelectionCriteriaAndTheQuotaMonitor()
        {
            Project project = NewProject(status: 1); // not live: the routing of live samples leaves its opaque expressions alone
            // The project helper makes one sample, and the criteria are attached to it.
            int sample = project.ProjectSample[0].ID;
            var criteria = new SelectionCriteriaManager();
            // The first save for the sample creates the criteria row and returns it with its id.
            SelectionCriteria saved = criteria.SelectionCriteriaSave(new SelectionCriteria { SampleId = sample, CombinedFinalExpression = "(Element 1)" });
            Assert.True(saved.ID > 0);
            // A second save for the same sample overwrites that row's expression instead of adding
            // a row.
            criteria.SelectionCriteriaSave(new SelectionCriteria { SampleId = sample, CombinedFinalExpression = "(Element 1) AND (Element 2)" });
            // This read takes the parameter name with '@'; the Get call below takes it without.
            var bySample = Filter("@SampleId", sample);
            Assert.Equal("(Element 1) AND (Element 2)", criteria.SelectionCriteriaGet(bySample).Single().CombinedFinalExpression);
            // The id matches the first save, so the second save updated the row in place.
            Assert.Equal(saved.ID, new SelectionCriteriaManager().Get(Filter("SampleId", sample)).Single().ID);
            Assert.Contains(criteria.SelectionCriteriaGet(), c => c.ID == saved.ID);

            var others = new SelectionCriteriaOthersManager();
            // These criteria are saved with a type: type 1 here, type 2 below.
            SelectionCriteriaOthers other = others.SelectionCriteriaOthersSave(new SelectionCriteriaOthers { SampleId = sample, ProjectId = project.ID, CriteriaType = 1, CombinedFinalExpression = "(Element 3)" });
            Assert.True(other.ID > 0);
            string quotaName = Unique("Quota");
            // Saves the type-2 criteria together with a uniquely named quota monitor and returns
            // the criteria id, which is newer than the type-1 row.
            int withMonitor = others.SelectionCriteriaOthersSaveWithQuotaMonitor(new SelectionCriteriaOthers { SampleId = sample, ProjectId = project.ID, CriteriaType = 2, CombinedFinalExpression = "(Element 4)" }, new ProjectQuotaMonitor { Name = quotaName });
            Assert.True(withMonitor > other.ID);
            // With ID set, the call updates the expression to Element 5 and returns the same id.
            Assert.Equal(withMonitor, others.SelectionCriteriaOthersSaveWithQuotaMonitor(new SelectionCriteriaOthers { ID = withMonitor, SampleId = sample, ProjectId = project.ID, CriteriaType = 2, CombinedFinalExpression = "(Element 5)" }, new ProjectQuotaMonitor { Name = quotaName }));
            List<SelectionCriteriaOthers> list = others.SelectionCriteriaOthersGet(Filter("SampleId", sample));
            // The sample has two rows, type 1 then type 2, and the second holds the updated
            // expression.
            Assert.Equal(new[] { "(Element 3)", "(Element 5)" }, list.Select(o => o.CombinedFinalExpression));
            Assert.Contains(others.SelectionCriteriaGet(), o => o.ID == withMonitor);
            // Counts monitors by their unique name, so a second monitor row added by the update
            // would show here.
            DataTable monitors = new SqlHelper().GetDataTable(new SqlCommand("SELECT COUNT(*) FROM ProjectQuotaMonitor WHERE Name = '" + quotaName + "'"));
            Assert.Equal(1, Convert.ToInt32(monitors.Rows[0][0]));
        }

        [Fact]
        public void QuotasSplitASamplingOutputByTheirPercentages()
        {
            // A fresh project with a sample that has no prescreener.
            int project = NewProject().ID, sample = Sample(project);
            var manager = new SelectionCriteriaQuotaDistributionManager();
            var quotas = new DataTable();
            // Builds the table the quota save takes: text for the answer text, decimal for the
            // percentage, int for everything else.
            foreach (var c in new[] { "SampleID", "QuestionID", "AnswerChoiceID", "AnswerChoiceText", "Quota", "Counts" })
                quotas.Columns.Add(c, c == "AnswerChoiceText" ? typeof(string) : c == "Quota" ? typeof(decimal) : typeof(int));
            // Question 11 is split by answer ids 101 and 102, at 60% and 40%.
            quotas.Rows.Add(sample, 11, 101, null, 60m, 10);
            quotas.Rows.Add(sample, 11, 102, null, 40m, 10);
            // Question 12 is matched by answer text, with answer id 0.
            quotas.Rows.Add(sample, 12, 0, "London", 50m, 4);
            Assert.True(manager.SelectionCriteriaQuotaDistributionSave(quotas));
            List<SelectionCriteriaQuotaDistribution> read = manager.GetSelectionQuota(sample);
            // Quotas come back in the order they were saved.
            Assert.Equal(new[] { 60m, 40m, 50m }, read.Select(q => q.Quota));

            // 10 wanted: 60% from answer 101, 40% from 102; London (50%) has only 4 of the 5 it would take.
            var output = new List<QueryOutput>
            {
                new QueryOutput { QuestionId = 11, AnswerId = 101, PanelistIds = Enumerable.Range(1, 10).ToList() },
                new QueryOutput { QuestionId = 11, AnswerId = 102, PanelistIds = Enumerable.Range(11, 10).ToList() },
                new QueryOutput { QuestionId = 12, AnswerText = "London", PanelistIds = Enumerable.Range(21, 4).ToList() },
            };
            // The pool holds every panelist id the output uses, 1 to 24.
            var pool = Enumerable.Range(1, 24).Select(i => new SamplingPanelists { PanelistId = i }).ToList();
            // Asks for 10 panelists across the three outputs.
            List<QueryOutput> split = manager.GenerateOutPutList(read, output, 10, pool, new List<ExpressionOutput>(), new DataTable(), sample);
            // 10 × 60% = 6, so the first six of ids 1–10 are taken, in order.
            Assert.Equal(Enumerable.Range(1, 6), split[0].PanelistQuotaIds);
            // 10 × 40% = 4, so the first four of ids 11–20 are taken.
            Assert.Equal(Enumerable.Range(11, 4), split[1].PanelistQuotaIds);
            // Each output carries its quota as a whole percentage.
            Assert.Equal(new[] { 60, 40, 50 }, split.Select(o => o.QuotaPersent));
            // London would need 10 × 50% = 5 but has only 4, and its all-ids list is expected to
            // stay null.
            Assert.Null(split[2].AllPanelistQuotaIds);

            // Nested quotas: '#'-joined question and answer ids.
            var nested = new DataTable();
            // In the nested table, question and answer ids are '#'-joined strings, and QlevelCount
            // is 2 here for the two joined questions.
            foreach (var c in new[] { "SampleID", "QuestionID", "Criteria", "AnswerChoiceID", "Options", "Quota", "AnswerChoiceText", "QlevelCount", "IsOpenEnded" })
                nested.Columns.Add(c, c == "SampleID" || c == "QlevelCount" ? typeof(int) : c == "Quota" ? typeof(decimal) : c == "IsOpenEnded" ? typeof(bool) : typeof(string));
            // Combines answer 102 of question 11 with answer 0 of question 12, at 20%.
            nested.Rows.Add(sample, "11#12", "Q11 and Q12", "102#0", "", 20m, "0", 2, false);
            Assert.True(manager.SelectionCriteriaNestedQuotaDistributionSave(nested));
            var nestedQuotas = manager.GetSelectionNestedQuotaList(sample);
            Assert.Equal("11#12", nestedQuotas.Single().QuestionID);
            // The raw table form of the same read also has just the one row.
            Assert.Single(manager.GetSelectionNestedQuota(sample).Rows);
            List<QueryOutput> nestedSplit = manager.GenerateOutPutListNested(nestedQuotas, output, 10, pool, new List<ExpressionOutput>(), new DataTable(), sample);
            // 20% of 10 is 2, taken from the second output (answer 102, ids 11–20): 11 and 12.
            Assert.Equal(new[] { 11, 12 }, nestedSplit[1].PanelistQuotaIds);

            // Samples included from other projects are the project's de-dupe projects.
            Project earlier = NewProject();
            int other = earlier.ID, otherSample = earlier.ProjectSample[0].ID;
            // The other project's sample id is passed as text.
            Assert.True(manager.IncludeSampleSave(sample, otherSample.ToString()));
            // Including that sample makes its project this project's single de-dupe project,
            // carrying just that sample.
            Project dedupe = manager.GetDeDupeProjectByProjectId(project).Single();
            Assert.Equal(other, dedupe.ID);
            Assert.Equal(otherSample, dedupe.ProjectSample.Single().ID);
        }
    }
}
