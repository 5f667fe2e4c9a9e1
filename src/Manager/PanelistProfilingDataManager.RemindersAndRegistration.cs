/*
 * Runs the panelist-profiling stored-procedure calls used for criteria-based panelist selection,
 * reminder targeting, mobile and web-API user checks, panelist registration, city lookup by zip
 * and profile saving. Each method builds its own SqlCommand, fills it with SqlParameters, runs it
 * through a new SqlHelper and maps the returned tables onto a list of ids or a result entity.
 * Nothing is shared between calls, so the methods can be called in any order. Registration and
 * profile saving send the profile answers as a structured table-valued parameter built from
 * PanelistProfilingData items. CityByZipget and PanelistByCountCriteriaGetForNewBucket log
 * exceptions and rethrow them; every other method logs them and returns whatever result it has
 * built so far.
 */
using PMSBL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity.PSWebService;
using System.Web;
using PMSLIB;
using PMSDAL;
using System.Linq;

namespace PMSBL.Manager
{
    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {

        #region Public Method


        /// <summary>
        /// Returns the panelist ids that meet one question criterion for a new bucket, in one of
        /// two ways. Hybrid questions are evaluated in memory from their stored expression and
        /// criterion elements. Every other category is resolved by
        /// dbo.PanelistCountByCriteriaGetForNewBucket. The opr argument is used only on the
        /// stored-procedure path, where GetQuestionType receives it.
        /// </summary>
        public List<int> PanelistByCountCriteriaGetForNewBucket(int QusID, string Ans, string opr, string CategoryId, string CategoryText)
        {
            DataSet ds = new DataSet();
            List<int> lstPanelistID = new List<int>();
            HybrideCriteriaExpressionElementsManager objHybrideCriteriaExpressionElementsManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager objQuestionManager = new QuestionCategoryManager();
            InternalFieldManager objInternalFieldManager = new InternalFieldManager();
            List<KeyValuePair<string, object>> lstPair;
            string hybrideExpression = string.Empty;

            try
            {
                // CategoryText is trimmed and compared case-sensitively, so only the exact text
                // "Hybrid" takes the expression path. Every other category goes to the stored
                // procedure. A null CategoryText throws here, and the catch below logs it and
                // rethrows it.
                if (CategoryText.Trim() == "Hybrid")
                {
                    lstPair = new List<KeyValuePair<string, object>>();
                    lstPair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // The hybrid question is looked up by QusID. When none exists,
                    // hybrideExpression stays the empty string, and that empty value is still
                    // passed to ValidateFinalExpression below.
                    var hybrideQuestionEntity = objHybrideQuestionManager.HybrideQuestionGet(lstPair).FirstOrDefault();
                    if (hybrideQuestionEntity != null)
                    {
                        // GenerateFinalExpression turns the question's ExpressionIdText into the
                        // expression string that ValidateFinalExpression evaluates against the
                        // element results.
                        hybrideExpression = GenerateFinalExpression(hybrideQuestionEntity.ExpressionIdText);
                    }
                    lstPair = new List<KeyValuePair<string, object>>();
                    lstPair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // A separate query fetches the criterion elements for the same QusID. If it
                    // returns null, the method skips the evaluation and returns an empty list.
                    List<QueryOutput> lstOutQuery = objHybrideCriteriaExpressionElementsManager.HybrideCriteriaExpressionElementsForReportGetForNewBucket(lstPair);
                    if (lstOutQuery != null)
                    {
                        // BindExpressionTable converts each QueryOutput into an ExpressionOutput
                        // that carries its own PanelistIds list, so the expression can combine the
                        // per-element panelist sets.
                        List<ExpressionOutput> lstExpressionOutput = BindExpressionTable(lstOutQuery);
                        // The final panelist array is computed even when only one element exists,
                        // although the single-element branch below does not use it.
                        int[] arrFinalPanelist = ValidateFinalExpression(hybrideExpression, lstExpressionOutput);
                        // With exactly one element there is nothing to combine, so that element's
                        // PanelistIds list is returned directly. This is the same list object, not
                        // a copy. With two or more elements, the ids come from the evaluated
                        // expression through GetListRepondent.
                        if (lstExpressionOutput.Count == 1)
                        {
                            lstPanelistID = lstExpressionOutput[0].PanelistIds;
                        }
                        else
                        {
                            lstPanelistID = GetListRepondent(arrFinalPanelist);
                        }
                    }
                }
                else
                {

                    // Ans is replaced by whatever GetQuestionType returns, and that value is what
                    // goes to the procedure as @Answer. A CategoryId that is not an integer throws
                    // here, is logged by the catch below, and is rethrown.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);


                    // On this path the procedure receives the rewritten Ans, and CategoryId is
                    // converted to an integer a second time for @Category.
                    SqlParameter[] parameters ={  
                                                      new SqlParameter ("@QuesionId", QusID),
                                                      new SqlParameter ("@Answer", Ans),
                                                      new SqlParameter ("@Category", Convert.ToInt32(CategoryId))
                                                      
                                                  };
                    SqlCommand cmd = new SqlCommand("dbo.PanelistCountByCriteriaGetForNewBucket");
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    // CommandTimeout is in seconds, so 1800 lets the procedure run for up to 30
                    // minutes before SqlClient gives up.
                    cmd.CommandTimeout = 1800;
                    cmd.Parameters.AddRange(parameters);
                    ds = new SqlHelper().GetDataSet(cmd);
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Only the first result table is read, and every row must have a
                        // PanelistId that Convert.ToInt32 accepts. A DBNull value throws
                        // InvalidCastException, which the catch logs and rethrows.
                        IEnumerable<int> tableByCountCriteria = from row in ds.Tables[0].AsEnumerable() select (Convert.ToInt32(row["PanelistId"]));
                        lstPanelistID.AddRange(tableByCountCriteria);
                    }
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }

            // The hybrid branch replaces the list, while the stored-procedure branch appends to
            // the empty list created at the start. Either way the caller gets a fresh list, unless
            // the single-element case hands back that element's own list.
            return lstPanelistID;
        }


        /// <summary>
        /// Selects the panelists that a send-out reminder should target for one question criterion.
        /// GetQuestionType first rewrites the answer using the operator list, and then
        /// dbo.SendOutReminderPanelistByCriteriaGet filters by sample, campaign, email communique
        /// and send-out id.
        /// </summary>
        public List<int> SendOutReminderPanelistListByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int campaignID, int emailCommuniqueId, int SendOutID, List<Operator> oplist)
        {
            DataSet ds = new DataSet();
            List<int> lstPanelistID = new List<int>();
            string operators = string.Empty;
            try
            {
                // This overload of GetQuestionType also receives oplist, and its return value
                // replaces Ans as the @Answer sent to the procedure. A CategoryId that is not an
                // integer throws here.
                Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans, oplist);
                SqlParameter[] parameters ={  
                                                      new SqlParameter ("@QuesionId", QusID),
                                                      new SqlParameter ("@Answer", Ans),
                                                      new SqlParameter ("@Category", Convert.ToInt32(CategoryId)),
                                                      new SqlParameter ("@SampleId", SampleId),
                                                      new SqlParameter ("@CampaignId", campaignID),
                                                      new SqlParameter ("@EmailCommuniqueId", emailCommuniqueId),
                                                      new SqlParameter ("@SendOutID", SendOutID)
                                                      
                                                  };
                SqlCommand cmd = new SqlCommand("dbo.SendOutReminderPanelistByCriteriaGet");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                // The timeout is the same 1800 seconds (30 minutes) used by the other criteria
                // queries. Setting it after AddRange has the same effect as setting it before.
                cmd.CommandTimeout = 1800;
                ds = new SqlHelper().GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Each row of the first table supplies one PanelistId, in the order the
                    // procedure returns them. Duplicates are kept as they come.
                    IEnumerable<int> tableByCountCriteria = from row in ds.Tables[0].AsEnumerable() select (Convert.ToInt32(row["PanelistId"]));
                    lstPanelistID.AddRange(tableByCountCriteria);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown. A failure before the rows are read
                // therefore returns an empty list, which looks the same as a criterion with no
                // matching panelists.
                PMSLIB.ExceptionLogger.Log(ex);
            }

            return lstPanelistID;
        }




        /// <summary>
        /// Does the same as the send-out variant, but for campaign reminders through
        /// dbo.ReminderPanelistByCriteriaGet. It passes the project id and the
        /// IsAProjectLevelReminder int flag instead of a send-out id. The flag is forwarded
        /// unchanged, so the caller decides which values the procedure treats as project level.
        /// </summary>
        public List<int> ReminderPanelistListByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int campaignID, int emailCommuniqueId, List<Operator> oplist, int projectID, int IsAProjectLevelReminder)
        {
            DataSet ds = new DataSet();
            List<int> lstPanelistID = new List<int>();
            string operators = string.Empty;
            try
            {
                Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans, oplist);
                SqlParameter[] parameters ={  
                                                      new SqlParameter ("@QuesionId", QusID),
                                                      new SqlParameter ("@Answer", Ans),
                                                      new SqlParameter ("@Category", Convert.ToInt32(CategoryId)),
                                                      new SqlParameter ("@SampleId", SampleId),
                                                      new SqlParameter ("@CampaignId", campaignID),
                                                      new SqlParameter ("@EmailCommuniqueId", emailCommuniqueId),
                                                      new SqlParameter ("@ProjectID", projectID),
                                                      new SqlParameter ("@IsAProjectLevelReminder", IsAProjectLevelReminder)
                                                      
                                                  };
                // The same answer rewriting and PanelistId mapping as the send-out method apply
                // here. Only the procedure name and the project parameters differ.
                SqlCommand cmd = new SqlCommand("dbo.ReminderPanelistByCriteriaGet");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                cmd.CommandTimeout = 1800;
                ds = new SqlHelper().GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0)
                {
                    IEnumerable<int> tableByCountCriteria = from row in ds.Tables[0].AsEnumerable() select (Convert.ToInt32(row["PanelistId"]));
                    lstPanelistID.AddRange(tableByCountCriteria);
                }

            }
            catch (Exception ex)
            {
                // As in the send-out method, failures are only logged, so the caller receives the
                // list as it stood when the exception happened.
                PMSLIB.ExceptionLogger.Log(ex);
            }

            return lstPanelistID;
        }

        /// <summary>
        /// Asks spValidateUserforMobileApp whether the email and device pair is acceptable, and
        /// copies STATUS and MESSAGE from the first returned row onto a WSBaseEntity.
        /// </summary>
        public WSBaseEntity ValidateUserforMobileApp(string EmailId, string DeviceId)
        {

            WSBaseEntity objResult = new WSBaseEntity();
            DataTable dataTbl = new DataTable();

            try
            {
                SqlParameter[] sqlParameters ={ new SqlParameter("@EmailId",EmailId),
                                                new SqlParameter("@DeviceId",DeviceId)};

                SqlCommand objSqlCommand = new SqlCommand("spValidateUserforMobileApp");
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                objSqlCommand.Parameters.AddRange(sqlParameters);

                // GetDataTable reads a single table, so only the procedure's first result set
                // matters here.
                dataTbl = new SqlHelper().GetDataTable(objSqlCommand);

                // When the procedure returns no rows, the WSBaseEntity is returned as constructed,
                // with neither Status nor Message assigned by this method.
                if (dataTbl != null && dataTbl.Rows.Count > 0)
                {
                    objResult.Status = dataTbl.Rows[0]["STATUS"].ToBooleanSafe();
                    objResult.Message = dataTbl.Rows[0]["MESSAGE"].ToStringSafe();
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and the unfilled result object is still returned. The caller
                // sees the same object it would get from an empty result.
                ExceptionLogger.Log(ex);
            }
            return objResult;
        }


        /// <summary>
        /// Registers a panelist from the mobile app. The profile answers go as a table-valued
        /// parameter, together with any caller-supplied scalar parameters. The first result table
        /// is mapped to the Panelist, and the second table supplies the quality-follow-up flag,
        /// panelist campaign id and language id.
        /// </summary>
        public MobileAPIRegistration RegisterPanelistThroughMobileApp(List<PanelistProfilingData> panelistProfileList, List<KeyValuePair<string, object>> list)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            MobileAPIRegistration objresult = new MobileAPIRegistration();

            // These eight columns are sent to the procedure by position. Their order and types
            // must stay matched with the table type that @PanelistProfilingData declares, or the
            // call fails.
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("PanelistId", typeof(int));
            dt.Columns.Add("QuestionId", typeof(short));
            dt.Columns.Add("Answer", typeof(string));
            dt.Columns.Add("CreatedBy", typeof(short));
            dt.Columns.Add("CreatedDate", typeof(DateTime));
            dt.Columns.Add("ModifiedBy", typeof(short));
            dt.Columns.Add("ModifiedDate", typeof(DateTime));


            try
            {
                // When panelistProfileList is null, no procedure call is made and the empty
                // MobileAPIRegistration is returned. An empty list still runs the procedure, with
                // an empty table parameter.
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {
                        foreach (var item in panelistProfileList)
                        {
                            // Values are added in column order. A value that cannot convert to its
                            // column type, such as a QuestionId too large for Int16, makes
                            // Rows.Add throw, and the catch then returns the empty result.
                            dt.Rows.Add(item.ID, item.PanelistId, item.QuestionId, item.Answer, item.CreatedBy, item.CreatedDate.ToDateTimeSafe(), item.ModifiedBy, item.ModifiedDate.ToDateTimeSafe());
                        }
                    }

                    SqlParameter parameter = new SqlParameter("@PanelistProfilingData", dt);
                    // Structured marks the parameter as a table-valued parameter, so the DataTable
                    // is streamed as rows instead of being converted to a scalar.
                    parameter.SqlDbType = SqlDbType.Structured;

                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "dbo.spRegisterPanelistthroughMobileApp";

                    // Every key must be a parameter name the procedure accepts, including its @
                    // prefix. A null list throws here and ends in the catch.
                    foreach (KeyValuePair<string, object> item in list)
                    {
                        cmd.Parameters.Add(new SqlParameter(item.Key, item.Value));
                    }
                    // The table parameter is added after the caller's scalar parameters. The order
                    // does not matter, because stored-procedure parameters are bound by name.
                    cmd.Parameters.Add(parameter);

                    ds = new SqlHelper().GetDataSet(cmd);
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // Only the first row of the first table is mapped.
                            // ConvertToEntity<Panelist> copies its columns onto a new Panelist.
                            objresult.Panalist = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0]);
                        }
                        // The second table is optional. When it is missing or empty, the three
                        // flag fields keep their default values.
                        if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                        {
                            objresult.ISQualityFollup = ds.Tables[1].Rows[0]["ISQUALITYFOLLOWUP"].ToBooleanSafe();
                            objresult.PanelistCampaignID = ds.Tables[1].Rows[0]["PANELISTCAMPAIGNID"].ToIntSafe();
                            objresult.LanguageId = ds.Tables[1].Rows[0]["LANGUAGEID"].ToIntSafe();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and the partly filled result is returned. For example,
                // Panalist can already be set when reading the second table throws.
                ExceptionLogger.Log(ex);
            }

            return objresult;
        }


        /// <summary>
        /// Looks up a city name for a numeric zip through the CityByZipget procedure and returns
        /// the City column of the first row, or the empty string when no row comes back.
        /// </summary>
        public string CityByZipget(int Zip)
        {
            DataTable dt = new DataTable();
            string City1 = string.Empty;
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "CityByZipget";
                cmd.Parameters.Add(new SqlParameter("@Zip", Zip));
                dt = new SqlHelper().GetDataTable(cmd);


                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first matching row is used, even if the procedure returns several
                    // cities for the zip.
                    City1 = dt.Rows[0]["City"].ToStringSafe();

                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                // Unlike the registration methods, this lookup rethrows after logging, so callers
                // must handle database failures themselves.
                throw;
            }
            return City1;
        }

        /// <summary>
        /// Registers a co-registration panelist from basic identity fields through
        /// dbo.spRegisterPanelistthroughcoregistration. It reads the same two result tables as the
        /// mobile registration, without any profile answers.
        /// </summary>
        public MobileAPIRegistration RegisterPanelistThroughCoRegistration(string fname, string lname, string eid, string dob, string gender, string city, int campaignId)
        {
            DataSet ds = new DataSet();

            MobileAPIRegistration objresult = new MobileAPIRegistration();

            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.spRegisterPanelistthroughcoregistration";
                cmd.Parameters.Add(new SqlParameter("@FirstName", fname));
                cmd.Parameters.Add(new SqlParameter("@LastName", lname));
                cmd.Parameters.Add(new SqlParameter("@EmailId", eid));
                cmd.Parameters.Add(new SqlParameter("@Gender", gender));
                // The date of birth is sent as the caller's string, so any parsing or format check
                // happens inside the procedure.
                cmd.Parameters.Add(new SqlParameter("@DateOfBirth", dob));
                cmd.Parameters.Add(new SqlParameter("@City", city));
                cmd.Parameters.Add(new SqlParameter("@CampaignId", campaignId));
                ds = new SqlHelper().GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        objresult.Panalist = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0]);
                    }
                    if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                    {
                        objresult.ISQualityFollup = ds.Tables[1].Rows[0]["ISQUALITYFOLLOWUP"].ToBooleanSafe();
                        objresult.PanelistCampaignID = ds.Tables[1].Rows[0]["PANELISTCAMPAIGNID"].ToIntSafe();
                        objresult.LanguageId = ds.Tables[1].Rows[0]["LANGUAGEID"].ToIntSafe();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown. The caller receives a MobileAPIRegistration
                // whose Panalist is unset when nothing was read.
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return objresult;
        }

        public MobileAPIRegistration RegisterPanelistThroughCoRegistrationwithcar(string fname, string lname, string eid, string dob, string gender, string city, int campaignId, int iscar)
        {
            DataSet ds = new DataSet();

            MobileAPIRegistration objresult = new MobileAPIRegistration();

            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.spRegisterPanelistthroughcoregistrationWIthCarfeatureid";
                cmd.Parameters.Add(new SqlParameter("@FirstName", fname));
                cmd.Parameters.Add(new SqlParameter("@LastName", lname));
                cmd.Parameters.Add(new SqlParameter("@EmailId", eid));
                cmd.Parameters.Add(new SqlParameter("@Gender", gender));
                cmd.Parameters.Add(new SqlParameter("@DateOfBirth", dob));
                cmd.Parameters.Add(new SqlParameter("@City", city));
                cmd.Parameters.Add(new SqlParameter("@CampaignId", campaignId));
                // The iscar value is forwarded unchanged, so the procedure alone decides what each
                // value means.
                cmd.Parameters.Add(new SqlParameter("@havecar", iscar));
                ds = new SqlHelper().GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        objresult.Panalist = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0]);
                    }
                    if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                    {
                        objresult.ISQualityFollup = ds.Tables[1].Rows[0]["ISQUALITYFOLLOWUP"].ToBooleanSafe();
                        objresult.PanelistCampaignID = ds.Tables[1].Rows[0]["PANELISTCAMPAIGNID"].ToIntSafe();
                        objresult.LanguageId = ds.Tables[1].Rows[0]["LANGUAGEID"].ToIntSafe();
                    }
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return objresult;
        }
        /// <summary>
        /// A general registration entry point through dbo.spRegisterPanelistregistration. The city,
        /// zip and history id are optional and default to the empty string, the empty string and 0.
        /// </summary>
        public MobileAPIRegistration RegisterPanelist(string fname, string lname, string eid, string dob, string gender, int campaignId, string city = "", string zip = "", int Historyid = 0)
        {
            DataSet ds = new DataSet();

            MobileAPIRegistration objresult = new MobileAPIRegistration();

            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "dbo.spRegisterPanelistregistration";
                cmd.Parameters.Add(new SqlParameter("@FirstName", fname));
                cmd.Parameters.Add(new SqlParameter("@LastName", lname));
                cmd.Parameters.Add(new SqlParameter("@EmailId", eid));
                cmd.Parameters.Add(new SqlParameter("@Gender", gender));
                cmd.Parameters.Add(new SqlParameter("@DateOfBirth", dob));
                cmd.Parameters.Add(new SqlParameter("@City", city));
                cmd.Parameters.Add(new SqlParameter("@CampaignId", campaignId));
                // @Zip is added only when zip differs from the empty string, so a call that leaves
                // the default out sends no @Zip at all. The city is always sent, even when it is
                // empty.
                if (zip != "")
                {
                    cmd.Parameters.Add(new SqlParameter("@Zip", zip));
                }
                // Historyid is always sent, and 0 is passed when the caller gives none.
                cmd.Parameters.Add(new SqlParameter("@Historyid", Historyid));
                ds = new SqlHelper().GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        objresult.Panalist = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0]);
                    }
                    if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                    {
                        objresult.ISQualityFollup = ds.Tables[1].Rows[0]["ISQUALITYFOLLOWUP"].ToBooleanSafe();
                        objresult.PanelistCampaignID = ds.Tables[1].Rows[0]["PANELISTCAMPAIGNID"].ToIntSafe();
                        objresult.LanguageId = ds.Tables[1].Rows[0]["LANGUAGEID"].ToIntSafe();
                    }
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return objresult;
        }

        #region Web API Mobile APP

        /// <summary>
        /// The web-API version of mobile registration, using the same table-valued profile
        /// parameter and scalar list but calling dbo.spWebAPIRegisterPanelist. It also reads
        /// country and link settings from the second result table.
        /// </summary>
        public MobileAPIRegistration RegisterPanelistWebAPI(List<PanelistProfilingData> panelistProfileList, List<KeyValuePair<string, object>> list)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            MobileAPIRegistration objresult = new MobileAPIRegistration();

            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("PanelistId", typeof(int));
            dt.Columns.Add("QuestionId", typeof(short));
            dt.Columns.Add("Answer", typeof(string));
            dt.Columns.Add("CreatedBy", typeof(short));
            dt.Columns.Add("CreatedDate", typeof(DateTime));
            dt.Columns.Add("ModifiedBy", typeof(short));
            dt.Columns.Add("ModifiedDate", typeof(DateTime));


            try
            {
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {
                        foreach (var item in panelistProfileList)
                        {
                            dt.Rows.Add(item.ID, item.PanelistId, item.QuestionId, item.Answer, item.CreatedBy, item.CreatedDate.ToDateTimeSafe(), item.ModifiedBy, item.ModifiedDate.ToDateTimeSafe());
                        }
                    }

                    SqlParameter parameter = new SqlParameter("@PanelistProfilingData", dt);
                    parameter.SqlDbType = SqlDbType.Structured;

                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "dbo.spWebAPIRegisterPanelist";

                    foreach (KeyValuePair<string, object> item in list)
                    {
                        cmd.Parameters.Add(new SqlParameter(item.Key, item.Value));
                    }
                    cmd.Parameters.Add(parameter);

                    ds = new SqlHelper().GetDataSet(cmd);
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            objresult.Panalist = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0]);
                        }
                        if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                        {
                            objresult.ISQualityFollup = ds.Tables[1].Rows[0]["ISQUALITYFOLLOWUP"].ToBooleanSafe();
                            objresult.PanelistCampaignID = ds.Tables[1].Rows[0]["PANELISTCAMPAIGNID"].ToIntSafe();
                            objresult.LanguageId = ds.Tables[1].Rows[0]["LANGUAGEID"].ToIntSafe();
                            // These six columns are read without checking whether they exist. If
                            // the second table lacks one, the indexer throws ArgumentException,
                            // and the result keeps only the fields assigned before it.
                            objresult.ISDCode = ds.Tables[1].Rows[0]["ISDCode"].ToStringSafe();
                            objresult.CountryCode = ds.Tables[1].Rows[0]["CountryCode"].ToStringSafe();
                            objresult.FBLink = ds.Tables[1].Rows[0]["FBLink"].ToStringSafe();
                            objresult.TandCLink = ds.Tables[1].Rows[0]["TandCLink"].ToStringSafe();
                            objresult.PPLink = ds.Tables[1].Rows[0]["PPLink"].ToStringSafe();
                            objresult.MobileNumberMaxLength = ds.Tables[1].Rows[0]["MobileNumberMaxLength"].ToIntSafe();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other registration methods, the exception is logged and the partly
                // filled object is still returned.
                ExceptionLogger.Log(ex);
            }

            return objresult;        
        }

        /// <summary>
        /// Validates an email and device pair for a country through
        /// spWebAPIValidateUserforMobileApp. The procedure can return two result shapes: status and
        /// settings plus a city list, or a single status table.
        /// </summary>
        public WebAPIIsValidUser ValidateUserWebAPI(string EmailId, string DeviceId, string CountryCode)
        {

            WebAPIIsValidUser objResult = new WebAPIIsValidUser();
            DataSet ds = new DataSet();


            try
            {
                SqlParameter[] sqlParameters ={ new SqlParameter("@EmailId",EmailId),
                                                new SqlParameter("@DeviceId",DeviceId),
                                                new SqlParameter("@CountryCode",CountryCode)};

                SqlCommand objSqlCommand = new SqlCommand("spWebAPIValidateUserforMobileApp");
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                objSqlCommand.Parameters.AddRange(sqlParameters);

                ds = new SqlHelper().GetDataSet(objSqlCommand);

                if (ds != null && ds.Tables.Count > 0)
                {
                    // Two or more tables means the rich shape: the status row is in table 0 and
                    // the selectable cities are in table 1.
                    if (ds.Tables.Count > 1)
                    {
                        City city;
                        List<City> lstCities = new List<City>();
                        if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                        {
                            objResult.Status = ds.Tables[0].Rows[0]["STATUS"].ToBooleanSafe();
                            objResult.Message = ds.Tables[0].Rows[0]["MESSAGE"].ToStringSafe();
                            // Each optional column is read only when table 0 contains it, so a
                            // status table without these columns leaves the matching properties
                            // unset instead of throwing.
                            if (ds.Tables[0].Columns["MobileNumberMaxLength"] != null)
                            {
                                objResult.MobileNumberMaxLength = ds.Tables[0].Rows[0]["MobileNumberMaxLength"].ToIntSafe();
                            }
                            if (ds.Tables[0].Columns["PPLink"] != null)
                            {
                                objResult.PPLink = ds.Tables[0].Rows[0]["PPLink"].ToStringSafe();
                            }
                            if (ds.Tables[0].Columns["TandCLink"] != null)
                            {
                                objResult.TandCLink = ds.Tables[0].Rows[0]["TandCLink"].ToStringSafe();
                            }
                        }
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            // Each row of table 1 becomes one City in the returned order, with
                            // CityAnsID and CityName converted by the safe helpers.
                            for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                            {
                                city = new City();
                                city.CityAnsID = ds.Tables[1].Rows[i]["CityAnsID"].ToIntSafe();
                                city.CityName = ds.Tables[1].Rows[i]["CityName"].ToStringSafe();
                                lstCities.Add(city);
                            }
                            if (lstCities != null)
                            {
                                objResult.CityList = lstCities;
                            }
                        }
                    }
                    else
                    {
                        // With a single table, the first row is read with no row-count check. An
                        // empty table throws, and the catch then returns the unfilled object.
                        objResult.Status = ds.Tables[0].Rows[0]["STATUS"].ToBooleanSafe();
                        objResult.Message = ds.Tables[0].Rows[0]["MESSAGE"].ToStringSafe();
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are logged only, so the caller receives whatever status, message or
                // cities were set before the exception.
                ExceptionLogger.Log(ex);
            }
            return objResult;
        }

        public int PanelistProfileDataSaveWebAPI(List<PanelistProfilingData> panelistProfileList, List<KeyValuePair<string, object>> list)
        {
            int result = 0;
            List<KeyValuePair<string, object>> lstPair = new List<KeyValuePair<string, object>>();
            DataTable dt = new DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("PanelistId", typeof(int));
            dt.Columns.Add("QuestionId", typeof(short));
            dt.Columns.Add("Answer", typeof(string));
            dt.Columns.Add("CreatedBy", typeof(short));
            dt.Columns.Add("CreatedDate", typeof(DateTime));
            dt.Columns.Add("ModifiedBy", typeof(short));
            dt.Columns.Add("ModifiedDate", typeof(DateTime));


            try
            {
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {
                        foreach (var item in panelistProfileList)
                        {
                            dt.Rows.Add(item.ID, item.PanelistId, item.QuestionId, item.Answer, item.CreatedBy, item.CreatedDate.ToDateTimeSafe(), item.ModifiedBy, item.ModifiedDate.ToDateTimeSafe());
                        }
                    }
                    // The answers go as the same eight-column table-valued parameter, sent by
                    // position, as in the registration methods.
                    SqlParameter[] parameters ={  new SqlParameter("@PanelistProfilingData",dt) };
                    parameters[0].SqlDbType = SqlDbType.Structured;

                    // @Result is declared as an output-only int, so the procedure must assign it
                    // for a meaningful value to come back.
                    SqlParameter pResult = new SqlParameter("@Result", SqlDbType.Int) { Direction = ParameterDirection.Output };

                    SqlCommand cmd = new SqlCommand("dbo.PanelistProfileDataSaveWebAPI");
                    cmd.CommandTimeout = 1800;

                    // The caller's scalar parameters are added before the table and output
                    // parameters, and all of them are bound by name.
                    foreach (KeyValuePair<string, object> item in list)
                    {
                        cmd.Parameters.Add(new SqlParameter(item.Key, item.Value));
                    }

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(parameters);
                    cmd.Parameters.Add(pResult);

                    // ExecuteQuery runs the procedure without reading rows. Only the output
                    // parameter carries information back.
                    new SqlHelper().ExecuteQuery(cmd);

                    // The output value is read from the command after execution. ToIntSafe
                    // converts it to the int returned to the caller.
                    result = cmd.Parameters["@Result"].Value.ToIntSafe();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            // result is only changed after a successful ExecuteQuery, so an exception anywhere
            // above leaves it at 0.
            return result;
        }


        #endregion
        #endregion
    }
}
