#region NameSpaces
// -------------------------------------------------------
//This file contain classes to give abstraction for all the collections
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using PMSDAL;
using PMSBL.Entity;
using PMSBL.Helper;
using System.Linq;
using System.Linq.Expressions;
using PMSLIB;
#endregion


namespace PMSBL.Manager
{
    /// <summary>
    /// Summary description for ProjectSampleManager
    /// </summary>
    public class ProjectSampleManager : BaseParentChildEntity<ProjectSample>, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Constructor for ProjectSampleManager
        /// </summary>
        public ProjectSampleManager()
        {
            // Turns on the base class's AppendGetSetAfterProcName setting for every instance.
            // ProjectSampleGetAll, ProjectSampleGetAll_WithoutCustomSample and ProjectSampleSave
            // set it to true again before their own work. If other code turns it off on the same
            // instance between calls, those methods still run with it on.
            AppendGetSetAfterProcName = true;
            // Holds a single parent-child mapping for the base class. The parent side pairs the
            // entity property "ProjectSample" with the database column "ProjectId". The child side
            // has no entity field name (null) and uses the database column "ID". Both sides share
            // the table name "ProjectSample".
            ChildEntityInfoList = new List<ChildEntityInfo>()
            {
                new ChildEntityInfo() { ParentProperty=new FieldMapping() { EntityFieldName="ProjectSample",DatabaseFieldName= "ProjectId" },
                                        ChildProperty = new FieldMapping() { EntityFieldName=null,DatabaseFieldName= "ID" },TableName="ProjectSample" },

            };
        }

        #endregion

        #region Methods

        #region Public Methods
        /// <summary>
        /// Method to bind Project ID-Name combo
        /// </summary>
        /// <returns>Data table containing ID-Name data</returns>
        public DataTable ProjectIDNameBind()
        {
            // The list stays empty, so the procedure is called with no parameters and applies no
            // filter. The caller gets the whole table as the procedure returns it.
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            // The new table made here is replaced by the helper's result on the next line. There
            // is no try/catch, so any database exception goes straight to the caller.
            DataTable resultTable = new DataTable();
            resultTable = new SqlHelper().GetDataTable("ProjectIDNameGet", parameters);
            return resultTable;
        }

        /// <summary>
        ///  Method to bind Project ID-Name combo. To be modified if need parameters.
        /// </summary>
        /// <returns>List containing ID-Name data</returns>
        public List<KeyValuePair<string, string>> ProjectIDNameBind(List<KeyValuePair<string, string>> pslist)
        {
            // Each result row becomes one pair by column position: column 0 is the key and column
            // 1 is the value. The procedure's column order therefore decides which column is the
            // ID and which is the name.
            List<KeyValuePair<string, string>> resultCombo = new List<KeyValuePair<string, string>>();


            // Unlike the parameterless overload, the caller's pairs are passed through unchanged
            // as procedure parameters. Errors are not caught here.
            DataTable resultTable = new SqlHelper().GetDataTable("ProjectIDNameGet", pslist);
            // A DBNull cell becomes an empty string through ToString. A row with no ID or name
            // still produces a pair, with "" in that slot.
            foreach (DataRow dr in resultTable.Rows)
                resultCombo.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
            return resultCombo;
        }
        /// <summary>
        ///  Method to bind survey status ID-Name combo. To be modified if need parameters.
        /// </summary>
        /// <returns>List containing ID-Name data</returns>
        public List<KeyValuePair<string, string>> SurveyStatusIDNameBind()
        {
            // Builds the same positional key/value list as ProjectIDNameBind. Column 0 is the key
            // and column 1 the value.
            List<KeyValuePair<string, string>> resultCombo = new List<KeyValuePair<string, string>>();
            // Passes null instead of a parameter list. The procedure therefore gets no arguments,
            // and any database exception reaches the caller.
            DataTable resultTable = new SqlHelper().GetDataTable("SurveyStatusIDNameGet", null);
            foreach (DataRow dr in resultTable.Rows)
                resultCombo.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
            return resultCombo;
        }
     
       /// <summary>
        /// To get all Projects  Samples based on Project Id
        /// </summary>
        /// <param name="pslist"></param>
        /// <returns></returns>
        public List<ProjectSample> ProjectSampleGetAll(List<KeyValuePair<string, object>> pslist)
        {
            // Set again just before the base Get so this call uses the setting even if it was
            // changed after construction. This method takes object-valued pairs, unlike most
            // methods here, which take string pairs.
            AppendGetSetAfterProcName = true;
            // The base class's Get runs the query and maps the rows to ProjectSample objects.
            // Exceptions from Get are not caught here.
            return Get(pslist);
        }

        /// <summary>
        /// To get all Projects  Samples but without Custom sample
        /// </summary>
        /// <param name="pslist"></param>
        /// <returns></returns>
        public List<ProjectSample> ProjectSampleGetAll_WithoutCustomSample(List<KeyValuePair<string, string>> pslist)
        {
            // Set before the query like the other ProjectSample readers, although this method
            // calls SqlHelper directly rather than the base class.
            AppendGetSetAfterProcName = true;
            List<ProjectSample> resultList = new List<ProjectSample>();
            // This empty table is the fallback result. If the query throws, it is what gets
            // converted at the end.
            DataTable resultTable = new DataTable();
            try
            {
                // The procedure name is schema-qualified with "dbo.". The caller's string pairs
                // are passed through unchanged.
                resultTable = new SqlHelper().GetDataTable("dbo.ProjectSampleGetAll_WithoutCustomSample", pslist);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. A failed query and a query with no rows
                // both end up as an empty list for the caller.
                ExceptionLogger.Log(ex);
            }


            // ConvertToList maps each row of the table onto a ProjectSample. When the query
            // failed, this runs on the empty fallback table.
            return resultTable.ConvertToList<ProjectSample>();
        }
        /// <summary>
        /// Saves Sample
        /// </summary>
        /// <param name="pSample">Object of ProjectSample</param>
        /// <returns>Returns id of saved sample id</returns>
        public int ProjectSampleSave(ProjectSample pSample)
        {
            // These twelve property names are excluded from the save. ExcludedFieldsForSave is
            // assigned on the instance, so the list stays set after this call returns.
            // PreScreenerId is among them; UpdatePreScreenerInProjectSample sends a @PreScreenerId
            // value through its own procedure.
            ExcludedFieldsForSave = new string[] { "StatusName", "projectName", "marketName", "isExternal", "CountOfIdsNotIsUsed", "StatusID", "IsIdsProvidedByClient", "IsLinkTypeDynamic", "isExclusive"
                                               , "IncludedSamples","IsOldSampleInclude","PreScreenerId"
            };
            AppendGetSetAfterProcName = true;
           
            // The base Save receives the entity together with the exclusion list and returns the
            // saved entity, from which the new or existing ID is read.
            ProjectSample result = Save(pSample, ExcludedFieldsForSave);
            // A null result and an ID of 0 both collapse to 0. Callers therefore treat 0 as "not
            // saved" and any other value as the sample's ID.
            if (result == null || result.ID == 0)
                return 0;
         
            // Convert.ToInt32 turns whatever type ID holds into the int that the method signature
            // returns.
            return Convert.ToInt32(result.ID);
        }

        /// <summary>
        /// Method to get the Surveys for send oiut added to computed panel status 
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public DataTable SampleReminderCountGet(int SampleID)
        {
            // This empty table is what the caller gets if the lookup throws. The error is logged,
            // not raised.
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();

                // The sample ID goes as its decimal text. For example, 42 is sent as "42" under
                // "@SampleID".
                pslist.Add(new KeyValuePair<string, string>("@SampleID", SampleID.ToString()));
                dt = new SqlHelper().GetDataTable("dbo.SampleReminderCountGet", pslist);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }

        /// <summary>
        /// To Get the SendOut Reminder Count 
        /// </summary>
        /// <param name="SendOutID"></param>
        /// <returns></returns>
        public DataSet SendOutReminderCountGet(int SendOutID)
        {
            // An empty DataSet with no tables is returned on failure. Callers reading Tables[0]
            // should check Tables.Count first.
            DataSet ds = new DataSet();
            try
            {
                // Builds a typed SqlParameter rather than a string pair, so the int goes to the
                // procedure as an int.
                SqlParameter[] param = {
                                      
                                       new SqlParameter("@SendOutID", SendOutID)
                                   };

                SqlCommand cmd = new SqlCommand("dbo.SendOutReminderCountGet");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                // GetDataSet keeps every result set the procedure returns as a separate table, in
                // order.
                ds = new SqlHelper().GetDataSet(cmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return ds;
        }
        /// <summary>
        /// Method to get the Surveys for send oiut added to computed panel status for Projects which have no Sample
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public DataTable SampleReminderCountForAllSampleGet(int Projectid)
        {
            // Same pattern as SampleReminderCountGet, but keyed by project and calling the
            // all-samples procedure. Failures are logged and leave this empty table as the result.
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();

                // The project ID is sent as decimal text under "@ProjectID".
                pslist.Add(new KeyValuePair<string, string>("@ProjectID", Projectid.ToString()));
                dt = new SqlHelper().GetDataTable("dbo.SampleReminderCountGetForAllSamples", pslist);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }
        /// <summary>
        /// Method to get the  Count
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public DataTable SampleReminderPanelistGet(int SampleID)
        {
            // Starts empty and is returned unchanged if the query throws.
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();


                // The sample ID is sent as text, the same as in the other sample-keyed readers in
                // this class.
                pslist.Add(new KeyValuePair<string, string>("@SampleID", SampleID.ToString()));
                dt = new SqlHelper().GetDataTable("dbo.SampleReminderPanelistGet", pslist);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;

        }
        /// <summary>
        /// Returns the integer IDs of panelists selected by the procedure for the given expression,
        /// sample and project. It returns an empty list when nothing matches or when the query
        /// fails.
        /// </summary>
        public List<int> ReminderPanelistGetForCombinedExpression(string CombinedFinalExpressionforReminderFilteration, int SampleID, int ProjectID)
        {
            List<int> ResultListReminderPanelist = new List<int>();
            DataTable dt = new DataTable();
            List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();
            // The expression string goes to the procedure unchanged as "@mainqry". Calling
            // ToString on a null expression throws before the try block, so that exception reaches
            // the caller.
            pslist.Add(new KeyValuePair<string, string>("@mainqry", CombinedFinalExpressionforReminderFilteration.ToString()));
            pslist.Add(new KeyValuePair<string, string>("@SampleID", SampleID.ToString()));
            pslist.Add(new KeyValuePair<string, string>("@ProjectID", ProjectID.ToString()));
            try
            {
                // Only the "ID" column of the result is read.
                dt = new SqlHelper().GetDataTable("dbo.GetReminderPanelistForCombinedExpression", pslist);
                // Walks the already-filled table through a DataTableReader. ToIntSafe converts
                // each ID cell to an int.
                IDataReader idr = dt.CreateDataReader();
                while (idr.Read())
                {
                    ResultListReminderPanelist.Add(idr["ID"].ToIntSafe());
                }
            }
            catch (Exception ex)
            {
                // If a row throws partway through, the IDs collected up to that point are still
                // returned.
                ExceptionLogger.Log(ex);
            }
            return ResultListReminderPanelist;
        }

        /// <summary>
        /// For Email Campaign Reminder Emails
        /// </summary>
        /// <param name="CombinedFinalExpressionforReminderFilteration"></param>
        /// <param name="SendOutID"></param>
        /// <param name="CampaignID"></param>
        /// <returns></returns>
        public List<int> SendOutReminderPanelistGetForCombinedExpression(string CombinedFinalExpressionforReminderFilteration, int SendOutID,int CampaignID)
        {
            // Mirrors ReminderPanelistGetForCombinedExpression, but passes a send-out ID and
            // campaign ID in place of the sample and project IDs. The procedure is also different.
            List<int> ResultListReminderPanelist = new List<int>();
            DataTable dt = new DataTable();
            List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();
            // As in the sample version, a null expression throws here, outside the try block.
            pslist.Add(new KeyValuePair<string, string>("@mainqry", CombinedFinalExpressionforReminderFilteration.ToString()));
            pslist.Add(new KeyValuePair<string, string>("@SendOutID", SendOutID.ToString()));
            pslist.Add(new KeyValuePair<string, string>("@CampaignID", CampaignID.ToString()));
            try
            {
                dt = new SqlHelper().GetDataTable("dbo.GetSendOutReminderPanelistForCombinedExpression", pslist);
                IDataReader idr = dt.CreateDataReader();
                while (idr.Read())
                {
                    // Each row's "ID" cell is converted with ToIntSafe and appended in the order
                    // the procedure returns the rows.
                    ResultListReminderPanelist.Add(idr["ID"].ToIntSafe());
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return ResultListReminderPanelist;
        }
        /// <summary>
        /// Method to get the Surveys for send oiut added to computed panel status for Projects having no samples
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public DataTable SampleReminderPanelistGetForAllSamples(int projectid)
        {
            // Project-wide counterpart of SampleReminderPanelistGet. An empty table is returned if
            // the call fails.
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();


                pslist.Add(new KeyValuePair<string, string>("@ProjectID", projectid.ToString()));
                dt = new SqlHelper().GetDataTable("dbo.SampleReminderPanelistGetForAllSamples", pslist);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }
        /// <summary>
        /// Method to get the Reminder Data
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public DataTable SampleReminderGet(int SampleID)
        {
            // The sample-level reminder rows come back as one table. On error the exception is
            // logged and this empty table is returned.
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();


                pslist.Add(new KeyValuePair<string, string>("@SampleID", SampleID.ToString()));
                dt = new SqlHelper().GetDataTable("dbo.SampleReminderGet", pslist);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;

        }
      /// <summary>
      /// To Get the Sendout Reminder Data
      /// </summary>
      /// <param name="SendOutID"></param>
      /// <returns></returns>
        public DataTable SendOutReminderGet(int SendOutID)
        {
            // Same shape as SampleReminderGet, keyed by a send-out ID instead of a sample ID.
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();


                pslist.Add(new KeyValuePair<string, string>("@SendOutID", SendOutID.ToString()));
                dt = new SqlHelper().GetDataTable("dbo.SendOutReminderGet", pslist);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;

        }
        /// <summary>
        /// Method to get the Reminder Data
        /// </summary>
        /// <param name="sampleid"></param>
        /// <returns></returns>
        public DataTable SampleReminderGetForAllSamples(int Projectid)
        {
            // Project-wide counterpart of SampleReminderGet, keyed by "@ProjectID". It returns an
            // empty table on failure.
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> pslist = new List<KeyValuePair<string, string>>();

                pslist.Add(new KeyValuePair<string, string>("@ProjectID", Projectid.ToString()));
                dt = new SqlHelper().GetDataTable("dbo.SampleReminderGetForAllSamples", pslist);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;

        }


        /// <summary>
        /// Expects two result sets: rows with ProjectName and SampleName, then a row with a Count
        /// column. It returns the grouped project-to-samples pairs together with that count. Unlike
        /// most methods here, it logs and then rethrows database errors.
        /// </summary>
        public SampleListCount ProjectSampleByIdsGet(string sampleIds)
        {
            // Starts as an empty list, so projectsampleList is empty rather than null when no rows
            // come back.
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> resultList = new List<KeyValuePair<string, string>>();
            SampleListCount resultProjectSampleList = new SampleListCount();
            DataSet resultTable = new DataSet();
            // The IDs are sent as one string parameter. Its format is whatever the procedure
            // accepts.
            SqlParameter[] param = {new SqlParameter("@SampleIds",sampleIds)};

            SqlCommand cmd = new SqlCommand("dbo.ProjectSampleByIdsGet");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(param);
            try
            {
                resultTable = new SqlHelper().GetDataSet(cmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                // The exception is rethrown after logging, so callers must handle database
                // failures themselves.
                throw;
            }
            try
            {

                // A null or table-less DataSet skips all parsing, leaving PanelistCount at its
                // default and the sample list empty.
                if (resultTable != null && resultTable.Tables.Count > 0)
                {
                    string resultSample, resultProject;
                    foreach (DataRow dr in resultTable.Tables[0].Rows)
                    {
                        // A DBNull ProjectName or SampleName is replaced with "", so every row
                        // still adds a pair.
                        if (!dr.IsNull("ProjectName"))
                            resultProject = Convert.ToString(dr["ProjectName"]);
                        else
                            resultProject = "";

                        if (!dr.IsNull("SampleName"))
                            resultSample = Convert.ToString(dr["SampleName"]);
                        else
                            resultSample = "";

                        resultList.Add(new KeyValuePair<string, string>(resultProject, resultSample));
                    }

                    // Reads the second result set for the count.
                    if (resultTable.Tables[1] != null && resultTable.Tables[1].Rows.Count > 0)
                    {
                        // Every row overwrites PanelistCount, so with several rows the last row's
                        // Count is kept. A DBNull count gives 0.
                        foreach (DataRow dr in resultTable.Tables[1].Rows)
                        {
                            if (!dr.IsNull("Count"))
                                resultProjectSampleList.PanelistCount = Convert.ToInt32(dr["Count"]);
                            else
                                resultProjectSampleList.PanelistCount = 0;
                        }
                    }
                }

                // Grouping runs only for a non-empty list. GroupProjectSample would otherwise
                // return a single pair with a null key.
                if (resultList.Count > 0)
                {
                    params_used = GroupProjectSample(resultList);
                }

                resultProjectSampleList.projectsampleList = params_used;

                return resultProjectSampleList;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }
        /// <summary>
        /// Merges adjacent pairs that share a key into one pair whose value joins their values with
        /// ", ". Grouping follows input order. For example, [(P1,S1),(P1,S2),(P2,S3),(P1,S4)] gives
        /// [(P1,"S1, S2"),(P2,"S3"),(P1,"S4")], so equal keys that are not adjacent stay separate.
        /// </summary>
        protected List<KeyValuePair<string, string>> GroupProjectSample(List<KeyValuePair<string, string>> ObjectList)
        {
            List<KeyValuePair<string, string>> keyValuePairs = new List<KeyValuePair<string, string>>();
            try
            {
                string str1 = string.Empty;
                // The first pair's key opens the first group. On an empty list FirstOrDefault
                // yields a default pair, the loop does not run, and the result is one pair with a
                // null key and "".
                string str2 = ObjectList.FirstOrDefault().Key;
                int num = 0;

                foreach (KeyValuePair<string, string> keyValuePair in ObjectList)
                {
                    if (str2 == keyValuePair.Key)
                    {
                        // An empty accumulator means "first value of this group", so no separator
                        // is added. If a group's first value is itself "", the next value replaces
                        // it instead of being appended. For example, (P1,""),(P1,"S2") gives "S2".
                        if (str1 == "")
                            str1 = keyValuePair.Value;
                        else
                            str1 = str1 + ", " + keyValuePair.Value;
                        ++num;
                    }
                    else
                    {
                        // The key changed, so the finished group is emitted before a new one
                        // starts with the current pair.
                        keyValuePairs.Add(new KeyValuePair<string, string>(str2, str1));
                        // Clearing the text first means the check just below always takes the
                        // first branch, so the new group starts with this pair's value alone.
                        str1 = string.Empty;
                        str2 = keyValuePair.Key;
                        num = 0;
                        if (str1 == "")
                            str1 = keyValuePair.Value;
                        else
                            str1 = str1 + ", " + keyValuePair.Value;
                        ++num;
                    }
                }

                // The last group is only emitted here, after the loop, because no later key change
                // triggers it.
                keyValuePairs.Add(new KeyValuePair<string, string>(str2, str1));
            }
            catch (Exception ex)
            {

                ExceptionLogger.Log(ex);
                // Errors are logged and rethrown to ProjectSampleByIdsGet, which logs and rethrows
                // them again.
                throw;
            }
            return keyValuePairs;

        }

        /// <summary>
        /// Returns true whenever the delete procedure runs without an exception.
        /// </summary>
        public bool DeleteSample(int sampleID)
        {
            bool resultTable = false;
            List<KeyValuePair<string, string>> psList = new List<KeyValuePair<string, string>>();
            try
            {
                // The key is "ID" without an "@" prefix, unlike the other parameter lists in this
                // class.
                psList.Add(new KeyValuePair<string, string>("ID", sampleID.ToString()));

                // The returned table is not examined, so the result says nothing about how many
                // rows were removed.
                DataTable dt = new SqlHelper().GetDataTable("dbo.ProjectSampleDelete", psList);
                resultTable = true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false.
                resultTable = false;
                ExceptionLogger.Log(ex);
                
            }
            return resultTable;
        }
        #endregion

        /// <summary>
        /// Dispose method to release DB connections
        /// </summary>
        public void Dispose()
        {
            // Only suppresses finalization. Nothing on this instance is closed or released here.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Calls the include-sample procedure for a sample and returns the PanelistID column of its
        /// result as an int array. The array is null when no rows come back.
        /// </summary>
        public int[] PanelistSurveyPanelistSave(int sampleId,int ProjectID,string SampleIds)
        {
            DataTable resultTable = new DataTable();
            int[] panelistDONOtsendEmailPanelist = null;
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();

            try
            {
                // Sends the comma-style sample ID string together with the project and sample IDs
                // as typed parameters.
                SqlParameter[] param = {new SqlParameter("@SampleIds",SampleIds),new SqlParameter("@ProjectID",ProjectID),new SqlParameter("@SampleId",sampleId)
                                   };

                SqlCommand cmd = new SqlCommand("dbo.IncludeSampleSave");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().GetDataTable(cmd);
                int ids = 0;
                // The array is sized exactly to the row count, so each row fills one slot in
                // order.
                if (resultTable != null && resultTable.Rows.Count > 0)
                {
                     panelistDONOtsendEmailPanelist = new int[resultTable.Rows.Count];
                    int i = 0;
                    foreach (DataRow dr in resultTable.Rows)
                    {
                        // A DBNull PanelistID is stored as 0 rather than skipped, so the array
                        // length always equals the row count.
                        if (!dr.IsNull("PanelistID"))
                            ids = Convert.ToInt32(dr["PanelistID"]);
                        else
                            ids = 0;
                        panelistDONOtsendEmailPanelist[i] = ids;
                        i++;
                    }
                }
                return panelistDONOtsendEmailPanelist;
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                // On failure the caller gets either null or the partly filled array, depending on
                // where the exception happened.
                return panelistDONOtsendEmailPanelist;
            }
        }

        /// <summary>
        /// To generate the unique id for link type project
        /// </summary>
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        /// <summary>
        /// Builds a string of size random letters from 'A' to 'Z' using the shared cryptographic
        /// generator. A size of 0 returns "".
        /// </summary>
        private string RandomString(int size)
        {
            StringBuilder builder = new StringBuilder();
            byte[] buffer = new byte[1];
            char ch;
            for (int i = 0; i < size; i++)
            {
                do
                {
                    // One random byte is drawn per attempt, and the draw repeats while the byte is
                    // 234 or more. 234 is 9 × 26, so the accepted bytes 0–233 cover each letter
                    // exactly nine times. Bytes 234–255 would favour 'A'–'V'.
                    random.GetBytes(buffer);
                } while (buffer[0] >= 234);
                // 65 is the code of 'A', so the remainder 0–25 maps to 'A'–'Z'. For example, byte
                // 200 gives 200 % 26 = 18, and 65 + 18 = 83, which is 'S'.
                ch = Convert.ToChar(65 + buffer[0] % 26);
                builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns a random int from 0 to 2147483646 built from four cryptographic random bytes.
        /// </summary>
        private int RandomNonNegativeInt()
        {
            byte[] buffer = new byte[4];
            int value;
            do
            {
                random.GetBytes(buffer);
                // Masking with int.MaxValue clears the sign bit, giving 0 to 2147483647 whatever
                // the bytes were.
                value = BitConverter.ToInt32(buffer, 0) & int.MaxValue;
            } while (value == int.MaxValue);
            return value;
        }

        /// <summary>
        /// To generate the midter uniqueId for the link
        /// </summary>
        /// <param name="r1"></param>
        /// <returns></returns>
        public string GenrateUniqueID(Random r1)
        {


            string guid = string.Empty;
            int len;
            int tncharacter = 2;
            string miditerString = string.Empty;
            // The random number's decimal text is 1 to 10 digits long.
            guid = RandomNonNegativeInt().ToStringSafe();
            if (guid != null)
            {
                // Numbers of three or more digits get two random letters inserted in the middle.
                // Shorter ones skip this step.
                if (guid.Length > 2)
                {
                    // Integer division picks the split point. For example, "123456789" has length
                    // 9, so len is 4, and inserting "XY" gives "1234XY56789".
                    len = guid.Length / 2;
                    miditerString = RandomString(tncharacter);
                    guid = guid.Insert(len, miditerString);
                }
                // Adds two letters at each end. Continuing the example, "1234XY56789" becomes
                // "AB1234XY56789CD" (15 characters), while a two-digit number such as 42 becomes
                // "AB42CD". Results range from 5 to 16 characters.
                guid = string.Format("{0}{1}{2}", RandomString(tncharacter), guid, RandomString(tncharacter));
            }

            return guid;

        }

        /// <summary>
        /// Puts the unique id in place of the "<#uniqueid#>" placeholder, whatever its letter case.
        /// </summary>
        static string ReplaceUniqueId(string url, string uniqueId)
        {
            // Regex.Escape makes the placeholder match literally, and IgnoreCase also matches
            // "<#UniqueID#>". Every occurrence is replaced. The replacement comes from a
            // MatchEvaluator, so characters such as '$' in the ID are inserted as-is rather than
            // read as group references.
            return Regex.Replace(url, Regex.Escape("<#uniqueid#>"), m => uniqueId, RegexOptions.IgnoreCase);
        }

        public string GenrateUniqueIDLong(Random r)
        {
            
            // Joins two independent unique IDs. Each part is 5 to 16 characters, so the result is
            // 10 to 32 characters.
            return string.Format("{0}{1}", GenrateUniqueID(r), GenrateUniqueID(r));

        }

        /// <summary>
        /// Sends the panelist IDs for a sample's reminder to the database as a table-valued
        /// parameter. It returns the helper's success flag, or false when the list is null or an
        /// exception occurs.
        /// </summary>
        public bool ReminderPanelistSave(List<int> PanelistIDs, int ProjectID, int SampleID)
        {
            bool resultTable = false;
            DataTable dtResult = new DataTable();
            // The column order is significant. SQL Server binds DataTable columns of a structured
            // parameter to the table type by position, and PanelistSurveyPanelistSave uses the
            // same six-column shape.
            dtResult.Columns.Add("PanelistID", typeof(int));
            dtResult.Columns.Add("ProjectID", typeof(int));
            dtResult.Columns.Add("SampleID", typeof(int));
            dtResult.Columns.Add("UniqueID", typeof(string));
            dtResult.Columns.Add("SurveyUrl", typeof(string));
            dtResult.Columns.Add("PanelStationUrl", typeof(string));
            try
            {
                // A null list skips the database call entirely and returns false. An empty list
                // still calls the procedure with an empty table.
                if (PanelistIDs != null)
                {
                    if (PanelistIDs.Count() > 0)
                    {
                        for (int i = 0; i < PanelistIDs.Count(); i++)
                        {
                            // Only the panelist, project and sample columns carry data. UniqueID
                            // and both URLs are sent as empty strings.
                            dtResult.Rows.Add(new object[] { PanelistIDs[i].ToIntSafe(), ProjectID, SampleID, "", "", "" });

                        }
                    }
                    SqlParameter[] param = {new SqlParameter("@PanelistSurveyType",dtResult),new SqlParameter("@ProjectId",ProjectID)
                    ,new SqlParameter("@SampleId",SampleID)
                                   };

                    // Marks the DataTable parameter as a table-valued parameter.
                    param[0].SqlDbType = SqlDbType.Structured;
                    SqlCommand cmd = new SqlCommand("dbo.ReminderPanelistSave");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);
                    resultTable = new SqlHelper().ExecuteQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }
        /// <summary>
        /// Same as ReminderPanelistSave but for email-campaign send-outs. The campaign ID is
        /// written into the ProjectID column and the send-out ID into the SampleID column of the
        /// shared table shape.
        /// </summary>
        public bool SendOutReminderPanelistSave(List<int> PanelistIDs, int CampaignID, int SendOutID)
        {
            bool resultTable = false;
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("PanelistID", typeof(int));
            dtResult.Columns.Add("ProjectID", typeof(int));
            dtResult.Columns.Add("SampleID", typeof(int));
            dtResult.Columns.Add("UniqueID", typeof(string));
            dtResult.Columns.Add("SurveyUrl", typeof(string));
            dtResult.Columns.Add("PanelStationUrl", typeof(string));
            try
            {
                if (PanelistIDs != null)
                {
                    if (PanelistIDs.Count() > 0)
                    {
                        for (int i = 0; i < PanelistIDs.Count(); i++)
                        {
                            // Each panelist row carries CampaignID and SendOutID in the project
                            // and sample positions, with the three text columns left empty.
                            dtResult.Rows.Add(new object[] { PanelistIDs[i].ToIntSafe(), CampaignID, SendOutID, "", "", "" });

                        }
                    }
                    SqlParameter[] param = {new SqlParameter("@PanelistSurveyType",dtResult),new SqlParameter("@CampaignID",CampaignID)
                    ,new SqlParameter("@SendOutID",SendOutID)
                                   };

                    // The same table-valued setup as the sample reminder save, sent to the
                    // send-out procedure with @CampaignID and @SendOutID.
                    param[0].SqlDbType = SqlDbType.Structured;
                    SqlCommand cmd = new SqlCommand("dbo.SendOutReminderPanelistSave");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);
                    resultTable = new SqlHelper().ExecuteQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }


        /// <summary>
        /// To Save the panelist send outs either through link or api included
        /// </summary>
        /// <param name="PanelistIds"></param>
        /// <param name="ProjectId"></param>
        /// <param name="SampleId"></param>
        /// <param name="Samplesize"></param>
        /// <param name="ClntUrl"></param>
        /// <param name="PanelstatURL"></param>
        /// <param name="IncludesamplesIds"></param>
        /// <param name="IsExclusive"></param>
        /// <param name="IsSampleIncluded"></param>
        /// <param name="IsIdsorLink"></param>
        /// <param name="IdsOrLinks"></param>
        /// <returns></returns>
        public bool PanelistSurveyPanelistSave(int[] PanelistIds, int ProjectId, int SampleId, int Samplesize, string ClntUrl, string PanelstatURL, string IncludesamplesIds, bool IsExclusive = false, bool IsSampleIncluded = false, bool IsIdsorLink = false, string[] IdsOrLinks = null)
        {
            bool results = false;
            DataTable dtResult = new DataTable();
            string id = null;
            string UniId = ClntUrl;
            string UniUrl = PanelstatURL;
            string CombinedUrl = null;
            // The exact lower-case placeholder, used with string.Replace for the panel-station
            // URL. That replace is case-sensitive, unlike ReplaceUniqueId.
            string find = "<#uniqueid#>";
            // Suffix appended to a per-panelist link that has no placeholder, so it then has one
            // to replace.
            string findid = "/ID=<#uniqueid#>";
            string url = null;
            Random r1 = new Random();
            string tempid = string.Empty;

            // Six columns in the order shared by the other panelist-survey table parameters in
            // this class.
            dtResult.Columns.Add("PanelistID", typeof(int));
            dtResult.Columns.Add("ProjectID", typeof(int));
            dtResult.Columns.Add("SampleID", typeof(int));
            dtResult.Columns.Add("UniqueID", typeof(string));
            dtResult.Columns.Add("SurveyUrl", typeof(string));
            dtResult.Columns.Add("PanelStationUrl", typeof(string));



            try
            {
                // A null PanelistIds skips the database call and returns false. An empty array
                // still calls the procedure with an empty table.
                if (PanelistIds != null)
                {


                    if (PanelistIds.Count() > 0)
                    {
                        // IdsOrLinks is indexed by the same i. When it is supplied, it needs at
                        // least as many entries as PanelistIds, otherwise the
                        // IndexOutOfRangeException is logged and nothing is saved.
                        for (int i = 0; i < PanelistIds.Count(); i++)
                        {
                            // A fresh ID is made for every panelist. The second branch below uses
                            // the supplied ID instead.
                            tempid = GenrateUniqueIDLong(r1);
                            // Per-panelist link mode: each panelist gets its own link from
                            // IdsOrLinks, with the generated ID placed into it.
                            if (!IsIdsorLink && IdsOrLinks != null)
                            {
                                CombinedUrl = tempid;
                                // The check lower-cases the link, so any casing of the placeholder
                                // counts as present, matching ReplaceUniqueId.
                                if (!IdsOrLinks[i].ToLower().Contains("<#uniqueid#>"))
                                {

                                    // For example, a link "survey/abc" becomes
                                    // "survey/abc/ID=<#uniqueid#>" and then "survey/abc/ID="
                                    // followed by the generated ID.
                                    id = IdsOrLinks[i] + findid;

                                }
                                else
                                {
                                    id = IdsOrLinks[i];
                                }
                                UniId = ReplaceUniqueId(id, CombinedUrl);


                            }
                            else if (IsIdsorLink && IdsOrLinks != null)
                            {
                                CombinedUrl = IdsOrLinks[i];
                                if (!ClntUrl.ToLower().Contains("<#uniqueid#>"))
                                {

                                    // Without a placeholder the ID is appended as a query value.
                                    // For example, "survey" with ID "C123" gives "survey?ID=C123".
                                    UniId = ClntUrl + "?ID=" + CombinedUrl;
                                }
                                else
                                {
                                    UniId = ReplaceUniqueId(ClntUrl, CombinedUrl);
                                }
                            }
                            else
                            {
                                CombinedUrl = tempid;
                                url = EncryptedQueryString.Encrypt(CombinedUrl);

                                if (!ClntUrl.ToLower().Contains("<#uniqueid#>"))
                                {

                                    UniId = ClntUrl + "?ID=" + CombinedUrl;
                                }
                                else
                                {
                                    UniId = ReplaceUniqueId(ClntUrl, CombinedUrl);
                                }
                            }
                            // The panel-station URL carries the encrypted form of the same ID that
                            // the survey URL carries in plain form.
                            url = EncryptedQueryString.Encrypt(CombinedUrl);

                            // Only an exactly lower-case "<#uniqueid#>" is replaced here. A
                            // differently cased placeholder in PanelstatURL is left as it is.
                            UniUrl = PanelstatURL.Replace(find, url);

                            // Values follow the column order above. The UniqueID column gets the
                            // plain ID, and SurveyUrl and PanelStationUrl get the two built URLs.
                            dtResult.Rows.Add(new object[] { PanelistIds[i].ToIntSafe(), ProjectId, int.Parse(SampleId.ToString()), CombinedUrl, UniId, UniUrl });


                        }

                    }
                    // Along with the table, the procedure gets the include-sample IDs, both flags
                    // and the sample size.
                    SqlParameter[] param = {new SqlParameter("@PanelistSurveyType",dtResult),new SqlParameter("@ProjectId",ProjectId)
                    ,new SqlParameter("@SampleId",SampleId),new SqlParameter("@IncludeSampleIds",IncludesamplesIds),new SqlParameter("@IsIncludSample",IsSampleIncluded)
                    ,new SqlParameter("@IsExclusive",IsExclusive),new SqlParameter("@SampleSize",Samplesize) 
                                   };

                    // The same table-valued setup as the reminder saves. The procedure's success
                    // flag becomes the result.
                    param[0].SqlDbType = SqlDbType.Structured;
                    SqlCommand cmd = new SqlCommand("dbo.PanelistSurveyPanelistSave");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);
                    results = new SqlHelper().ExecuteQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null ClntUrl reaching ToLower, is logged and returns
                // false.
                ExceptionLogger.Log(ex);
            }
            return results;
        }

        /// <summary>
        /// To Get the ids or links for Client level population
        /// </summary>
        /// <param name="projectID"></param>
        /// <param name="samplesize"></param>
        /// <param name="SampleID"></param>
        /// <returns></returns>
        public DataTable IdsAndLinkbyCientGet(int projectID,int samplesize,int SampleID)
        {
            // Starts as null, and the catch returns it without logging. Callers get null on
            // failure rather than an empty table.
            DataTable resultTable = null;
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();
            try
            {
                // All three values are sent as decimal text.
                params_used.Add(new KeyValuePair<string, string>("@ProjectID", projectID.ToString()));
                params_used.Add(new KeyValuePair<string, string>("@SampleID", SampleID.ToString()));
                params_used.Add(new KeyValuePair<string, string>("@SampleSize", samplesize.ToString()));
                resultTable = new SqlHelper().GetDataTable("dbo.IdsAndLinkbyCientGet", params_used);

            }
            catch (Exception ex)
            {
                return resultTable;
            }
            return resultTable;
        }

        /// <summary>
        /// To Update the facts that the recepient had open the email or not
        /// </summary>
        /// <param name="UniqueID"></param>
        /// <returns></returns>
        public bool IsEmailOpenedUpdateSurvey(string UniqueID)
        {
            // False is returned both when ExecuteQuery reports failure and when it throws. The
            // exception is not logged.
            bool resultTable = false;
            try
            {
                SqlParameter[] param = {new SqlParameter("@UniqueID",UniqueID)
                                   };

                SqlCommand cmd = new SqlCommand("dbo.IsEmailOpenedUpdateSurvey");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().ExecuteQuery(cmd);

            }
            catch (Exception ex)
            {
                return resultTable;
            }
            return resultTable;
        }
        /// <summary>
        /// Returns the scalar result as a string. It returns "" if the call throws, and the
        /// exception is not logged.
        /// </summary>
        public string GetProjectIDbySampleID(int SampleID)
        {
            string resultTable = string.Empty;
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();
            try
            {
                // Typed int parameter.
                SqlParameter[] param = {new SqlParameter("@SampleID",SampleID)
                                   };

                SqlCommand cmd = new SqlCommand("dbo.GetProjectIDbySampleID");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().ExecuteScalar(cmd);

            }
            catch (Exception ex)
            {
                return resultTable;
            }
            return resultTable;
        }
        
        /// <summary>
        /// Returns the procedure's rows unchanged. An empty table means either no rows or a logged
        /// failure.
        /// </summary>
        public DataTable IsSampleExistsEmailSchedule(int sampleID)
        {
            DataTable resultTable = new DataTable();
            DataTable dtResult = new DataTable();
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();
            try
            {

                SqlParameter[] param = {new SqlParameter("@SampleID",sampleID)
                                   };

                SqlCommand cmd = new SqlCommand("dbo.IsSampleEmailSchedule");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().GetDataTable(cmd);

            }
            catch (Exception ex)
            {
               ExceptionLogger.Log(ex);
            }
            return resultTable;
        }
        /// <summary>
        /// To get the market based on the ProjectID
        /// </summary>
        /// <param name="ProjectID"></param>
        /// <returns></returns>
        public string GetMarketFromProject(int ProjectID)
        {
            // Returns the scalar as text. It returns "" on an exception, which is not logged.
            string resultTable = string.Empty;
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();
            try
            {
                SqlParameter[] param = {new SqlParameter("@ProjectID",ProjectID)
                                   };

                // Called by name without a schema prefix, as in GetliveProjectsandSamples and
                // PanelistSurveySaveRouting.
                SqlCommand cmd = new SqlCommand("GetMarketFromProject");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().ExecuteScalar(cmd);

            }
            catch (Exception ex)
            {
                return resultTable;
            }
            return resultTable;
        }
        /// <summary>
        /// To get the projects and samples for the panelist based on the UniqueID Specified
        /// </summary>
        /// <param name="UniqueID"></param>
        /// <returns></returns>
        public DataSet GetliveProjectsandSamples(string UniqueID)
        {
            // Returns every result set for the unique ID. An empty DataSet is returned if the call
            // throws, without logging.
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            DataSet resultTable = new DataSet();
            try
            {
                SqlParameter[] param = {new SqlParameter("@UniqueID",UniqueID)};

                SqlCommand cmd = new SqlCommand("GetliveProjectsandSamples");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = (new SqlHelper()).GetDataSet(cmd);
            }
            catch (Exception ex)
            {
                return resultTable;
            }
            return resultTable;
        }

        /// <summary>
        /// Saves one routed panelist-survey entry with its URLs and the unique ID it was routed
        /// from. It returns the helper's flag, or false on an exception, which is not logged.
        /// </summary>
        public bool PanelistSurveySaveRouting(int PanelistId, string UniqueID, int SampleId, string ClntUrl, string PanelstatURL, string RoutedFromUniqueID)
        {
            bool resultTable = false;
            try
            {
                // Six typed parameters. The panel-station URL is sent as "@PanelistStationUrl".
                SqlParameter[] param = {new SqlParameter("@PanelistID",PanelistId),new SqlParameter("@UniqueID",UniqueID),new SqlParameter("@SampleID",SampleId),
                                          new SqlParameter("@SurveyUrl",ClntUrl),new SqlParameter("@PanelistStationUrl",PanelstatURL),new SqlParameter("@RoutedFromUniqueID",RoutedFromUniqueID)
                                   };

                SqlCommand cmd = new SqlCommand("PanelistSurveySaveRouting");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                
                return resultTable;
            }
            return resultTable;
        }

        /// <summary>
        /// To Save the panelist send outs either link included and also api included in the custom sampling
        /// </summary>
        /// <param name="dtCustomSample"></param>
        /// <param name="ProjectId"></param>
        /// <param name="SampleId"></param>
        /// <param name="Samplesize"></param>
        /// <param name="ClntUrl"></param>
        /// <param name="PanelstatURL"></param>
        /// <param name="IncludesamplesIds"></param>
        /// <param name="IsExclusive"></param>
        /// <param name="IsSampleIncluded"></param>
        /// <param name="IsIdsorLink"></param>
        /// <param name="IdsOrLinks"></param>
        /// <param name="IsApiIntegrationPanelists"></param>
        /// <returns></returns>
        public DataTable PanelistSurveyPanelistSaveCustomSample(DataTable dtCustomSample, int ProjectId, int SampleId, int Samplesize, string ClntUrl, string PanelstatURL, string IncludesamplesIds, bool IsExclusive = false, bool IsSampleIncluded = false, bool IsIdsorLink = false, string[] IdsOrLinks = null, bool IsApiIntegrationPanelists = false)
        {
            // Receives the procedure's result table. It stays empty if any step throws.
            DataTable resultTable = new DataTable();
            DataTable dtResult = new DataTable();
            string id = null;
            string UniId = ClntUrl;
            string UniUrl = PanelstatURL;
            string CombinedUrl = null;
            string find = "<#uniqueid#>";
            string findid = "/ID=<#uniqueid#>";
            string url = null;
            Random r1 = new Random();
            string tempid = string.Empty;

            dtResult.Columns.Add("PanelistID", typeof(int));
            dtResult.Columns.Add("ProjectID", typeof(int));
            dtResult.Columns.Add("SampleID", typeof(int));
            dtResult.Columns.Add("UniqueID", typeof(string));
            dtResult.Columns.Add("SurveyUrl", typeof(string));
            dtResult.Columns.Add("PanelStationUrl", typeof(string));
            try
            {
                // A null or empty dtCustomSample leaves dtResult empty, but unlike the
                // five-parameter overload the procedure below is still called with the empty
                // table.
                if (dtCustomSample != null)
                {
                    if (dtCustomSample.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtCustomSample.Rows)
                        {
                            // Generated for every row, though the first two branches that use the
                            // row's or supplied ID ignore it.
                            tempid = GenrateUniqueIDLong(r1);
                            // Rows that already carry a SurveyURL with the placeholder and a
                            // UniqueID keep that ID. The check and the replacement here are
                            // case-sensitive, unlike ReplaceUniqueId. The table must have
                            // SurveyURL and UniqueID columns, or the ArgumentException is logged
                            // and an empty result is returned.
                            if (dr["SurveyURL"].ToStringSafe() != string.Empty && dr["UniqueID"].ToStringSafe() != string.Empty && dr["SurveyURL"].ToStringSafe().Contains("<#uniqueid#>"))
                            {
                                
                                CombinedUrl = dr["UniqueID"].ToStringSafe();
                                UniId = dr["SurveyURL"].ToStringSafe().Replace("<#uniqueid#>", CombinedUrl);
                            }
                            else if (!IsIdsorLink && IdsOrLinks != null)
                            {
                                CombinedUrl = tempid;

                                // Rows.IndexOf gives the row's position, so IdsOrLinks is matched
                                // to dtCustomSample by row order.
                                if (!IdsOrLinks[dtCustomSample.Rows.IndexOf(dr)].ToLower().Contains("<#uniqueid#>"))
                                {

                                    // Same suffixing as the array overload. A link without the
                                    // placeholder gets "/ID=<#uniqueid#>" so the ID has somewhere
                                    // to go.
                                    id = IdsOrLinks[dtCustomSample.Rows.IndexOf(dr)] + findid;

                                }
                                else
                                {
                                    id = IdsOrLinks[dtCustomSample.Rows.IndexOf(dr)];
                                }
                                UniId = ReplaceUniqueId(id, CombinedUrl);


                            }
                            else if (IsIdsorLink && IdsOrLinks != null)
                            {
                                // The supplied ID for this row's position replaces the generated
                                // one, and the shared ClntUrl is used as the base.
                                CombinedUrl = IdsOrLinks[dtCustomSample.Rows.IndexOf(dr)];
                                if (!ClntUrl.ToLower().Contains("<#uniqueid#>"))
                                {

                                    UniId = ClntUrl + "?ID=" + CombinedUrl;
                                }
                                else
                                {
                                    UniId = ReplaceUniqueId(ClntUrl, CombinedUrl);
                                }
                            }
                            else
                            {

                                // Default branch, also taken when IdsOrLinks is null: the
                                // generated ID fills the shared client URL.
                                CombinedUrl = tempid;
                                url = EncryptedQueryString.Encrypt(CombinedUrl);

                                if (!ClntUrl.ToLower().Contains("<#uniqueid#>"))
                                {

                                    UniId = ClntUrl + "?ID=" + CombinedUrl;
                                }
                                else
                                {
                                    UniId = ReplaceUniqueId(ClntUrl, CombinedUrl);
                                }
                            }
                            // The encrypted ID always follows whichever ID the branch chose, so
                            // the panel-station URL matches the survey URL.
                            url = EncryptedQueryString.Encrypt(CombinedUrl);

                            UniUrl = PanelstatURL.Replace(find, url);


                            // Values follow the six-column order. PanelistID is read from the
                            // input row through ToIntSafe.
                            dtResult.Rows.Add(dr["PanelistID"].ToIntSafe(), ProjectId, SampleId, CombinedUrl, UniId, UniUrl);

                        }

                    }

                }

                // Same parameters as the array overload, plus @IsApiIntegrationPanelists. The rows
                // the procedure returns become the result.
                SqlParameter[] param = {new SqlParameter("@PanelistSurveyType",dtResult),new SqlParameter("@ProjectId",ProjectId)
                    ,new SqlParameter("@SampleId",SampleId),new SqlParameter("@IncludeSampleIds",IncludesamplesIds),new SqlParameter("@IsIncludSample",IsSampleIncluded)
                    ,new SqlParameter("@IsExclusive",IsExclusive),new SqlParameter("@SampleSize",Samplesize),new SqlParameter("@IsApiIntegrationPanelists",IsApiIntegrationPanelists) 
                                   };

                param[0].SqlDbType = SqlDbType.Structured;
                SqlCommand cmd = new SqlCommand("dbo.PanelistSurveyCustomSamplePanelistSave");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }

        /// <summary>
        /// Reuses the IDs and client survey URLs already present in dtCustomSample and only builds
        /// the panel-station URL. The procedure runs only when dtCustomSample is non-null, and with
        /// just the table, project, sample and size parameters.
        /// </summary>
        public DataTable PanelistSurveyPanelistSaveCustomSample(DataTable dtCustomSample, int ProjectId, int SampleId,int Samplesize,string PanelstatURL)
        {
            DataTable resultTable = new DataTable();
            DataTable dtResult = new DataTable();
            string UniUrl = PanelstatURL;
            string find = "<#uniqueid#>";
            string url = null;
            Random r1 = new Random();
            string tempid = string.Empty;

            dtResult.Columns.Add("PanelistID", typeof(int));
            dtResult.Columns.Add("ProjectID", typeof(int));
            dtResult.Columns.Add("SampleID", typeof(int));
            dtResult.Columns.Add("UniqueID", typeof(string));
            dtResult.Columns.Add("SurveyUrl", typeof(string));
            dtResult.Columns.Add("PanelStationUrl", typeof(string));
            try
            {
                if (dtCustomSample != null)
                {
                    if (dtCustomSample.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtCustomSample.Rows)
                        {
                            // The row's own UniqueID is encrypted. No new ID is generated,
                            // although r1 and tempid are declared.
                            url = PMSLIB.EncryptedQueryString.Encrypt(dr["UniqueID"].ToStringSafe());
                            UniUrl = PanelstatURL.Replace(find, url);
                            // The client survey URL is taken as-is from the "ClientSurveyUrl"
                            // column, with no placeholder substitution.
                            dtResult.Rows.Add(dr["PanelistID"].ToIntSafe(), ProjectId, SampleId, dr["UniqueID"].ToStringSafe(), dr["ClientSurveyUrl"].ToStringSafe(), UniUrl);

                        }

                    }

                    // Calls the same procedure as the longer overload, but passes only four
                    // parameters.
                    SqlParameter[] param = {new SqlParameter("@PanelistSurveyType",dtResult),new SqlParameter("@ProjectId",ProjectId)
                    ,new SqlParameter("@SampleId",SampleId),new SqlParameter("@SampleSize",Samplesize) 
                                   };

                    param[0].SqlDbType = SqlDbType.Structured;
                    SqlCommand cmd = new SqlCommand("dbo.PanelistSurveyCustomSamplePanelistSave");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);
                    resultTable = new SqlHelper().GetDataTable(cmd);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }


        /// <summary>
        /// To Save the reinvited panelist for the client level population
        /// </summary>
        /// <param name="dtUniqueId"></param>
        /// <param name="ProjectId"></param>
        /// <param name="SampleId"></param>
        /// <param name="Samplesize"></param>
        /// <param name="ClntUrl"></param>
        /// <param name="PanelstatURL"></param>
        /// <param name="IncludesamplesIds"></param>
        /// <param name="IsExclusive"></param>
        /// <param name="IsSampleIncluded"></param>
        /// <param name="IsIdsorLink"></param>
        /// <param name="IdsOrLinks"></param>
        /// <returns></returns>
        public DataSet PanelistSurveyReinvitePanelist(DataTable dtUniqueId, int  ProjectId, int SampleId, int Samplesize, string ClntUrl, string PanelstatURL
            , string IncludesamplesIds, bool IsExclusive = false, bool IsSampleIncluded = false, bool IsIdsorLink = false, string[] IdsOrLinks = null)
        {
            // The procedure's result sets are returned. This DataSet stays empty if anything
            // throws.
            DataSet resultTable = new DataSet();
            DataTable dtResult = new DataTable();
            try
            {
                string id = null;
                string myurl = ClntUrl;
                string UniUrl = PanelstatURL;
                String dummyurl = null;
                string find = "<#uniqueid#>";
                string findid = "/ID=<#uniqueid#>";
                string CombinedUrl = null;
                string url = null;

                // Four columns only, in the order sent as "@PanelistUniqueId". This shape differs
                // from the six-column table used by the first-time saves.
                dtResult.Columns.Add("PanelistID", typeof(int));
                dtResult.Columns.Add("UniqueID", typeof(string));
                dtResult.Columns.Add("SurveyUrl", typeof(string));
                dtResult.Columns.Add("PanelStationUrl", typeof(string));


                if (dtUniqueId != null)
                {
                    if (dtUniqueId.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtUniqueId.Rows)
                        {
                            // Reinvites reuse each row's existing UniqueID in every branch. No new
                            // ID is generated here.
                            CombinedUrl = dr["UniqueID"].ToStringSafe();
                            
                            // A row whose SurveyURL already holds the case-sensitive placeholder
                            // gets its own URL rebuilt with its existing ID.
                            if (dr["SurveyURL"].ToStringSafe() != string.Empty && dr["UniqueID"].ToStringSafe() != string.Empty && dr["SurveyURL"].ToStringSafe().Contains("<#uniqueid#>"))
                            {
                                CombinedUrl = dr["UniqueID"].ToStringSafe();
                                myurl=dr["SurveyURL"].ToStringSafe().Replace("<#uniqueid#>", CombinedUrl);
                            }
                            else if (!IsIdsorLink && IdsOrLinks != null)
                            {
                                // IdsOrLinks is matched by row position, as in the custom-sample
                                // save.
                                if (!IdsOrLinks[dtUniqueId.Rows.IndexOf(dr)].ToLower().Contains("<#uniqueid#>"))
                                {

                                    id = IdsOrLinks[dtUniqueId.Rows.IndexOf(dr)] + findid;

                                }
                                else
                                {
                                    id = IdsOrLinks[dtUniqueId.Rows.IndexOf(dr)];
                                }
                                myurl = ReplaceUniqueId(id, CombinedUrl);


                            }
                            else if (IsIdsorLink && IdsOrLinks != null)
                            {
                                // The existing row ID goes into the shared client URL, appended as
                                // "?ID=" when there is no placeholder.
                                if (!ClntUrl.ToLower().Contains("<#uniqueid#>"))
                                {

                                    myurl = ClntUrl + "?ID=" + CombinedUrl.ToStringSafe();
                                }
                                else
                                {
                                    myurl = ReplaceUniqueId(ClntUrl, CombinedUrl.ToStringSafe());
                                }
                            }
                            else
                            {

                                dummyurl = EncryptedQueryString.Encrypt(CombinedUrl.ToStringSafe());

                                if (!ClntUrl.ToLower().Contains("<#uniqueid#>"))
                                {

                                    myurl = ClntUrl + "?ID=" + CombinedUrl.ToStringSafe();
                                }
                                else
                                {
                                    myurl = ReplaceUniqueId(ClntUrl, CombinedUrl.ToStringSafe());
                                }
                            }
                            // The panel-station URL gets the encrypted form of the same existing
                            // ID.
                            dummyurl = EncryptedQueryString.Encrypt(CombinedUrl);

                            UniUrl = PanelstatURL.Replace(find, dummyurl);

                           // Values follow the four-column order: panelist, ID, survey URL,
                           // panel-station URL.
                           dtResult.Rows.Add(new object[] { dr["PanelistID"].ToIntSafe(),  CombinedUrl, myurl, UniUrl });

                        }
                    }
                }


                // The table goes in as "@PanelistUniqueId", with the same include and exclusivity
                // settings as a first-time save.
                SqlParameter[] param = {new SqlParameter("@PanelistUniqueId",dtResult),new SqlParameter("@ProjectId", ProjectId)
                    ,new SqlParameter("@SampleId",SampleId),new SqlParameter("@IncludeSampleIds",IncludesamplesIds),new SqlParameter("@IsIncludSample",IsSampleIncluded)
                    ,new SqlParameter("@IsExclusive",IsExclusive),new SqlParameter("@SampleSize",Samplesize) 
                                   };

                param[0].SqlDbType = SqlDbType.Structured;
                SqlCommand cmd = new SqlCommand("dbo.PanelistSurvey_Reinvite");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().GetDataSet(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;


        }

        /// <summary>
        /// Returns the scalar as text, or "" if the call throws. That exception is not logged.
        /// </summary>
        public string GetSamplepointsBySampleID(int Sampleid, int ProjectID)
        {
            string resultTable = string.Empty;
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();
            try
            {

                SqlParameter[] param = {new SqlParameter("@SampleID",Sampleid),new SqlParameter("@ProjectID",ProjectID)
                                   };

                SqlCommand cmd = new SqlCommand("dbo.GetSamplePointsfromID");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().ExecuteScalar(cmd);

            }
            catch (Exception ex)
            {
                return resultTable;
            }
            return resultTable;
        }

        /// <summary>
        /// To Update the Prescreener for a particlar sample
        /// </summary>
        /// <param name="preScreener"></param>
        /// <param name="projectId"></param>
        /// <param name="sampleId"></param>
        /// <param name="modifiedBy"></param>
        /// <returns></returns>
        public int UpdatePreScreenerInProjectSample(int? preScreener, int projectId, int sampleId, int modifiedBy)
        {
            // Returns the value of the "@ReturnId" output parameter after a successful call, and 0
            // when the call reports failure or throws.
            int resultTable = 0;
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();
            try
            {

                SqlParameter[] param = {new SqlParameter("@PreScreenerId",preScreener),
                                        new SqlParameter("@ProjectId",projectId),
                                        new SqlParameter("@SampleId",sampleId),
                                        new SqlParameter("@ModifiedBy",modifiedBy)
                                   };

                // The output parameter is added separately because its value is read back from the
                // command after execution.
                SqlParameter returnParameter = new SqlParameter("@ReturnId", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.Output;

                SqlCommand cmd = new SqlCommand("dbo.UpdatePreScreenerInProjectSample");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                cmd.Parameters.Add(returnParameter);

                if (new SqlHelper().ExecuteQuery(cmd))
                {
                    // The output value is only meaningful once the command has run, so it is read
                    // after ExecuteQuery returns true.
                    resultTable = cmd.Parameters["@ReturnId"].Value.ToIntSafe();
                }
                else
                {
                    resultTable = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }
        /// <summary>
        /// To Update the Prescreener for multiple sample
        /// </summary>
        /// <param name="preScreener"></param>
        /// <param name="projectId"></param>
        /// <param name="modifiedBy"></param>
        /// <returns></returns>
        public int UpdatePreScreenerInMultipalProjectSample(int? preScreener, int projectId, int modifiedBy)
        {
            // Applies one prescreener across the project's samples. It returns the "@Result"
            // output, or 0 on failure.
            int resultTable = 0;
            List<KeyValuePair<string, string>> params_used = new List<KeyValuePair<string, string>>();
            try
            {
                SqlParameter[] param = {new SqlParameter("@PreScreenerId",preScreener),
                                        new SqlParameter("@ProjectId",projectId),
                                        
                                        new SqlParameter("@ModifiedBy",modifiedBy)
                                   };

                SqlParameter returnParameter = new SqlParameter("@Result", SqlDbType.Int);
                returnParameter.Direction = ParameterDirection.Output;

                SqlCommand cmd = new SqlCommand("dbo.UpdatePreScreenerInMultipalProjectSample");
                // Allows 180 seconds instead of the default 30-second SqlCommand timeout for this
                // project-wide update.
                cmd.CommandTimeout=180;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                cmd.Parameters.Add(returnParameter);

                if (new SqlHelper().ExecuteQuery(cmd))
                {
                    // Read back from the command only when the helper reports success.
                    resultTable = cmd.Parameters["@Result"].Value.ToIntSafe();
                }
                else
                {
                    resultTable = 0;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }

        /// <summary>
        /// To update the criteriaother assigned while panelists are posted
        /// </summary>
        /// <param name="emailrowid"></param>
        /// <param name="criteriaothersid"></param>
        /// <param name="ReminderType"></param>
        /// <returns></returns>
        public bool UpdateCriteriaOthers(int emailrowid, int criteriaothersid,String ReminderType= "SampleReminder")
        {
            // ReminderType defaults to "SampleReminder" when the caller leaves it out.
            bool resultTable = false;
            
            try
            {

                SqlParameter[] param = {new SqlParameter("@EmailrowID",emailrowid),
                                        new SqlParameter("@CriteriaOthersID",criteriaothersid),
                                        new SqlParameter("@ReminderType",ReminderType)
                                   };



                SqlCommand cmd = new SqlCommand("dbo.UpdateCriteriaOthers");
                // Given the same 180-second timeout as the multi-sample prescreener update.
                cmd.CommandTimeout = 180;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                
                resultTable = new SqlHelper().ExecuteQuery(cmd);
                
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }
        /// <summary>
        /// To Delete the panelist for release panelist type
        /// </summary>
        /// <param name="sampleID"></param>
        /// <returns></returns>
        public bool DeletePanelistSurveyForReleasePanelist(int sampleID)
        {
            // Returns the helper's flag. It returns false if execution throws, after logging.
            bool resultTable = false;
            SqlParameter[] param = { new SqlParameter("@SampleID", sampleID) };
            SqlCommand cmd = new SqlCommand("dbo.DeletePanelistSurveyForReleasePanelist");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(param);
           
            try
            {
                resultTable = new SqlHelper().ExecuteQuery(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }

        /// <summary>
        /// To save the panelistids for the sample for routing independantly
        /// </summary>
        /// <param name="sampleID"></param>
        /// <param name="lstSamplingPanelists"></param>
        /// <returns></returns>
        public bool SavePanelistIdsforRouting(int sampleID,List<SamplingPanelists> lstSamplingPanelists)
        {
            // Returns false without touching the database when the list is null or empty.
            bool resultTable = false;
            DataTable dtSampleIds = new DataTable();
            try
            {
                // A one-column table of panelist IDs, sent as "@PanelistIds" along with the sample
                // ID.
                dtSampleIds.Columns.Add("PanelistID", typeof(int));
                if(lstSamplingPanelists!=null  && lstSamplingPanelists.Count>0)
                {
                    foreach(SamplingPanelists sp in lstSamplingPanelists)
                    {
                        dtSampleIds.Rows.Add(new object[] { sp.PanelistId});
                    }

                    SqlParameter[] param = { new SqlParameter("@PanelistIds", dtSampleIds),new SqlParameter("@SampleID", sampleID) };
                    SqlCommand cmd = new SqlCommand("dbo.SavePanelistIdsForRouting");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);

                    resultTable = new SqlHelper().ExecuteQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return resultTable;
        }


        public string projectexist(int SampleID)
        {
            string resultTable = string.Empty;
            try
            {

                SqlParameter[] param = { new SqlParameter("@pid", SampleID) };

                SqlCommand cmd = new SqlCommand("dbo.usp_projectexist");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().ExecuteScalar(cmd);
            }
            catch (Exception ex)
            {
                return resultTable;
            }
            return resultTable;
        }
        public string Sampledrawn(int SampleID)
        {
            // Returns the scalar text from the procedure. On failure it logs the exception and
            // returns "".
            string resultTable = "";

            try
            {
                SqlParameter[] param = { new SqlParameter("@Sampleid", SampleID) };

                SqlCommand cmd = new SqlCommand("dbo.Sampledrawn");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                resultTable = new SqlHelper().ExecuteScalar(cmd);


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return resultTable;
        }
        
        /// <summary>
        /// Inserts one notification message for the device rows in deviceToken for a sample. The
        /// connection is opened and closed explicitly around the call. Any exception is discarded
        /// without logging, so the caller gets no sign of failure.
        /// </summary>
        public void InsertNotificationintoDatabase(DataTable deviceToken, string message , int SampleID)
        {

            try
            {

                // The DataTable is passed as "@PanelistNotifications" alongside the message text
                // and sample ID.
                SqlParameter[] param = { new SqlParameter("@PanelistNotifications", deviceToken), new SqlParameter("@Message", message), new SqlParameter("@SampleID", SampleID) };
                SqlCommand cmd = new SqlCommand("dbo.PanelistNotificationsInsert");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                SqlHelper dbh = new SqlHelper();
                dbh.OpenConnection();
                dbh.ExecuteQuery(cmd);
                dbh.CloseConnection();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
