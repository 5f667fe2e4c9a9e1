/*
 * Reads and writes application settings rows and runs a handful of URL and log lookups, mostly
 * through stored procedures. List reads, single-entity reads and saves go through the inherited
 * Get and Save after setting AppendGetSetAfterProcName on this instance. Deletes, multi-key reads
 * and the URL lookups build commands for a new PMSDAL.SqlHelper directly. GetSettings copies
 * selected setting values into static PMSLIBCommon fields, so other code reading those fields sees
 * them only after it has run. The directly built calls catch exceptions and return a default
 * (false, null, an empty string or an empty list) instead of throwing, while the inherited-call
 * wrappers do not catch.
 */
#region NameSpaces

using System;
using System.Collections.Generic;

using PMSBL.Entity;

#endregion NameSpaces

namespace PMSBL.Manager
{
    public class SettingsManager : BaseParentChildEntity<Settings>
    {
        #region Constructor

        public SettingsManager() { }

        #endregion Constructor

        #region Methods

        public List<Settings> SettingsAllGet()
        {
            // The flag is set on this instance before every inherited Get or Save call, so each
            // call sees it set whatever ran on the instance before.
            this.AppendGetSetAfterProcName = true;
            return this.Get();
        }

        public List<Settings> SettingsGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get(list);
        }

        /// <summary>
        /// Single-entity lookup by ID through the inherited Get.
        /// </summary>
        public Settings SettingsValueGet(int ID)
        {
            this.AppendGetSetAfterProcName = true;
            Settings set = this.Get(ID);
            return set;
        }

        /// <summary>
        /// This overload filters on the Key of the passed entity instead of its ID and returns
        /// every matching row as a list; a null set throws here, uncaught.
        /// </summary>
        public List<Settings> SettingsValueGet(Settings set)
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get("Key", set.Key);
        }

        /// <summary>
        /// Success is judged from the entity Save returns: false when it is null or its ID is still
        /// 0, true otherwise.
        /// </summary>
        public bool SettingsAdd(Settings Set)
        {
            this.AppendGetSetAfterProcName = true;
            Settings set = this.Save(Set);
            if (set == null || set.ID == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Deletes by the entity's ID only. The returned table is never inspected, so the result is
        /// true whenever the procedure call completes and false only after a logged exception.
        /// </summary>
        public bool SettingsDelete(Settings set)
        {
            bool bFlag = false;
            var list = new List<KeyValuePair<string, string>>();
            try
            {
                list.Add(new KeyValuePair<string, string>("ID", set.ID.ToString()));
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                var result = h.GetDataTable("dbo.SettingsDelete", list);
                bFlag = true;
            }
            catch (System.Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
            }
            return bFlag;
        }

        public List<Settings> SettingsMultipleValueGet(Settings set)
        {
            var dt = new System.Data.DataTable();
            var list = new List<KeyValuePair<string, string>>();
            try
            {
                list.Add(new KeyValuePair<string, string>("@Keys", set.Key.ToString()));

                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                dt = h.GetDataTable("dbo.SettingsMultipleValueGet", list);
                if (dt.Rows.Count > 0)
                {
                    return ConvertToEntityList<Settings>(dt, null);
                }
            }
            catch (System.Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
            }
            return null;
        }

        /// <summary>
        /// Returns the scalar that ErrorlogGet yields for the given logger, or an empty string if
        /// the call throws.
        /// </summary>
        public string ErrorlogGet(string logger)
        {
            string url = string.Empty;
            try
            {
                System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@logger", logger) };
                System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand("ErrorlogGet");
                sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(parameter);
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                url = h.ExecuteScalar(sqlcmd);
            }
            catch (System.Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
            }
            return url;
        }

        /// <summary>
        /// Loads the settings into the static PMSLIBCommon fields in the order listed. If any
        /// lookup throws, fields assigned before it keep their new values and later ones keep their
        /// old values, and false is returned after logging.
        /// </summary>
        public bool GetSettings()
        {
            try
            {
                PMSLIBCommon.AdminEmail = Common.GetSettingValue("Error_Mail").ToStringSafe();
                PMSLIBCommon.EnableAutherization = Common.GetSettingValue("EnableAutherization").ToStringSafe();
                PMSLIBCommon.ShowErrorPage = Common.GetSettingValue("ShowErrorPage").ToStringSafe();
                PMSLIBCommon.PanelStationMailSetting = Common.GetSettingValue("PanelStationMailSetting").ToStringSafe();
                PMSLIBCommon.TestMailSetting = Common.GetSettingValue("TestMailSetting").ToStringSafe();
                // From here on the values are converted with ToBooleanSafe instead of
                // ToStringSafe, so these four fields take booleans.
                PMSLIBCommon.UseTestMailSetting = Common.GetSettingValue("UseTestMailSetting").ToBooleanSafe();
                PMSLIBCommon.Localization = Common.GetSettingValue("Localization").ToBooleanSafe();
                PMSLIBCommon.EnableMarketListCaching = Common.GetSettingValue("EnableMarketListCaching").ToBooleanSafe();
                PMSLIBCommon.EnableQuestionListCaching = Common.GetSettingValue("EnableQuestionListCaching").ToBooleanSafe();
            }
            catch (System.Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks up one URL for a project and sample pair; an empty string means the call threw and
        /// the exception was logged.
        /// </summary>
        public string StaticUrlGet(int ProjectID, int SampleID)
        {
            string url = string.Empty;
            try
            {
                System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@ProjectID", ProjectID), new System.Data.SqlClient.SqlParameter("@SampleID", SampleID) };
                System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand("StaticUrlGet");
                sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(parameter);
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                url = h.ExecuteScalar(sqlcmd);
            }
            catch (System.Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
            }
            return url;
        }

        /// <summary>
        /// Flattens the result table into one list that holds columns 0 and 1 of each row in turn,
        /// so n rows give 2n entries. For example, two rows yield [row0col0, row0col1, row1col0,
        /// row1col1]. An empty list comes back when there are no rows or when an exception was
        /// logged.
        /// </summary>
        public List<string> StaticorDynamicUrlGetExtension(int ProjectID, string mode)
        {
            List<string> lstUrl = new List<string>();
            try
            {
                var sqlParameter = new System.Data.SqlClient.SqlParameter[] {
                    new System.Data.SqlClient.SqlParameter("@ProjectID", ProjectID),
                    new System.Data.SqlClient.SqlParameter("@mode", mode)
                };
                var sqlcmd = new System.Data.SqlClient.SqlCommand("StaticorDynamicUrlGet");
                sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(sqlParameter);
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                System.Data.DataTable dtable = h.GetDataTable(sqlcmd);
                foreach (System.Data.DataRow dr in dtable.Rows)
                {
                    // Each row must have at least two columns; a narrower result throws here, is
                    // logged, and leaves only the entries added so far.
                    lstUrl.Add(dr[0].ToString());
                    lstUrl.Add(dr[1].ToString());
                }
            }
            catch (System.Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return lstUrl;
        }


        /// <summary>
        /// Calls the same procedure as StaticorDynamicUrlGetExtension but keeps only the scalar
        /// result. The list therefore holds one entry after a successful call and none after a
        /// logged exception.
        /// </summary>
        public List<string> StaticorDynamicUrlGet_1(int ProjectID, string mode)
        {
            List<string> lstUrl = new List<string>();
            try
            {
                System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@ProjectID", ProjectID), new System.Data.SqlClient.SqlParameter("@mode", mode) };
                System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand("StaticorDynamicUrlGet");
                sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(parameter);
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                string url = h.ExecuteScalar(sqlcmd);
                lstUrl.Add(url);
            }
            catch (System.Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
            }
            return lstUrl;
        }
        /// <summary>
        /// Same procedure again, returning only the scalar as a plain string; string.Empty after a
        /// logged exception.
        /// </summary>
        public string StaticorDynamicUrlGetNew(int ProjectID, string mode)
        {
            string returnUrl = string.Empty;
            try
            {
                var sqlParameter = new System.Data.SqlClient.SqlParameter[] {
                    new System.Data.SqlClient.SqlParameter("@ProjectID", ProjectID),
                    new System.Data.SqlClient.SqlParameter("@mode", mode)
                };
                var sqlcmd = new System.Data.SqlClient.SqlCommand("StaticorDynamicUrlGet");
                sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(sqlParameter);
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                returnUrl = h.ExecuteScalar(sqlcmd);
            }
            catch (System.Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
            }
            return returnUrl;
        }

        /// <summary>
        /// Writes one log entry through InsertProjectlog and ignores the scalar result. Any
        /// exception is swallowed without logging, so the caller gets no signal whether the entry
        /// was written.
        /// </summary>
        public void insertlogs(string log)
        {
            try
            {
                System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@Log", log) };
                System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand("InsertProjectlog");
                sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(parameter);
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                h.ExecuteScalar(sqlcmd);
            }
            catch (System.Exception)
            {
            }
        }

        #endregion Methods
    }
}
