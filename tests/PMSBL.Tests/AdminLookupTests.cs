/*
 * Tests run the look-up and admin managers against a seeded database, asserting fixed values from
 * starting rows and round-tripping the few items that can be saved. Several managers accept a list
 * of column/value pairs built by Filter in place of a typed argument. Some tests read results back
 * with a raw SqlCommand through SqlHelper.ExecuteScalar, whose result is compared as a string. The
 * operator test saves a question first, because the later filters look operators up by that
 * question's id and category. Some lookups answer null for no match while others give an empty
 * list, and the assertions depend on which one.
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
    /// <summary>
    /// Look-up lists (starting rows of db/data.sql where nothing saves them), operators and internal
    /// fields, statuses, documents, integration constants, bounces, index maintenance and the
    /// campaign wizard steps.
    /// </summary>
    public class AdminLookupTests
    {
        [Fact]
        public void BidLookUpLists()
        {
            // Age group 2 is a starting row named "25-34".
            Assert.Equal("25-34", new AgeGroupManager().GetAgeGroup().Single(a => a.ID == 2).AgeGroupName);
            // The niche list returns exactly three audiences in this order, while GetAudience
            // returns at least five, so the niche list is narrower than the full audience list.
            Assert.Equal(new[] { "Physicians", "IT decision makers", "Patients" }, new AudienceManager().FillddlnichefromDB().Select(a => a.AudienceName));
            Assert.True(new AudienceManager().GetAudience().Count >= 5);
            Assert.Equal("B2B", new AudienceManager().GetAudience(2).Single().AudienceName);
            Assert.Equal(new[] { "Low", "Medium", "High" }, new ComplexityManager().LoadComplexitydropdown().Select(c => c.ComplexityName));
            Assert.Contains(new CurrencyManager().Loadcurrencydropdown(), c => c.ID == 3 && c.CurrencyName == "Pound Sterling");
            Assert.Contains(new ToolManager().LoadTooldropdown(), t => t.ToolName == "Coding");
            Assert.Contains(new MethodologyManager().FillMethodologyfromDB(), m => m.MethodologyID == 2 && m.MethodologyName == "CATI");
        }

        [Fact]
        public void OperatorsOfAQuestionType()
        {
            OperatorManager manager = new OperatorManager();
            // The int overload takes a question type id. Every operator returned for type 3
            // carries that type, and "Between" is among them with id 7.
            List<Operator> numeric = manager.OperatorGet(3);
            Assert.Contains(numeric, o => o.OperatorText == "Between" && o.OperatorID == 7);
            Assert.All(numeric, o => Assert.Equal(3, o.QuestionTypeID));
            // Type 5 filtered by column gives four operators in this order. OperatorGetPB for the
            // same type gives only "=" and "!=", leaving out the two fill checks.
            Assert.Equal(new[] { "=", "!=", "Is filled", "Is not filled" }, manager.OperatorGet(Filter("QuestionTypeId", 5)).Select(o => o.OperatorText));
            Assert.Equal(new[] { "=", "!=" }, manager.OperatorGetPB(5).Select(o => o.OperatorText));
            Assert.Equal(2, manager.OperatorGetPB(Filter("QuestionTypeId", 8)).Count);
            Assert.True(manager.OperatorGet().Count > numeric.Count);
            // The string overload for "Integer" gives the same operator ids, in the same order, as
            // type id 3.
            Assert.Equal(numeric.Select(o => o.OperatorID), manager.OperatorGet("Integer").Select(o => o.OperatorID));

            // The question is saved with type 3 and category 17 so that the operator lookups below
            // can go through its id.
            Question question = new Question { QuestionName = Unique("Age question "), QuestionText = "How old are you?", QuestionTypeId = 3, QuestionCategoryId = 17, IsActive = true, AnswerChoice = new List<AnswerChoice>() };
            int questionId = new QuestionManager().QuestionSave(question);
            List<Operator> byQuestion = manager.OperatorGet(Filter("QuestionId", questionId));
            // Operators looked up by question id match those of its type, and each one carries the
            // question id.
            Assert.Equal(numeric.Select(o => o.OperatorText), byQuestion.Select(o => o.OperatorText));
            Assert.All(byQuestion, o => Assert.Equal(questionId, o.QuestionId));
            List<KeyValuePair<string, object>> inCategory = Filter("QuestionId", questionId);
            inCategory.Add(new KeyValuePair<string, object>("QuestionCategoryId", 17));
            Assert.Equal(3, manager.OperatorGet(inCategory).First().QuestionTypeID);
            // Index 1 is the category pair added above. Swapping category 17 for 1 no longer
            // matches the saved question, so OperatorGet gives null, not an empty list.
            inCategory[1] = new KeyValuePair<string, object>("QuestionCategoryId", 1);
            Assert.Null(manager.OperatorGet(inCategory));
        }

        [Fact]
        public void InternalFieldsWithTheirAnswers()
        {
            InternalFieldManager manager = new InternalFieldManager();
            Assert.Contains(manager.InternalFieldsGet(), f => f.FieldName == "City" && f.TableName == "Panelist");
            // The Age value of the InternalField enumeration is cast to int so that it can be used
            // as the ID filter.
            InternalFields age = manager.InternalFieldsGet(Filter("ID", (int)PMSLIB.Enumerations.InternalField.Age)).Single();
            Assert.Equal(3, age.QuestionTypeId);
            Assert.Equal(new[] { "Male", "Female" }, manager.AnswerChoicebyQusIdGet(1).Select(a => a.AnswerChoiceText));
            // Each item is shown as Text:Value, so internal field 6 with argument 1 yields "Yes"
            // with 1 and "No" with 0, in that order.
            Assert.Equal(new[] { "Yes:1", "No:0" }, manager.TextVaueItemGet(6, 1).Select(i => i.Text + ":" + i.Value));
            // For question 4 the answer list is empty rather than null, unlike OperatorGet with no
            // match.
            Assert.Empty(manager.AnswerChoicebyQusIdGet(4));
        }

        [Fact]
        public void StatusIsSavedReadAndDeactivated()
        {
            StatusManager manager = new StatusManager();
            string name = Unique("Status ");
            Status status = manager.Save(new Status { StatusName = name, IsActive = true });
            Assert.NotEqual(0, status.ID);
            Assert.Equal(name, manager.Get(status.ID).StatusName);
            Assert.Contains(manager.Get(), s => s.ID == status.ID);
            // Delete is a soft delete: the row stays and is found by name through the column/value
            // overload of Get, with IsActive now false.
            manager.Delete(status);
            Assert.False(manager.Get("StatusName", name).Single().IsActive);
        }

        [Fact]
        public void DocumentsLibraryKeepsItsLinks()
        {
            DocumentManager manager = new DocumentManager();
            string link = "/docs/" + Unique("file") + ".pdf";
            DocumentsLibrary document = manager.Save(new DocumentsLibrary { DocumentsLink = link, IsActive = true });
            Assert.NotEqual(0, document.ID);
            Assert.Equal(link, manager.Get(document.ID).DocumentsLink);
            // The column/value overload of Get finds the saved document by its link alone.
            Assert.Equal(document.ID, manager.Get("DocumentsLink", link).Single().ID);
        }

        [Fact]
        public void IntegrationFieldConstantIsSavedByTheNamedProcedure()
        {
            Integration_FieldConstantManager manager = new Integration_FieldConstantManager();
            Integration_FieldConstants constant = new Integration_FieldConstants { ColumnName = Unique("Column"), Value = "42", TableType = 2, IsActive = true };
            // The procedure is named by the caller. The first call, with null as the third
            // argument, inserts and returns a new id.
            int id = manager.CallProcedure(constant, "Integration_FieldConstantsSave", null);
            Assert.NotEqual(0, id);
            constant.ID = id;
            constant.Value = "43";
            // Once ID is set, the same procedure updates the row and returns that id again. This
            // call passes an array naming CreatedDate.
            Assert.Equal(id, manager.CallProcedure(constant, "Integration_FieldConstantsSave", new[] { "CreatedDate" }));
            // The column name is quoted with backticks, MySQL's identifier quoting, and the scalar
            // is expected as the string "43".
            SqlCommand read = new SqlCommand("SELECT `Value` FROM Integration_FieldConstants WHERE ID = @ID");
            read.Parameters.AddWithValue("@ID", id);
            Assert.Equal("43", new SqlHelper().ExecuteScalar(read));
        }

        [Fact]
        public void BouncesAreCountedPerMessage()
        {
            SQSManager manager = new SQSManager();
            // The queue list includes the bounce queue, whose URL ends with its own name.
            Assert.Contains(manager.GetSQS(), q => q.QueueName == "pms-ses-bounces" && q.QueueUrl.EndsWith("pms-ses-bounces"));

            string messageId = Unique("msg-");
            DataTable bounces = new DataTable();
            bounces.Columns.Add("MessageId");
            bounces.Columns.Add("Email");
            bounces.Columns.Add("BounceType");
            bounces.Rows.Add(messageId, "gone@example.invalid", "Permanent");
            Assert.True(manager.BounceEmailStatusUpdate(bounces));
            // Sending the same bounce row a second time counts it again on the existing message
            // row, so BounceCount reaches 2. An empty table makes the update return false.
            Assert.True(manager.BounceEmailStatusUpdate(bounces));
            Assert.False(manager.BounceEmailStatusUpdate(new DataTable()));
            SqlCommand read = new SqlCommand("SELECT BounceCount FROM BouncedEmail WHERE MessageId = @MessageId AND BounceType = 'Permanent'");
            read.Parameters.AddWithValue("@MessageId", messageId);
            Assert.Equal("2", new SqlHelper().ExecuteScalar(read));
        }

        [Fact]
        public void IndexesAreMeasuredAndRebuilt()
        {
            PerformanceManager manager = new PerformanceManager();
            DataTable indexes = manager.ReindexingcalculationGet();
            Assert.Contains(indexes.Select(), r => r["TableName"].ToString() == "Users" && r["IndexName"].ToString() == "IX_Users_Email");
            // Rebuilding one index yields a report table in which some row has Msg_text "OK".
            DataTable report = manager.Autoreindexing("Users", "IX_Users_Email");
            Assert.Contains(report.Select(), r => r["Msg_text"].ToString() == "OK");
            // A table name that closes the backtick quote and adds another statement is expected
            // to fail with SqlException.
            Assert.Throws<SqlException>(() => manager.Autoreindexing("Users`; DROP TABLE Users; --", "PRIMARY"));
        }

        [Fact]
        public void WizardStepsPerCampaignType()
        {
            StepManager manager = new StepManager();
            // Index 1 is the second step of each list. Campaign types 1 and 5 both name it
            // Q-Setup, while types 2 and 4 are checked by control name.
            Assert.Equal("Q-Setup", manager.GetStepListByCampaignTypeId(1)[1].Name);
            Assert.Equal("Q-Setup", manager.GetStepListByCampaignTypeId(5)[1].Name);
            Assert.Equal("pnlContent", manager.GetStepListByCampaignTypeId(2)[1].ControlName);
            Assert.Equal("Prescreener URL", manager.GetStepListByCampaignTypeId(3)[1].Name);
            Assert.Equal("pnlClientLink", manager.GetStepListByCampaignTypeId(4)[1].ControlName);
            List<Step> profiler = manager.GetStepListByCampaignTypeId(6);
            // Campaign type 6 has six steps with ids 1 to 6. The sixth points to "~/Images/6.gif",
            // and none is marked complete.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, profiler.Select(s => s.ID));
            Assert.Equal("~/Images/6.gif", profiler[5].SelectedUrl);
            Assert.All(profiler, s => Assert.False(s.CompletionStatus));
            // A campaign type with no steps, here 7, gives null rather than an empty list.
            Assert.Null(manager.GetStepListByCampaignTypeId(7));
        }
    }
}
