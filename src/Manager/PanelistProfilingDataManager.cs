/*
 * Reads and writes panelist profiling answers and turns a single question criterion into lists of
 * matching panelist ids, using SQL Server stored procedures run through SqlHelper. The save
 * methods copy PanelistProfilingData items into a DataTable and send it as one structured
 * parameter. The plain Get methods set flags on the inherited base entity and then delegate to
 * base.Get. The criteria lookups share one shape: Hybrid questions (and, in two overloads, the
 * InternalConditional category) are resolved in memory with GenerateFinalExpression,
 * BindExpressionTable and ValidateFinalExpression, while other categories have their answer
 * rewritten by GetQuestionType and go to a procedure. The methods with a try block log exceptions
 * through ExceptionLogger and return an empty or false result, except PanelistByIdsGet, which logs
 * and then rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PMSDAL;
using PMSLIB;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Web.UI.WebControls;
using PMSBL.Entity;

namespace PMSBL.Manager
{
    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {

        private StringBuilder logger = new StringBuilder();

        #region Constructor
        public PanelistProfilingDataManager()
        { }

        #endregion

        #region Methods
        /// <summary>
        /// Sets the inherited retrieval flags and returns base.Get() with no filters. The flags are
        /// properties on this instance, so each Get method sets them just before its own call
        /// instead of relying on an earlier call.
        /// </summary>
        public List<PanelistProfilingData> PanelistProfileGet()
        {
            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;
            return base.Get();
        }

        /// <summary>
        /// Same as the parameterless overload, but forwards the caller's key/value filter list to
        /// base.Get unchanged.
        /// </summary>
        public List<PanelistProfilingData> PanelistProfileGet(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;
            return base.Get(list);
        }

        /// <summary>
        /// Unlike the two PanelistProfileGet overloads, this one also sets CustomProcedure, so
        /// base.Get uses the PanelistProfilingGetData procedure with these filters.
        /// </summary>
        public List<PanelistProfilingData> PanelistProfileGetData(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            CustomProcedure = "PanelistProfilingGetData";
            ExcludedAllOneToManyFieldsForGet = true;
            return base.Get(list);
        }

        /// <summary>
        /// This method used for archive data in panelistprofiling table.
        /// </summary>
        /// <returns></returns>
        public bool Panelistprofilingdataarchive()
        {
            // Stays false if ExecuteQuery throws, so a failed run and a logged exception look the
            // same to callers.
            bool recordCount = false;
            // Runs the procedure with no parameters. No CommandTimeout is set here, so
            // SqlCommand's default of 30 seconds applies, unlike the 1800 seconds used by the
            // other commands in this class.
            var objSqlCommand = new SqlCommand("dbo.panelistprofilingdatadelete_unscreeneddata");
            objSqlCommand.CommandType = CommandType.StoredProcedure;
            try
            {
                recordCount = new SqlHelper().ExecuteQuery(objSqlCommand);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return recordCount;
        }
        /// <summary>
        /// This method is used for saving panelist profiling data
        /// </summary>
        /// <param name="panelistProfileList"></param>
        /// <returns></returns>
        public bool PanelistProfileSave(List<PanelistProfilingData> panelistProfileList)
        {
            // Holds whatever ExecuteQuery returns. It stays false when the list is null, because
            // no command is run then, and when any step throws.
            bool recordCount = false;
            List<KeyValuePair<string, object>> mydata = new List<KeyValuePair<string, object>>();
            // Rows are added by position, so the column order and types here must match the
            // structured type that PanelistProfilingDataSave expects for @PanelistProfilingData.
            // PanelistCampaignSave builds the same layout.
            var panelistProfilingCriDT = new DataTable();
            panelistProfilingCriDT.Columns.Add("ID", typeof(int));
            panelistProfilingCriDT.Columns.Add("PanelistId", typeof(int));
            // QuestionId, CreatedBy and ModifiedBy are Int16 columns, so a value outside
            // -32768..32767 is rejected by Rows.Add, and the catch turns that into a false result.
            panelistProfilingCriDT.Columns.Add("QuestionId", typeof(Int16));
            panelistProfilingCriDT.Columns.Add("Answer", typeof(string));
            panelistProfilingCriDT.Columns.Add("CreatedBy", typeof(Int16));
            panelistProfilingCriDT.Columns.Add("CreatedDate", typeof(System.DateTime));
            panelistProfilingCriDT.Columns.Add("ModifiedBy", typeof(Int16));
            panelistProfilingCriDT.Columns.Add("ModifiedDate", typeof(System.DateTime));

            try
            {
                // A null list skips the database call entirely. An empty list still calls the
                // procedure, with an empty table.
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {
                        foreach (var objpanelist in panelistProfileList)
                        {
                            panelistProfilingCriDT.Rows.Add(objpanelist.ID, objpanelist.PanelistId, objpanelist.QuestionId, objpanelist.Answer, objpanelist.CreatedBy, objpanelist.CreatedDate.ToDateTimeSafe(), objpanelist.ModifiedBy, objpanelist.ModifiedDate.ToDateTimeSafe());
                        }
                    }
                    // SqlDbType.Structured sends the DataTable as a table-valued parameter, so all
                    // rows reach the server in one call.
                    var pram = new[]{
                new SqlParameter("@PanelistProfilingData", panelistProfilingCriDT){ SqlDbType = SqlDbType.Structured },
            };
                    const string getResults = "dbo.PanelistProfilingDataSave";
                    var repCmd = new SqlCommand(getResults);
                    repCmd.CommandType = CommandType.StoredProcedure;
                    // 1800 seconds is 30 minutes.
                    repCmd.CommandTimeout = 1800;
                    repCmd.Parameters.AddRange(pram);
                    recordCount = new SqlHelper().ExecuteQuery(repCmd);

                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return recordCount;
        }

        /// <summary>
        /// Serializes the id array to XML, reads it back into a DataSet to get a table of ids, and
        /// passes that table to dbo.PanelistByIdsGet together with count. Each returned row is then
        /// mapped to a SamplingPanelists object. A null PanelistIds throws at GetType, which is
        /// logged and rethrown.
        /// </summary>
        public List<SamplingPanelists> PanelistByIdsGet(int[] PanelistIds, int count)
        {
            DataSet objData = new DataSet();
            List<SamplingPanelists> SPPanelist = new List<SamplingPanelists>();
            string Reposne = string.Empty;

            try
            {
                // XmlSerializer over int[] writes each id as its own element. DataSet.ReadXml then
                // infers a table from those elements, and the first inferred table becomes the
                // @PanelistIds value.
                XmlSerializer intValue = new XmlSerializer(PanelistIds.GetType());
                SamplingPanelists samplingPanel;

                StringWriter Swriter = new StringWriter();
                intValue.Serialize(Swriter, PanelistIds);
                DataSet xmlDs = new DataSet();
                DataTable dttemplateQuota = new DataTable();
                StringReader theReader = new StringReader(Swriter.ToString());
                xmlDs.ReadXml(theReader);

                // If ReadXml infers no table, no procedure is called and the empty list is
                // returned.
                if (xmlDs != null & xmlDs.Tables.Count > 0)
                {
                    dttemplateQuota = xmlDs.Tables[0];
                    // No SqlDbType is set for @PanelistIds. SqlParameter infers Structured because
                    // the value is a DataTable.
                    var pram = new SqlParameter[]{
                     new SqlParameter("@PanelistIds",dttemplateQuota),
                     new SqlParameter("@Count", count),
                 };

                    const string getResults = "dbo.PanelistByIdsGet";
                    var repCmd = new SqlCommand(getResults);
                    repCmd.CommandType = CommandType.StoredProcedure;
                    repCmd.CommandTimeout = 1800;
                    repCmd.Parameters.AddRange(pram);
                    objData = new SqlHelper().GetDataSet(repCmd);

                    // Only the first result table is read. Each nullable column falls back to a
                    // default instead of failing the conversion.
                    if (objData != null && objData.Tables.Count > 0)
                    {
                        foreach (DataRow dr in objData.Tables[0].Rows)
                        {
                            samplingPanel = new SamplingPanelists();
                            if (!dr.IsNull("PanelistId"))
                                samplingPanel.PanelistId = Convert.ToInt32(dr["PanelistId"]);
                            else
                                samplingPanel.PanelistId = 0;
                            if (!dr.IsNull("ResponseRate"))
                                samplingPanel.ResponseRate = Convert.ToDecimal(dr["ResponseRate"]);
                            else
                                samplingPanel.ResponseRate = 0;
                            if (!dr.IsNull("BucketId"))
                                samplingPanel.BucketId = Convert.ToInt32(dr["BucketId"]);
                            else
                                samplingPanel.BucketId = 0;

                            if (!dr.IsNull("BucketPriority"))
                                samplingPanel.BucketPriority = Convert.ToInt32(dr["BucketPriority"]);
                            else
                                samplingPanel.BucketPriority = 0;

                            // IsBucketIncluded defaults to 2 rather than 0 when the column is
                            // null, unlike the other mapped columns.
                            if (!dr.IsNull("IsBucketIncluded"))
                                samplingPanel.IsBucketIncluded = Convert.ToInt32(dr["IsBucketIncluded"]);
                            else
                                samplingPanel.IsBucketIncluded = 2;

                            SPPanelist.Add(samplingPanel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, this one rethrows after logging, so a failure
                // reaches the caller instead of looking like an empty result.
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return SPPanelist;
        }

        /// <summary>
        /// Joins the non-zero ids with commas. For {5, 0, 7}, the first pass sets "5", the zero is
        /// skipped, and the third pass appends to give "5,7". A null or empty array returns an
        /// empty string.
        /// </summary>
        public string GetIntPanelistIdstoString(int[] objlist)
        {
            string totalString = string.Empty;
            if (objlist != null && objlist.Length > 0)
            {
                for (int i = 0; i < objlist.Length; i++)
                {
                    if (objlist[i] != 0)
                    {
                        // An empty string marks that no id has been kept yet, so no leading comma
                        // is written. For the same reason an all-zero array also returns an empty
                        // string.
                        if (totalString == "")
                        {
                            totalString = objlist[i].ToString();
                        }
                        else
                        {
                            totalString = (totalString + ',' + objlist[i]).ToString();
                        }
                    }
                }
            }
            return totalString;
        }


        /// <summary>
        /// Saves the profiling rows and the caller's campaign values in one procedure call. It
        /// returns the two ids that the procedure writes to its output parameters.
        /// </summary>
        public List<KeyValuePair<string, object>> PanelistCampaignSave(List<PanelistProfilingData> panelistProfileList, List<KeyValuePair<string, object>> list)
        {
            // Returned empty when panelistProfileList is null or when anything throws, so callers
            // must check for the PanelistId and PanelistCampaignId keys before reading them.
            List<KeyValuePair<string, object>> myValue = new List<KeyValuePair<string, object>>();
            var data = new List<KeyValuePair<string, object>>();
            var panelistProfilingCriDT = new DataTable();
            panelistProfilingCriDT.Columns.Add("ID", typeof(int));
            panelistProfilingCriDT.Columns.Add("PanelistId", typeof(int));
            panelistProfilingCriDT.Columns.Add("QuestionId", typeof(Int16));
            panelistProfilingCriDT.Columns.Add("Answer", typeof(string));
            panelistProfilingCriDT.Columns.Add("CreatedBy", typeof(Int16));
            panelistProfilingCriDT.Columns.Add("CreatedDate", typeof(System.DateTime));
            panelistProfilingCriDT.Columns.Add("ModifiedBy", typeof(Int16));
            panelistProfilingCriDT.Columns.Add("ModifiedDate", typeof(System.DateTime));
            try
            {
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {
                        foreach (var objpanelist in panelistProfileList)
                        {
                            panelistProfilingCriDT.Rows.Add(objpanelist.ID, objpanelist.PanelistId, objpanelist.QuestionId, objpanelist.Answer, objpanelist.CreatedBy, objpanelist.CreatedDate.ToDateTimeSafe(), objpanelist.ModifiedBy, objpanelist.ModifiedDate.ToDateTimeSafe());
                        }
                    }
                    // Same positional table layout as PanelistProfileSave, marked Structured so
                    // the rows go as a table-valued parameter.
                    var pram = new SqlParameter("@PanelistProfilingData", panelistProfilingCriDT);
                    pram.SqlDbType = SqlDbType.Structured;
                    // These are output parameters, so their values can only be read from repCmd
                    // after ExecuteQuery returns.
                    var panelistID = new SqlParameter("@PanelistId", SqlDbType.Int) { Direction = ParameterDirection.Output };
                    var panelistCapaignId = new SqlParameter("@PanelistCampaignId", SqlDbType.Int) { Direction = ParameterDirection.Output };
                    var repCmd = new SqlCommand();
                    repCmd.CommandType = CommandType.StoredProcedure;
                    repCmd.CommandTimeout = 1800;
                    repCmd.CommandText = "dbo.PanelistCampaignDataSave";
                    // Each caller entry becomes a parameter whose name is the entry's key, so the
                    // keys must match the procedure's parameter names. Duplicate keys add
                    // duplicate parameters.
                    foreach (var item in list)
                    {
                        repCmd.Parameters.Add(new SqlParameter(item.Key, item.Value));
                    }
                    repCmd.Parameters.Add(pram);
                    repCmd.Parameters.Add(panelistID);
                    repCmd.Parameters.Add(panelistCapaignId);
                    // The bool returned by ExecuteQuery is ignored. The result depends only on the
                    // output values read next.
                    new SqlHelper().ExecuteQuery(repCmd);
                    // The values are copied as object and are DBNull if the procedure does not
                    // assign an output. The returned keys have no @ prefix.
                    myValue.Add(new KeyValuePair<string, object>("PanelistId", repCmd.Parameters["@PanelistId"].Value));
                    myValue.Add(new KeyValuePair<string, object>("PanelistCampaignId", repCmd.Parameters["@PanelistCampaignId"].Value));

                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return myValue;
        }

        /// <summary>
        /// Returns ids of panelists who match one criterion. Hybrid questions are evaluated in
        /// memory from their expression elements; every other category goes to
        /// dbo.PanelistByCriteriaGet with the answer rewritten by GetQuestionType. Any exception is
        /// logged, and the ids collected before the failure, usually none, are returned.
        /// </summary>
        public List<Int32> PanelistByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText)
        {
            DataSet objData = new DataSet();
            List<int> panelist = new List<int>();

            HybrideCriteriaExpressionElementsManager objHybManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybQManager = new HybrideQuestionManager();
            QuestionCategoryManager objQCatMange = new QuestionCategoryManager();
            InternalFieldManager objIFManger = new InternalFieldManager();

            List<KeyValuePair<string, object>> data = new List<KeyValuePair<string, object>>();
            string hybridFinalExpression = string.Empty;

            try
            {
                // CategoryText must not be null: Trim on null throws and the catch returns an
                // empty list. After trimming, the comparison is exact and case-sensitive.
                if (CategoryText.Trim() == "Hybrid")
                {
                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    // The hybrid question is looked up by QusID. If none is found, the final
                    // expression stays empty, but the expression elements are still loaded and
                    // evaluated.
                    var hybridData = objHybQManager.HybrideQuestionGet(data).FirstOrDefault();

                    if (hybridData != null)
                    {
                        hybridFinalExpression = GenerateFinalExpression(hybridData.ExpressionIdText);
                    }


                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    // The element lookup uses the same QusID. A null result leaves the returned
                    // list empty.
                    var expressionData = objHybManager.HybrideCriteriaExpressionElementsGet(data);
                    if (expressionData != null)
                    {

                        // BindExpressionTable turns the elements into ExpressionOutput entries,
                        // each with a PanelistIds list. ValidateFinalExpression then evaluates
                        // hybridFinalExpression over those entries into a single id array.
                        List<ExpressionOutput> exprData = BindExpressionTable(expressionData);

                        int[] panelistIds = ValidateFinalExpression(hybridFinalExpression, exprData);

                        // With exactly one entry, its PanelistIds list is returned directly and
                        // the evaluated array is not used. With zero or several entries,
                        // GetListRepondent turns the evaluated array into the result.
                        if (exprData.Count == 1)
                        {
                            panelist = exprData[0].PanelistIds;
                        }
                        else
                        {
                            panelist = GetListRepondent(panelistIds);
                        }
                    }

                }
                else
                {
                    // GetQuestionType rewrites Ans from the question, category, operator and raw
                    // answer. CategoryId must parse as an integer here and again for @Category;
                    // otherwise Convert.ToInt32 throws and an empty list is returned.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);
                    var pram = new[] {
                                        new SqlParameter("@QuesionId", QusID),
                                        new SqlParameter("@Answer", Ans),
                                        new SqlParameter("@Category",Convert.ToInt32 (CategoryId))
                    };

                    const string getResults = "dbo.PanelistByCriteriaGet";
                    var repCmd = new SqlCommand(getResults);
                    repCmd.CommandType = CommandType.StoredProcedure;
                    repCmd.CommandTimeout = 1800;
                    repCmd.Parameters.AddRange(pram);
                    objData = new SqlHelper().GetDataSet(repCmd);

                    if (objData != null && objData.Tables.Count > 0)
                    {
                        // Only the PanelistId column of the first result table is read. The query
                        // runs lazily inside AddRange, so a null PanelistId throws there, and the
                        // catch logs it.
                        var pids = from row in objData.Tables[0].AsEnumerable()
                                   select
                                   Convert.ToInt32(row["PanelistId"]);

                        panelist.AddRange(pids);
                    }


                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return panelist;
        }

        /// <summary>
        /// Same flow as the five-argument PanelistByCriteriaGet, but the non-Hybrid path trims the
        /// rewritten answer and calls dbo.PanelistByCitiesGet_new, which also receives SampleId.
        /// </summary>
        public List<Int32> PanelistByCitiesGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId)
        {
            DataSet objData = new DataSet();
            List<int> panelist = new List<int>();

            HybrideCriteriaExpressionElementsManager objHybManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybQManager = new HybrideQuestionManager();
            QuestionCategoryManager objQCatMange = new QuestionCategoryManager();
            InternalFieldManager objIFManger = new InternalFieldManager();

            List<KeyValuePair<string, object>> data = new List<KeyValuePair<string, object>>();
            string hybridFinalExpression = string.Empty;

            try
            {
                if (CategoryText.Trim() == "Hybrid")
                {
                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    var hybridData = objHybQManager.HybrideQuestionGet(data).FirstOrDefault();

                    if (hybridData != null)
                    {
                        hybridFinalExpression = GenerateFinalExpression(hybridData.ExpressionIdText);
                    }


                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    // Unlike the SampleId overloads of PanelistByCriteriaGet, this Hybrid path
                    // ignores SampleId and loads the elements by question id only.
                    var expressionData = objHybManager.HybrideCriteriaExpressionElementsGet(data);
                    if (expressionData != null)
                    {

                        List<ExpressionOutput> exprData = BindExpressionTable(expressionData);

                        int[] panelistIds = ValidateFinalExpression(hybridFinalExpression, exprData);

                        if (exprData.Count == 1)
                        {
                            panelist = exprData[0].PanelistIds;
                        }
                        else
                        {
                            panelist = GetListRepondent(panelistIds);
                        }
                    }

                }
                else
                {
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);
                    // Drops the first three characters and the last one from GetQuestionType's
                    // output, so an answer of length 10 becomes its middle 6 characters. An answer
                    // shorter than three characters makes Remove throw, and one of exactly three
                    // makes Substring throw with a length of -1; both cases end in an empty
                    // result.
                    Ans = Ans.Remove(0, 3);
                    Ans = Ans.Substring(0, Ans.Length - 1);

                    var pram = new[] {
                                        new SqlParameter("@QuesionId", QusID),
                                        new SqlParameter("@Answer", Ans),
                                        new SqlParameter("@Category",Convert.ToInt32 (CategoryId)),
                                        new SqlParameter("@SampleId",SampleId)
                                     
                    };

                    const string getResults = "dbo.PanelistByCitiesGet_new";
                    var repCmd = new SqlCommand(getResults);
                    repCmd.CommandType = CommandType.StoredProcedure;
                    repCmd.CommandTimeout = 1800;
                    repCmd.Parameters.AddRange(pram);
                    objData = new SqlHelper().GetDataSet(repCmd);

                    if (objData != null && objData.Tables.Count > 0)
                    {
                        var pids = from row in objData.Tables[0].AsEnumerable()
                                   select
                                   Convert.ToInt32(row["PanelistId"]);

                        panelist.AddRange(pids);
                    }
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return panelist;
        }

        /// <summary>
        /// Returns whole result rows instead of ids, so callers can read the internal field columns
        /// the procedure returns. InternalConditional categories also take the expression path, whose
        /// rows hold only PanelistId.
        /// </summary>
        public List<DataRow> PanelistByCriteriaGetInternalFields(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int projectID)
        {
            DataSet objData = new DataSet();
            List<DataRow> panelist = new List<DataRow>();

            HybrideCriteriaExpressionElementsManager objHybManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybQManager = new HybrideQuestionManager();
            QuestionCategoryManager objQCatMange = new QuestionCategoryManager();
            InternalFieldManager objIFManger = new InternalFieldManager();

            List<KeyValuePair<string, object>> data = new List<KeyValuePair<string, object>>();
            string hybridFinalExpression = string.Empty;

            try
            {
                // CategoryId is compared as text with the enum value's name and with its number.
                if (CategoryText.Trim() == "Hybrid" || (CategoryId == PMSLIB.Enumerations.QuestionCategory.InternalConditional.ToStringSafe()) || (CategoryId == ((int)PMSLIB.Enumerations.QuestionCategory.InternalConditional).ToString()))
                {
                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    var hybridData = objHybQManager.HybrideQuestionGet(data).FirstOrDefault();

                    if (hybridData != null)
                    {
                        hybridFinalExpression = GenerateFinalExpression(hybridData.ExpressionIdText);
                    }


                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    // Both the element lookup and the binding are scoped to SampleId, and 0 is
                    // passed as the third BindExpressionTable argument.
                    var expressionData = objHybManager.HybrideCriteriaExpressionElementsGet(data, SampleId);
                    if (expressionData != null)
                    {

                        List<ExpressionOutput> exprData = BindExpressionTable(expressionData, SampleId, 0);

                        // Unlike the id-returning overloads, the evaluated array is always used,
                        // even when exprData has a single entry.
                        int[] panelistIds = ValidateFinalExpression(hybridFinalExpression, exprData);
                        // This one-column table exists only to wrap each id in a DataRow, and
                        // every returned row belongs to it. An empty evaluated array gives an
                        // empty list.
                        DataTable panelistTable = new DataTable();
                        panelistTable.Columns.Add("PanelistId", typeof(int));
                        foreach (int panelistId in panelistIds)
                        {
                            panelistTable.Rows.Add(panelistId);
                        }
                        panelist = panelistTable.AsEnumerable().ToList();
                    }

                }
                else
                {
                    // CategoryId must parse as an integer here. The procedure also receives
                    // SampleId, and projectID goes in as @ProjectQuotaId.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);
                    var pram = new[] {
                                        new SqlParameter("@QuesionId", QusID),
                                        new SqlParameter("@Answer", Ans),
                                        new SqlParameter("@Category",Convert.ToInt32 (CategoryId)),
                                        new SqlParameter("@SampleId",SampleId),
                                        new SqlParameter("@ProjectQuotaId",projectID)
                    };

                    const string getResults = "dbo.PanelistByCriteriaGetInternalFields";
                    var repCmd = new SqlCommand(getResults);
                    repCmd.CommandType = CommandType.StoredProcedure;
                    repCmd.Parameters.AddRange(pram);
                    repCmd.CommandTimeout = 1800;
                    objData = new SqlHelper().GetDataSet(repCmd);

                    if (objData != null && objData.Tables.Count > 0)
                    {
                        // All rows of the first result table are returned with every column the
                        // procedure selects, so callers can read fields beyond PanelistId.
                        panelist = objData.Tables[0].AsEnumerable().ToList();
                    }


                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return panelist;
        }

        public List<Int32> PanelistByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId)
        {
            DataSet objData = new DataSet();
            List<int> panelist = new List<int>();

            HybrideCriteriaExpressionElementsManager objHybManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybQManager = new HybrideQuestionManager();
            QuestionCategoryManager objQCatMange = new QuestionCategoryManager();
            InternalFieldManager objIFManger = new InternalFieldManager();

            List<KeyValuePair<string, object>> data = new List<KeyValuePair<string, object>>();
            string hybridFinalExpression = string.Empty;

            try
            {
                // Routing matches PanelistByCriteriaGetInternalFields: Hybrid is recognised by
                // CategoryText, InternalConditional by CategoryId.
                if (CategoryText.Trim() == "Hybrid" || (CategoryId == PMSLIB.Enumerations.QuestionCategory.InternalConditional.ToStringSafe()) || (CategoryId == ((int)PMSLIB.Enumerations.QuestionCategory.InternalConditional).ToString()))
                {
                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    var hybridData = objHybQManager.HybrideQuestionGet(data).FirstOrDefault();

                    if (hybridData != null)
                    {
                        hybridFinalExpression = GenerateFinalExpression(hybridData.ExpressionIdText);
                    }


                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    var expressionData = objHybManager.HybrideCriteriaExpressionElementsGet(data, SampleId);
                    if (expressionData != null)
                    {

                        // Passes 0 as the third argument where the campaign overload passes
                        // campaignIDAdhoc.
                        List<ExpressionOutput> exprData = BindExpressionTable(expressionData, SampleId, 0);

                        int[] panelistIds = ValidateFinalExpression(hybridFinalExpression, exprData);

                        // Same single-entry shortcut as the five-argument overload, so the ids can
                        // come from exprData rather than from the evaluated array.
                        if (exprData.Count == 1)
                        {
                            panelist = exprData[0].PanelistIds;
                        }
                        else
                        {
                            panelist = GetListRepondent(panelistIds);
                        }
                    }

                }
                else
                {
                    // Uses the same dbo.PanelistByCriteriaGet procedure as the five-argument
                    // overload, but adds @SampleId.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);
                    var pram = new[] {
                                        new SqlParameter("@QuesionId", QusID),
                                        new SqlParameter("@Answer", Ans),
                                        new SqlParameter("@Category",Convert.ToInt32 (CategoryId)),
                                        new SqlParameter("@SampleId",SampleId)
                    };

                    const string getResults = "dbo.PanelistByCriteriaGet";
                    var repCmd = new SqlCommand(getResults);
                    repCmd.CommandType = CommandType.StoredProcedure;
                    repCmd.Parameters.AddRange(pram);
                    repCmd.CommandTimeout = 1800;
                    objData = new SqlHelper().GetDataSet(repCmd);

                    if (objData != null && objData.Tables.Count > 0)
                    {
                        // The same lazy PanelistId conversion applies: a null id throws inside
                        // AddRange, and the catch logs it.
                        var pids = from row in objData.Tables[0].AsEnumerable()
                                   select
                                   Convert.ToInt32(row["PanelistId"]);

                        panelist.AddRange(pids);
                    }


                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return panelist;
        }

        public List<Int32> PanelistByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int campaignIDAdhoc)
        {
            DataSet objData = new DataSet();
            List<int> panelist = new List<int>();

            HybrideCriteriaExpressionElementsManager objHybManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybQManager = new HybrideQuestionManager();
            QuestionCategoryManager objQCatMange = new QuestionCategoryManager();
            InternalFieldManager objIFManger = new InternalFieldManager();

            List<KeyValuePair<string, object>> data = new List<KeyValuePair<string, object>>();
            string hybridFinalExpression = string.Empty;

            try
            {
                if (CategoryText.Trim() == "Hybrid")
                {
                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    var hybridData = objHybQManager.HybrideQuestionGet(data).FirstOrDefault();

                    if (hybridData != null)
                    {
                        hybridFinalExpression = GenerateFinalExpression(hybridData.ExpressionIdText);
                    }


                    data = new List<KeyValuePair<string, object>>();
                    data.Add(new KeyValuePair<string, object>("ID", QusID));
                    // Both the element lookup and BindExpressionTable receive SampleId and
                    // campaignIDAdhoc, so the evaluated ids are limited to that sample and
                    // campaign.
                    var expressionData = objHybManager.HybrideCriteriaExpressionElementsGet(data, SampleId, campaignIDAdhoc);
                    if (expressionData != null)
                    {

                        List<ExpressionOutput> exprData = BindExpressionTable(expressionData, SampleId, campaignIDAdhoc);

                        int[] panelistIds = ValidateFinalExpression(hybridFinalExpression, exprData);

                        // Same single-entry shortcut as the other id-returning overloads: one
                        // entry returns its own PanelistIds, and any other count goes through
                        // GetListRepondent.
                        if (exprData.Count == 1)
                        {
                            panelist = exprData[0].PanelistIds;
                        }
                        else
                        {
                            panelist = GetListRepondent(panelistIds);
                        }
                    }

                }
                else
                {
                    // CategoryId must parse as an integer, as in the other overloads. A parse
                    // failure is logged and returns an empty list.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);
                    var pram = new[] {
                                        new SqlParameter("@QuesionId", QusID),
                                        new SqlParameter("@Answer", Ans),
                                        new SqlParameter("@Category",Convert.ToInt32 (CategoryId)),
                                        new SqlParameter("@SampleId",SampleId),
                                        new SqlParameter("@CampaignId",campaignIDAdhoc)
                    };

                    const string getResults = "dbo.PanelistByCriteriaGet";
                    var repCmd = new SqlCommand(getResults);
                    repCmd.CommandType = CommandType.StoredProcedure;
                    repCmd.Parameters.AddRange(pram);
                    repCmd.CommandTimeout = 1800;
                    objData = new SqlHelper().GetDataSet(repCmd);

                    if (objData != null && objData.Tables.Count > 0)
                    {
                        // As in the other overloads, only the first table's PanelistId column is
                        // read, and a null id throws during AddRange.
                        var pids = from row in objData.Tables[0].AsEnumerable()
                                   select
                                   Convert.ToInt32(row["PanelistId"]);

                        panelist.AddRange(pids);
                    }


                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return panelist;
        }
        #endregion

    }
}
