/*
 * Stores and loads quota distributions for selection criteria, and applies them to query output
 * rows to pick panelists per quota. The save methods pass a whole DataTable to a stored procedure
 * as a table-valued parameter. The read methods run a procedure keyed by sample ID and map the
 * rows onto entity lists with ConvertToList. The two GenerateOutPutList methods match each quota
 * row to an entry in a caller-supplied QueryOutput list and write the result of
 * PanelistProfilingDataManager.GetPanelistByPercent back onto that entry, changing the list in
 * place. The save and lookup methods log and swallow errors, the output builders log and rethrow,
 * and the quota getters let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSLIB;

namespace PMSBL.Manager
{
    public class SelectionCriteriaQuotaDistributionManager : BaseParentChildEntity<PMSBL.Entity.SelectionCriteriaQuotaDistribution>, IDisposable
    {
        /// <summary>
        /// Set by DisposeMe; it keeps the cleanup hook from running more than once.
        /// </summary>
        private bool _disposed;
        public SelectionCriteriaQuotaDistributionManager()
        {
            // The base class gets a single child-entity descriptor whose only explicit setting is
            // EnableSmartDBCallingForSave.
            List<PMSBL.Entity.ChildEntityInfo> childEntityInfoList = new List<PMSBL.Entity.ChildEntityInfo>();
            childEntityInfoList.Add(new PMSBL.Entity.ChildEntityInfo()
            {
                EnableSmartDBCallingForSave = true
            });
            ChildEntityInfoList = childEntityInfoList;
        }

        /// <summary>
        /// Saves the selection criteria quota distribution.
        /// </summary>
        /// <param name="dtSave">The dt save.</param>
        /// <returns>System.Boolean</returns>
        public bool SelectionCriteriaQuotaDistributionSave(DataTable dtSave)
        {
            bool result = false;
            try
            {
                // A null or empty table skips the database call and returns false, the same value
                // a logged failure returns.
                if (dtSave != null && dtSave.Rows.Count > 0)
                {
                    // The DataTable travels as a table-valued parameter. Its columns must line up
                    // with the table type the procedure declares, or the call fails and the
                    // failure is only logged.
                    SqlParameter param = new SqlParameter("@SelectionCriteriaQuotaDistributionTbl", dtSave);
                    param.SqlDbType = SqlDbType.Structured;
                    SqlCommand iCom = new SqlCommand("SelectionCriteriaQuotaDistributionSave");
                    iCom.CommandType = CommandType.StoredProcedure;
                    iCom.Parameters.Add(param);
                    result = new PMSDAL.SqlHelper().ExecuteQuery(iCom);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so result stays false.
                ExceptionLogger.Log(e);
            }

            return result;
        }
        /// <summary>
        /// Same flow as SelectionCriteriaQuotaDistributionSave, but for nested quota rows with
        /// their own procedure and parameter name.
        /// </summary>
        public bool SelectionCriteriaNestedQuotaDistributionSave(DataTable dtSave)
        {
            bool result = false;
            try
            {
                if (dtSave != null && dtSave.Rows.Count > 0)
                {
                    SqlParameter param = new SqlParameter("@SelectionCriteriaNestedQuotaDistributionTbl", dtSave);
                    param.SqlDbType = SqlDbType.Structured;
                    SqlCommand iCom = new SqlCommand("SelectionCriteriaNestedQuotaDistributionSave");
                    iCom.CommandType = CommandType.StoredProcedure;
                    iCom.Parameters.Add(param);
                    result = new PMSDAL.SqlHelper().ExecuteQuery(iCom);
                }
            }
            catch (Exception e)
            {
                ExceptionLogger.Log(e);
            }

            return result;
        }
        /// <summary>
        /// SampleIDs goes to the procedure as one string in a single parameter, so any list format
        /// is up to the caller. Errors are logged and give false.
        /// </summary>
        public bool IncludeSampleSave(int ID, string SampleIDs)
        {
            bool result = false;
            try
            {
                SqlParameter[] sParam =
                    {
                        new SqlParameter("@ID", ID),
                        new SqlParameter("@SampleIDs", SampleIDs)

                    };
                SqlCommand sqlComm = new SqlCommand("IncludeSampleSave");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(sParam);
                result = new PMSDAL.SqlHelper().ExecuteQuery(sqlComm);
            }
            catch (Exception e)
            {
                ExceptionLogger.Log(e);
            }
            return result;
        }
        /// <summary>
        /// Loads the de-dupe projects for a project and attaches to each one its samples, using the
        /// two result sets of one procedure call. Any failure is logged and the list built so far
        /// is returned, which is empty if table 0 could not be read.
        /// </summary>
        public List<PMSBL.Entity.Project> GetDeDupeProjectByProjectId(int projectId)
        {
            List<PMSBL.Entity.Project> projectList = new List<PMSBL.Entity.Project>();
            List<PMSBL.Entity.ProjectSample> projectSample = new List<PMSBL.Entity.ProjectSample>();
            try
            {
                DataSet tempDs = new DataSet();
                SqlCommand command = new SqlCommand("ProjectDeDupeProjectsGet");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@ProjectID", projectId);
                tempDs = new PMSDAL.SqlHelper().GetDataSet(command);

                // Table 0 holds projects and table 1 their samples. Tables[0] is read without
                // checking the table count, so a dataset with no tables ends up in the catch.
                if (tempDs != null && tempDs.Tables[0].Rows.Count > 0)
                {
                    projectList = tempDs.Tables[0].ConvertToList<PMSBL.Entity.Project>();
                    if (projectList.Count > 0)
                    {
                        if (tempDs.Tables[1].Rows.Count > 0)
                        {
                            projectSample = tempDs.Tables[1].ConvertToList<PMSBL.Entity.ProjectSample>();
                            if (projectSample.Count > 0)
                            {
                                // Example: projects 5 and 7 with samples whose ProjectId is 5, 5
                                // and 9 give project 5 two samples and project 7 an empty list,
                                // and the sample for 9 is dropped. When table 1 has no rows, no
                                // project's ProjectSample is assigned here.
                                for (int i = 0; i < projectList.Count; i++)
                                {
                                    var temp = projectSample.Where(p => p.ProjectId == projectList[i].ID).ToList();
                                    projectList[i].ProjectSample = temp.ToArray().ToList();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionLogger.Log(e);
            }
            return projectList;
        }

        //This  method is using for getting  selection quota

        public List<PMSBL.Entity.SelectionCriteriaQuotaDistribution> GetSelectionQuota(int SampleID)
        {
            List<PMSBL.Entity.SelectionCriteriaQuotaDistribution> selectionQuotaList = new List<Entity.SelectionCriteriaQuotaDistribution>();
            DataTable selectionQuotaTable = new DataTable();
            SqlCommand command = new SqlCommand("dbo.SelectionQuotaGet");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@SampleID", SampleID);
            PMSDAL.SqlHelper sqlhelper = new PMSDAL.SqlHelper();
            selectionQuotaTable = sqlhelper.GetDataTable(command);
            selectionQuotaList = selectionQuotaTable.ConvertToList<PMSBL.Entity.SelectionCriteriaQuotaDistribution>();

            return selectionQuotaList;
        }

        //This  method is using for getting  selection Nested quota
        public List<PMSBL.Entity.SelectionCriteriaNestedQuotaDistribution> GetSelectionNestedQuotaList(int SampleID)
        {
            List<PMSBL.Entity.SelectionCriteriaNestedQuotaDistribution> selectionQuotaList = new List<Entity.SelectionCriteriaNestedQuotaDistribution>();
            DataTable selectionQuotaTable = new DataTable();
            SqlCommand command = new SqlCommand("SelectionNestedQuotaGet");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@SampleID", SampleID);
            PMSDAL.SqlHelper sqlhelper = new PMSDAL.SqlHelper();
            selectionQuotaTable = sqlhelper.GetDataTable(command);
            selectionQuotaList = selectionQuotaTable.ConvertToList<PMSBL.Entity.SelectionCriteriaNestedQuotaDistribution>();
            return selectionQuotaList;
        }
        public DataTable GetSelectionNestedQuota(int SampleID)
        {
            DataTable selectionQuotaTable = new DataTable();
            SqlCommand command = new SqlCommand("SelectionNestedQuotaGet");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@SampleID", SampleID);
            PMSDAL.SqlHelper sqlhelper = new PMSDAL.SqlHelper();
            selectionQuotaTable = sqlhelper.GetDataTable(command);
            return selectionQuotaTable;
        }

        //This method is used for creating querrry output list based on quota distribution .
        public List<PMSBL.Entity.QueryOutput> GenerateOutPutList(List<PMSBL.Entity.SelectionCriteriaQuotaDistribution> QuotaDistributionList, List<PMSBL.Entity.QueryOutput> listTemp, int sizeneeded, List<PMSBL.Entity.SamplingPanelists> overallcountIds, List<PMSBL.Entity.ExpressionOutput> expressionList, DataTable dtExpression, int sampleId)
        {
            PanelistProfilingDataManager PPDMObj = new PanelistProfilingDataManager();
            try
            {
                // A null quota list, or a null or empty listTemp, skips all work and returns
                // listTemp unchanged.
                if (QuotaDistributionList != null && listTemp != null && listTemp.Count > 0)
                {
                    foreach (PMSBL.Entity.SelectionCriteriaQuotaDistribution quotaObj in QuotaDistributionList)
                    {

                        PMSBL.Entity.QueryOutput expObj = new PMSBL.Entity.QueryOutput();

                        // With no answer text the match uses the answer choice ID, otherwise the
                        // answer text. Both cases also require the entry's PanelistIds count to
                        // equal the row's Counts, and Find returns the first such entry or null.
                        if (quotaObj.AnswerChoiceText == null)
                        {
                            expObj = listTemp.Find((Qus) => Qus.QuestionId == Convert.ToInt32(quotaObj.QuestionID) && Qus.AnswerId == quotaObj.AnswerChoiceID && Qus.PanelistIds.Count == quotaObj.Counts);
                        }
                        else
                        {
                            expObj = listTemp.Find((Qus) => Qus.QuestionId == Convert.ToInt32(quotaObj.QuestionID) && Qus.AnswerText == quotaObj.AnswerChoiceText.ToString() && Qus.PanelistIds.Count == quotaObj.Counts);
                        }

                        if (expObj != null)
                        {
                            var temp = PPDMObj.GetPanelistByPercent(expObj.PanelistIds, expObj.QuestionId, true, Convert.ToInt32(quotaObj.Quota), sizeneeded, overallcountIds, expressionList, dtExpression, sampleId);
                            // If GetPanelistByPercent returns null, the two ID lists keep their
                            // earlier values, but QuotaPersent is still set from the row's Quota.
                            if (temp != null)
                            {
                                expObj.PanelistQuotaIds = temp.PanelistQuotaIds;
                                expObj.AllPanelistQuotaIds = temp.AllPanelistQuotaIds;
                            }
                            expObj.QuotaPersent = Convert.ToInt32(quotaObj.Quota);
                        }
                    }
                }

            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                // Rethrown after logging, so a failure on any quota row ends the whole pass, and
                // entries updated before it keep their changes.
                throw;
            }


            return listTemp;

        }

        /// <summary>
        /// Nested variant: a quota row can name several questions and answers joined by '#', and
        /// each pair is matched against listTemp separately.
        /// </summary>
        public List<PMSBL.Entity.QueryOutput> GenerateOutPutListNested(List<PMSBL.Entity.SelectionCriteriaNestedQuotaDistribution> QuotaDistributionList, List<PMSBL.Entity.QueryOutput> listTemp, int sizeneeded, List<PMSBL.Entity.SamplingPanelists> overallcountIds, List<PMSBL.Entity.ExpressionOutput> expressionList, DataTable dtExpression, int sampleId)
        {
            PanelistProfilingDataManager PPDMObj = new PanelistProfilingDataManager();
            try
            {
                if (QuotaDistributionList != null && listTemp != null && listTemp.Count > 0)
                {
                    foreach (var quotaObj in QuotaDistributionList)
                    {
                        PMSBL.Entity.QueryOutput expObj = new PMSBL.Entity.QueryOutput();

                        // An answer text of null or "0" means the row is matched by IDs; any other
                        // text is matched against AnswerText for the row's question ID.
                        if (quotaObj.AnswerChoiceText == null || quotaObj.AnswerChoiceText == "0")
                        {
                            List<KeyValuePair<string, string>> listQueAns = new List<KeyValuePair<string, string>>();
                            // Parts are paired by position, so QuestionID "3#8" with
                            // AnswerChoiceID "12#40" gives (3,12) and (8,40). An answer string
                            // with fewer parts than the question string throws
                            // IndexOutOfRangeException, which is logged and rethrown.
                            string[] question = quotaObj.QuestionID.Split('#');
                            string[] answer = quotaObj.AnswerChoiceID.Split('#');
                            for (int i = 0; i < question.Length; i++)
                            {
                                listQueAns.Add(new KeyValuePair<string, string>(question[i], answer[i]));
                            }
                            foreach (var item in listQueAns)
                            {
                                // IDs are compared as strings through ToStringSafe, and there is
                                // no panelist count check here. Every matched pair gets the whole
                                // row's Quota.
                                expObj = listTemp.Find((Qus) => Qus.QuestionId.ToStringSafe() == item.Key && Qus.AnswerId.ToStringSafe() == item.Value);
                                if (expObj != null)
                                {
                                    var temp = PPDMObj.GetPanelistByPercent(expObj.PanelistIds, expObj.QuestionId, true, Convert.ToInt32(quotaObj.Quota), sizeneeded, overallcountIds, expressionList, dtExpression, sampleId);
                                    if (temp != null)
                                    {
                                        expObj.PanelistQuotaIds = temp.PanelistQuotaIds;
                                        expObj.AllPanelistQuotaIds = temp.AllPanelistQuotaIds;
                                    }
                                    expObj.QuotaPersent = Convert.ToInt32(quotaObj.Quota);
                                }
                            }
                        }
                        else
                        {
                            // The text branch matches on question ID and answer text only, also
                            // without a count check.
                            expObj = listTemp.Find((Qus) => Qus.QuestionId.ToStringSafe() == quotaObj.QuestionID.ToStringSafe() && Qus.AnswerText == quotaObj.AnswerChoiceText.ToString());
                            if (expObj != null)
                            {
                                var temp = PPDMObj.GetPanelistByPercent(expObj.PanelistIds, expObj.QuestionId, true, Convert.ToInt32(quotaObj.Quota), sizeneeded, overallcountIds, expressionList, dtExpression, sampleId);
                                if (temp != null)
                                {
                                    expObj.PanelistQuotaIds = temp.PanelistQuotaIds;
                                    expObj.AllPanelistQuotaIds = temp.AllPanelistQuotaIds;
                                }
                                expObj.QuotaPersent = Convert.ToInt32(quotaObj.Quota);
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


            return listTemp;

        }
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Runs the cleanup hook through DisposeMe, then tells the GC not to call a finalizer
            // for this object.
            DisposeMe(true);
            GC.SuppressFinalize(this);
        }

        private void SelectionCriteriaQuotaDistributionManagerDestructor()
        {
        }

        /// <summary>
        /// The hook runs only if the first call passes disposing true. _disposed is set on every
        /// call, so a first call with false means the hook never runs.
        /// </summary>
        private void DisposeMe(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    this.SelectionCriteriaQuotaDistributionManagerDestructor();
                }
            }
            _disposed = true;
        }

    }
}
