/*
 * Manages panelist session records, mostly by handing off to the inherited Get and Save after
 * setting a flag and a list of excluded field names. It also reads device IDs directly through one
 * stored procedure. The exclusion arrays are instance fields, so a save changes what later calls
 * on the same instance see.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class PanelistSessionManager : BaseParentChildEntity<PanelistSession>, IDisposable
    {
        #region ctor
        public PanelistSessionManager()
        {
            // Both exclusion arrays are set here for every new instance.
            ExcludedFieldsForSave = new string[] { "CreatedDate,IsActive,ModifiedDate,CreatedBy,ModifiedBy" };
            ExcludedFieldsForGet = new string[] { "CreatedDate,IsActive,ModifiedDate,CreatedBy,ModifiedBy" };
        }
        #endregion

        #region methods
        /// <summary>
        /// This method is used to fetch all the panelist sessions
        /// </summary>
        /// <returns>a List of PanelistSession</returns>
        public List<PanelistSession> PanelistSessionGet()
        {
            // Set on every call rather than once in the constructor, so each Get runs with the
            // flag on no matter what happened to it earlier.
            AppendGetSetAfterProcName = true;
            return Get();
        }
        public List<PanelistSession> PanelistSessionGet(List<KeyValuePair<String, Object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        public PanelistSession PanelistSessionSave(PanelistSession Obj)
        {
            AppendGetSetAfterProcName = true;    //user this for all procedures
            // Replaces the instance's save exclusions with nine names that stay in effect for
            // later calls on this instance; the same array is then passed to Save explicitly.
            ExcludedFieldsForSave = new string[] { "CreatedDate", "IsActive", "ModifiedDate", "CreatedBy", "ModifiedBy", "SessionStart", "SessionEnd", "ID", "LogoutMessage" };
            return Save(Obj, ExcludedFieldsForSave);
        }


        public List<PanelistSession> GetPanelistDeviceID(string PanelistIds)
        {
            string deviceID = string.Empty;
            DataTable dt = new DataTable();
            List<PanelistSession> PanelistDeviceIds = new List<PanelistSession>();

            try
            {
                SqlParameter[] param = { new SqlParameter("@PanelistID", PanelistIds) };
                SqlCommand cmd = new SqlCommand("PanelistDeviceIDGet");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                SqlHelper objHelper = new SqlHelper();
                dt = objHelper.GetDataTable(cmd);

                if (dt.Rows.Count > 0)
                {
                    
                    PanelistDeviceIds = ConvertToEntityList<PanelistSession>(dt);
                  
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                return PanelistDeviceIds;
            }
            return PanelistDeviceIds;
        }
        /// <summary>
        /// Only suppresses finalization; this class releases nothing else here.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
