/*
 * Loads survey questions and their answer choices from stored procedures and prepares them for
 * display, and also reads and writes polling data. Some single-question Get overloads configure
 * the inherited loader's instance settings and call Get(QuestionID). Others call
 * QuestionGetByLanguage directly and map its first two result tables. Both kinds then overlay the
 * caller's display settings onto the loaded question. The list loaders attach answer choices to
 * each question by matching QId to ID, and for grid questions fetch sub-questions through
 * QuestionManager before building an HTML table with CreateGridTypeQuestionView. Loader settings
 * are instance fields, so they remain set between calls on the same manager.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;
using System.Linq;
using System.Web;
using System.Data;

namespace PMSBL.Manager
{
    public class XQuestionManager : BaseParentChildEntity<XQuestion>
    {
        /// <summary>
        /// Registers one child relation for the base class: rows of the AnswerChoice table whose
        /// QuestionId column matches the question's ID column, with AnswerChoice as the parent-side
        /// entity property.
        /// </summary>
        public XQuestionManager ()
    {
                ChildEntityInfoList = new List<ChildEntityInfo>
                {
                        new ChildEntityInfo() 
                        { 
                            EnableSmartDBCallingForSave = true,
                            ParentProperty = new FieldMapping() { EntityFieldName = "AnswerChoice", DatabaseFieldName = "ID" },
                            ChildProperty = new FieldMapping() { EntityFieldName = null, DatabaseFieldName = "QuestionId" },
                            TableName = "AnswerChoice"
                        }
                };
    }

        /// <summary>
        /// Loads one question through QuestionGetWithTranslationCheck and then applies the caller's
        /// settings. MaxLength and Validation replace the stored values only when non-null, so null
        /// keeps the stored value while an empty string overwrites it. Mandatory and IsNonEditable
        /// are always overwritten.
        /// </summary>
        public XQuestion Get(string MaxLength, string Validation, bool Mandatory, int QuestionID
            , bool IsNonEditable)
        {
            XQuestion _question = null;

            try
            {
                // These names are set in ExcludedFieldsForGet before the inherited Get call;
                // several of them are then filled from the arguments instead.
                ExcludedFieldsForGet = new string[] 
                { 
                                       "MaxLength"
                                        ,"Validation"
                                        ,"MinRange"
                                        ,"MaxRange"
                                        ,"MinDt"
                                        ,"MaxDt"
                                        ,"Sequence"
                                        ,"Mandatory"
                                        ,"IsNonEditable"
                                        ,"Answer"
                                       };

                // The procedure name and the append flag are set before the inherited Get and stay
                // on this instance for any later call.
                this.AppendGetSetAfterProcName = true;
                this.CustomProcedure = "QuestionGetWithTranslationCheck";

                _question = this.Get(QuestionID);

                // When no question is found, null is returned and none of the overrides run.
                if (_question != null)
                {
                    if (MaxLength != null)
                        _question.MaxLength = MaxLength;
                    if (Validation != null)
                        _question.Validation = Validation;
                    _question.Mandatory = Mandatory;
                    _question.IsNonEditable = IsNonEditable;
                }

            }
            catch (Exception ex)
            {
                // The exception is logged, then rethrown with a bare throw, which keeps the
                // original stack trace.
                ExceptionLogger.Log(ex);
                throw;
            }
            return _question;
        }

        /// <summary>
        /// This variant adds range, date and minimum-length overrides and an optional market
        /// filter, and builds the grid view for grid questions. Each string override applies only
        /// when it is not null or whitespace, except Validation, which applies whenever it is
        /// non-null.
        /// </summary>
        public XQuestion Get(string MaxLength, string Validation,string MinChar, string MinRange, string MaxRange, DateTime? MinDt, DateTime? MaxDt, 
            bool Mandatory, int QuestionID,bool IsNonEditable,int MarketId)
        {
            XQuestion _question = null;

            try
            {
                ExcludedFieldsForGet = new string[] 
                { 
                                        "MaxLength"
                                        ,"Validation"
                                        ,"MinChar"
                                        ,"MinRange"
                                        ,"MaxRange"
                                        ,"MinDt"
                                        ,"MaxDt"
                                        ,"Sequence"
                                        ,"Mandatory"
                                        ,"IsNonEditable"
                                        ,"Answer"
                                       };

                this.AppendGetSetAfterProcName = true;
                this.CustomProcedure = "QuestionGetWithTranslationCheck";

                // @MarketId is added only for a nonzero market; the list is stored in an instance
                // field that the inherited Get reads.
                if (MarketId != 0)
                {
                    this.UserDefinedSPParameter = new List<KeyValuePair<string, string>>
                       {
                           new KeyValuePair<string,string>("@MarketId",MarketId.ToStringSafe())
                       };
                }

                _question = this.Get(QuestionID);

                if (_question != null)
                {
                    // Here a whitespace-only MaxLength such as "  " keeps the stored value,
                    // whereas the first overload would overwrite it.
                    if (!string.IsNullOrWhiteSpace(MaxLength))
                        _question.MaxLength = MaxLength;
                    if (Validation != null)
                        _question.Validation = Validation;
                    _question.Mandatory = Mandatory;
                    _question.IsNonEditable = IsNonEditable;

                    if (!string.IsNullOrWhiteSpace(MinRange))
                        _question.MinRange = MinRange;
                    if (!string.IsNullOrWhiteSpace(MaxRange))
                        _question.MaxRange = MaxRange;
                    // DateTime.MinValue is treated like no date. For example, passing
                    // default(DateTime) keeps the stored MinDt, while 2020-01-01 replaces it.
                    if (MinDt.HasValue && MinDt != DateTime.MinValue)
                        _question.MinDt = MinDt;
                    if (MaxDt.HasValue && MaxDt != DateTime.MinValue)
                        _question.MaxDt = MaxDt;
                    // The MinChar argument is written to the MinLength property.
                    if (!string.IsNullOrWhiteSpace(MinChar))
                        _question.MinLength = MinChar;

                    // This variant checks IsGridType alone. Sub-questions are loaded with the
                    // fixed second argument 6 and must be set before the view is built, because
                    // CreateGridTypeQuestionView returns an empty string unless both SubQuestions
                    // and AnswerChoice are non-empty.
                    if(_question.IsGridType.ToBooleanSafe())
                    {
                        QuestionManager questionManager = new QuestionManager();

                        _question.SubQuestions = questionManager.QuestionGridSubQuestionGet(_question.ID,6);
                        _question.GridTypeQuestionView = CreateGridTypeQuestionView( _question);
                    }
                }
                // Decoding runs in its own try block, so a failure here is logged and swallowed.
                // This also covers the not-found case, in which case the method returns null after
                // logging.
                try
                {
                    _question.QuestionText = HttpUtility.HtmlDecode(_question.QuestionText);
                    _question.Instructions = HttpUtility.HtmlDecode(_question.Instructions);
                }
                catch(Exception ex)
                {
                    ExceptionLogger.Log(ex);
                }

            }
            catch
            {
                // Errors outside the decode step are rethrown here without being logged.
                throw;
            }
            return _question;
        }

        /// <summary>
        /// Returns a Single Question translated if available, for the campaign passed.
        /// </summary>
        public XQuestion Get(string MaxLength, string Validation, bool Mandatory, int QuestionID, int CampaignId
            , bool IsNonEditable)
        {
            // Adds @CampaignId only when CampaignId is nonzero, in the same way the market
            // overload adds @MarketId.
            XQuestion _question = null;

            try
            {
                // This exclusion list is shorter than in the other inherited-loader overloads:
                // MinRange, MaxRange, MinDt and MaxDt are not listed, and no argument overrides
                // them.
                ExcludedFieldsForGet = new string[] 
                { 
                                        "MaxLength"
                                        ,"Validation"
                                        ,"Sequence"
                                        ,"Mandatory"
                                        ,"IsNonEditable"
                                        ,"Answer"
                                       };

                this.AppendGetSetAfterProcName = true;
                this.CustomProcedure = "QuestionGetWithTranslationCheck";

                if (CampaignId != 0)
                {
                    this.UserDefinedSPParameter = new List<KeyValuePair<string, string>>
                       {
                           new KeyValuePair<string,string>("@CampaignId",CampaignId.ToStringSafe())
                       };
                }

                _question = this.Get(QuestionID);

                if (_question != null)
                {
                    if (MaxLength != null)
                        _question.MaxLength = MaxLength;
                    if (Validation != null)
                        _question.Validation = Validation;
                    _question.Mandatory = Mandatory;
                    _question.IsNonEditable = IsNonEditable;
                    // Unlike the market overload, the grid view is built here only when the
                    // question type is 9 as well as IsGridType.
                    if(_question.QuestionTypeId == 9 && _question.IsGridType.ToBooleanSafe())
                    {
                        QuestionManager questionManager = new QuestionManager();
                        _question.SubQuestions = questionManager.QuestionGridSubQuestionGet(_question.ID, 6); 
                        _question.GridTypeQuestionView = CreateGridTypeQuestionView(_question);
                    }
                    
                }
                try
                {
                    _question.QuestionText = HttpUtility.HtmlDecode(_question.QuestionText);
                    _question.Instructions = HttpUtility.HtmlDecode(_question.Instructions);
                }
                catch(Exception ex)
                {
                    ExceptionLogger.Log(ex);
                }
            }
            catch
            {
                throw;
            }
            return _question;
        }

        /// <summary>
        /// Builds an HTML table with one header cell per answer choice and one row per
        /// sub-question. For example, with 3 choices and 2 sub-questions the result has a header
        /// row (a blank 30% cell plus 3 centred choice texts) and 2 body rows, each holding the
        /// sub-question text followed by 3 empty cells.
        /// </summary>
        public string CreateGridTypeQuestionView(XQuestion question)
        {
            StringBuilder stb = new StringBuilder();

            // If the question is null, or either list is null or empty, nothing is appended and
            // the result is an empty string.
            if (question != null && question.SubQuestions != null && question.SubQuestions.Count > 0 
                && question.AnswerChoice != null && question.AnswerChoice.Count > 0)
            {
                stb.Append("<table width='100%' class='gridBorder'>");
                stb.Append("<tr class='gridtypequestionHeader'><td width='30%' ></td>");
                foreach (AnswerChoice answerChoice in question.AnswerChoice)
                {
                    stb.Append("<td align='center'>" + answerChoice.AnswerChoiceText + "</td>");
                }
                stb.Append("</tr>");

                // Body rows alternate classes, starting with rgRow. For four sub-questions the
                // rows get rgRow, rgAltRowb, rgRow, rgAltRowb.
                string tableRowClass = string.Empty;
                bool isPaintRow = false;

                foreach (Question subQuestion in question.SubQuestions)
                {
                    if (!isPaintRow)
                    {
                        tableRowClass = "rgRow";
                        isPaintRow = true;
                    }
                    else
                    {
                        tableRowClass = "rgAltRowb";
                        isPaintRow = false;
                    }

                    stb.Append("<tr class='" + tableRowClass + "'><td align='center'>" + subQuestion.QuestionText + "</td>");

                    // One empty cell is emitted per answer choice, so every body row has the same
                    // number of columns as the header.
                    foreach (AnswerChoice answerChoice in question.AnswerChoice)
                    {
                        stb.Append("<td></td>");
                    }


                    stb.Append("</tr>");
                }
                stb.Append("</table>");
            }

            return stb.ToStringSafe();
        }

        /// <summary>
        /// Fetches all questions through the inherited parameterless Get using the QuestionGet
        /// procedure, with MaxLength and Validation excluded. Failures are logged and rethrown.
        /// </summary>
        public List<XQuestion> GetQuestions()
        {
            List<XQuestion> questions = null;
            try
            {
                ExcludedFieldsForGet = new string[] 
                { 
                                       "MaxLength"
                                        ,"Validation"
                                       };

                this.AppendGetSetAfterProcName = true;
                this.CustomProcedure = "QuestionGet";
                 questions = this.Get();


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return questions;
        }

        /// <summary>
        /// The question list comes from QManager's own GetQuestions, which sets its loader fields
        /// on that manager. The exclusion list set here applies to this instance only.
        /// </summary>
        public List<XQuestion> GetQuestions(XQuestionManager QManager, ref SqlCommand outCommand)
        {
            List<XQuestion> questions = null;
            ExcludedFieldsForGet = new string[] 
                { 
                                       "MaxLength"
                                        ,"Validation"
                                       };
            SqlHelper sqlHelper = new SqlHelper();
            // outCommand is set up as the QuestionGet_Dependency stored procedure and run through
            // the helper. Because it is passed by ref, the caller receives whatever command the
            // helper leaves in it; the helper's table result is not kept.
            outCommand.CommandText = "QuestionGet_Dependency";
            outCommand.CommandType = CommandType.StoredProcedure;

            questions = QManager.GetQuestions();
            sqlHelper.GetDataTableWithoutNullCommand(ref outCommand);
            return questions;
        }

        /// <summary>
        /// Returns a Single Question translated in specific langauge if available, using language passed.
        /// </summary>
        public XQuestion Get(string MaxLength, string Validation, bool Mandatory, int QuestionID
            , bool IsNonEditable, int MarketId, int LanguageId)
        {
            // Calls QuestionGetByLanguage directly instead of using the inherited loader, so the
            // instance settings (excluded fields, custom procedure, extra parameters) play no part
            // here.
            XQuestion _question = null;

            try
            {
                DataSet dsQuestion = new DataSet();
                SqlCommand CmdQuestion = new SqlCommand("QuestionGetByLanguage");
                CmdQuestion.CommandType = CommandType.StoredProcedure;
                CmdQuestion.Parameters.AddWithValue("@ID", QuestionID);
                // @MarketId and @LanguageID are added only when they are nonzero; a zero value
                // leaves the parameter off the call entirely.
                if (MarketId != 0)
                {
                    CmdQuestion.Parameters.AddWithValue("@MarketId", MarketId);
                }
                if (LanguageId != 0)
                {
                    CmdQuestion.Parameters.AddWithValue("@LanguageID", LanguageId);
                }

                SqlHelper _sqlHelper = new SqlHelper();
                dsQuestion = _sqlHelper.GetDataSet(CmdQuestion);

                // The first row of the first table becomes the question, and any further rows
                // there are ignored. The second table's rows become its answer choices; if that
                // table is empty, AnswerChoice stays as mapped from the question row.
                if (dsQuestion != null && dsQuestion.Tables[0].Rows.Count > 0)
                {
                    _question = dsQuestion.Tables[0].Rows[0].ConvertToEntity<XQuestion>();

                    if (_question != null && dsQuestion.Tables[1].Rows.Count > 0)
                    {
                        _question.AnswerChoice = dsQuestion.Tables[1].ConvertToList<AnswerChoice>();
                    }
                }

                if (_question != null)
                {

                    if (MaxLength != null)
                        _question.MaxLength = MaxLength;
                    if (Validation != null)
                        _question.Validation = Validation;
                    _question.Mandatory = Mandatory;
                    _question.IsNonEditable = IsNonEditable;
                    if (_question.QuestionTypeId == 9 && _question.IsGridType.ToBooleanSafe())
                    {
                        QuestionManager qManager = new QuestionManager();
                        // A LanguageId of 0 falls back to 6 for the sub-question lookup. For
                        // example, 0 becomes 6, while 3 stays 3.
                        _question.SubQuestions = qManager.QuestionGridSubQuestionGet(_question.ID, LanguageId != 0 ? LanguageId : 6);
                        _question.GridTypeQuestionView = CreateGridTypeQuestionView(_question);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return _question;
        }

        /// <summary>
        /// Returns a Single Question translated in specific langauge if available, using language passed.
        /// </summary>
        public XQuestion Get(string MaxLength, string Validation, bool Mandatory, int QuestionID
            , bool IsNonEditable, int MarketId, int LanguageId, string MinRange,
            string MaxRange, DateTime? MinDt, DateTime? MaxDt)
        {
            // Same load as the previous overload, with optional range and date overrides added on
            // top.
            XQuestion _question = null;

            try
            {
                DataSet dsQuestion = new DataSet();
                SqlCommand CmdQuestion = new SqlCommand("QuestionGetByLanguage");
                CmdQuestion.CommandType = CommandType.StoredProcedure;
                CmdQuestion.Parameters.AddWithValue("@ID", QuestionID);
                if (MarketId != 0)
                {
                    CmdQuestion.Parameters.AddWithValue("@MarketId", MarketId);
                }
                if (LanguageId != 0)
                {
                    CmdQuestion.Parameters.AddWithValue("@LanguageID", LanguageId);
                }

                SqlHelper _sqlHelper = new SqlHelper();
                dsQuestion = _sqlHelper.GetDataSet(CmdQuestion);

                if (dsQuestion != null && dsQuestion.Tables[0].Rows.Count > 0)
                {
                    _question = dsQuestion.Tables[0].Rows[0].ConvertToEntity<XQuestion>();

                    if (_question != null && dsQuestion.Tables[1].Rows.Count > 0)
                    {
                        _question.AnswerChoice = dsQuestion.Tables[1].ConvertToList<AnswerChoice>();
                    }
                }

                if (_question != null)
                {

                    if (MaxLength != null)
                        _question.MaxLength = MaxLength;
                    if (Validation != null)
                        _question.Validation = Validation;
                    _question.Mandatory = Mandatory;
                    _question.IsNonEditable = IsNonEditable;

                    // MinRange and MaxRange apply only when they are not null or whitespace.
                    if (!string.IsNullOrWhiteSpace(MinRange))
                        _question.MinRange = MinRange;
                    if (!string.IsNullOrWhiteSpace(MaxRange))
                        _question.MaxRange = MaxRange;
                    // Dates apply whenever they have a value, DateTime.MinValue included. The
                    // market overload of the inherited loader skips MinValue instead.
                    if (MinDt.HasValue)
                        _question.MinDt = MinDt;
                    if (MaxDt.HasValue)
                        _question.MaxDt = MaxDt;


                    if (_question.QuestionTypeId == 9 && _question.IsGridType.ToBooleanSafe())
                    {
                        QuestionManager qManager = new QuestionManager();
                        // As in the previous overload, a language of 0 falls back to 6 for
                        // sub-questions.
                        _question.SubQuestions = qManager.QuestionGridSubQuestionGet(_question.ID, LanguageId != 0 ? LanguageId : 6);
                        _question.GridTypeQuestionView = CreateGridTypeQuestionView(_question);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return _question;
        }

        /// <summary>
        /// Loads every question for a campaign from a single multi-table result. Table 0 holds the
        /// questions and table 1 the answer choices; the list stays null when table 0 has no rows.
        /// </summary>
        public List<XQuestion> QuestionGetByCampaign(int CampaignId, int LanguageId)
        {
            List<XQuestion> _questions = null;
            List<AnswerChoice> answerchoice = null;
            try
            {
                DataSet dsQuestion = new DataSet();
                SqlCommand cmdQuestion = new SqlCommand("QuestionGetByCampign");
                cmdQuestion.CommandType = CommandType.StoredProcedure;
                // Both values pass through the safe-conversion helpers, and the language is sent
                // as a short.
                cmdQuestion.Parameters.AddWithValue("@CampaignId", CampaignId.ToIntSafe());
                cmdQuestion.Parameters.AddWithValue("@LanguageID", LanguageId.ToShortSafe());

                SqlHelper _sqlHelper = new SqlHelper();
                dsQuestion = _sqlHelper.GetDataSet(cmdQuestion);

                if (dsQuestion != null && dsQuestion.Tables[0] != null && dsQuestion.Tables[0].Rows.Count > 0)
                {
                    //Convert the question data 
                    _questions = dsQuestion.Tables[0].ConvertToList<XQuestion>();

                    //Convert the answerchoice
                    if (dsQuestion.Tables[1] != null && dsQuestion.Tables[1].Rows.Count > 0)
                    {
                        answerchoice = dsQuestion.Tables[1].ConvertToList<AnswerChoice>();
                    }

                    //Mandatory 
                    if (dsQuestion.Tables[2] != null && dsQuestion.Tables[2].Rows.Count > 0)
                    {
                        List<Question> mandatory = dsQuestion.Tables[2].ConvertToList<Question>();
                    }

                    //SkipPATternConfig
                    if (dsQuestion.Tables[3] != null && dsQuestion.Tables[3].Rows.Count > 0)
                    {
                        List<AnswerChoice> skipPAtternConfig = dsQuestion.Tables[3].ConvertToList<AnswerChoice>();
                    }

                    //Assigning the answerchoice to the question
                    if (_questions != null && _questions.Count > 0 && answerchoice != null && answerchoice.Count > 0)
                    {
                        foreach (XQuestion question in _questions)
                        {
                            // Choices are grouped by QId. For example, choices with QId 5, 5, 7
                            // and questions 5, 7, 9 give question 5 two choices, question 7 one,
                            // and question 9 an empty list.
                            question.AnswerChoice = answerchoice.Where(an => an.QId == question.ID).ToList();

                            // Grid check only on IsGridType here, unlike the other loaders,
                            // which also require type 9.
                            if(question.IsGridType.ToBooleanSafe())
                            {
                                QuestionManager questionManager = new QuestionManager();

                                // The requested LanguageId is passed as is, with no fallback from
                                // 0 to 6.
                                question.SubQuestions = questionManager.QuestionGridSubQuestionGet(question.ID,LanguageId);
                                question.GridTypeQuestionView = CreateGridTypeQuestionView(question);
                            }



                        }
                    }




                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return _questions;
        }

        /// <summary>
        /// Same loading shape as QuestionGetByCampaign, keyed by prescreener. Grid sub-questions
        /// use the requested language, and grid rendering requires type 9.
        /// </summary>
        public List<XQuestion> QuestionGetByPrescreen(int PrescreenerId, int LanguageId)
        {
            List<XQuestion> _questions = null;
           
            List<AnswerChoice> answerchoice = null;
            try
            {
                DataSet dsQuestion = new DataSet();
                SqlCommand cmdQuestion = new SqlCommand("QuestionGetByPrescreener");
                cmdQuestion.CommandType = CommandType.StoredProcedure;
                // The prescreener ID and the language are converted the same way as in the
                // campaign loader.
                cmdQuestion.Parameters.AddWithValue("@PrescreenerId", PrescreenerId.ToIntSafe());
                cmdQuestion.Parameters.AddWithValue("@LanguageID", LanguageId.ToShortSafe());

                SqlHelper _sqlHelper = new SqlHelper();
                dsQuestion = _sqlHelper.GetDataSet(cmdQuestion);

                if (dsQuestion != null && dsQuestion.Tables[0] != null && dsQuestion.Tables[0].Rows.Count > 0)
                {
                    //Convert the question data 
                    _questions = dsQuestion.Tables[0].ConvertToList<XQuestion>();

                    //Convert the answerchoice
                    if (dsQuestion.Tables[1] != null && dsQuestion.Tables[1].Rows.Count > 0)
                    {
                        answerchoice = dsQuestion.Tables[1].ConvertToList<AnswerChoice>();
                    }

                    //Mandatory 
                    if (dsQuestion.Tables[2] != null && dsQuestion.Tables[2].Rows.Count > 0)
                    {
                        List<Question> mandatory = dsQuestion.Tables[2].ConvertToList<Question>();
                    }

                    //SkipPATternConfig
                    if (dsQuestion.Tables[3] != null && dsQuestion.Tables[3].Rows.Count > 0)
                    {
                        List<AnswerChoice> skipPAtternConfig = dsQuestion.Tables[3].ConvertToList<AnswerChoice>();
                    }

                    //Assigning the answerchoice to the question
                    if (_questions != null && _questions.Count > 0 && answerchoice != null && answerchoice.Count > 0)
                    {
                        foreach (XQuestion question in _questions)
                        {
                            question.AnswerChoice = answerchoice.Where(an => an.QId == question.ID).ToList();

                            // Grid views are built only when the type is 9 and IsGridType is set,
                            // and only inside the loop, which runs only when answer choices exist.
                            if (question.QuestionTypeId == 9 && question.IsGridType.ToBooleanSafe())
                            {
                                QuestionManager questionManager = new QuestionManager();

                                question.SubQuestions = questionManager.QuestionGridSubQuestionGet(question.ID, LanguageId);
                                question.GridTypeQuestionView = CreateGridTypeQuestionView(question);
                            }           
                        }
                    }




                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return _questions;

        }


        /// <summary>
        /// Returns the procedure's DataSet unchanged. The empty DataSet created first is replaced
        /// by the helper's result, and any exception is rethrown as is.
        /// </summary>
        public DataSet GetPollingQuestionByMarket(int PanelistID, int MarketID, string LanguageCulture)
        {
            DataSet ds = new DataSet();
            try
            {
                SqlHelper _sqlHelper = new SqlHelper();
                SqlCommand cmd = new SqlCommand("spGetPollingQuestionByMarket");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@PanelistID", PanelistID);
                cmd.Parameters.AddWithValue("@MarketID", MarketID);
                cmd.Parameters.AddWithValue("@LanguageCulture", LanguageCulture);
                ds = _sqlHelper.GetDataSet(cmd);
            }
            catch
            {
                throw;
            }
            return ds;
        }

        /// <summary>
        /// Sends panelist answers to spInsertPollingData as a single table. A null list sends
        /// nothing; an empty list still calls the procedure, with an empty table.
        /// </summary>
        public void InsertPollingData(List<PanelistProfilingData> panelistProfileList)
        {
            try
            {
                // The column order and types here have to line up with the table type the
                // procedure expects, because rows are added positionally below.
                DataTable dt = new DataTable();
                dt.Columns.Add("ID", typeof(int));
                dt.Columns.Add("PanelistId", typeof(int));
                dt.Columns.Add("QuestionId", typeof(short));
                dt.Columns.Add("Answer", typeof(string));
                dt.Columns.Add("CreatedBy", typeof(short));
                dt.Columns.Add("CreatedDate", typeof(DateTime));
                dt.Columns.Add("ModifiedBy", typeof(short));
                dt.Columns.Add("ModifiedDate", typeof(DateTime));
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {

                        foreach (PanelistProfilingData _data in panelistProfileList)
                        {
                             // Each row gets ID 0 and null audit columns; only PanelistId,
                             // QuestionId and Answer come from the input.
                             dt.Rows.Add(0, _data.PanelistId, _data.QuestionId, _data.Answer, null, null, null, null);
                        }
                    }
                    SqlHelper _sqlHelper = new SqlHelper();
                    SqlCommand cmd = new SqlCommand("spInsertPollingData");
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Passing a DataTable through AddWithValue sends it as a table-valued
                    // (Structured) parameter.
                    cmd.Parameters.AddWithValue("@PanelistProfilingData", dt);
                    _sqlHelper.ExecuteQuery(cmd);
                }
            }
            catch
            {
                throw;
            }

        }

        public System.Data.DataTable GetMappedquestions(string Answer)
        {
            DataTable dt = new DataTable();
            SqlParameter[] parameters = new SqlParameter[] 
                {
                    new SqlParameter("@Answer", Answer)
                   
                };

            SqlCommand cmd = new SqlCommand("dbo.Getmappedanswers");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(parameters);
            dt = new SqlHelper().GetDataTable(cmd);
            return dt;

        }


        /// <summary>
        /// Loads the questions for one panelist campaign and also returns three output values by
        /// ref: an xml string, an error message and the panelist ID. These are assigned even when
        /// no question rows come back.
        /// </summary>
        public List<XQuestion> QuestionGetByPanelistCampign(int PanelistCampaignID, ref string xml, ref string ErrorMessage, ref int PanelistID)
        {
            List<XQuestion> _questions = null;

            List<AnswerChoice> answerchoice = null;
            try
            {
                DataSet dsQuestion = new DataSet();
                SqlCommand cmdQuestion = new SqlCommand("QuestionGetByPanelistCampign");
                cmdQuestion.CommandType = CommandType.StoredProcedure;
                cmdQuestion.Parameters.AddWithValue("@PanelistCampaignID", PanelistCampaignID);
                // Output parameters are declared with fixed sizes; values longer than 8000 are cut
                // to that size by the parameter.
                SqlParameter clmn1 = new SqlParameter("@xml", SqlDbType.NVarChar, 8000);
                clmn1.Direction = ParameterDirection.Output;
                clmn1.Value = "";
                cmdQuestion.Parameters.Add(clmn1);

                SqlParameter clmn2 = new SqlParameter("@ErrorMessage", SqlDbType.VarChar, 8000);
                clmn2.Direction = ParameterDirection.Output;
                clmn2.Value = "";
                cmdQuestion.Parameters.Add(clmn2);

                SqlParameter clmn3 = new SqlParameter("@PanelistID", SqlDbType.Int);
                clmn3.Direction = ParameterDirection.Output;
                clmn3.Value = "";
                cmdQuestion.Parameters.Add(clmn3);

                SqlHelper _sqlHelper = new SqlHelper();
                dsQuestion = _sqlHelper.GetDataSet(cmdQuestion);

                // Output values can only be read after the procedure has run, so they are copied
                // into the ref arguments after GetDataSet.
                xml = clmn1.Value.ToStringSafe();
                ErrorMessage = clmn2.Value.ToStringSafe();
                PanelistID = clmn3.Value.ToIntSafe();

                if (dsQuestion != null && dsQuestion.Tables.Count > 0 && dsQuestion.Tables[0] != null && dsQuestion.Tables[0].Rows.Count > 0)
                {
                    //Convert the question data 
                    _questions = dsQuestion.Tables[0].ConvertToList<XQuestion>();

                    // The question with ID 2107 is removed before answer choices are attached, so
                    // it never appears in the result.
                    _questions.RemoveAll(x => x.ID == 2107);

                    //Convert the answerchoice
                    if (dsQuestion.Tables[1] != null && dsQuestion.Tables[1].Rows.Count > 0)
                    {
                        answerchoice = dsQuestion.Tables[1].ConvertToList<AnswerChoice>();
                    }

                    //Mandatory 
                    if (dsQuestion.Tables[2] != null && dsQuestion.Tables[2].Rows.Count > 0)
                    {
                        List<Question> mandatory = dsQuestion.Tables[2].ConvertToList<Question>();
                    }

                    //SkipPATternConfig
                    if (dsQuestion.Tables[3] != null && dsQuestion.Tables[3].Rows.Count > 0)
                    {
                        List<AnswerChoice> skipPAtternConfig = dsQuestion.Tables[3].ConvertToList<AnswerChoice>();
                    }

                    //Assigning the answerchoice to the question
                    if (_questions != null && _questions.Count > 0 && answerchoice != null && answerchoice.Count > 0)
                    {
                        foreach (XQuestion question in _questions)
                        {
                            question.AnswerChoice = answerchoice.Where(an => an.QId == question.ID).ToList();

                            if (question.QuestionTypeId == 9 && question.IsGridType.ToBooleanSafe())
                            {
                                QuestionManager questionManager = new QuestionManager();

                                // Sub-questions here always use the fixed argument 6, unlike the
                                // campaign and prescreener loaders, which pass the requested
                                // language.
                                question.SubQuestions = questionManager.QuestionGridSubQuestionGet(question.ID, 6);
                                question.GridTypeQuestionView = CreateGridTypeQuestionView(question);
                            }



                        }
                    }




                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return _questions;
        }
    }
}
