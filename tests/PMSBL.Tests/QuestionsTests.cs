/*
 * Integration tests of QuestionManager and XQuestionManager against the database: saving a
 * question with its answer choices, updating it, finding it through the many search methods,
 * refusing deletion while panelist answers exist, and grid questions whose sub-questions share the
 * grid's choices. Helpers save a question and read it back, so the tests work on the ids the
 * database assigns. Answers are recorded through InsertPollingData; after that the association
 * checks change and the deletions are tried.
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
    public class QuestionsTests
    {
        /// <summary>
        /// Builds an active choice; when a parent is given, it is the id of the grid question's
        /// choice that this one mirrors.
        /// </summary>
        internal static AnswerChoice Choice(short sequence, string text, int parent = 0)
        {
            return new AnswerChoice { AnswerChoiceSequence = sequence, AnswerChoiceText = text, IsActive = true, ParentAnswerChoice = parent };
        }

        /// <summary>Saves a question with choices through QuestionManager.QuestionSave and reads it back by id.</summary>
        internal static Question NewQuestion(string name, int typeId = 8, byte categoryId = 1, params string[] choices) =>
            new QuestionManager().QuestionSearch(TestData.NewQuestion(name, typeId, categoryId, choices), 0, 0, null, null).Single();

        [Fact]
        public void QuestionIsSavedWithItsChoicesSearchedAndUpdated()
        {
            string name = Unique("Colour");
            Question saved = NewQuestion(name, 8, 3, "Red", "Green");
            Assert.Equal(name + " text", saved.QuestionText);
            // Category 3 and type 8 read back as these names.
            Assert.Equal("Lifestyle", saved.QuestionCategory);
            Assert.Equal("RadioButtonList", saved.QuestionType);
            Assert.Equal(new[] { "Red", "Green" }, saved.AnswerChoice.Select(a => a.AnswerChoiceText));

            // Update: one choice renamed, one added; the grid flags reach the table.
            saved.AnswerChoice[1].AnswerChoiceText = "Blue";
            saved.AnswerChoice.Add(Choice(3, "Yellow"));
            saved.IsHtmlType = true;
            // Saving with the id set updates in place (choice 2 renamed, choice 3 added, the HTML
            // flag stored) and returns the same id.
            Assert.Equal(saved.ID, new QuestionManager().QuestionSave(saved));

            var manager = new QuestionManager();
            Question reread = manager.QuestionGet(Filter("ID", saved.ID)).Single();
            // Choices keep their sequence order.
            Assert.Equal(new[] { "Red", "Blue", "Yellow" }, reread.AnswerChoice.Select(a => a.AnswerChoiceText));
            Assert.True(reread.IsHtmlType);

            Assert.Contains(manager.QuestionSearch(0, 0, 3, 0, null, name), q => q.ID == saved.ID);
            // The ?? lets this pass whether the search returns null or an empty list, because
            // QuestionSearch gives null when nothing matches, as the deletion test shows.
            Assert.Empty(manager.QuestionSearch(0, 4, 0, null, name) ?? new List<Question>());
            // Searching for the id as text within category 3 finds the question; within category 4
            // it does not.
            Assert.Equal(name, manager.QuestionSearchByIdandTextGet(saved.ID.ToString(), 3).Single(q => q.ID == saved.ID).QuestionName);
            Assert.DoesNotContain(manager.QuestionSearchByIdandTextGet(saved.ID.ToString(), 4), q => q.ID == saved.ID);
            // Category 0 does not narrow the search, and the name text matches.
            Assert.Contains(manager.QuestionSearchByIdandTextGet(name, 0), q => q.ID == saved.ID);
            Assert.Equal(name, manager.QuestionQueryBuilderGet(saved.ID, null, null, 0).Single().QuestionName);
            Assert.Contains(manager.QuestionQueryBuilderGet(), q => q.ID == saved.ID);
            Assert.Equal(3, manager.QuestionQueryBuilderGet(Filter("ID", saved.ID)).Single().QuestionCategoryId);
            Assert.Equal(name + " text", manager.GetMappedQuestion(saved.ID, 1).QuestionText);
            // Id 0 maps to no question.
            Assert.Null(manager.GetMappedQuestion(0));

            Assert.Contains(manager.GetAllQuestions().Tables[0].Rows.Cast<DataRow>(), r => (int)r["ID"] == saved.ID);
            Assert.Contains(manager.GetAllQuestionsExternalSample().Tables[0].Rows.Cast<DataRow>(), r => (int)r["ID"] == saved.ID);
            Question lib = manager.QlibquestionGET().Single(q => q.ID == saved.ID);
            Assert.Equal("Lifestyle", lib.QuestionCategory);
            Assert.Equal(3, lib.QuestionCategoryId);
        }

        [Fact]
        public void QuestionInUseIsRefusedDeletion()
        {
            Question question = NewQuestion(Unique("Pet"), 8, 2, "Cat", "Dog");
            int cat = question.AnswerChoice[0].ID, dog = question.AnswerChoice[1].ID;
            var manager = new QuestionManager();
            // With no answers yet, both checks return true.
            Assert.True(manager.IsQuestionPanelistAssociated(question.ID));
            Assert.True(manager.IsAnswerChoicePanelistAssociated(question.ID, cat));

            int panelist = NewPanelist();
            // A profiling answer holds the chosen choice id as text, and the question id must fit
            // in a short.
            new XQuestionManager().InsertPollingData(new List<PanelistProfilingData> { new PanelistProfilingData { PanelistId = panelist, QuestionId = (short)question.ID, Answer = cat.ToString() } });
            // Once answered, the question and the chosen Cat report false, while the unchosen Dog
            // still reports true.
            Assert.False(manager.IsQuestionPanelistAssociated(question.ID));
            Assert.False(manager.IsAnswerChoicePanelistAssociated(question.ID, cat));
            Assert.True(manager.IsAnswerChoicePanelistAssociated(question.ID, dog));

            // Deleting the unanswered choice leaves only Cat.
            Assert.True(manager.DeleteAnswerChoice(question.ID, dog, 1));
            Assert.Equal(new[] { "Cat" }, manager.QuestionSearch(question.ID, 0, 0, null, null).Single().AnswerChoice.Select(a => a.AnswerChoiceText));
            // Deletion marks the question inactive, and afterwards the search by id returns null.
            Assert.True(manager.QuestionDelete(new Question { ID = question.ID, ModifiedBy = 1, IsActive = false }));
            Assert.Null(manager.QuestionSearch(question.ID, 0, 0, null, null));
        }

        [Fact]
        public void GridQuestionHasSubQuestionsAndIsShownAsATable()
        {
            TestHttpContext.Start(); // HttpUtility.HtmlDecode would switch Mono to the web configuration
            // Type 9 is the grid type here, and its choices are the grid's columns.
            Question grid = NewQuestion(Unique("Grid"), 9, 3, "Agree", "Disagree");
            var manager = new QuestionManager();
            var rows = new List<Question>();
            foreach (string text in new[] { "Price", "Quality" })
            {
                // Each sub-question is a row of the grid: it points to the grid through GroupId
                // and copies the grid's choices, with each choice's parent set to the grid choice
                // it mirrors.
                var sub = new Question
                {
                    QuestionName = grid.QuestionName + text, QuestionText = text, QuestionTypeId = 8, QuestionCategoryId = 3, IsActive = true, GroupId = grid.ID, IsGridType = true,
                    AnswerChoice = grid.AnswerChoice.Select(a => Choice(a.AnswerChoiceSequence, a.AnswerChoiceText, a.ID)).ToList()
                };
                Assert.True(manager.QuestionSave(sub) > 0);
            }
            // The grid's own flag is set and saved only after its rows exist.
            grid.IsGridType = true;
            manager.QuestionSave(grid);
            Assert.True(manager.QuestionGridTypeSchemaSave(grid.ID, "<grid rows='2'/>"));

            List<Question> subs = manager.QuestionGridSubQuestionGet(grid.ID);
            // Sub-questions come back in the order saved, each with the grid's choice texts.
            Assert.Equal(new[] { "Price", "Quality" }, subs.Select(s => s.QuestionText));
            Assert.All(subs, s => Assert.Equal(new[] { "Agree", "Disagree" }, s.AnswerChoice.Select(a => a.AnswerChoiceText)));

            // Reading the grid with its view builds an HTML table: one header cell per choice and
            // one row per sub-question, where the second row has the alternating class.
            XQuestion shown = new XQuestionManager().Get(null, null, true, grid.ID, 0, false);
            Assert.Equal(2, shown.SubQuestions.Count);
            Assert.Contains("<td align='center'>Agree</td>", shown.GridTypeQuestionView);
            Assert.Contains("<tr class='rgAltRowb'><td align='center'>Quality</td>", shown.GridTypeQuestionView);

            // An answer to a sub-question keeps the grid and its answer column from deletion.
            int agree = grid.AnswerChoice[0].ID, disagree = grid.AnswerChoice[1].ID;
            // The answer uses the Price row's own copy of Agree, not the grid's choice id.
            int agreeOfPrice = subs[0].AnswerChoice[0].ID;
            new XQuestionManager().InsertPollingData(new List<PanelistProfilingData> { new PanelistProfilingData { PanelistId = NewPanelist(), QuestionId = (short)subs[0].ID, Answer = agreeOfPrice.ToString() } });
            // An answer to a row counts for the grid, so the grid and its Agree column report
            // false while Disagree reports true.
            Assert.False(manager.IsQuestionPanelistAssociatedGridType(grid.ID));
            Assert.False(manager.IsAnswerChoicePanelistAssociatedForGridType(grid.ID, agree));
            Assert.True(manager.IsAnswerChoicePanelistAssociatedForGridType(grid.ID, disagree));

            // Deleting the grid's Disagree choice removes it from every row.
            Assert.True(manager.DeleteAnswerChoiceGridType(disagree, 1));
            Assert.All(manager.QuestionGridSubQuestionGet(grid.ID), s => Assert.Equal(new[] { "Agree" }, s.AnswerChoice.Select(a => a.AnswerChoiceText)));
            // Deleting the grid removes its sub-questions as well.
            Assert.True(manager.QuestionGridTypeDelete(grid.ID, 1));
            Assert.Empty(manager.QuestionGridSubQuestionGet(grid.ID));
        }
    }
}
