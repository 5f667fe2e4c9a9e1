/*
 * Builds questions through QuestionsTests.NewQuestion and reads them back through the display-side
 * managers. The checks cover fall-back to English text where a translation is missing, question
 * lists for campaigns and polls, look-up tables, end-page templates and hybrid and featured
 * question state. Unique names and random IDs keep exact-count assertions on this test's own rows.
 * The tests that load XQuestion lists start TestHttpContext before any manager call.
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
    /// <summary>Translations, questions shown to panelists, look-ups, hybrid and featured questions, end pages.</summary>
    public class QuestionsDisplayTests
    {
        [Fact]
        public void TranslatedQuestionReadsBackInItsLanguageFallingBackWhereMissing()
        {
            TestHttpContext.Start();
            const byte German = 4, Germany = 4; // the language and its market of db/data.sql
            Question question = QuestionsTests.NewQuestion(Unique("Drink"), 8, 3, "Tea", "Coffee");
            var translations = new QuestionTranslationManager();
            // Before any translation exists, translation ID 0 lists the question's own answer
            // choices in their saved order.
            var choices = translations.QuestionTranslationAnswerChoiceGet(question.ID, 0);
            Assert.Equal(new[] { question.AnswerChoice[0].ID, question.AnswerChoice[1].ID }, choices.Select(c => c.AnswerChoiceId));

            // Only the first choice is translated.
            Assert.True(translations.QuestionTranslationSave(new QuestionTranslation
            {
                QuestionId = (short)question.ID, LanguageId = German, QuestionText = "Getraenk?", Instructions = "Eins waehlen", IsActive = true,
                AnswerChoiceTranslation = new List<AnswerChoiceTranslation> { new AnswerChoiceTranslation { AnswerChoiceId = question.AnswerChoice[0].ID, AnswerChoiceText = "Tee", LanguageId = German, IsActive = true } }
            }));
            QuestionTranslation saved = translations.QuestionTranslationByQuestionIDGet(question.ID).Single();
            Assert.Equal("Getraenk?", saved.QuestionText);
            Assert.Equal(question.QuestionText, saved.QuestionTextEnglish);
            Assert.Equal("German", saved.LanguageName);
            // In the translation listing, an untranslated choice comes back as an empty string.
            Assert.Equal(new[] { "Tee", "" }, translations.QuestionTranslationAnswerChoiceGet(question.ID, saved.ID).Select(c => c.AnswerChoiceText));

            XQuestion german = new XQuestionManager().Get(null, null, true, question.ID, false, 0, German);
            Assert.Equal("Getraenk?", german.QuestionText);
            // For display, XQuestionManager falls back to the English "Coffee" where a choice has
            // no translation.
            Assert.Equal(new[] { "Tee", "Coffee" }, german.AnswerChoice.Select(a => a.AnswerChoiceText));
            // Language German + 1 has no translation, so the English text is shown. The first
            // argument "10" comes back as MaxLength.
            XQuestion french = new XQuestionManager().Get("10", null, false, question.ID, false, 0, German + 1, "1", "9", null, null);
            Assert.Equal(question.QuestionText, french.QuestionText);
            Assert.Equal("10", french.MaxLength);

            // The translation-check load: the market's default language, or the question's own text.
            XQuestion byMarket = new XQuestionManager().Get(null, null, null, null, null, null, null, true, question.ID, false, Germany);
            Assert.Equal("Getraenk?", byMarket.QuestionText);
            // Without a language argument, the English text is shown along with the validation
            // passed in and both choices.
            XQuestion plain = new XQuestionManager().Get("5", "numeric", true, question.ID, false);
            Assert.Equal(question.QuestionText, plain.QuestionText);
            Assert.Equal("numeric", plain.Validation);
            Assert.Equal(2, plain.AnswerChoice.Count);
            // Question ID 0 yields null rather than an empty question.
            Assert.Null(new XQuestionManager().Get(null, null, true, 0, 0, false));

            // Grid sub-questions' translations come with their answer choices.
            Question grid = QuestionsTests.NewQuestion(Unique("Grid"), 9, 3, "Yes");
            // The sub-question joins the grid through GroupId, and its choice refers to the grid's
            // choice ID.
            var sub = new Question { QuestionName = grid.QuestionName + "Row", QuestionText = "Row", QuestionTypeId = 8, QuestionCategoryId = 3, IsActive = true, GroupId = grid.ID, AnswerChoice = new List<AnswerChoice> { QuestionsTests.Choice(1, "Yes", grid.AnswerChoice[0].ID) } };
            sub.ID = new QuestionManager().QuestionSave(sub);
            // The translation must key on the sub-question's own stored choice ID, which is read
            // back here.
            int subChoice = new QuestionManager().QuestionGridSubQuestionGet(grid.ID).Single().AnswerChoice.Single().ID;
            translations.QuestionTranslationSave(new QuestionTranslation
            {
                QuestionId = (short)sub.ID, LanguageId = German, QuestionText = "Zeile", IsActive = true,
                AnswerChoiceTranslation = new List<AnswerChoiceTranslation> { new AnswerChoiceTranslation { AnswerChoiceId = subChoice, AnswerChoiceText = "Ja", LanguageId = German, IsActive = true } }
            });
            QuestionTranslation row = translations.QuestionTranslationSubQuestionGet(grid.ID, German).Single();
            Assert.Equal("Zeile", row.QuestionText);
            Assert.Equal("Ja", row.AnswerChoiceTranslation.Single().AnswerChoiceText);
            // Passing the language makes the grid sub-question lookup return the translated text.
            Assert.Equal("Zeile", new QuestionManager().QuestionGridSubQuestionGet(grid.ID, German).Single().QuestionText);
        }

        [Fact]
        public void QuestionnairesListsPollsAndMappedAnswers()
        {
            TestHttpContext.Start();
            string tag = Unique("Q");
            Question first = QuestionsTests.NewQuestion(tag + "A", 8, 1, "Male", "Female");
            Question second = QuestionsTests.NewQuestion(tag + "B", 1, 1);

            var x = new XQuestionManager();
            List<XQuestion> all = x.GetQuestions();
            // Each of the two new questions appears exactly once in the full list.
            Assert.Equal(2, all.Count(q => q.ID == first.ID || q.ID == second.ID));
            SqlCommand dependency = new SqlCommand();
            Assert.Contains(x.GetQuestions(new XQuestionManager(), ref dependency), q => q.ID == first.ID);
            // The ref overload sets the command's text to the dependency query's name.
            Assert.Equal("QuestionGet_Dependency", dependency.CommandText);

            // Campaign questionnaire (CampaignManager): the first question comes last.
            int campaign = NewCampaign(tag, 0, 5, 0, 0, first.ID, second.ID);
            // CampaignXMLSave answers with a pair whose Key reports success.
            Assert.True(new CampaignManager().CampaignXMLSave(campaign, "<campaign/>", 0).Key);
            List<XQuestion> byCampaign = x.QuestionGetByCampaign(campaign, 1);
            Assert.Equal(new[] { second.ID, first.ID }, byCampaign.Select(q => q.ID));
            Assert.Equal(new[] { "Male", "Female" }, byCampaign[1].AnswerChoice.Select(a => a.AnswerChoiceText));

            (int panelist, int panelistCampaign) = Register(Unique("quest") + "@pms.local", campaign);
            string xml = null, error = null; int read = 0;
            // The ref outputs return the campaign's stored XML, the panelist ID and an empty error
            // string.
            Assert.Equal(2, x.QuestionGetByPanelistCampign(panelistCampaign, ref xml, ref error, ref read).Count);
            Assert.Equal("<campaign/>", xml);
            Assert.Equal(panelist, read);
            Assert.Equal("", error);

            // Polls: an enabled featured question the panelist has not answered, then the answer is stored.
            var hybrid = new HybrideQuestionManager();
            Assert.True(hybrid.UpdateFeaturedQuestionStatus(first.ID, "Question", true));
            int pollster = NewPanelist();
            DataSet poll = x.GetPollingQuestionByMarket(pollster, 1, "de-DE");
            Assert.Contains(poll.Tables[0].Rows.Cast<DataRow>(), r => (int)r["ID"] == first.ID);
            x.InsertPollingData(new List<PanelistProfilingData> { new PanelistProfilingData { PanelistId = pollster, QuestionId = (short)first.ID, Answer = first.AnswerChoice[1].ID.ToString() } });
            // Once the answer is inserted, the polling query stops offering the question to that
            // panelist.
            Assert.DoesNotContain(x.GetPollingQuestionByMarket(pollster, 1, "de-DE").Tables[0].Rows.Cast<DataRow>(), r => (int)r["ID"] == first.ID);
            // A polling answer does not make the choice count as associated with a panelist.
            Assert.False(new QuestionManager().IsAnswerChoicePanelistAssociated(first.ID, first.AnswerChoice[1].ID));

            string answer = Unique("Answer");
            Question mapped = QuestionsTests.NewQuestion(tag + "C", 8, 1, answer);
            // A unique answer text matches exactly one mapped question.
            DataTable answers = x.GetMappedquestions(answer);
            Assert.Equal(mapped.ID, Convert.ToInt32(answers.Rows.Cast<DataRow>().Single()["QuestionId"]));
        }

        [Fact]
        public void LookupsPlaceholdersAndEndPages()
        {
            Assert.Equal("Panelist Meta Data", new QuestionCategoryManager().QuestionCategoryGet(Filter("ID", 17)).Single().CategoryName);
            Assert.Contains(new QuestionCategoryManager().QuestionCategoryGet(), c => c.CategoryName == "Hybrid");
            Assert.Contains(new QuestionCategoryManager().QuestionCategoryExternalSampleGet(), c => c.CategoryName == "Internal Fields");
            var types = new QuestionTypeManager();
            // Question types are exactly IDs 1 to 9, in order.
            Assert.Equal(Enumerable.Range(1, 9), types.Get().Select(t => t.ID));
            Assert.True(types.Save(new Entity.QuestionType { ID = 9, IsActive = true }).IsActive);

            Assert.Contains(new PlaceHolderManager().PlaceHolderGet(), p => p.HolderName == "#ProjectName#");
            Assert.Equal("FirstName", new PlaceHolderManager().PlaceHolderGet(Filter("HolderName", "#ToName#")).Single().HolderValue);

            // A random language ID keeps these two templates the only ones for that language.
            int language = new Random().Next(100000, 900000);
            var pages = new FinishingPageTemplateManager();
            Assert.True(pages.FinishingPageTemplateSave(new FinishingPageTemplate { TemplateType = 1, LanguageID = language, TemplateContent = "<p>Thank you</p>", IsActive = true }));
            Assert.True(pages.FinishingPageTemplateSave(new FinishingPageTemplate { TemplateType = 2, LanguageID = language, TemplateContent = "<p>Sorry</p>", IsActive = true }));
            var first = pages.GetFinishingPageTemplate(Params("LanguageID", language, "TemplateType", 1)).Single();
            first.TemplateContent = "<p>Thanks!</p>";
            // Saving the fetched template again changes its content in place, so the language
            // still shows two pages.
            Assert.True(pages.FinishingPageTemplateSave(first));
            DataTable shown = pages.SurveyEndContentTemplateGet(language);
            Assert.Equal(new[] { "<p>Thanks!</p>", "<p>Sorry</p>" }, shown.Rows.Cast<DataRow>().Select(r => (string)r["TemplateContent"]));
        }

        [Fact]
        public void HybridQuestionsAndFeaturedQuestions()
        {
            Question used = QuestionsTests.NewQuestion(Unique("Age"), 3, 1);
            Question unused = QuestionsTests.NewQuestion(Unique("Car"), 8, 5, "Yes");
            var manager = new HybrideQuestionManager();
            string name = Unique("Young drivers");
            // The ID expression refers only to the "used" question, which is what
            // CheckHybridQuestioRelation detects.
            HybrideQuestion saved = manager.HybrideQuestionSave(new HybrideQuestion { HybrideQuestionName = name, ExpressionText = "(Age < 25)", ExpressionIdText = "(Q" + used.ID + "<A$25)", QuestionTypeId = 8 });
            Assert.True(saved.ID > 0);
            Assert.Equal(name, manager.HybrideQuestionGet(Filter("ID", saved.ID)).Single().HybrideQuestionName);
            Assert.Contains(manager.HybrideQuestionGet(), h => h.ID == saved.ID);
            Assert.True(manager.CheckHybridQuestioRelation(used.ID));
            Assert.False(manager.CheckHybridQuestioRelation(unused.ID));

            Assert.True(manager.UpdateFeaturedQuestionStatus(saved.ID, "Hybrid", true));
            // A lookup by name with ID 0 finds the hybrid question enabled above. The plain
            // question fetched by ID is not enabled.
            GridOutput featured = manager.FeaturedQuestionGet(0, name, "Hybrid");
            Assert.True(featured.GridList.Cast<FeaturedManagement>().Single().IsEnabled);
            Assert.False(manager.FeaturedQuestionGet(unused.ID, "", "Question").GridList.Cast<FeaturedManagement>().Single().IsEnabled);

            Assert.True(manager.HybrideQuestionDelete(saved.ID));
            // After the delete, the filtered lookup returns null rather than an empty list, and
            // the relation check turns false.
            Assert.Null(manager.HybrideQuestionGet(Filter("ID", saved.ID)));
            Assert.False(manager.CheckHybridQuestioRelation(used.ID));
        }
    }
}
