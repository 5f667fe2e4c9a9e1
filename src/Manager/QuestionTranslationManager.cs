/*
 * Loads and saves question translations and their answer-choice translations through stored
 * procedures. The constructor registers the answer-choice child mapping with the parent-child base
 * class, and QuestionTranslationByQuestionIDGet relies on that base class's Get. The other readers
 * call procedures directly through SqlHelper and map the rows with ConvertToList. Saving packs
 * every answer choice into a DataTable and sends it with the parent fields in one procedure call.
 * QuestionTranslationSubQuestionGet reads two result sets and attaches each answer choice to the
 * question whose ID equals its QtId.
 */
using BL = PMSBL;
using PMSDAL;
using PMSLIB;
using PMSBL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
namespace PMSBL.Manager
{
    public class QuestionTranslationManager : BaseParentChildEntity<QuestionTranslation>
    {
        public QuestionTranslationManager()
        {
            //adding the child entities
            ExcludedFieldsForGet = new string[] { "QtId" };
            // Answer-choice rows belong to a question translation when their QuestionTranslationId
            // column equals the parent's ID. The rows go into the entity's AnswerChoiceTranslation
            // property.
            List<ChildEntityInfo> childEntityInfoList = new List<ChildEntityInfo>();
            childEntityInfoList.Add(new ChildEntityInfo
            {
                EnableSmartDBCallingForSave = true,
                ParentProperty = new FieldMapping { EntityFieldName = "AnswerChoiceTranslation", DatabaseFieldName = "ID" },
                ChildProperty = new FieldMapping { EntityFieldName = null, DatabaseFieldName = "QuestionTranslationId" },
                TableName = "AnswerChoiceTranslation"
            });
            // Assigning the list replaces any child configuration on this instance, so every child
            // mapping must be added to the list before this line.
            ChildEntityInfoList = childEntityInfoList;
        }

        // Get the QuestionTranslations of a question
        public List<QuestionTranslation> QuestionTranslationByQuestionIDGet(int questionID)
        {
            // The flag is set on the manager instance and nothing in this class clears it, so
            // later Get calls through the same instance also run with it set.
            ExcludedAllOneToManyFieldsForGet = true;
            // The search is a single procedure parameter, @QuestionID, passed along with the table
            // name that the base Get uses.
            KeyValuePair<string, object> searchcriteria = new KeyValuePair<string, object>("@QuestionID", questionID);
            return Get(searchcriteria, "QuestionTranslation");
        }

        /// <summary>
        /// Asks AnswerChoiceTranslationGet for the choices of one question and one translation.
        /// There is no try/catch here, so database errors reach the caller.
        /// </summary>
        public List<AnswerChoiceTranslation> QuestionTranslationAnswerChoiceGet(int questionID, int questionTranslationID)
        {
            SqlParameter[] procedureParams = 
                     {
                        new SqlParameter("@QuestionId", questionID),
                        new SqlParameter("@QuestionTranslationId", questionTranslationID)
                     };
            SqlCommand cmd = new SqlCommand("dbo.AnswerChoiceTranslationGet");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(procedureParams);
            return new SqlHelper().GetDataTable(cmd).ConvertToList<AnswerChoiceTranslation>();
        }
        /// <summary>
        /// Function to save the QuestionTranslation by using bulk storeprocedure
        /// </summary>
        /// <param name="questionTranslation">Result as QuestionTranslation</param>
        /// <returns>Boolean value</returns>
        public bool QuestionTranslationSave(QuestionTranslation questionTranslation)
        {
            // The result stays false when the input is null or an exception is caught. Otherwise
            // it is whatever ExecuteQuery reports.
            bool result = false;
            var values = new List<KeyValuePair<string, object>>();
            // Rows are added positionally, so the values in the Rows.Add call must follow this
            // column order and these types. Entity values are converted to the column types when
            // each row is added.
            DataTable dtAnswerChoiceTranslation = new DataTable();
            dtAnswerChoiceTranslation.Columns.Add("ID", typeof(int));
            dtAnswerChoiceTranslation.Columns.Add("AnswerChoiceId", typeof(int));
            dtAnswerChoiceTranslation.Columns.Add("AnswerChoiceText", typeof(string));
            dtAnswerChoiceTranslation.Columns.Add("LanguageId", typeof(byte));
            dtAnswerChoiceTranslation.Columns.Add("CreatedBy", typeof(short));
            dtAnswerChoiceTranslation.Columns.Add("CreatedDate", typeof(DateTime));
            dtAnswerChoiceTranslation.Columns.Add("ModifiedBy", typeof(short));
            dtAnswerChoiceTranslation.Columns.Add("ModifiedDate", typeof(DateTime));
            dtAnswerChoiceTranslation.Columns.Add("IsActive", typeof(bool));
            dtAnswerChoiceTranslation.Columns.Add("BeforeAnswerText", typeof(string));
            try
            {
                if (questionTranslation != null)
                {
                    // With no children the table stays empty but is still sent, so the procedure
                    // gets zero rows rather than a missing parameter.
                    if (questionTranslation.AnswerChoiceTranslation != null && questionTranslation.AnswerChoiceTranslation.Count > 0)
                    {
                        foreach (AnswerChoiceTranslation titles in questionTranslation.AnswerChoiceTranslation)
                        {
                            dtAnswerChoiceTranslation.Rows.Add(titles.ID, titles.AnswerChoiceId, titles.AnswerChoiceText, titles.LanguageId, titles.CreatedBy, titles.CreatedDate, titles.ModifiedBy, titles.ModifiedDate, titles.IsActive, titles.BeforeAnswerText);
                        }
                    }

                    //Create Parameters
                    SqlParameter[] procedureParams = 
                     {
                        new SqlParameter("@ID", questionTranslation.ID),
                        new SqlParameter("@QuestionId", questionTranslation.QuestionId),
                        new SqlParameter("@QuestionText", questionTranslation.QuestionText),
                        new SqlParameter("@Instructions",questionTranslation.Instructions),
                        new SqlParameter("@CreatedDate",questionTranslation.CreatedDate),
                        new SqlParameter("@CreatedBy", questionTranslation.CreatedBy),
                        new SqlParameter("@ModifiedDate", questionTranslation.ModifiedDate),
                        new SqlParameter("@ModifiedBy", questionTranslation.ModifiedBy),
                        new SqlParameter("@IsActive", questionTranslation.IsActive),                                                                         
                        new SqlParameter("@LanguageId", questionTranslation.LanguageId),
                        new SqlParameter("@AnswerChoiceTranslation", dtAnswerChoiceTranslation),
                        new SqlParameter("@TextBeforeAnswer", questionTranslation.TextBeforeAnswer),
                        new SqlParameter("@TextAfterAnswer", questionTranslation.TextAfterAnswer)
                    };
                    // Index 10 is @AnswerChoiceTranslation. Marking it Structured makes ADO.NET
                    // send the DataTable as a table-valued parameter. If the parameter array is
                    // reordered, this index must change with it.
                    procedureParams[10].SqlDbType = SqlDbType.Structured;
                    SqlCommand cmd = new SqlCommand("dbo.QuestionTranslationSave");
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    //Add Parameters
                    cmd.Parameters.AddRange(procedureParams);

                    //Execute Query
                    result = new SqlHelper().ExecuteQuery(cmd);

                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller only sees a false
                // result.
                ExceptionLogger.Log(ex);
            }
            return result;
        }
        /// <summary>
        /// Returns the question translations for a group and language, each with its answer choices
        /// filled in, using one procedure call that yields two result sets.
        /// </summary>
        public List<QuestionTranslation> QuestionTranslationSubQuestionGet(int GroupId,int languageId)
        {
            DataSet ds = new DataSet();
            List<QuestionTranslation> questionList = new List<QuestionTranslation>();
            List<AnswerChoiceTranslation> listAnswerChoices = new List<AnswerChoiceTranslation>();
            string categoryIds = string.Empty;
            try
            {
                //Create Parameters
                SqlParameter[] procedureParams = 
                     {
                        new SqlParameter("@GroupId", GroupId),
                        new SqlParameter("@LanguageID", languageId)
                     };
                SqlCommand cmd = new SqlCommand("dbo.QuestionTranslationGet ");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                //Add Parameters
                cmd.Parameters.AddRange(procedureParams);

                //Execute Query
                ds = new SqlHelper().GetDataSet(cmd);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // If a result set is empty, its list stays as the empty list created above
                        // rather than null.
                        if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                        {
                            questionList = ds.Tables[0].ConvertToList<QuestionTranslation>();
                        }
                        // The second result set holds the answer choices for all questions. The
                        // loop below splits them across the questions.
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            listAnswerChoices = ds.Tables[1].ConvertToList<AnswerChoiceTranslation>();
                        }
                    }
                }
                //Bind Children
                if (questionList != null && questionList.Count > 0)
                {
                    List<AnswerChoiceTranslation> answerChoices = null;
                    // Each question gets the choices whose QtId matches its ID. For example,
                    // question ID 7 receives every choice with QtId 7. A question with no match
                    // gets an empty list, not null.
                    for (int i = 0; i < questionList.Count; i++)
                    {
                        answerChoices = new List<AnswerChoiceTranslation>();
                        answerChoices = listAnswerChoices.Where(p => p.QtId == questionList[i].ID).ToList();
                        questionList[i].AnswerChoiceTranslation = answerChoices;
                    }
                }


            }
            catch (Exception ex)
            {
                // Unlike the save method, the error is rethrown after logging, so callers must
                // handle failures themselves.
                ExceptionLogger.Log(ex);
                throw;
            }
            return questionList;
        }
    }
}
