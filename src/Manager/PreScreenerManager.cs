/*
 * Wraps the stored procedures that read and write pre-screener records and a panelist's
 * pre-screener status, with one public method per procedure. Each method builds a SqlCommand of
 * type StoredProcedure and passes it to a new SqlHelper. It then either reads an int or string
 * output parameter after ExecuteQuery, or maps the returned DataTable or DataSet rows to
 * PreScreener or PreScreenerPanelistSurveySample entities with ConvertToList or ConvertToEntity.
 * No state is shared between calls, so the methods can be called in any order. Every method
 * catches any exception, logs it through ExceptionLogger, and returns a default value instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using PMSBL.Entity;
using System.Transactions;
using System.Data.SqlClient;
using System.Data;
using PMSDAL;
using PMSLIB;
namespace PMSBL.Manager
{
    /// <summary>
    /// Holds no fields. Each call creates its own SqlCommand and SqlHelper, so one instance can
    /// serve many calls.
    /// </summary>
    public class PreScreenerManager : IDisposable
    {
        /// <summary>
        /// Has nothing to release. It exists so instances can be used in a using statement.
        /// </summary>
        public void Dispose()
        {

        }
        #region public int PreScreenerSave(PreScreener prescreener)
        public int PreScreenerSave(PreScreener prescreener)
        {
            int isResultId = 0;
            try
            {
                SqlParameter[] sqlParams ={
                        new SqlParameter("@PreScreenerId", prescreener.PreScreenerID),
                        new SqlParameter("@PreScreenerName", prescreener.PreScreenerName),
                        new SqlParameter("@ProjectID", prescreener.ProjectID),
                        new SqlParameter("@IsCloned",prescreener.IsCloned),
                        new SqlParameter("@ClonedPreScreenerID",prescreener.ClonedPreScreenerID),
                        new SqlParameter("@IsActive", prescreener.IsActive),
                        new SqlParameter("@PreScreenerTestLink", prescreener.PreScreenerTestLink),
                        new SqlParameter("@PreScreenerLiveLink", prescreener.PreScreenerLiveLink),
                        new SqlParameter("@CreatedBy", prescreener.CreatedBy),
                        new SqlParameter("@ModifiedBy", prescreener.ModifiedBy)
                };

                // @ReturnId has to be declared Output, or ADO.NET would not copy the procedure's
                // value back into cmd.Parameters after execution.
                SqlParameter intResult = new SqlParameter("@ReturnId", SqlDbType.Int);
                intResult.Direction = ParameterDirection.Output;

                SqlCommand cmd = new SqlCommand("dbo.PreScreenerSave");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(sqlParams);
                cmd.Parameters.Add(intResult);
                SqlHelper objSqlHelper = new SqlHelper();
                // The output value is read only when ExecuteQuery returns true. On false the
                // method returns 0 without looking at it.
                if (objSqlHelper.ExecuteQuery(cmd))
                { isResultId = cmd.Parameters["@ReturnId"].Value.ToIntSafe(); }
                else
                {
                    isResultId = 0;
                }
                return isResultId;

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }
            // Reached only after a caught exception. isResultId is still 0 here, because it is
            // assigned only after the command has run and its output has been converted.
            return isResultId;
        }
        #endregion


        #region public List<PreScreener> PreScreenerGet()
        /// <summary>
        /// Loads every row dbo.PreScreenerGet returns, with no filter parameters. An empty result
        /// and a logged failure both return the empty list created at the start, not null.
        /// </summary>
        public List<PreScreener> PreScreenerGet()
        {
            DataTable dtPreScreener = new DataTable();
            List<PreScreener> lstPrescreener = new List<PreScreener>();
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerGet");
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper objSqlHelper = new SqlHelper();
                dtPreScreener = objSqlHelper.GetDataTable(cmd);
                // ConvertToList is skipped on zero rows, so the empty list built above is what
                // gets returned.
                if (dtPreScreener.Rows.Count > 0)
                {
                    lstPrescreener = dtPreScreener.ConvertToList<PreScreener>();
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return lstPrescreener;
        }
        #endregion
        #region public List<PreScreener> PreScreenerGetByName(string preScreenerName)
        /// <summary>
        /// Same flow as PreScreenerGet, but passes the name to dbo.PreScreenerGetByName. Any
        /// matching rule, such as exact or partial match, is applied by the procedure.
        /// </summary>
        public List<PreScreener> PreScreenerGetByName(string preScreenerName)
        {
            DataTable dtPreScreener = new DataTable();
            List<PreScreener> lstPrescreener = new List<PreScreener>();
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerGetByName");
                SqlParameter paramName = new SqlParameter("@PreScreenerName", preScreenerName);
                cmd.Parameters.Add(paramName);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper objSqlHelper = new SqlHelper();
                dtPreScreener = objSqlHelper.GetDataTable(cmd);
                if (dtPreScreener.Rows.Count > 0)
                {
                    lstPrescreener = dtPreScreener.ConvertToList<PreScreener>();
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return lstPrescreener;
        }
        #endregion


        #region public PreScreener PreScreenerGetByPreScreenerId(int prescreenerid,bool isActive)
        /// <summary>
        /// Maps only the first returned row to a PreScreener. When no row comes back, or an
        /// exception is logged, it returns a new PreScreener with default property values, so
        /// callers must check its fields rather than test for null.
        /// </summary>
        public PreScreener PreScreenerGetByPreScreenerId(int prescreenerid, bool isActive)
        {
            DataTable dtPreScreener = new DataTable();
            PreScreener objPrescreener = new PreScreener();
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerGetByPreScreenerId");
                SqlParameter param = new SqlParameter("@PrescreenerId", prescreenerid);
                SqlParameter param1 = new SqlParameter("@IsActive", isActive);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(param);
                cmd.Parameters.Add(param1);
                SqlHelper objSqlHelper = new SqlHelper();
                dtPreScreener = objSqlHelper.GetDataTable(cmd);
                if (dtPreScreener.Rows.Count > 0)
                {
                    objPrescreener = dtPreScreener.Rows[0].ConvertToEntity<PreScreener>();
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return objPrescreener;
        }
        #endregion

        #region public List<PreScreener> PreScreenerGetByProjectId(int projectId)
        /// <summary>
        /// Lists the pre-screeners for one project. It follows the same empty-list rules as
        /// PreScreenerGet.
        /// </summary>
        public List<PreScreener> PreScreenerGetByProjectId(int projectId)
        {
            DataTable dtPreScreener = new DataTable();
            List<PreScreener> prescreenerList = new List<PreScreener>();
            try
            {
                SqlParameter param = new SqlParameter("@ProjectID", projectId);
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerGetByProjectId");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(param);
                SqlHelper objSqlHelper = new SqlHelper();
                dtPreScreener = objSqlHelper.GetDataTable(cmd);
                if (dtPreScreener.Rows.Count > 0)
                {
                    prescreenerList = dtPreScreener.ConvertToList<PreScreener>();
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return prescreenerList;
        }
        #endregion

        #region public KeyValuePair<bool,string>PreScreenerXMLSave(PreScreener prescreener)
        public KeyValuePair<bool, string> PreScreenerXMLSave(PreScreener prescreener)
        {
            bool isInserted = false;
            try
            {
                SqlParameter[] sqlParams ={
                        new SqlParameter("@PreScreenerXML", prescreener.PrescreenerXML),
                        new SqlParameter("@PreScreenerId", prescreener.PreScreenerID),
                        new SqlParameter("@ModifiedBy", prescreener.ModifiedBy),
                        new SqlParameter("@MarketId", prescreener.MarketID)
                };
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerXMLSave");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(sqlParams);
                // ADO.NET needs an explicit size for a variable-length output parameter. Here 8000
                // NVarChar characters caps the text that can come back.
                SqlParameter errorOutputParam = new SqlParameter("@Result", SqlDbType.NVarChar, 8000);
                errorOutputParam.Value = "";
                errorOutputParam.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(errorOutputParam);
                SqlHelper objSqlHelper = new SqlHelper();
                isInserted = objSqlHelper.ExecuteQuery(cmd);
                if (isInserted)
                {
                    return new KeyValuePair<bool, string>(isInserted, errorOutputParam.Value.ToStringSafe());
                }
                else
                {
                    // The default pair is (false, null), the same value the catch block returns,
                    // so the caller cannot tell which path produced it.
                    return new KeyValuePair<bool, string>();
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); return new KeyValuePair<bool, string>(); }

        }
        #endregion

        #region public PreScreenerPanelistSurveySample GetPreScreenerByPanelistUniqueId(string panelistUniqueId)
        /// <summary>
        /// Looks up the pre-screener tied to a panelist's unique id. It maps only the first row;
        /// otherwise it returns a new, empty PreScreenerPanelistSurveySample.
        /// </summary>
        public PreScreenerPanelistSurveySample GetPreScreenerByPanelistUniqueId(string panelistUniqueId)
        {
            DataTable dtPreScreener = new DataTable();
            PreScreenerPanelistSurveySample objPreScreenerPanelistSurveySample = new PreScreenerPanelistSurveySample();
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerGetByPanelistUniqueId");

                SqlParameter[] param = { 
                                           new SqlParameter("@PanelistUniqueId", panelistUniqueId),
                                       };
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                SqlHelper objSqlHelper = new SqlHelper();
                dtPreScreener = objSqlHelper.GetDataTable(cmd);
                // The null check lets a null table from GetDataTable fall through to the empty
                // entity instead of throwing on Rows.
                if (dtPreScreener != null && dtPreScreener.Rows.Count > 0)
                {
                    objPreScreenerPanelistSurveySample = dtPreScreener.Rows[0].ConvertToEntity<PreScreenerPanelistSurveySample>();
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return objPreScreenerPanelistSurveySample;
        }
        #endregion

        #region public PreScreenerPanelistSurveySample GetPreScreenerByExternalSampleId(int sampleId, string panelistUid)
        /// <summary>
        /// Reads two result sets. The first fills the entity. When the second has rows, it marks
        /// the sample as external and overwrites SurveyURL and PanelistUniqueId from its first
        /// row's SurveyURL and UniqueId columns.
        /// </summary>
        public PreScreenerPanelistSurveySample GetPreScreenerByExternalSampleId(int sampleId, string panelistUid)
        {
            DataSet dts = new DataSet();
            PreScreenerPanelistSurveySample objPreScreenerPanelistSurveySample = new PreScreenerPanelistSurveySample();
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerGetByExternalSampleId");

                SqlParameter[] param = { 
                                           new SqlParameter("@SampleId", sampleId),
                                           new SqlParameter("@PanelistUid", panelistUid),
                                       };
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                SqlHelper objSqlHelper = new SqlHelper();
                dts = objSqlHelper.GetDataSet(cmd);
                if (dts != null && dts.Tables[0] != null && dts.Tables[0].Rows.Count > 0)
                {
                    objPreScreenerPanelistSurveySample = dts.Tables[0].Rows[0].ConvertToEntity<PreScreenerPanelistSurveySample>();
                    // Looked at only after the first table has rows, so when the first set is
                    // empty the second is ignored. Any exception in this block is logged and the
                    // partly filled object is returned.
                    if (dts != null && dts.Tables[1] != null && dts.Tables[1].Rows.Count > 0)
                    {
                        objPreScreenerPanelistSurveySample.IsExternalSample = true;
                        objPreScreenerPanelistSurveySample.SurveyURL = dts.Tables[1].Rows[0]["SurveyURL"].ToStringSafe();
                        objPreScreenerPanelistSurveySample.PanelistUniqueId = dts.Tables[1].Rows[0]["UniqueId"].ToStringSafe();
                    }
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return objPreScreenerPanelistSurveySample;
        }
        #endregion

        public int UpdatePreScreenerStatusInPanelistSurvey(int statusId, string panelistUniqueId, bool isStartTime)
        {
            int isResultId = 0;
            try
            {
                SqlParameter[] sqlParams ={
                        new SqlParameter("@StatusId", statusId),
                        new SqlParameter("@PanelistUniqueId", panelistUniqueId),
                        new SqlParameter("@IsStartTime",isStartTime)
                };

                SqlParameter intResult = new SqlParameter("@ReturnId", SqlDbType.Int);
                intResult.Direction = ParameterDirection.Output;

                SqlCommand cmd = new SqlCommand("dbo.UpdatePreScreenerStatusInPanelistSurvey");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(sqlParams);
                cmd.Parameters.Add(intResult);
                SqlHelper objSqlHelper = new SqlHelper();
                if (objSqlHelper.ExecuteQuery(cmd))
                { isResultId = cmd.Parameters["@ReturnId"].Value.ToIntSafe(); }
                else
                {
                    isResultId = 0;
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }
            return isResultId;
        }

        #region public int SavePreScreenerTestingStatus(int panelistId, string uniqueId, int projectId, int sampleId, int statusId, string surveyUrl)
        public int SavePreScreenerTestingStatus(int panelistId, string uniqueId, int projectId, int sampleId, int statusId, string surveyUrl)
        {
            int isResultId = 0;
            try
            {
                SqlParameter[] sqlParams ={
                        new SqlParameter("@PanelistID", panelistId),
                        new SqlParameter("@UniqueID", uniqueId),
                        new SqlParameter("@ProjectID", projectId),
                        new SqlParameter("@SampleID", sampleId),
                        new SqlParameter("@StatusID", statusId),
                        new SqlParameter("@SurveyUrl",surveyUrl),
                };

                SqlParameter intResult = new SqlParameter("@ReturnId", SqlDbType.Int);
                intResult.Direction = ParameterDirection.Output;

                SqlCommand cmd = new SqlCommand("dbo.SavePreScreenerTestingStatus");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(sqlParams);
                cmd.Parameters.Add(intResult);
                SqlHelper objSqlHelper = new SqlHelper();
                if (objSqlHelper.ExecuteQuery(cmd))
                { isResultId = cmd.Parameters["@ReturnId"].Value.ToIntSafe(); }
                else
                {
                    isResultId = 0;
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return isResultId;
        }
        #endregion

        #region public List<PreScreener> GetActivePreScreenerByProjectId(int projectId)
        /// <summary>
        /// Same shape as PreScreenerGetByProjectId but calls dbo.GetActivePreScreenerByProjectId.
        /// Filtering to active rows is left to the procedure.
        /// </summary>
        public List<PreScreener> GetActivePreScreenerByProjectId(int projectId)
        {
            DataTable dtPreScreener = new DataTable();
            List<PreScreener> prescreenerList = new List<PreScreener>();
            try
            {
                SqlParameter param = new SqlParameter("@ProjectID", projectId);
                SqlCommand cmd = new SqlCommand("dbo.GetActivePreScreenerByProjectId");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(param);
                SqlHelper objSqlHelper = new SqlHelper();
                dtPreScreener = objSqlHelper.GetDataTable(cmd);
                if (dtPreScreener.Rows.Count > 0)
                {
                    prescreenerList = dtPreScreener.ConvertToList<PreScreener>();
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return prescreenerList;
        }
        #endregion

        #region public PreScreener PreScreenerGetByPreScreenerId(int prescreenerid, bool isActive, string PanelistUniqueId)
        public PreScreener PreScreenerGetByPreScreenerId(int prescreenerid, bool isActive, string PanelistUniqueId)
        {
            DataTable dtPreScreener = new DataTable();
            PreScreener objPrescreener = new PreScreener();
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerGetByPreScreenerId");
                SqlParameter param = new SqlParameter("@PrescreenerId", prescreenerid);
                SqlParameter param1 = new SqlParameter("@IsActive", isActive);
                SqlParameter param2 = new SqlParameter("@PanelistUniqueId", PanelistUniqueId);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(param);
                cmd.Parameters.Add(param1);
                cmd.Parameters.Add(param2);
                SqlHelper objSqlHelper = new SqlHelper();
                dtPreScreener = objSqlHelper.GetDataTable(cmd);
                if (dtPreScreener.Rows.Count > 0)
                {
                    objPrescreener = dtPreScreener.Rows[0].ConvertToEntity<PreScreener>();
                }

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }

            return objPrescreener;
        }
        #endregion
    }
}
