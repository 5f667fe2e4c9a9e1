/*
 * Data access for survey questions and their answer choices, split over two paths. Simple lookups
 * go through the inherited generic Get, steered by the instance flags AppendGetSetAfterProcName,
 * ExcludedFields and ExcludedAllOneToManyFieldsForGet and by the child map built in the
 * constructor; because these are instance state, what one method sets stays in place for the next
 * call on the same manager. Saves, deletes, association checks and custom reads instead build a
 * SqlCommand for a named stored procedure and run it through a new SqlHelper. The hand-built read
 * methods log and rethrow errors, while save, delete, check and GetMappedQuestion log them and
 * return a default result.
 */
namespace PMSBL.Manager
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using PMSBL.Entity;
    using PMSDAL;
    using PMSLIB;

    public class QuestionManager : BaseParentChildEntity<Question>
    {
        /// <summary>
        /// Runs once per instance to set up the inherited Get/Save machinery. QId is listed in
        /// ExcludedFieldsForGet, and the AnswerChoice collection is registered as a child kept in
        /// the AnswerChoice table and linked back through its QuestionId column.
        /// </summary>
        public QuestionManager()
        {
            ExcludedFieldsForGet = new string[] { "QId" };
            ChildEntityInfoList = new List<ChildEntityInfo>() {
                new ChildEntityInfo() { //Add child enity 
                    EnableSmartDBCallingForSave = true,
                    ParentProperty = new FieldMapping() { // Collection Property name in MASTER class (eg. InvestigationValues prop under Investigation Class)
                        EntityFieldName = "AnswerChoice",
                        DatabaseFieldName = "ID"
                    },
                    ChildProperty = new FieldMapping()
                    { // Child Collection property name in Child class (eg. Investigations prop under InvestigationValues Class)
                        EntityFieldName = null, //(provide null or not declare this property at all) bcze this relationship is completely database driven and does not require any join from Entity side.
                        DatabaseFieldName = "QuestionId" // it is must to mention database reference field for {U} operation
                    },
                    TableName = "AnswerChoice" // Proper Table Name
                }
            };
        }

        /// <summary>
        /// All five filters go to the inherited Get on every call, including zero IDs and null
        /// strings; the stored procedure alone decides whether such values mean "no filter". This
        /// method does not set AppendGetSetAfterProcName, so it runs with whatever value an earlier
        /// call on this instance left.
        /// </summary>
        public List<Question> QuestionSearch(int questionID, int questionCategoryID, int questionTypeID, string questionText, string questionName)
        {
            List<KeyValuePair<string, Object>> filterConditions = new List<KeyValuePair<string, Object>>();
            filterConditions.Add(new KeyValuePair<string, Object>("@ID", questionID));
            filterConditions.Add(new KeyValuePair<string, Object>("@QuestionCategoryId", questionCategoryID));
            filterConditions.Add(new KeyValuePair<string, Object>("@QuestionTypeId", questionTypeID));
            filterConditions.Add(new KeyValuePair<string, Object>("@QuestionName", questionName));
            filterConditions.Add(new KeyValuePair<string, Object>("@QuestionText", questionText));
            var collection = Get(filterConditions);
            return collection;
        }

        public List<Question> QuestionSearch(int questionID, int oldFeatureID, int questionCategoryID, int questionTypeID, string questionText, string questionName)
        {
            List<KeyValuePair<string, Object>> filterConditions = new List<KeyValuePair<string, Object>>();
            filterConditions.Add(new KeyValuePair<string, Object>("@ID", questionID));
            filterConditions.Add(new KeyValuePair<string, Object>("@OldFeatureID", oldFeatureID));
            filterConditions.Add(new KeyValuePair<string, Object>("@QuestionCategoryId", questionCategoryID));
            filterConditions.Add(new KeyValuePair<string, Object>("@QuestionTypeId", questionTypeID));
            filterConditions.Add(new KeyValuePair<string, Object>("@QuestionName", questionName));
            filterConditions.Add(new KeyValuePair<string, Object>("@QuestionText", questionText));
            var collection = Get(filterConditions);
            return collection;
        }

        /// <summary>
        /// Runs dbo.QuestionSearchByIdandTextGet and keeps only ID and QuestionName from the first
        /// result table, so every other Question property stays at its default. If there are no
        /// rows, the result is an empty list.
        /// </summary>
        public List<Question> QuestionSearchByIdandTextGet(String searchtext, int CategoryId)
        {
            DataSet Ds = new DataSet();
            List<Question> questionList = new List<Question>();
            try
            {
                Question question;
                SqlParameter[] sqlParam = { 
                    new SqlParameter("@SearchText", searchtext),
                    new SqlParameter("@Category", CategoryId),  
                };
                SqlCommand sqlcmd = new SqlCommand("dbo.QuestionSearchByIdandTextGet");
                sqlcmd.CommandType = CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(sqlParam);
                SqlHelper sqlHelper = new SqlHelper();
                Ds = sqlHelper.GetDataSet(sqlcmd);
                if (Ds != null && Ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in Ds.Tables[0].Rows)
                    {
                        question = new Question();
                       
                        // DBNull is checked before converting because Convert.ToInt32 throws on
                        // DBNull. A NULL ID becomes 0 and a NULL name becomes an empty string.
                        if (!dr.IsNull("ID"))
                            question.ID = Convert.ToInt32(dr["ID"]);
                        else
                            question.ID = 0;
                        if (!dr.IsNull("QuestionName"))
                            question.QuestionName = Convert.ToString(dr["QuestionName"]);
                        else
                            question.QuestionName = "";
                        questionList.Add(question);
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown with a bare throw, which keeps the
                // original stack trace for the caller.
                ExceptionLogger.Log(ex);
                throw;
            }


            return questionList;
        }

        /// <summary>
        /// Plain filtered Get with the procedure-name flag set. It does not clear ExcludedFields or
        /// ExcludedAllOneToManyFieldsForGet, so an earlier QuestionQueryBuilderGet(list) on this
        /// instance still shapes its result.
        /// </summary>
        public List<Question> QuestionGet(List<KeyValuePair<string, Object>> list)
        {
            AppendGetSetAfterProcName = true;
            var collection = Get(list);
            return collection;
        }
        /// <summary>
        /// Narrows the inherited Get: one-to-many children are skipped and the four listed fields
        /// are excluded. Nothing in this class resets these instance settings, so later Get-based
        /// calls on the same manager still carry them.
        /// </summary>
        public List<Question> QuestionQueryBuilderGet(List<KeyValuePair<string, Object>> list)
        {
            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;
            ExcludedFields = new string[] { "QuestionTypeId","Instructions","QuestionCategory","QuestionType" };
            var collection = Get(list);
            return collection;
        }

        

        /// <summary>
        /// Sends four filters to dbo.QuestionQueryBuilderGet and maps rows exactly as
        /// QuestionSearchByIdandTextGet does: ID and QuestionName only, with NULLs turned into 0
        /// and an empty string.
        /// </summary>
        public List<Question> QuestionQueryBuilderGet(int ID,string questionName, string questionText , int CategoryId)
        {
            DataSet Ds = new DataSet();
            List<Question> questions = new List<Question>();
            string ProcName = string.Empty;
            try
            {
                Question question;
                SqlParameter[] sqlParam = new SqlParameter[]{
                new SqlParameter("@ID", ID),
                new SqlParameter("@QuestionName", questionName),  
                new SqlParameter("@QuestionText",  questionText),
                new SqlParameter("@QuestionCategoryId",  CategoryId),
                };
                SqlCommand sqlcmd = new SqlCommand("dbo.QuestionQueryBuilderGet");
                sqlcmd.CommandType = CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(sqlParam);
                SqlHelper sqlHelper = new SqlHelper();
                Ds = sqlHelper.GetDataSet(sqlcmd);
                if (Ds != null && Ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in Ds.Tables[0].Rows)
                    {
                        question = new Question();
                        if (!dr.IsNull("ID"))
                            question.ID = Convert.ToInt32(dr["ID"]);
                        else
                            question.ID = 0;
                        if (!dr.IsNull("QuestionName"))
                            question.QuestionName = Convert.ToString(dr["QuestionName"]);
                        else
                            question.QuestionName = "";
                        questions.Add(question);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }


            return questions;
        }

        /// <summary>
        /// Calls the same procedure with no parameters at all, so the result depends only on how
        /// dbo.QuestionQueryBuilderGet treats parameters it does not receive. Rows map to ID and
        /// QuestionName as in the four-filter overload.
        /// </summary>
        public List<Question> QuestionQueryBuilderGet()
        {
            DataSet Ds = new DataSet();
            List<Question> questions = new List<Question>();
            string ProcName = string.Empty;
            try
            {
                Question question;

                SqlCommand sqlcmd = new SqlCommand("dbo.QuestionQueryBuilderGet");
                sqlcmd.CommandType = CommandType.StoredProcedure;
                SqlHelper sqlHelper = new SqlHelper();
                Ds = sqlHelper.GetDataSet(sqlcmd);
                if (Ds != null && Ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in Ds.Tables[0].Rows)
                    {
                        question = new Question();
                        if (!dr.IsNull("ID"))
                            question.ID = Convert.ToInt32(dr["ID"]);
                        else
                            question.ID = 0;
                        if (!dr.IsNull("QuestionName"))
                            question.QuestionName = Convert.ToString(dr["QuestionName"]);
                        else
                            question.QuestionName = "";
                        questions.Add(question);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }


            return questions;
        }

        /// <summary>
        /// Returns the DataSet from GetAllQuestionsWithCategory without mapping it, so callers read
        /// its tables and columns themselves. The procedure name has no schema prefix, unlike the
        /// other calls in this class. Errors are logged and rethrown.
        /// </summary>
        public DataSet GetAllQuestions()
        {
            DataSet Ds = new DataSet();
            DataTable newDS = new DataTable();
            List<Question> questions = new List<Question>();
            string ProcName = string.Empty;
            try
            {
                SqlCommand sqlcmd = new SqlCommand("GetAllQuestionsWithCategory");
                sqlcmd.CommandType = CommandType.StoredProcedure;
                SqlHelper sqlHelper = new SqlHelper();
                Ds = sqlHelper.GetDataSet(sqlcmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }


            return Ds;
        }
        /// <summary>
        /// Same as GetAllQuestions, but for GetAllQuestionsForExternalSampleWithCategory.
        /// </summary>
        public DataSet GetAllQuestionsExternalSample()
        {
            DataSet Ds = new DataSet();
            DataTable newDS = new DataTable();
            List<Question> questions = new List<Question>();
            string ProcName = string.Empty;
            try
            {
                SqlCommand sqlcmd = new SqlCommand("GetAllQuestionsForExternalSampleWithCategory");
                sqlcmd.CommandType = CommandType.StoredProcedure;
                SqlHelper sqlHelper = new SqlHelper();
                Ds = sqlHelper.GetDataSet(sqlcmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

return Ds;
        }

        /// <summary>
        /// Saves a question and all its answer choices in a single call to dbo.QuestionSave and
        /// returns the scalar SqlHelper yields, converted with ToIntSafe. It returns 0 when
        /// question is null, and also when anything throws, because the exception is logged and not
        /// rethrown.
        /// </summary>
        public int QuestionSave(Question question)
        {
            int result = 0;
            var filterConditions = new List<KeyValuePair<string, Object>>();
            // This table is the shape of the @AnswerChoice table-valued parameter. SQL Server
            // matches a structured parameter's columns by position, so these thirteen columns must
            // keep the order and types of the database table type, and each Rows.Add below must
            // list its values in this same order.
            DataTable dataTableAnswerChoice = new DataTable();
            dataTableAnswerChoice.Columns.Add("ID", typeof(int));
            dataTableAnswerChoice.Columns.Add("AnswerChoiceSequence", typeof(Int16));
            dataTableAnswerChoice.Columns.Add("AnswerChoiceText", typeof(string));
            dataTableAnswerChoice.Columns.Add("IsThisDefaultAnswer", typeof(bool));
            dataTableAnswerChoice.Columns.Add("CreatedBy", typeof(Int16));
            dataTableAnswerChoice.Columns.Add("CreatedDate", typeof(DateTime));
            dataTableAnswerChoice.Columns.Add("ModifiedBy", typeof(Int16));
            dataTableAnswerChoice.Columns.Add("ModifiedDate", typeof(DateTime));
            dataTableAnswerChoice.Columns.Add("IsActive", typeof(bool));
            dataTableAnswerChoice.Columns.Add("IsNoneoftheAbove", typeof(bool));
            dataTableAnswerChoice.Columns.Add("ParentAnswerChoice", typeof(int));
            dataTableAnswerChoice.Columns.Add("KeepPosition", typeof(bool));
            dataTableAnswerChoice.Columns.Add("BeforeAnswerText", typeof(string));

            try
            {
                if (question != null)
                {
                    // With no choices the table is still sent, just empty, so the procedure
                    // receives @AnswerChoice on every save.
                    if (question.AnswerChoice != null && question.AnswerChoice.Count > 0)
                    {
                        foreach (AnswerChoice ansChoice in question.AnswerChoice)
                        {
                            // Rows.Add is positional. Swapping two arguments writes them into the
                            // wrong columns, or throws if a value cannot be converted to that
                            // column's type.
                            dataTableAnswerChoice.Rows.Add(
                                ansChoice.ID,
                                ansChoice.AnswerChoiceSequence,
                                ansChoice.AnswerChoiceText,
                                ansChoice.IsThisDefaultAnswer,
                                ansChoice.CreatedBy,
                                ansChoice.CreatedDate,
                                ansChoice.ModifiedBy,
                                ansChoice.ModifiedDate,
                                ansChoice.IsActive,
                                ansChoice.IsNoneoftheAbove,
                                ansChoice.ParentAnswerChoice,
                                ansChoice.KeepPosition,
                                ansChoice.BeforeAnswerText                                  
                                );
                        }

                    }

                    // Named parameters for the question row. Setting SqlDbType.Structured on
                    // @AnswerChoice sends the DataTable as a table-valued parameter, so the
                    // choices travel in the same call as the question.
                    SqlParameter[] sqlParam = {
                                                  new SqlParameter("@ID",question.ID),
                                                  new SqlParameter("@QuestionCategoryId",question.QuestionCategoryId),
                                                  new SqlParameter("@QuestionTypeId",question.QuestionTypeId),
                                                  new SqlParameter("@QuestionName",question.QuestionName),
                                                  new SqlParameter("@QuestionText",question.QuestionText),
                                                  new SqlParameter("@Instructions",question.Instructions),
                                                  new SqlParameter("@CreatedDate",question.CreatedDate),
                                                  new SqlParameter("@CreatedBy",question.CreatedBy),
                                                  new SqlParameter("@ModifiedDate",question.ModifiedDate),
                                                  new SqlParameter("@ModifiedBy",question.ModifiedBy),
                                                  new SqlParameter("@IsActive",question.IsActive),
                                                  new SqlParameter("@AnswerChoice",dataTableAnswerChoice){SqlDbType=SqlDbType.Structured},
                                                  new SqlParameter("@IsRandom",question.IsRandom),
                                                  new SqlParameter("@IsGridType ",question.IsGridType),
                                                  new SqlParameter("@GroupId ",question.GroupId),
                                                  new SqlParameter("@IsHtmlType ",question.IsHtmlType),
                                                  new SqlParameter("@TextBeforeAnswer",question.TextBeforeAnswer),
                                                  new SqlParameter("@TextAfterAnswer",question.TextAfterAnswer)
                                              };
                    SqlCommand sqlcmd = new SqlCommand("dbo.QuestionSave");
                    sqlcmd.CommandType = CommandType.StoredProcedure;
                    sqlcmd.Parameters.AddRange(sqlParam);
                    SqlHelper sqlHelper = new SqlHelper();
                    result = sqlHelper.ExecuteScalar(sqlcmd).ToIntSafe();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return result;

        }

        /// <summary>
        /// Calls dbo.IsAnswerChoicePanelistAssociated for one choice of one question and reads the
        /// result with ToIntSafe.
        /// </summary>
        public bool IsAnswerChoicePanelistAssociated(int questionID, int answerChoiceID)
        {
            int answerChoice = 0;
            DataTable dtAnswerChoice = new DataTable();
            SqlParameter[] sqlParam = {
                                              new SqlParameter("@AnswerChoiceID",answerChoiceID),
                                              new SqlParameter("@QuestionID",questionID)
                                          };
            SqlCommand sqlcmd = new SqlCommand("dbo.IsAnswerChoicePanelistAssociated");
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddRange(sqlParam);
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                dtAnswerChoice = sqlHelper.GetDataTable(sqlcmd);
                // Only the first cell of the first row is read; any extra rows or columns are
                // ignored.
                if (dtAnswerChoice != null && dtAnswerChoice.Rows.Count > 0)
                {
                    answerChoice = dtAnswerChoice.Rows[0][0].ToIntSafe();
                }


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            // A first cell of 3 gives false. A value of 0, a negative value, no rows, or a logged
            // exception (the value stays 0) all give true.
            return answerChoice <= 0;

        }

        /// <summary>
        /// Runs dbo.AnswerChoiceDelete for one choice of one question and records modifiedByID. It
        /// returns ExecuteQuery's result, or false if the call throws (the exception is logged).
        /// </summary>
        public bool DeleteAnswerChoice(int questionID, int answerChoiceID, int modifiedByID)
        {
            bool result = false;

            SqlParameter[] sqlParam = {
                                              new SqlParameter("@AnswerChoiceID",answerChoiceID),
                                              new SqlParameter("@QuestionID",questionID),
                                              new SqlParameter("@ModifiedBy",modifiedByID)
                                          };
            SqlCommand sqlcmd = new SqlCommand("dbo.AnswerChoiceDelete");
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddRange(sqlParam);
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                result = sqlHelper.ExecuteQuery(sqlcmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return result;

        }

        /// <summary>
        /// Same pattern as IsAnswerChoicePanelistAssociated, but for a whole question. It returns
        /// true when the first cell is 0 or less, when there are no rows, or when the call fails.
        /// </summary>
        public bool IsQuestionPanelistAssociated(int questionID)
        {
            int answerChoice = 0;
            DataTable dtAnswerChoice = new DataTable();
            SqlParameter[] sqlParam = {
                                              new SqlParameter("@QuestionID",questionID)
                                          };
            SqlCommand sqlcmd = new SqlCommand("dbo.IsQuestionPanelistAssociated");
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddRange(sqlParam);
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                dtAnswerChoice = sqlHelper.GetDataTable(sqlcmd);
                if (dtAnswerChoice != null && dtAnswerChoice.Rows.Count > 0)
                {
                    answerChoice = dtAnswerChoice.Rows[0][0].ToIntSafe();
                }


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            if (answerChoice > 0)
                return false;
            else
                return true;

        }

        /// <summary>
        /// Sends the caller's ModifiedBy, ModifiedDate and IsActive along with the ID, so the
        /// procedure receives the audit values and active flag as set on the entity. A logged
        /// failure returns false.
        /// </summary>
        public bool QuestionDelete(Question question)
        {
            bool result = false;
            SqlParameter[] sqlParam = {
                                              new SqlParameter("@QuestionID",question.ID),
                                              new SqlParameter("@ModifiedBy",question.ModifiedBy),
                                              new SqlParameter("@ModifiedDate",question.ModifiedDate),
                                              new SqlParameter("@IsActive",question.IsActive)
                                          };
            SqlCommand sqlcmd = new SqlCommand("dbo.QuestionDelete");
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddRange(sqlParam);
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                result = sqlHelper.ExecuteQuery(sqlcmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return result;
        }

        /// <summary>
        /// Builds a small MappedQuestion from the first row the inherited Get returns. It returns
        /// null without touching the database when QuestionId is 0 or negative, and also returns
        /// null when nothing matches or the call throws.
        /// </summary>
        public MappedQuestion GetMappedQuestion(int QuestionId, int isMappedQuestion = 0)
        {
            MappedQuestion mappedQuestion = null;
            try
            {
                if (QuestionId > 0)
                {
                    List<KeyValuePair<string, Object>> filterConditions = new List<KeyValuePair<string, Object>>();
                    filterConditions.Add(new KeyValuePair<string, Object>("@ID", QuestionId));
                    filterConditions.Add(new KeyValuePair<string, Object>("@IsMappedQuestion", isMappedQuestion));
                    // The flag is set inside the positive-ID branch, so a call with QuestionId <=
                    // 0 leaves it unchanged.
                    AppendGetSetAfterProcName = true;

                    var collection = Get(filterConditions);
                    if (collection != null && collection.Count > 0)
                    {
                        // Only QuestionText comes from the first match. QuestionId echoes the
                        // argument rather than the row's ID.
                        mappedQuestion= new MappedQuestion{
                                    QuestionId=QuestionId,
                                    QuestionText=collection.First().QuestionText
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return mappedQuestion;
        }


        #region GridType

        /// <summary>
        /// Get Question Based on GroupId,for GridType
        /// </summary>
        /// <param name="GroupId"></param>
        /// <param name="LanguageId"></param>
        /// <returns>List<Question></returns>
        public List<Question> QuestionGridSubQuestionGet(int GroupId, int LanguageId = 6)
        {
            // Loads the questions of one grid group together with their answer choices from a
            // single procedure call, then nests the choices under their questions.
            DataSet dataSet = new DataSet();

            List<Question> questionList = new List<Question>();
            List<AnswerChoice> answerChoicelist = new List<AnswerChoice>();
            string ProcName = string.Empty;
            try
            {
                SqlParameter[] sqlParam = { 
                    new SqlParameter("@GroupId", GroupId),
                    new SqlParameter("@LanguageId",LanguageId)  
                };
                SqlCommand sqlcmd = new SqlCommand("dbo.QuestionGet");
                sqlcmd.CommandType = CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(sqlParam);
                SqlHelper sqlHelper = new SqlHelper();
                dataSet = sqlHelper.GetDataSet(sqlcmd);
                // dbo.QuestionGet is expected to return two result tables: questions first, then
                // their answer choices.
                if (dataSet != null && dataSet.Tables.Count > 0)
                {
                    if (dataSet.Tables[0] != null && dataSet.Tables[0].Rows.Count > 0)
                    {
                        // ConvertToList maps rows onto Question properties. If the first table is
                        // empty, the list stays empty and the method returns it without attaching
                        // any choices.
                        questionList = dataSet.Tables[0].ConvertToList<Question>();

                    }
                    if (dataSet.Tables[1] != null && dataSet.Tables[1].Rows.Count > 0)
                    {
                        answerChoicelist = dataSet.Tables[1].ConvertToList<AnswerChoice>();

                    }

                }

                // Choices are attached by matching each choice's QId to a question's ID. Example:
                // questions 10 and 11 with choices whose QId is 10, 10 and 11 give question 10 two
                // choices and question 11 one. A question with no match gets an empty list, not
                // null, and a choice whose QId matches no question is dropped.
                if (questionList != null && questionList.Count > 0)//relationwise answerchoice list
                {
                    List<AnswerChoice> answerChoiceLists = null; ;
                    for (int i = 0; i < questionList.Count; i++)
                    {
                        answerChoiceLists = new List<AnswerChoice>();
                        answerChoiceLists = answerChoicelist.Where(q => q.QId == questionList[i].ID).ToList();
                        questionList[i].AnswerChoice = answerChoiceLists;
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                // Logged and rethrown, unlike the grid save and delete methods below, which return
                // false on failure.
                throw;
            }


            return questionList;
        }

        /// <summary>
        /// Save Question for GridType
        /// </summary>
        /// <param name="GroupId"></param>
        /// <param name="GridTypeSchema"></param>
        /// <returns>bool</returns>
        public bool QuestionGridTypeSchemaSave(int GroupId, string GridTypeSchema)
        {
            // Passes GridTypeSchema to dbo.QuestionGridTypeSchemaSave for the group without
            // parsing or checking it here. It returns ExecuteQuery's result, or false after a
            // logged exception.
            bool result = false;
            try
            {
                SqlParameter[] sqlParam = {
                    new SqlParameter("@GroupId",GroupId),
                    new SqlParameter("@GridTypeSchema",GridTypeSchema)
                    };

                SqlCommand sqlcmd = new SqlCommand("dbo.QuestionGridTypeSchemaSave");
                sqlcmd.CommandType = CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(sqlParam);
                SqlHelper sqlHelper = new SqlHelper();
                result = sqlHelper.ExecuteQuery(sqlcmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return result;

        }

        /// <summary>
        /// Delete answerchoice method for griddedType
        /// </summary>
        /// <param name="parentanswerChoiceID"></param>
        /// <param name="modifiedByID"></param>
        /// <returns></returns>
        public bool DeleteAnswerChoiceGridType(int parentanswerChoiceID, int modifiedByID)
        {
            // Deletes by parent answer choice ID through dbo.AnswerChoiceGridTypeDelete, so no
            // question ID is sent; the procedure decides which rows go with that parent. It
            // returns false after a logged failure.
            bool result = false;

            SqlParameter[] sqlParam = {
                                              new SqlParameter("@ParentAnswerChoiceID",parentanswerChoiceID),
                                              new SqlParameter("@ModifiedBy",modifiedByID)
                                          };
            SqlCommand sqlcmd = new SqlCommand("dbo.AnswerChoiceGridTypeDelete");
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddRange(sqlParam);
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                result = sqlHelper.ExecuteQuery(sqlcmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return result;

        }

        /// <summary>
        /// Is answerchoice for griddtype  panelist associated
        /// </summary>
        /// <param name="groupquestionID"></param>
        /// <param name="parentanswerChoiceID"></param>
        /// <returns>bool</returns>
        public bool IsAnswerChoicePanelistAssociatedForGridType(int groupquestionID, int parentanswerChoiceID)
        {
            // Grid counterpart of IsAnswerChoicePanelistAssociated, keyed by group question and
            // parent choice. It returns true when the first cell is 0 or less, when there are no
            // rows, or when the call fails.
            int answerChoice = 0;
            DataTable dtAnswerChoice = new DataTable();
            SqlParameter[] sqlParam = {
                                              new SqlParameter("@ParentAnswerChoiceID",parentanswerChoiceID),
                                              new SqlParameter("@GroupQuestionID",groupquestionID)
                                          };
            SqlCommand sqlcmd = new SqlCommand("dbo.IsAnswerChoicePanelistAssociatedForGridType");
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddRange(sqlParam);
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                dtAnswerChoice = sqlHelper.GetDataTable(sqlcmd);
                if (dtAnswerChoice != null && dtAnswerChoice.Rows.Count > 0)
                {
                    answerChoice = dtAnswerChoice.Rows[0][0].ToIntSafe();
                }


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return answerChoice <= 0;

        }

        /// <summary>
        /// Check is question panelist associated for griddedtype
        /// </summary>
        /// <param name="questionID"></param>
        /// <returns>Bool</returns>
        public bool IsQuestionPanelistAssociatedGridType(int questionID)
        {
            // Grid counterpart of IsQuestionPanelistAssociated with the same return rule: any
            // first cell above 0 gives false, and everything else gives true.
            int answerChoice = 0;
            DataTable dtAnswerChoice = new DataTable();
            SqlParameter[] sqlParam = {
                                              new SqlParameter("@QuestionID",questionID)
                                          };

            SqlCommand sqlcmd = new SqlCommand("dbo.IsQuestionPanelistAssociatedGridType");
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddRange(sqlParam);
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                dtAnswerChoice = sqlHelper.GetDataTable(sqlcmd);
                if (dtAnswerChoice != null && dtAnswerChoice.Rows.Count > 0)
                {
                    answerChoice = dtAnswerChoice.Rows[0][0].ToIntSafe();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            if (answerChoice > 0)
                return false;
            else
                return true;

        }

        /// <summary>
        /// Delete for griddtype
        /// </summary>
        /// <param name="questionId"></param>
        /// <param name="modifiedBy"></param>
        /// <returns>bool</returns>
        public bool QuestionGridTypeDelete(int questionId, int modifiedBy)
        {
            // The grid delete sends only the question ID and modifier, with no ModifiedDate or
            // IsActive, unlike QuestionDelete. It returns false after a logged failure.
            bool result = false;
            SqlParameter[] sqlParam = {
                                              new SqlParameter("@QuestionID",questionId),
                                              new SqlParameter("@ModifiedBy",modifiedBy)
                                          };
            SqlCommand sqlcmd = new SqlCommand("dbo.QuestionGridTypeDelete");
            sqlcmd.CommandType = CommandType.StoredProcedure;
            sqlcmd.Parameters.AddRange(sqlParam);
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                result = sqlHelper.ExecuteQuery(sqlcmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return result;
        }

        #endregion
    }
}
