/*
 * Resolves one targeting criterion into the ids of the panelists who match it. There are variants
 * for sample send-outs, send-out reminders, project or sample reminders, quota monitoring and
 * market-wide reports. Each method takes one of two paths, chosen by the trimmed category text. A
 * "Hybrid" criterion is loaded as a stored expression; its elements are fetched and bound to
 * per-element panelist sets, and the expression is evaluated over them through
 * GenerateFinalExpression, BindExpressionTable, ValidateFinalExpression and GetListRepondent. Any
 * other criterion has its answer rewritten by GetQuestionType and goes to a stored procedure whose
 * first result table holds a PanelistId column. Every catch block logs the exception without
 * rethrowing it, and only the third method touches class state, by appending to its logger.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;
using System.Xml.XPath;

namespace PMSBL.Manager
{
    /// <summary>
    /// Business Layer Class for the various operations of <see cref="PanelistProfilingData "/> entity
    /// </summary>
    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PMSBL.Entity.PanelistProfilingData>
    {
        /// <summary>
        /// Finds the panelists who meet one criterion within a sample, campaign and email
        /// communique. A "Hybrid" category evaluates a stored compound expression; any other
        /// category goes to dbo.PanelistByCriteriaGet. Unlike the overload that takes an operator
        /// list, this one calls GetQuestionType without one. On failure the list is returned as it
        /// stood, so an empty result can mean either no matches or an error.
        /// </summary>
        public List<int> PanelistByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int campaignID, int emailCommuniqueId)
        {
            DataSet ds = new DataSet();
            List<int> panelistIds = new List<int>();
            HybrideCriteriaExpressionElementsManager objHybrideCriteriaExpressionElementsManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager objquestioncategoryManger = new QuestionCategoryManager();
            InternalFieldManager objInternalFieldManager = new InternalFieldManager();
            List<KeyValuePair<string, Object>> objkeypair;
            // Stays empty if no hybrid question exists for QusID, and is still passed to
            // ValidateFinalExpression in that state.
            string findalexpressionstring = string.Empty;
            try
            {
                // The test is exact and case-sensitive after trimming, so "hybrid" takes the
                // stored-procedure path. A null CategoryText throws here, and the method returns
                // an empty list from the catch.
                if (CategoryText.Trim() == "Hybrid")
                {
                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // FirstOrDefault takes the first question returned for the id, or null when
                    // the lookup returns none.
                    HybrideQuestion objhybridequestion = objHybrideQuestionManager.HybrideQuestionGet(objkeypair).FirstOrDefault();

                    if (objhybridequestion != null)
                    {

                        // Builds, from the question's ExpressionIdText, the expression string that
                        // ValidateFinalExpression later evaluates against the bound element sets.
                        findalexpressionstring = GenerateFinalExpression(objhybridequestion.ExpressionIdText);
                    }

                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // Each QueryOutput returned here carries the panelist ids for one element of
                    // the hybrid expression, limited to this sample, campaign and communique.
                    List<QueryOutput> objHCEEList = objHybrideCriteriaExpressionElementsManager.HybrideCriteriaExpressionElementsGet(objkeypair, SampleId, campaignID, emailCommuniqueId);

                    if (objHCEEList != null)
                    {
                        // The expression is evaluated over these ExpressionOutput entries, not
                        // over the raw QueryOutput list.
                        List<ExpressionOutput> expressionOutputList = BindExpressionTable(objHCEEList, SampleId, campaignID, emailCommuniqueId);
                        var result = ValidateFinalExpression(findalexpressionstring, expressionOutputList);
                        // With exactly one element there is nothing to combine, so its ids are
                        // used as they are and the evaluated result goes unread. With zero or
                        // several elements, GetListRepondent turns the result into ids. For
                        // example, elements A and B produce two entries, so the combined result
                        // decides the list.
                        if (expressionOutputList.Count == 1)
                        {
                            // This assigns a reference to the list held by the expression output;
                            // it is not a copy of it.
                            panelistIds = expressionOutputList[0].PanelistIds;
                        }
                        else
                        {
                            panelistIds = GetListRepondent(result);
                        }
                    }



                }
                else
                {
                    // The value sent as @Answer is whatever GetQuestionType derives from the
                    // question, the category, the operator string and the raw answer, and it
                    // replaces Ans. Convert.ToInt32 requires CategoryId to be a single integer, so
                    // a value like "3,4" throws FormatException and the method returns an empty
                    // list.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);
                    // The parameter names, including @QuesionId as spelled, must match the names
                    // the procedure declares.
                    SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@QuesionId", QusID),
                    new SqlParameter("@Answer", Ans),
                    new SqlParameter("@Category", Convert.ToInt32(CategoryId)),
                    new SqlParameter("@SampleId", SampleId),
                    new SqlParameter("@CampaignId", campaignID),
                    new SqlParameter("@EmailCommuniqueId", emailCommuniqueId)
                    };

                    {
                        using (SqlCommand cmd = new SqlCommand("dbo.PanelistByCriteriaGet"))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.AddRange(sqlParams);
                            // CommandTimeout is in seconds, so the call may run for 30 minutes; a
                            // timeout ends in the catch below.
                            cmd.CommandTimeout = 1800;
                            // Nothing is read unless the DataSet is non-null and holds at least
                            // one table; only the first table is used.
                            ds = new SqlHelper().GetDataSet(cmd);
                            if (ds != null && ds.Tables.Count > 0)
                            {
                                // Select is deferred, so Convert.ToInt32 runs only while AddRange
                                // walks the rows. A DBNull or non-numeric PanelistId throws at
                                // that point, and rows already added stay in the list that is
                                // returned.
                                IEnumerable<int> matchingPanelistsIds = ds.Tables[0].AsEnumerable().Select<DataRow, int>(row =>
                                {
                                    return Convert.ToInt32(row["PanelistId"]);
                                });
                                panelistIds.AddRange(matchingPanelistsIds);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging; the caller gets the list as it stood
                // when the exception was thrown.
                ExceptionLogger.Log(ex);
            }

            return panelistIds;


        }

        public List<int> SendOutReminderPanelistByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int campaignID, int emailCommuniqueId, int SendOutID, List<Operator> oplist)
        {
            DataSet ds = new DataSet();
            List<int> panelistIds = new List<int>();
            HybrideCriteriaExpressionElementsManager objHybrideCriteriaExpressionElementsManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager objquestioncategoryManger = new QuestionCategoryManager();
            InternalFieldManager objInternalFieldManager = new InternalFieldManager();
            List<KeyValuePair<string, Object>> objkeypair;
            string findalexpressionstring = string.Empty;
            try
            {
                // Same case-sensitive, trimmed test as the other lookups; a null CategoryText ends
                // in the catch with an empty list.
                if (CategoryText.Trim() == "Hybrid")
                {
                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    HybrideQuestion objhybridequestion = objHybrideQuestionManager.HybrideQuestionGet(objkeypair).FirstOrDefault();

                    if (objhybridequestion != null)
                    {

                        // Left empty when no hybrid question matches QusID.
                        findalexpressionstring = GenerateFinalExpression(objhybridequestion.ExpressionIdText);
                    }

                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // The two trailing zeros fill the projectID and IsAProjectLevelReminder slots,
                    // which ReminderPanelistByCriteriaGet fills from its own arguments.
                    List<QueryOutput> objHCEEList = objHybrideCriteriaExpressionElementsManager.HybrideCriteriaExpressionElementsGetForSendOutReminderAndSampleReminder(objkeypair, SampleId, campaignID, emailCommuniqueId,0,0);

                    if (objHCEEList != null)
                    {
                        // The sample-scoped overload of BindExpressionTable, the same one the base
                        // lookup uses.
                        List<ExpressionOutput> expressionOutputList = BindExpressionTable(objHCEEList, SampleId, campaignID, emailCommuniqueId);
                        var result = ValidateFinalExpression(findalexpressionstring, expressionOutputList);
                        // One bound element gives its ids directly; zero or several go through
                        // GetListRepondent on the evaluated expression.
                        if (expressionOutputList.Count == 1)
                        {
                            panelistIds = expressionOutputList[0].PanelistIds;
                        }
                        else
                        {
                            panelistIds = GetListRepondent(result);
                        }
                    }



                }
                else
                {
                    // This GetQuestionType overload also takes the operator list, so operators can
                    // be resolved from it as well as from the string.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans, oplist);
                    // The base lookup's six parameters plus @SendOutID; the procedure must declare
                    // all seven under these names.
                    SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@QuesionId", QusID),
                    new SqlParameter("@Answer", Ans),
                    new SqlParameter("@Category", Convert.ToInt32(CategoryId)),
                    new SqlParameter("@SampleId", SampleId),
                    new SqlParameter("@CampaignId", campaignID),
                    new SqlParameter("@EmailCommuniqueId", emailCommuniqueId),
                        new SqlParameter("@SendOutID", SendOutID)
                    };

                    using (SqlCommand cmd = new SqlCommand("dbo.SendOutReminderPanelistByCriteriaGet"))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(sqlParams);
                        // Allows up to 1800 seconds (30 minutes) before the command times out.
                        cmd.CommandTimeout = 1800;
                        ds = new SqlHelper().GetDataSet(cmd);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            // The conversion runs lazily during AddRange, so a bad PanelistId
                            // value fails there and not here.
                            IEnumerable<int> matchingPanelistsIds = ds.Tables[0].AsEnumerable().Select<DataRow, int>(row =>
                            {
                                return Convert.ToInt32(row["PanelistId"]);
                            });
                            panelistIds.AddRange(matchingPanelistsIds);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so reminder callers cannot tell a failure from an empty
                // match.
                ExceptionLogger.Log(ex);
            }

            return panelistIds;


        }

        /// <summary>
        /// Get the matching panelist list
        /// </summary>
        /// <param name="QusID">Question ID</param>
        /// <param name="Ans">Ineger list comma seperated,if its hyphen then list will be empty</param>
        /// <param name="opr">comma seperated string of operator 1-Less Than 2-Greater Than 3-Contains 4-Does Not Contain 5-Equals To</param>
        /// <param name="CategoryId">Comma seperated list of selected category of internal field</param>
        /// <param name="SampleId">SampleID</param>
        /// <returns>List of matching Panelist ID</returns>
        public List<int> PanelistByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int campaignID, int emailCommuniqueId, List<Operator> oplist)
        {
            // Same flow as the overload without an operator list, with two differences: oplist
            // reaches GetQuestionType, and the stored-procedure path writes the row count to the
            // class's logger. Despite the parameter note above, CategoryId goes through
            // Convert.ToInt32 and must hold a single integer.
            DataSet ds = new DataSet();
            List<int> panelistIds = new List<int>();
            HybrideCriteriaExpressionElementsManager objHybrideCriteriaExpressionElementsManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager objquestioncategoryManger = new QuestionCategoryManager();
            InternalFieldManager objInternalFieldManager = new InternalFieldManager();
            List<KeyValuePair<string, Object>> objkeypair;
            string findalexpressionstring = string.Empty;
            try
            {
                // Hybrid criteria ignore Ans, opr and oplist entirely; only the stored expression
                // and its elements decide the result.
                if (CategoryText.Trim() == "Hybrid")
                {
                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    HybrideQuestion objhybridequestion = objHybrideQuestionManager.HybrideQuestionGet(objkeypair).FirstOrDefault();

                    if (objhybridequestion != null)
                    {

                        // The expression text comes only from the first matching hybrid question.
                        findalexpressionstring = GenerateFinalExpression(objhybridequestion.ExpressionIdText);
                    }

                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // The same sample-, campaign- and communique-scoped element query as the first
                    // overload.
                    List<QueryOutput> objHCEEList = objHybrideCriteriaExpressionElementsManager.HybrideCriteriaExpressionElementsGet(objkeypair, SampleId, campaignID, emailCommuniqueId);

                    if (objHCEEList != null)
                    {
                        List<ExpressionOutput> expressionOutputList = BindExpressionTable(objHCEEList, SampleId, campaignID, emailCommuniqueId);

                        // The expression is evaluated even when the single-element branch below
                        // does not use the result.
                        var result = ValidateFinalExpression(findalexpressionstring, expressionOutputList);
                        if (expressionOutputList.Count == 1)
                        {
                            panelistIds = expressionOutputList[0].PanelistIds;
                        }
                        else
                        {
                            panelistIds = GetListRepondent(result);
                        }
                    }



                }
                else
                {
                    // The operator list travels with opr into GetQuestionType, and the returned
                    // string becomes the @Answer value.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans, oplist);
                    SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@QuesionId", QusID),
                    new SqlParameter("@Answer", Ans),
                    new SqlParameter("@Category", Convert.ToInt32(CategoryId)),
                    new SqlParameter("@SampleId", SampleId),
                    new SqlParameter("@CampaignId", campaignID),
                    new SqlParameter("@EmailCommuniqueId", emailCommuniqueId)
                    };

                    // The same procedure as the first overload, with the same six parameters.
                    using (SqlCommand cmd = new SqlCommand("dbo.PanelistByCriteriaGet"))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(sqlParams);
                        // 1800 seconds, the timeout every lookup in this class uses.
                        cmd.CommandTimeout = 1800;
                        ds = new SqlHelper().GetDataSet(cmd);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            IEnumerable<int> matchingPanelistsIds = ds.Tables[0].AsEnumerable().Select<DataRow, int>(row =>
                            {
                                return Convert.ToInt32(row["PanelistId"]);
                            });
                            // Count() walks the deferred query once and AddRange walks it again,
                            // so each row's PanelistId is converted twice. The leading CRLF puts
                            // each count on its own line in the logger.
                            logger.Append("\r\ndata count--" + Convert.ToString(matchingPanelistsIds.Count()));
                            panelistIds.AddRange(matchingPanelistsIds);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // If the failure came after AddRange, the ids stay in the returned list; if it
                // came before, the list is empty.
                ExceptionLogger.Log(ex);
            }

            return panelistIds;


        }

        /// <summary>
        /// Reminder variant that can be scoped to a project. projectID and IsAProjectLevelReminder
        /// reach both the hybrid element query and dbo.ReminderPanelistByCriteriaGet, so both paths
        /// apply the same project scope.
        /// </summary>
        public List<int> ReminderPanelistByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int campaignID, int emailCommuniqueId, List<Operator> oplist,int projectID,int IsAProjectLevelReminder)
        {
            DataSet ds = new DataSet();
            List<int> panelistIds = new List<int>();
            HybrideCriteriaExpressionElementsManager objHybrideCriteriaExpressionElementsManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager objquestioncategoryManger = new QuestionCategoryManager();
            InternalFieldManager objInternalFieldManager = new InternalFieldManager();
            List<KeyValuePair<string, Object>> objkeypair;
            string findalexpressionstring = string.Empty;
            try
            {
                // Hybrid criteria take the reminder element query; all other criteria go to the
                // reminder procedure.
                if (CategoryText.Trim() == "Hybrid")
                {
                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    HybrideQuestion objhybridequestion = objHybrideQuestionManager.HybrideQuestionGet(objkeypair).FirstOrDefault();

                    if (objhybridequestion != null)
                    {

                        findalexpressionstring = GenerateFinalExpression(objhybridequestion.ExpressionIdText);
                    }

                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // Unlike the send-out reminder lookup, this passes the caller's project id and
                    // flag through instead of zeros.
                    List<QueryOutput> objHCEEList = objHybrideCriteriaExpressionElementsManager.HybrideCriteriaExpressionElementsGetForSendOutReminderAndSampleReminder(objkeypair, SampleId, campaignID, emailCommuniqueId, projectID, IsAProjectLevelReminder);

                    if (objHCEEList != null)
                    {
                        // Binding still uses only sample, campaign and communique; the project
                        // scope was applied by the query above.
                        List<ExpressionOutput> expressionOutputList = BindExpressionTable(objHCEEList, SampleId, campaignID, emailCommuniqueId);

                        var result = ValidateFinalExpression(findalexpressionstring, expressionOutputList);
                        // One element: its ids are used directly. Otherwise the evaluated
                        // expression decides the list.
                        if (expressionOutputList.Count == 1)
                        {
                            panelistIds = expressionOutputList[0].PanelistIds;
                        }
                        else
                        {
                            panelistIds = GetListRepondent(result);
                        }
                    }



                }
                else
                {
                    // As in the other operator-list overloads, the answer is rewritten from the
                    // question, the category and the operators before it is sent.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans, oplist);
                    // Eight parameters; the procedure must declare @ProjectID and
                    // @IsAProjectLevelReminder alongside the base six.
                    SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@QuesionId", QusID),
                    new SqlParameter("@Answer", Ans),
                    new SqlParameter("@Category", Convert.ToInt32(CategoryId)),
                    new SqlParameter("@SampleId", SampleId),
                    new SqlParameter("@CampaignId", campaignID),
                    new SqlParameter("@EmailCommuniqueId", emailCommuniqueId),
                    new SqlParameter("@ProjectID", projectID),
                    new SqlParameter("@IsAProjectLevelReminder", IsAProjectLevelReminder)
                    };

                    using (SqlCommand cmd = new SqlCommand("dbo.ReminderPanelistByCriteriaGet"))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(sqlParams);
                        // A long-running reminder query may take up to 30 minutes here before it
                        // times out.
                        cmd.CommandTimeout = 1800;
                        ds = new SqlHelper().GetDataSet(cmd);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            // Rows are converted to ints only when AddRange enumerates them.
                            IEnumerable<int> matchingPanelistsIds = ds.Tables[0].AsEnumerable().Select<DataRow, int>(row =>
                            {
                                return Convert.ToInt32(row["PanelistId"]);
                            });
                            panelistIds.AddRange(matchingPanelistsIds);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the reminder run continues with whatever ids were
                // collected.
                ExceptionLogger.Log(ex);
            }

            return panelistIds;


        }

        /// <summary>
        /// Quota-monitor variant. Its stored-procedure path sends the project id and project-level
        /// flag to dbo.QuotaMonitorPanelistByCriteriaGet. Its hybrid path uses the plain element
        /// query, scoped only by sample, campaign and communique, so projectID and
        /// IsAProjectLevelReminder have no effect on hybrid criteria.
        /// </summary>
        public List<int> QuotaMonitorPanelistByCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int SampleId, int campaignID, int emailCommuniqueId, List<Operator> oplist, int projectID, int IsAProjectLevelReminder)
        {
            DataSet ds = new DataSet();
            List<int> panelistIds = new List<int>();
            HybrideCriteriaExpressionElementsManager objHybrideCriteriaExpressionElementsManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager objquestioncategoryManger = new QuestionCategoryManager();
            InternalFieldManager objInternalFieldManager = new InternalFieldManager();
            List<KeyValuePair<string, Object>> objkeypair;
            string findalexpressionstring = string.Empty;
            try
            {
                // The case-sensitive "Hybrid" test picks the expression path.
                if (CategoryText.Trim() == "Hybrid")
                {
                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    HybrideQuestion objhybridequestion = objHybrideQuestionManager.HybrideQuestionGet(objkeypair).FirstOrDefault();

                    if (objhybridequestion != null)
                    {

                        findalexpressionstring = GenerateFinalExpression(objhybridequestion.ExpressionIdText);
                    }

                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // This is the same query the base lookup uses, not the reminder query, so it
                    // carries no project scope.
                    List<QueryOutput> objHCEEList = objHybrideCriteriaExpressionElementsManager.HybrideCriteriaExpressionElementsGet(objkeypair, SampleId, campaignID, emailCommuniqueId);

                    if (objHCEEList != null)
                    {
                        List<ExpressionOutput> expressionOutputList = BindExpressionTable(objHCEEList, SampleId, campaignID, emailCommuniqueId);

                        var result = ValidateFinalExpression(findalexpressionstring, expressionOutputList);
                        // The single-element shortcut skips GetListRepondent; two or more elements
                        // are combined by the evaluated expression.
                        if (expressionOutputList.Count == 1)
                        {
                            panelistIds = expressionOutputList[0].PanelistIds;
                        }
                        else
                        {
                            panelistIds = GetListRepondent(result);
                        }
                    }



                }
                else
                {
                    // Operators from oplist are considered when the answer string is built.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans, oplist);
                    // Same eight parameters as the reminder lookup, sent to the quota-monitor
                    // procedure.
                    SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@QuesionId", QusID),
                    new SqlParameter("@Answer", Ans),
                    new SqlParameter("@Category", Convert.ToInt32(CategoryId)),
                    new SqlParameter("@SampleId", SampleId),
                    new SqlParameter("@CampaignId", campaignID),
                    new SqlParameter("@EmailCommuniqueId", emailCommuniqueId),
                    new SqlParameter("@ProjectID", projectID),
                    new SqlParameter("@IsAProjectLevelReminder", IsAProjectLevelReminder)
                    };

                    using (SqlCommand cmd = new SqlCommand("dbo.QuotaMonitorPanelistByCriteriaGet"))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(sqlParams);
                        // The timeout is in seconds: 1800, or 30 minutes.
                        cmd.CommandTimeout = 1800;
                        ds = new SqlHelper().GetDataSet(cmd);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            // A DBNull in PanelistId throws during the AddRange below and ends in
                            // the catch.
                            IEnumerable<int> matchingPanelistsIds = ds.Tables[0].AsEnumerable().Select<DataRow, int>(row =>
                            {
                                return Convert.ToInt32(row["PanelistId"]);
                            });
                            panelistIds.AddRange(matchingPanelistsIds);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Quota monitoring gets back the list as it stood when the error happened, with no
                // error flag.
                ExceptionLogger.Log(ex);
            }

            return panelistIds;


        }

        /// <summary>
        /// used in report whne want all cell info not sample specific
        /// </summary>
        /// <param name="QusID"></param>
        /// <param name="Ans"></param>
        /// <param name="opr"></param>
        /// <param name="CategoryId"></param>
        /// <returns></returns>
        public List<int> PanelistByCountCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int MarketID)
        {
            // Report variant scoped by market instead of by sample. The hybrid path uses the
            // report element query and the market overload of BindExpressionTable; the other path
            // calls dbo.PanelistCountByCriteriaGet with @MarketId as the only scope.
            // GetQuestionType is called without an operator list.
            DataSet ds = new DataSet();
            List<int> panelistIds = new List<int>();
            HybrideCriteriaExpressionElementsManager objHybrideCriteriaExpressionElementsManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager objquestioncategoryManger = new QuestionCategoryManager();
            InternalFieldManager objInternalFieldManager = new InternalFieldManager();
            List<KeyValuePair<string, Object>> objkeypair;
            string findalexpressionstring = string.Empty;

            try
            {
                // A null or differently cased category text never reaches the hybrid branch.
                if (CategoryText.Trim() == "Hybrid")
                {
                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    HybrideQuestion objhybridequestion = objHybrideQuestionManager.HybrideQuestionGet(objkeypair).FirstOrDefault();

                    if (objhybridequestion != null)
                    {

                        findalexpressionstring = GenerateFinalExpression(objhybridequestion.ExpressionIdText);
                    }

                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // Elements are fetched for the whole market rather than for one sample,
                    // campaign or communique.
                    List<QueryOutput> objHCEEList = objHybrideCriteriaExpressionElementsManager.HybrideCriteriaExpressionElementsForReportGet(objkeypair, MarketID);

                    if (objHCEEList != null)
                    {
                        // The market overload binds the element results that the expression is
                        // evaluated over.
                        List<ExpressionOutput> expressionOutputList = BindExpressionTable(objHCEEList, MarketID);
                        var result = ValidateFinalExpression(findalexpressionstring, expressionOutputList);
                        // One element: its ids as they are. Any other count: GetListRepondent on
                        // the evaluated expression.
                        if (expressionOutputList.Count == 1)
                        {
                            panelistIds = expressionOutputList[0].PanelistIds;
                        }
                        else
                        {
                            panelistIds = GetListRepondent(result);
                        }
                    }



                }
                else
                {
                    // CategoryId must parse as a single integer, or the method returns an empty
                    // list from the catch.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);
                    // The only scope the procedure receives is @MarketId; there are no sample or
                    // campaign parameters.
                    SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@QuesionId", QusID),
                    new SqlParameter("@Answer", Ans),
                    new SqlParameter("@Category", Convert.ToInt32(CategoryId)),
                    new SqlParameter("@MarketId", MarketID)
                    };

                    {
                        using (SqlCommand cmd = new SqlCommand("dbo.PanelistCountByCriteriaGet"))
                        {
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.AddRange(sqlParams);
                            // The report query may run up to 1800 seconds.
                            cmd.CommandTimeout = 1800;
                            ds = new SqlHelper().GetDataSet(cmd);
                            if (ds != null && ds.Tables.Count > 0)
                            {
                                // Only the PanelistId column of the first table is read, converted
                                // lazily during AddRange.
                                IEnumerable<int> matchingPanelistsIds = ds.Tables[0].AsEnumerable().Select<DataRow, int>(row =>
                                {
                                    return Convert.ToInt32(row["PanelistId"]);
                                });
                                panelistIds.AddRange(matchingPanelistsIds);
                            }
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Reports treat a failure the same as no matches, because the exception is not
                // rethrown.
                ExceptionLogger.Log(ex);
            }

            return panelistIds;


        }


        /// <summary>
        /// The same market-scoped lookup as the overload above, plus a base count returned in
        /// totalbasecount. For hybrid criteria the base is the sum of the per-element id counts.
        /// Otherwise it is read from the second table returned by
        /// dbo.PanelistCountByCriteriaGet_Overloaded.
        /// </summary>
        public List<int> PanelistByCountCriteriaGet(int QusID, string Ans, string opr, string CategoryId, string CategoryText, int MarketID, out int totalbasecount)
        {
            DataSet ds = new DataSet();
            List<int> panelistIds = new List<int>();
            HybrideCriteriaExpressionElementsManager objHybrideCriteriaExpressionElementsManager = new HybrideCriteriaExpressionElementsManager();
            HybrideQuestionManager objHybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager objquestioncategoryManger = new QuestionCategoryManager();
            InternalFieldManager objInternalFieldManager = new InternalFieldManager();
            List<KeyValuePair<string, Object>> objkeypair;
            string findalexpressionstring = string.Empty;
            // An out parameter must be assigned before the method returns; setting it first also
            // yields 0 when a null CategoryText or an early failure skips both branches.
            totalbasecount = 0;
            try
            {
                if (CategoryText.Trim() == "Hybrid")
                {
                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    HybrideQuestion objhybridequestion = objHybrideQuestionManager.HybrideQuestionGet(objkeypair).FirstOrDefault();

                    if (objhybridequestion != null)
                    {

                        findalexpressionstring = GenerateFinalExpression(objhybridequestion.ExpressionIdText);
                    }

                    objkeypair = new List<KeyValuePair<string, object>>();
                    objkeypair.Add(new KeyValuePair<string, object>("ID", QusID));
                    // Elements are fetched for the whole market, as in the overload above.
                    List<QueryOutput> objHCEEList = objHybrideCriteriaExpressionElementsManager.HybrideCriteriaExpressionElementsForReportGet(objkeypair, MarketID);

                    if (objHCEEList != null)
                    {
                        // The base count below is taken from objHCEEList, not from these bound
                        // outputs.
                        List<ExpressionOutput> expressionOutputList = BindExpressionTable(objHCEEList, MarketID);
                        var result = ValidateFinalExpression(findalexpressionstring, expressionOutputList);
                        // The same single-element shortcut; the base count is worked out
                        // afterwards either way.
                        if (expressionOutputList.Count == 1)
                        {
                            panelistIds = expressionOutputList[0].PanelistIds;
                        }
                        else
                        {
                            panelistIds = GetListRepondent(result);
                        }
                        // Sums each element's list size without removing duplicates. For example,
                        // elements with 40 and 25 ids give 65, even if some panelists appear in
                        // both.
                        foreach (var item in objHCEEList)
                        {
                            totalbasecount += item.PanelistIds.Count;
                        }

                    }
                    else
                    {
                        // With no element list there is no base, and the id list stays empty.
                        totalbasecount = 0;

                    }
                }
                else
                {
                    // The answer is rewritten before it is sent, as in the non-operator overloads.
                    Ans = GetQuestionType(QusID, Convert.ToInt32(CategoryId), CategoryText, opr, Ans);
                    SqlParameter[] sqlParams = new SqlParameter[]{
                    new SqlParameter("@QuesionId", QusID),
                    new SqlParameter("@Answer", Ans),
                    new SqlParameter("@Category", Convert.ToInt32(CategoryId)),
                    new SqlParameter("@MarketId", MarketID)
                    };

                    // The procedure must return panelist ids in its first table and the base count
                    // in its second.
                    using (SqlCommand cmd = new SqlCommand("dbo.PanelistCountByCriteriaGet_Overloaded"))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(sqlParams);
                        cmd.CommandTimeout = 1800;
                        ds = new SqlHelper().GetDataSet(cmd);
                        if (ds != null && ds.Tables.Count > 0)
                        {
                            // The conversion is deferred until AddRange below.
                            IEnumerable<int> matchingPanelistsIds = ds.Tables[0].AsEnumerable().Select<DataRow, int>(row =>

                            {
                                return Convert.ToInt32(row["PanelistId"]);
                            });
                            panelistIds.AddRange(matchingPanelistsIds);
                            // Reading Tables[1] requires a second result table. If the procedure
                            // returns only one, the index throws, and the catch sets the count to
                            // 0 while the ids already added stay in the list.
                            if (ds.Tables[1].Rows.Count > 0)

                            {
                                // The base is the first column of the first row of the second
                                // table, converted with ToIntSafe.
                                totalbasecount = ds.Tables[1].Rows[0].ItemArray[0].ToIntSafe();
                            }
                            else
                            {
                                // A second table with no rows yields a base of 0.
                                totalbasecount = 0;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                // The count is reset so a failure reports a base of 0, even when the id list
                // already holds rows.
                totalbasecount = 0;

            }

            return panelistIds;


        }
    }
}
