/*
 * Checks how selection criteria pick panelists by their profile answers. Crit builds rows through
 * the managers: questions with answer choices, panelists registered in a market and optionally a
 * campaign, project samples, criteria, and hybrid questions made of QueryOutput elements. Each
 * test asks a manager which panelists each element or expression takes, then keeps only its own
 * panelists through Of, because the panel is shared. Without a sample a lookup spans markets, a
 * sample limits it to its market, and a campaign, communique, send-out or session flag narrows it
 * further. Type 3 holds numbers, 4 dates, 1 text, and 6 and 7 choice ids, with several answers
 * allowed to a type-7 question.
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
    /// <summary>Rows the criteria tests make, through the managers.</summary>
    static class Crit
    {
        /// <summary>
        /// Returns the first category whose trimmed name equals the argument; First throws when
        /// none does, so the named category must already exist.
        /// </summary>
        internal static int Category(string name)
        {
            return new QuestionCategoryManager().QuestionCategoryGet().First(c => c.CategoryName.Trim() == name).ID;
        }

        /// <summary>
        /// Read again on every use; every question made by Question goes in this category, and
        /// Element falls back to it.
        /// </summary>
        internal static int Profile { get { return Category("Demographics"); } }

        /// <summary>A question of the type with its answer choices, read back with them.</summary>
        internal static Question Question(int typeId, params string[] choices) =>
            new QuestionManager().QuestionGet(Filter("ID", NewQuestion(Unique("crit"), typeId, (byte)Profile, choices))).Single();

        /// <summary>
        /// Single throws unless exactly one choice has that text, so the choice texts of a question
        /// must differ.
        /// </summary>
        internal static int Choice(this Question question, string text) { return question.AnswerChoice.Single(a => a.AnswerChoiceText == text).ID; }

        /// <summary>A panelist registered in the market (and campaign) with their profile answers.</summary>
        internal static int Panelist(int marketId, params (int QuestionId, string Answer)[] answers)
        {
            // Uses campaign 0, gender Male and a fixed birth date, so these panelists differ only
            // in market and answers.
            return Panelist(marketId, 0, "Male", "1990-01-01", answers);
        }

        internal static int Panelist(int marketId, int campaignId, string gender, string birth, params (int QuestionId, string Answer)[] answers)
        {
            return Register(marketId, campaignId, gender, birth, answers).PanelistId;
        }

        /// <summary>The registration of a panelist: their id and the id of their link to the campaign.</summary>
        internal static (int PanelistId, int PanelistCampaignId) Register(int marketId, int campaignId, string gender, string birth, params (int QuestionId, string Answer)[] answers)
        {
            // Each answer becomes a PanelistProfilingData row with its question id cast to short,
            // so question ids must fit that range. The remaining arguments are name/value pairs of
            // the registration.
            var ids = TestData.Register(answers.Select(a => new PanelistProfilingData { QuestionId = (short)a.QuestionId, Answer = a.Answer }).ToArray(),
                "Email", Unique("p") + "@crit.test", "Gender", gender, "DateOfBirth", birth, "MarketId", marketId, "CampaignId", campaignId);
            // A positive panelist id shows the registration worked; the tuple also carries the
            // panelist's campaign link id, which the send-out part of the reminder test needs.
            Assert.True(ids.Item1 > 0);
            return ids;
        }

        /// <summary>A campaign of the market of its own for one test (registration links panelists to it).</summary>
        internal static int Campaign(int marketId) { return NewCampaign(Unique("crit"), marketId, 5); }

        /// <summary>A criteria element as the criteria pages hand it to the managers.</summary>
        internal static QueryOutput Element(int questionId, string op, string answerText, int answerId = 0, int? typeId = null, int? categoryId = null, string categoryText = "Demographics")
        {
            // A null categoryId falls back to Profile; the category travels as a string id next to
            // its display text.
            return new QueryOutput
            {
                QuestionId = questionId, OperatorText = op, AnswerText = answerText, AnswerId = answerId, QuestionTypeID = typeId,
                Questioncategory = (categoryId ?? Profile).ToString(), QuestioncategoryText = categoryText
            };
        }

        /// <summary>A sample of a new project in the market; a live project when asked.</summary>
        internal static ProjectSample Sample(int marketId, bool live = false)
        {
            string name = Unique("crit-project");
            // StatusID 2 makes the project live, which GetSampleforPanelist looks for; otherwise
            // the project is 1.
            int projectId = new ProjectManager().ProjectsAdd(new Project { ProjectName = name, MarketId = marketId, StatusID = live ? 2 : 1, IsActive = true, CreatedBy = 1 });
            Assert.True(projectId > 0);
            ProjectSample sample = new ProjectSample { ProjectId = projectId, SampleName = name + "-S", SampleSize = 10, NumberNeeded = 5, MarketId = (byte)marketId, IsActive = true, CreatedBy = 1 };
            // The save returns the new sample id, which is written onto the sample before it is
            // returned.
            sample.ID = new ProjectSampleManager().ProjectSampleSave(sample);
            Assert.True(sample.ID > 0);
            return sample;
        }

        /// <summary>The sample's selection criteria: its combined expression and its elements.</summary>
        internal static int Criteria(int sampleId, string combined, params QueryOutput[] elements)
        {
            // The criteria row is saved first because its id is what the elements are saved under;
            // they are read back in the order given here.
            int id = new SelectionCriteriaManager().SelectionCriteriaSave(new SelectionCriteria { SampleId = sampleId, CombinedFinalExpression = combined }).ID;
            Assert.True(id > 0);
            Assert.True(new SelectionCriteriaExpressionElementManager().SelectionCriteriaExpressionElementSave(elements.ToList(), id));
            return id;
        }

        internal static HybrideQuestion Hybrid(string expressionIdText, params QueryOutput[] elements)
        {
            // The same expression text fills both ExpressionText and ExpressionIdText; the save
            // returns the hybrid with its new id.
            HybrideQuestion hybrid = new HybrideQuestionManager().HybrideQuestionSave(new HybrideQuestion
            {
                HybrideQuestionName = Unique("hybrid"), ExpressionText = expressionIdText, ExpressionIdText = expressionIdText, IsActive = true
            });
            Assert.True(hybrid.ID > 0);
            Assert.True(new HybrideCriteriaExpressionElementsManager().HybrideCriteriaExpressionElementsSave(elements.ToList(), hybrid.ID));
            return hybrid;
        }

        /// <summary>The ids among <paramref name="ours"/>, sorted: the panel holds other tests' panelists too.</summary>
        internal static int[] Of(this IEnumerable<int> ids, params int[] ours) { return ids.Where(ours.Contains).Distinct().OrderBy(i => i).ToArray(); }

        /// <summary>
        /// Sorts the expected ids so they compare with the sorted output of Of.
        /// </summary>
        internal static int[] Sorted(params int[] ids) { return ids.OrderBy(i => i).ToArray(); }
    }

    public class CriteriaTests
    {
        [Fact]
        public void SampleCriteriaAreSavedReadBackAndResolvedPerScope()
        {
            // Type 3 takes a number; type 7 takes choice ids, several per panelist, so p1 below
            // answers both Dog and Cat.
            Question kids = Crit.Question(3), pets = Crit.Question(7, "Dog", "Cat", "Fish");
            int market = NewMarket().ID, campaign = Crit.Campaign(market);
            // Only p1 is linked to the campaign. p3 sits in market + 1000, which sample-scoped
            // lookups leave out.
            int p1 = Crit.Panelist(market, campaign, "Male", "1990-01-01", (kids.ID, "2"), (pets.ID, pets.Choice("Dog").ToString()), (pets.ID, pets.Choice("Cat").ToString()));
            int p2 = Crit.Panelist(market, (kids.ID, "0"), (pets.ID, pets.Choice("Cat").ToString()));
            int p3 = Crit.Panelist(market + 1000, (kids.ID, "3"), (pets.ID, pets.Choice("Dog").ToString()));
            int p4 = Crit.Panelist(market, (kids.ID, "4"), (pets.ID, pets.Choice("Fish").ToString()));
            int[] all = { p1, p2, p3, p4 };
            ProjectSample sample = Crit.Sample(market);
            // Each element is written as Q followed by the question id, then the operator, then A$
            // followed by the answer: the number for kids and the choice id for pets.
            string combined = "(Q" + kids.ID + " > A$1) AND (Q" + pets.ID + " in list A$" + pets.Choice("Dog") + " OR Q" + pets.ID + " in list A$" + pets.Choice("Cat") + ")";
            Crit.Criteria(sample.ID, combined,
                Crit.Element(kids.ID, ">", "1", typeId: 3),
                Crit.Element(pets.ID, "in list", "Dog", pets.Choice("Dog"), 7),
                Crit.Element(pets.ID, "in list", "Cat", pets.Choice("Cat"), 7));

            var manager = new SelectionCriteriaExpressionElementManager();
            // With the sample id, elements are resolved in the sample's market. Kids > 1 takes p1
            // (2) and p4 (4) but not p2 (0) or p3 (other market); Dog takes p1; Cat takes p1 and
            // p2.
            List<QueryOutput> inSample = manager.SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), sample.ID);
            Assert.Equal(3, inSample.Count);
            Assert.Equal(new[] { kids.QuestionText, pets.QuestionText, pets.QuestionText }, inSample.Select(o => o.QuestionText));
            Assert.Equal(new[] { "1", "Dog", "Cat" }, inSample.Select(o => o.AnswerText));
            // A number element carries AnswerId 0; a choice element carries the choice id.
            Assert.Equal(new[] { 0, pets.Choice("Dog"), pets.Choice("Cat") }, inSample.Select(o => o.AnswerId));
            Assert.All(inSample, o => Assert.Equal("Demographics", o.QuestioncategoryText));
            Assert.Equal(Crit.Sorted(p1, p4), inSample[0].PanelistIds.Of(all));
            Assert.Equal(new[] { p1 }, inSample[1].PanelistIds.Of(all));
            Assert.Equal(Crit.Sorted(p1, p2), inSample[2].PanelistIds.Of(all));

            // The whole panel, the sample within a campaign, and the market of routing.
            Assert.Equal(Crit.Sorted(p1, p3, p4), manager.SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID))[0].PanelistIds.Of(all));
            // Adding the campaign leaves only p1, the one panelist linked to it.
            Assert.Equal(new[] { p1 }, manager.SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), sample.ID, campaign)[0].PanelistIds.Of(all));
            // Routing resolves in the market given instead, here p3's, where p3 has 3 kids and a
            // Dog.
            List<QueryOutput> routed = manager.RoutingSelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), market + 1000);
            Assert.Equal(new[] { p3 }, routed[0].PanelistIds.Of(all));
            Assert.Equal(new[] { p3 }, routed[1].PanelistIds.Of(all));

            // Saving again replaces the elements.
            int criteriaId = new SelectionCriteriaManager().SelectionCriteriaGet(Filter("SampleId", sample.ID)).Single().ID;
            // Saving a new list under the same criteria id replaces the three old elements; kids =
            // 0 then takes p2 alone.
            Assert.True(manager.SelectionCriteriaExpressionElementSave(new List<QueryOutput> { Crit.Element(kids.ID, "=", "0", typeId: 3) }, criteriaId));
            List<QueryOutput> replaced = manager.SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), sample.ID);
            Assert.Equal(new[] { p2 }, replaced.Single().PanelistIds.Of(all));
        }

        [Fact]
        public void EachOperatorKindPicksExactlyTheMatchingPanelists()
        {
            // Dates are written day/month/year.
            Question number = Crit.Question(3), date = Crit.Question(4), text = Crit.Question(1), choice = Crit.Question(7, "A", "B", "C");
            string a = choice.Choice("A").ToString(), b = choice.Choice("B").ToString(), c = choice.Choice("C").ToString();
            int market = NewMarket().ID;
            int pa = Crit.Panelist(market, (number.ID, "5"), (date.ID, "15/03/2020"), (text.ID, "Blue car"), (choice.ID, a), (choice.ID, b));
            int pb = Crit.Panelist(market, (number.ID, "10"), (date.ID, "01/01/2019"), (text.ID, "Red bike"), (choice.ID, b));
            int pc = Crit.Panelist(market, (number.ID, "20"), (date.ID, "30/06/2021"), (text.ID, "blue van"), (choice.ID, c));
            // pd answers nothing, which separates "Is not filled" from the negative operators.
            int pd = Crit.Panelist(market);
            int[] all = { pa, pb, pc, pd };
            var manager = new PanelistProfilingDataManager();
            // Runs one element against the whole panel in the profile category, keeping this
            // test's panelists, sorted.
            Func<Question, string, string, int[]> pick = (q, op, answer) => manager.PanelistByCriteriaGet(q.ID, answer, op, Crit.Profile.ToString(), "Demographics").Of(all);

            Assert.Equal(new[] { pb }, pick(number, "=", "10"));
            // A negative operator still needs an answer: pd, with none, is not in "!= 10".
            Assert.Equal(Crit.Sorted(pa, pc), pick(number, "!=", "10"));
            // ">" and "<" are strict: 5 is not > 5 and 10 is not < 10.
            Assert.Equal(Crit.Sorted(pb, pc), pick(number, ">", "5"));
            Assert.Equal(new[] { pa }, pick(number, "<", "10"));
            // Between takes "low-high" and includes both ends, so 5 and 10 match and 20 doesn't.
            Assert.Equal(Crit.Sorted(pa, pb), pick(number, "Between", "5-10"));
            Assert.Equal(new[] { pc }, pick(number, "Not Between", "5-10"));
            // "in list" with a single value behaves like "=".
            Assert.Equal(new[] { pc }, pick(number, "in list", "20"));

            Assert.Equal(new[] { pb }, pick(date, "=", "01/01/2019"));
            // The strings are compared as dates, with the year first, not as text.
            Assert.Equal(Crit.Sorted(pa, pc), pick(date, "After", "01/01/2020"));
            Assert.Equal(new[] { pb }, pick(date, "Before", "01/01/2020"));
            // pb's date is the first day of the range, so Between includes its start.
            Assert.Equal(Crit.Sorted(pa, pb), pick(date, "Between", "01/01/2019-31/12/2020"));

            Assert.Equal(new[] { pb }, pick(text, "=", "Red bike"));
            Assert.Equal(Crit.Sorted(pa, pc), pick(text, "!=", "Red bike"));
            // Contains ignores case: "Blue car" and "blue van" both match "blue".
            Assert.Equal(Crit.Sorted(pa, pc), pick(text, "Contains", "blue"));
            Assert.Equal(new[] { pb }, pick(text, "Doesn't contains", "blue"));
            // These two take an empty answer; "Is not filled" finds only pd, who never answered.
            Assert.Equal(Crit.Sorted(pa, pb, pc), pick(text, "Is filled", ""));
            Assert.Equal(new[] { pd }, pick(text, "Is not filled", ""));

            // On a multi-choice question "=" matches any one of the answers, so pa, holding A and
            // B, matches B.
            Assert.Equal(Crit.Sorted(pa, pb), pick(choice, "=", b));
            // "!=" drops anyone holding B among their answers, so pa is out; pd, with no answer,
            // isn't included either.
            Assert.Equal(new[] { pc }, pick(choice, "!=", b));
            Assert.Equal(new[] { pa }, pick(choice, "in list", a));
            Assert.Equal(Crit.Sorted(pb, pc), pick(choice, "not in list", a));
            // Several choices go as a quoted, comma-separated list; excluding both A and B leaves
            // only pc.
            Assert.Equal(new[] { pc }, pick(choice, "not in list", "'" + a + "','" + b + "'"));
        }

        [Fact]
        public void FinalExpressionCombinesElementSetsAsWritten()
        {
            Question q1 = Crit.Question(3), q2 = Crit.Question(3), q3 = Crit.Question(3);
            int market = NewMarket().ID;
            // Element 1: q1 > 0, element 2: q2 > 0, element 3: q3 > 0.
            int p1 = Crit.Panelist(market, (q1.ID, "1"), (q2.ID, "1"), (q3.ID, "0"));
            int p2 = Crit.Panelist(market, (q1.ID, "1"), (q2.ID, "0"), (q3.ID, "1"));
            int p3 = Crit.Panelist(market, (q1.ID, "0"), (q2.ID, "0"), (q3.ID, "1"));
            int p4 = Crit.Panelist(market, (q1.ID, "1"), (q2.ID, "0"), (q3.ID, "0"));
            // p1 meets elements 1 and 2, p2 meets 1 and 3, p3 meets only 3, and p4 meets only 1.
            int[] all = { p1, p2, p3, p4 };
            string e1 = "(Q" + q1.ID + " > A$0)", e2 = "(Q" + q2.ID + " > A$0)", e3 = "(Q" + q3.ID + " > A$0)";
            ProjectSample sample = Crit.Sample(market);
            Crit.Criteria(sample.ID, e1 + " AND (" + e2 + " OR " + e3 + ")",
                Crit.Element(q1.ID, ">", "0", typeId: 3), Crit.Element(q2.ID, ">", "0", typeId: 3), Crit.Element(q3.ID, ">", "0", typeId: 3));

            var manager = new PanelistProfilingDataManager();
            List<QueryOutput> outputs = new SelectionCriteriaExpressionElementManager().SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), sample.ID);
            // BindExpressionTable numbers the elements 1, 2, 3 in the order they were read.
            List<ExpressionOutput> elements = manager.BindExpressionTable(outputs);
            Assert.Equal(new[] { 1, 2, 3 }, elements.Select(e => e.ElementId));
            // GenerateFinalExpression rewrites each (Q… A$…) group as "Element n" and keeps AND,
            // OR and the brackets.
            string andOr = manager.GenerateFinalExpression(new SelectionCriteriaManager().SelectionCriteriaGet(Filter("SampleId", sample.ID)).Single().CombinedFinalExpression);
            Assert.Equal("Element 1 AND (Element 2 OR Element 3)", andOr);
            // ValidateFinalExpression evaluates the Element form over the sets. 1 AND (2 OR 3)
            // takes p1 (1, 2) and p2 (1, 3); p3 lacks 1, and p4 has neither 2 nor 3.
            Assert.Equal(Crit.Sorted(p1, p2), manager.ValidateFinalExpression(andOr, elements).Of(all));
            string orAnd = manager.GenerateFinalExpression("(" + e1 + " AND " + e2 + ") OR " + e3);
            // (1 AND 2) OR 3 takes p1 through the AND, and p2 and p3 through 3; p4 has only 1.
            Assert.Equal(Crit.Sorted(p1, p2, p3), manager.ValidateFinalExpression(orAnd, elements).Of(all));
            // NOT subtracts: 1 minus 2 minus 3 leaves p4, because p1 holds 2 and p2 holds 3.
            Assert.Equal(new[] { p4 }, manager.ValidateFinalExpression(manager.GenerateFinalExpression(e1 + " NOT " + e2 + " NOT " + e3), elements).Of(all));
            // A single element on its own gives its whole set.
            Assert.Equal(Crit.Sorted(p1, p2, p4), manager.ValidateFinalExpression(manager.GenerateFinalExpression(e1), elements).Of(all));
        }

        [Fact]
        public void LiveSampleForAPanelistIsTheFirstWhoseCriteriaTakeThem()
        {
            Question q = Crit.Question(3);
            int market = NewMarket().ID;
            int taken = Crit.Panelist(market, (q.ID, "7")), left = Crit.Panelist(market, (q.ID, "1"));
            // entry is a non-live sample that only serves to invite both panelists and so give
            // them unique ids.
            ProjectSample entry = Crit.Sample(market);
            Assert.True(new ProjectSampleManager().PanelistSurveyPanelistSave(new[] { taken, left }, entry.ProjectId, entry.ID, 0, "http://client.test/?id=<#uniqueid#>", "http://portal.test/ID=<#uniqueid#>", ""));
            DataTable invited = new ProjectSampleManager().SampleReminderPanelistGet(entry.ID);
            // Maps a panelist to the UniqueID of their invitation, as read from the reminder
            // query.
            Func<int, string> uniqueId = p => invited.Select().Single(r => Convert.ToInt32(r["PanelistID"]) == p)["UniqueID"].ToString();

            // Both samples are live; high needs more than 10, low more than 5.
            ProjectSample high = Crit.Sample(market, live: true), low = Crit.Sample(market, live: true);
            Crit.Criteria(high.ID, "(Q" + q.ID + " > A$10)", Crit.Element(q.ID, ">", "10", typeId: 3));
            Crit.Criteria(low.ID, "(Q" + q.ID + " > A$5)", Crit.Element(q.ID, ">", "5", typeId: 3));

            var manager = new SelectionCriteriaExpressionElementManager();
            // The answer is sample id, underscore, panelist id. taken's 7 fails high's > 10 and
            // passes low's > 5.
            Assert.Equal(low.ID + "_" + taken, manager.GetSampleforPanelist(uniqueId(taken)));
            // When no live sample takes the panelist, the sample part is 0; left's 1 passes
            // neither.
            Assert.Equal("0_" + left, manager.GetSampleforPanelist(uniqueId(left)));
            // The others-criteria manager answers the same for the same panelist.
            Assert.Equal(low.ID + "_" + taken, new SelectionCriteriaOthersExpressionElementManager().GetSampleforPanelist(uniqueId(taken)));

            // The database-side form: the samples that routing saved the panelist for.
            Assert.Equal("", manager.GetRoutingSampleIdforPanelist(uniqueId(taken)));
            // Before routing saves the panelist the lookup returns an empty string; afterwards it
            // returns low's id.
            Assert.True(new ProjectSampleManager().SavePanelistIdsforRouting(low.ID, new List<SamplingPanelists> { new SamplingPanelists { PanelistId = taken } }));
            Assert.Equal(low.ID.ToString(), manager.GetRoutingSampleIdforPanelist(uniqueId(taken)));
        }

        [Fact]
        public void OthersCriteriaAndExternalSampleDefaultsAreSavedAndResolved()
        {
            Question q = Crit.Question(6, "Yes", "No");
            int market = NewMarket().ID;
            // One panelist answers Yes and the other No; only yes meets the others criteria.
            int yes = Crit.Panelist(market, (q.ID, q.Choice("Yes").ToString())), no = Crit.Panelist(market, (q.ID, q.Choice("No").ToString()));
            ProjectSample sample = Crit.Sample(market);
            SelectionCriteriaOthers others = new SelectionCriteriaOthersManager().SelectionCriteriaOthersSave(new SelectionCriteriaOthers
            {
                SampleId = sample.ID, ProjectId = sample.ProjectId, CriteriaType = 1, CombinedFinalExpression = "(Q" + q.ID + " = A$" + q.Choice("Yes") + ")"
            });
            Assert.True(others.ID > 0);
            var manager = new SelectionCriteriaOthersExpressionElementManager();
            // The elements are saved under the others-criteria id, as Criteria does for ordinary
            // criteria.
            Assert.True(manager.SelectionCriteriaOthersExpressionElementSave(new List<QueryOutput> { Crit.Element(q.ID, "=", "Yes", q.Choice("Yes"), 6) }, others.ID));

            QueryOutput inSample = manager.SelectionCriteriaOthersExpressionElementGet(Filter("SampleId", sample.ID), sample.ID).Single();
            Assert.Equal("Yes", inSample.AnswerText);
            Assert.Equal(new[] { yes }, inSample.PanelistIds.Of(yes, no));
            // The whole-panel, campaign-0 and routing forms of the lookup all agree: only yes.
            Assert.Equal(new[] { yes }, manager.SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID)).Single().PanelistIds.Of(yes, no));
            Assert.Equal(new[] { yes }, manager.SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), sample.ID, 0).Single().PanelistIds.Of(yes, no));
            Assert.Equal(new[] { yes }, manager.RoutingSelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), market).Single().PanelistIds.Of(yes, no));

            QueryOutput share = Crit.Element(q.ID, "=", "No", q.Choice("No"), 6);
            share.QuotaPercentage = 40;
            // The same element is saved twice, and the query below still expects a single row for
            // the sample.
            Assert.True(manager.SelectionCriteriaExternalSampleSave(new List<QueryOutput> { share }, sample.ID));
            Assert.True(manager.SelectionCriteriaExternalSampleSave(new List<QueryOutput> { share }, sample.ID));
            // Reads the staging table directly through SqlHelper. The answer text is kept in the
            // Q… = A$ form with the choice id, alongside its quota share.
            SqlCommand staged = new SqlCommand("SELECT AnswerChoiceText, AnswerChoiceId, QuotaPercentage FROM SelectionCriteriaExternalSample WHERE SampleID = " + sample.ID);
            DataRow row = new SqlHelper().GetDataTable(staged).Rows.Cast<DataRow>().Single();
            Assert.Equal("Q" + q.ID + " = A$" + q.Choice("No"), row["AnswerChoiceText"]);
            Assert.Equal(40m, Convert.ToDecimal(row["QuotaPercentage"]));
        }

        [Fact]
        public void HybridElementExpandsToItsOwnElements()
        {
            Question kids = Crit.Question(3), pets = Crit.Question(6, "Dog", "Cat");
            int market = NewMarket().ID, campaign = Crit.Campaign(market);
            int both = Crit.Panelist(market, campaign, "Male", "1990-01-01", (kids.ID, "2"), (pets.ID, pets.Choice("Cat").ToString()));
            int kidsOnly = Crit.Panelist(market, (kids.ID, "2"), (pets.ID, pets.Choice("Dog").ToString()));
            int catOnly = Crit.Panelist(market, campaign, "Male", "1990-01-01", (kids.ID, "0"), (pets.ID, pets.Choice("Cat").ToString()));
            int elsewhere = Crit.Panelist(market + 1000, (kids.ID, "3"), (pets.ID, pets.Choice("Cat").ToString()));
            // both and catOnly are linked to the campaign; kidsOnly owns a dog; elsewhere has 3
            // kids and a cat in another market.
            int[] all = { both, kidsOnly, catOnly, elsewhere };
            HybrideQuestion hybrid = Crit.Hybrid("(Q" + kids.ID + " > A$1) AND (Q" + pets.ID + " = A$" + pets.Choice("Cat") + ")",
                Crit.Element(kids.ID, ">", "1", typeId: 3), Crit.Element(pets.ID, "=", "Cat", pets.Choice("Cat"), 6));

            // Unscoped, the hybrid's own elements span the panel: kids > 1 takes both, kidsOnly
            // and elsewhere.
            List<QueryOutput> own = new HybrideCriteriaExpressionElementsManager().HybrideCriteriaExpressionElementsGet(Filter("ID", hybrid.ID));
            Assert.Equal(2, own.Count);
            Assert.Equal(new[] { "1", "Cat" }, own.Select(o => o.AnswerText));
            Assert.Equal(Crit.Sorted(both, kidsOnly, elsewhere), own[0].PanelistIds.Of(all));
            // The third argument scopes each element to the campaign's panelists: kids > 1 keeps
            // both, and Cat takes both and catOnly.
            List<QueryOutput> ofCampaign = new HybrideCriteriaExpressionElementsManager().HybrideCriteriaExpressionElementsGet(Filter("ID", hybrid.ID), 0, campaign);
            Assert.Equal(new[] { both }, ofCampaign[0].PanelistIds.Of(all));
            Assert.Equal(Crit.Sorted(both, catOnly), ofCampaign[1].PanelistIds.Of(all));
            var emails = new EmailManager();
            // A communique in this market is recorded as sent to kidsOnly and catOnly; passing it
            // as the fourth argument scopes each element to those two.
            int communique = emails.EmailCommuniqueSave(1, (byte)market, 0);
            DataTable sentTo = new DataTable();
            sentTo.Columns.Add("PanelistID", typeof(int));
            sentTo.Rows.Add(kidsOnly);
            sentTo.Rows.Add(catOnly);
            emails.EmailCommuniquePanelistSave(communique, sentTo);
            List<QueryOutput> ofCommunique = new HybrideCriteriaExpressionElementsManager().HybrideCriteriaExpressionElementsGet(Filter("ID", hybrid.ID), 0, 0, communique);
            Assert.Equal(new[] { kidsOnly }, ofCommunique[0].PanelistIds.Of(all));
            Assert.Equal(new[] { catOnly }, ofCommunique[1].PanelistIds.Of(all));

            int hybridCategory = Crit.Category("Hybrid");
            ProjectSample sample = Crit.Sample(market);
            // As a criteria element the hybrid's id takes the question id's place, under the
            // Hybrid category with an empty answer.
            Crit.Criteria(sample.ID, "(Q" + hybrid.ID + " = A$)", Crit.Element(hybrid.ID, "=", "", categoryId: hybridCategory, categoryText: "Hybrid"));
            QueryOutput element = new SelectionCriteriaExpressionElementManager().SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), sample.ID).Single();
            Assert.Equal(hybrid.HybrideQuestionName, element.QuestionText);
            // Within the sample's market only both meets both of the hybrid's elements.
            Assert.Equal(new[] { both }, element.PanelistIds.Of(all));
            // Without a sample the hybrid spans markets, so elsewhere (3 kids, cat) joins both.
            Assert.Equal(Crit.Sorted(both, elsewhere), new PanelistProfilingDataManager().PanelistByCriteriaGet(hybrid.ID, "", "=", hybridCategory.ToString(), "Hybrid").Of(all));

            // A "not in list" group of a hybrid is looked up again as a whole, within the sample.
            HybrideQuestion notDog = Crit.Hybrid("(Q" + pets.ID + " not in list A$" + pets.Choice("Dog") + ")",
                Crit.Element(pets.ID, "not in list", "Dog", pets.Choice("Dog"), 6));
            // Within the sample, "not in list Dog" takes both and catOnly; kidsOnly owns a dog and
            // elsewhere is outside the market.
            Assert.Equal(Crit.Sorted(both, catOnly), new PanelistProfilingDataManager().PanelistByCriteriaGet(notDog.ID, "", "=", hybridCategory.ToString(), "Hybrid", sample.ID).Of(all));
        }

        [Fact]
        public void HybridForTheMarketReportAndForANewBucket()
        {
            Question kids = Crit.Question(3), pets = Crit.Question(6, "Dog", "Cat");
            int market = NewMarket().ID;
            int both = Crit.Panelist(market, (kids.ID, "2"), (pets.ID, pets.Choice("Cat").ToString()));
            int dog = Crit.Panelist(market, (kids.ID, "5"), (pets.ID, pets.Choice("Dog").ToString()));
            int none = Crit.Panelist(market, (kids.ID, "0"));
            int elsewhere = Crit.Panelist(market + 1000, (kids.ID, "3"), (pets.ID, pets.Choice("Cat").ToString()));
            // In the new market, both has 2 kids and a cat, dog has 5 kids and a dog, and none has
            // no kids and no pet answer; elsewhere is in another market.
            int[] all = { both, dog, none, elsewhere };
            HybrideQuestion hybrid = Crit.Hybrid("(Q" + kids.ID + " > A$1) AND (Q" + pets.ID + " = A$" + pets.Choice("Cat") + ")",
                Crit.Element(kids.ID, ">", "1", typeId: 3), Crit.Element(pets.ID, "=", "Cat", pets.Choice("Cat"), 6));
            var elements = new HybrideCriteriaExpressionElementsManager();

            // The report form scopes to the market: kids > 1 takes both and dog, and Cat takes
            // both.
            List<QueryOutput> report = elements.HybrideCriteriaExpressionElementsForReportGet(Filter("ID", hybrid.ID), market);
            Assert.Equal(Crit.Sorted(both, dog), report[0].PanelistIds.Of(all));
            Assert.Equal(new[] { both }, report[1].PanelistIds.Of(all));
            // The base: the market's panelists who answered the question.
            Assert.Equal(3, report[0].TotalPanelistBaseCount);
            // All three market panelists answered kids, giving 3; only both and dog answered pets,
            // giving 2.
            Assert.Equal(2, report[1].TotalPanelistBaseCount);

            var manager = new PanelistProfilingDataManager();
            int hybridCategory = Crit.Category("Hybrid");
            int total;
            // The count form applies the whole hybrid, leaving only both; the out total is
            // expected to equal the summed element counts, here 2 + 1.
            Assert.Equal(new[] { both }, manager.PanelistByCountCriteriaGet(hybrid.ID, "", "=", hybridCategory.ToString(), "Hybrid", market, out total).Of(all));
            Assert.Equal(report.Sum(r => r.PanelistIds.Count), total);
            Assert.Equal(new[] { both }, manager.PanelistByCountCriteriaGet(hybrid.ID, "", "=", hybridCategory.ToString(), "Hybrid", market).Of(all));

            // The new-bucket form has no market scope, so kids > 1 adds elsewhere.
            List<QueryOutput> bucket = elements.HybrideCriteriaExpressionElementsForReportGetForNewBucket(Filter("ID", hybrid.ID));
            Assert.Equal(Crit.Sorted(both, dog, elsewhere), bucket[0].PanelistIds.Of(all));
            // Across markets the whole hybrid takes both and elsewhere, who each have kids over 1
            // and a cat.
            Assert.Equal(Crit.Sorted(both, elsewhere), manager.PanelistByCountCriteriaGetForNewBucket(hybrid.ID, "", "=", hybridCategory.ToString(), "Hybrid").Of(all));
        }

        [Fact]
        public void RemindersPickTheDueMatchingPanelistsAsTheSessionSays()
        {
            Question kids = Crit.Question(3);
            int market = NewMarket().ID, campaign = Crit.Campaign(market);
            var a = Crit.Register(market, campaign, "Male", "1990-01-01", (kids.ID, "4"));
            var b = Crit.Register(market, campaign, "Male", "1990-01-01", (kids.ID, "5"));
            var c = Crit.Register(market, campaign, "Male", "1990-01-01", (kids.ID, "6"));
            var d = Crit.Register(market, campaign, "Male", "1990-01-01", (kids.ID, "2"));
            // a, b, c and d have 4, 5, 6 and 2 kids, all linked to the campaign.
            int[] all = { a.PanelistId, b.PanelistId, c.PanelistId, d.PanelistId };
            ProjectSample sample = Crit.Sample(market);
            var samples = new ProjectSampleManager();
            // Only a, b and d are invited to the sample; c isn't.
            Assert.True(samples.PanelistSurveyPanelistSave(new[] { a.PanelistId, b.PanelistId, d.PanelistId }, sample.ProjectId, sample.ID, 0, "http://client.test/?id=<#uniqueid#>", "http://portal.test/ID=<#uniqueid#>", ""));
            string bUniqueId = samples.SampleReminderPanelistGet(sample.ID).Select().Single(r => Convert.ToInt32(r["PanelistID"]) == b.PanelistId)["UniqueID"].ToString();
            // b's survey gets status 3; the asserts below treat b as ended for reminders and as a
            // complete for the quota monitor.
            new ProjectManager().ProjectStatusupdate(new PanelistSurvey { UniqueId = bUniqueId, PanelistSurveyStatus = 3, ProjectId = sample.ProjectId });
            // Kids > 3 matches a, b and c, not d.
            HybrideQuestion hybrid = Crit.Hybrid("(Q" + kids.ID + " > A$3)", Crit.Element(kids.ID, ">", "3", typeId: 3));
            var manager = new HybrideCriteriaExpressionElementsManager();
            Func<int, int[]> run = projectLevel => manager.HybrideCriteriaExpressionElementsGetForSendOutReminderAndSampleReminder(
                Filter("ID", hybrid.ID), sample.ID, 0, 0, sample.ProjectId, projectLevel).Single().PanelistIds.Of(all);

            // The lookup reads its mode from the session, so a test HTTP context supplies one;
            // with no flags set it returns every match: a, b and c.
            var session = TestHttpContext.Start();
            Assert.Equal(Crit.Sorted(a.PanelistId, b.PanelistId, c.PanelistId), run(0));
            // Sample reminders: invited, matching and not yet ended.
            session["IsReminderPanelistFilter"] = "true";
            // Sample reminder: invited (a, b, d) and matching (a, b), minus b who has ended,
            // leaves a; project level 1 gives the same here.
            Assert.Equal(new[] { a.PanelistId }, run(0));
            Assert.Equal(new[] { a.PanelistId }, run(1));
            // Send-out reminders: sent the send-out, matching and not opened.
            session["IsReminderPanelistFilter"] = "false";
            session["ProjectQuotaType"] = "false";
            var sendOuts = new SendOutPECampaignManager();
            // A send-out for the campaign goes to all four; c's email is then marked opened
            // through c's campaign link id.
            int sendOut = sendOuts.SendOutSave(campaign, 1, 0);
            DataTable recipients = new DataTable();
            recipients.Columns.Add("PanelistID", typeof(int));
            foreach (int id in new[] { a.PanelistId, b.PanelistId, c.PanelistId, d.PanelistId })
            {
                recipients.Rows.Add(id);
            }
            sendOuts.PEAdhocSendOutSave(sendOut, campaign, recipients);
            Assert.True(sendOuts.IsEmailOpenedUpdatePE(c.PanelistCampaignId));
            session["SendOutReminder"] = sendOut;
            // With the send-out id in the session, the reminder keeps matching recipients who
            // haven't opened: a and b, since c opened and d has 2 kids.
            Assert.Equal(Crit.Sorted(a.PanelistId, b.PanelistId), run(0));

            // The same lookups for one question, and the quota monitor, which counts the completes that match.
            var profiles = new PanelistProfilingDataManager();
            // The question's operators, read by question id, go to the single-question lookups.
            List<Operator> operators = new OperatorManager().OperatorGet(Filter("QuestionId", kids.ID));
            string category = Crit.Profile.ToString();
            // The sample reminder rule for one question: a.
            Assert.Equal(new[] { a.PanelistId }, profiles.ReminderPanelistByCriteriaGet(kids.ID, "3", ">", category, "Demographics", sample.ID, 0, 0, operators, sample.ProjectId, 0).Of(all));
            // Send-out reminder with the send-out id passed directly: a and b.
            Assert.Equal(Crit.Sorted(a.PanelistId, b.PanelistId), profiles.SendOutReminderPanelistByCriteriaGet(kids.ID, "3", ">", category, "Demographics", sample.ID, 0, 0, sendOut, operators).Of(all));
            // This form returns every matching panelist of the sample's market, invited or not: a,
            // b and c.
            Assert.Equal(Crit.Sorted(a.PanelistId, b.PanelistId, c.PanelistId), profiles.PanelistByCriteriaGet(kids.ID, "3", ">", category, "Demographics", sample.ID, 0, 0, operators).Of(all));
            // The quota monitor keeps matching completes, b alone, both by sample and, with sample
            // 0 and project level 1, by project.
            Assert.Equal(new[] { b.PanelistId }, profiles.QuotaMonitorPanelistByCriteriaGet(kids.ID, "3", ">", Crit.Profile.ToString(), "Demographics", sample.ID, 0, 0, operators, sample.ProjectId, 0).Of(all));
            Assert.Equal(new[] { b.PanelistId }, profiles.QuotaMonitorPanelistByCriteriaGet(kids.ID, "3", ">", Crit.Profile.ToString(), "Demographics", 0, 0, 0, operators, sample.ProjectId, 1).Of(all));
        }

        [Fact]
        public void CitiesAndInternalFieldsPickThePanelistsOfTheSample()
        {
            Question city = Crit.Question(1);
            int market = NewMarket().ID;
            int pune = Crit.Panelist(market, 0, "Female", "1990-06-01", (city.ID, "Pune"));
            int mumbai = Crit.Panelist(market, 0, "Male", "1960-01-01", (city.ID, "Mumbai"));
            int delhi = Crit.Panelist(market, 0, "Female", "2001-01-01", (city.ID, "Delhi"));
            // pune and delhi are female and mumbai male; away answers Pune but sits in another
            // market.
            int away = Crit.Panelist(market + 1000, 0, "Female", "1990-06-01", (city.ID, "Pune"));
            int[] all = { pune, mumbai, delhi, away };
            ProjectSample sample = Crit.Sample(market);
            var manager = new PanelistProfilingDataManager();
            int internalFields = Crit.Category("Internal Fields");

            // The cities go as one comma-separated text with spaces; "in list" takes pune and
            // mumbai, and away is outside the sample's market.
            Assert.Equal(Crit.Sorted(pune, mumbai), manager.PanelistByCitiesGet(city.ID, "Pune, Mumbai", "in list", Crit.Profile.ToString(), "Demographics", sample.ID).Of(all));
            // Age (internal field 3) and gender (1), within the sample's market.
            Assert.Equal(Crit.Sorted(pune, mumbai), manager.PanelistByCriteriaGet(3, "30-70", "Between", internalFields.ToString(), "Internal Fields", sample.ID).Of(all));
            // This form returns DataRows rather than ids, among them PanelistId and Gender
            // columns.
            List<DataRow> rows = manager.PanelistByCriteriaGetInternalFields(1, "Female", "=", internalFields.ToString(), "Internal Fields", sample.ID, 0);
            Assert.Equal(Crit.Sorted(pune, delhi), rows.Select(r => Convert.ToInt32(r["PanelistId"])).Of(all));
            Assert.All(rows, r => Assert.Equal("Female", r["Gender"]));

            // An internal field saved as a criteria element uses its field id, 3, as the question
            // id.
            Crit.Criteria(sample.ID, "(Q3 Between A$30-70)", Crit.Element(3, "Between", "30-70", typeId: 3, categoryId: internalFields, categoryText: "Internal Fields"));
            QueryOutput age = new SelectionCriteriaExpressionElementManager().SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), sample.ID).Single();
            // The element reads back with the field's name, Age, as its question text.
            Assert.Equal("Age", age.QuestionText);
            Assert.Equal("30-70", age.AnswerText);
            Assert.Equal(Crit.Sorted(pune, mumbai), age.PanelistIds.Of(all));

            // In hybrid questions, with the field's type as the criteria pages take it: gender within the sample, and
            // the market report's count of the age range.
            int genderType = new InternalFieldManager().InternalFieldsGet(Filter("ID", 1)).Single().QuestionTypeId;
            HybrideQuestion male = Crit.Hybrid("(Q1 = A$Male)", Crit.Element(1, "=", "Male", typeId: genderType, categoryId: internalFields, categoryText: "Internal Fields"));
            var hybrids = new HybrideCriteriaExpressionElementsManager();
            // Within the sample only mumbai is male.
            Assert.Equal(new[] { mumbai }, hybrids.HybrideCriteriaExpressionElementsGet(Filter("ID", male.ID), sample.ID).Single().PanelistIds.Of(all));
            // The internal-fields form also takes a hybrid id, with empty answer and operator and
            // category "0" under "Hybrid".
            Assert.Equal(new[] { mumbai }, manager.PanelistByCriteriaGetInternalFields(male.ID, "", "", "0", "Hybrid", sample.ID, 0).Select(r => Convert.ToInt32(r["PanelistId"])).Of(all));
            HybrideQuestion ages = Crit.Hybrid("(Q3 Between A$30-70)", Crit.Element(3, "Between", "30-70", typeId: 3, categoryId: internalFields, categoryText: "Internal Fields"));
            // The market report counts the age range within the market: pune and mumbai.
            Assert.Equal(Crit.Sorted(pune, mumbai), hybrids.HybrideCriteriaExpressionElementsForReportGet(Filter("ID", ages.ID), market).Single().PanelistIds.Of(all));
        }

        [Fact]
        public void QuotaSampleIsDrawnCellByCellFromTheSamplingFacts()
        {
            Question gender = Crit.Question(6, "M", "F"), region = Crit.Question(6, "N", "S");
            int market = NewMarket().ID;
            var cellOf = new Dictionary<int, string>();
            foreach (string g in new[] { "M", "F" })
            {
                foreach (string r in new[] { "N", "S" })
                {
                    for (int i = 0; i < 2; i++)
                    {
                        // Two panelists per gender and region cell, eight in all; cellOf maps each
                        // panelist id to its cell name, such as MN.
                        cellOf[Crit.Panelist(market, (gender.ID, gender.Choice(g).ToString()), (region.ID, region.Choice(r).ToString()))] = g + r;
                    }
                }
            }
            ProjectSample sample = Crit.Sample(market);
            Func<Question, string, string> term = (q, text) => "Q" + q.ID + " = A$" + q.Choice(text);
            // Every panelist has one gender and one region, so (M or F) and (N or S) takes all
            // eight.
            string combined = "(" + term(gender, "M") + " OR " + term(gender, "F") + ") AND (" + term(region, "N") + " OR " + term(region, "S") + ")";
            Crit.Criteria(sample.ID, combined,
                Crit.Element(gender.ID, "=", "M", gender.Choice("M"), 6), Crit.Element(gender.ID, "=", "F", gender.Choice("F"), 6),
                Crit.Element(region.ID, "=", "N", region.Choice("N"), 6), Crit.Element(region.ID, "=", "S", region.Choice("S"), 6));

            var manager = new PanelistProfilingDataManager();
            List<QueryOutput> outputs = new SelectionCriteriaExpressionElementManager().SelectionCriteriaExpressionElementGet(Filter("SampleId", sample.ID), sample.ID);
            List<ExpressionOutput> expressions = manager.BindExpressionTable(outputs);
            int[] eligible = manager.ValidateFinalExpression(manager.GenerateFinalExpression(combined), expressions);
            Assert.Equal(cellOf.Keys.OrderBy(i => i), eligible.Of(cellOf.Keys.ToArray()));

            // With 0 as the second argument, every eligible panelist gets a facts row.
            List<SamplingPanelists> facts = manager.PanelistByIdsGet(eligible, 0);
            Assert.Equal(cellOf.Keys.OrderBy(i => i), facts.Select(f => f.PanelistId).Of(cellOf.Keys.ToArray()));
            // Each facts row is expected to carry IsBucketIncluded 2.
            Assert.All(facts, f => Assert.Equal(2, f.IsBucketIncluded));
            // A second argument of 3 yields three rows.
            Assert.Equal(3, manager.PanelistByIdsGet(eligible, 3).Count);

            DataTable quota = new DataTable();
            quota.Columns.Add("Options");
            quota.Columns.Add("Quota");
            foreach (string option in new[] { "M", "F", "N", "S" })
            {
                // Each option gets a quota of 50: half M and half F, half N and half S.
                quota.Rows.Add(option, "50");
            }
            // The combination table holds one row per gender and region pair: 2 × 2 = 4.
            DataTable cells = manager.GetCombinationTabel(outputs, expressions, quota, 4);
            Assert.Equal(4, cells.Rows.Count);
            // Drawing 4 under those quotas is expected to take exactly one panelist from each of
            // the four cells.
            List<int> drawn = manager.DrawSamplePanelists(cells, outputs, facts, sample.ID, 4);
            Assert.Equal(new[] { "FN", "FS", "MN", "MS" }, drawn.Select(id => cellOf[id]).OrderBy(cell => cell));
        }
    }
}
