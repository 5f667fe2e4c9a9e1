/*
 * Reads notification IDs for panelists from one stored procedure and maps the rows to
 * PanelistTPSAppDeviceIds entities, using the same pattern as the session manager's device ID
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class PanelistTPSAPPDeviceManager : BaseParentChildEntity<PanelistTPSAppDeviceIds>
    {
        #region methods


        public List<PanelistTPSAppDeviceIds> GetPanelistNotificationIds(string PanelistIds)
        {
            DataTable dt = new DataTable();

            // Starts as an empty list and stays that way when no rows come back or the call
            // throws, so callers never get null.
            List<PanelistTPSAppDeviceIds> PanelistNotificationIds = new List<PanelistTPSAppDeviceIds>();

            try
            {
                // The whole string is sent as a single @PanelistID value.
                SqlParameter[] param = { new SqlParameter("@PanelistID", PanelistIds) };
                SqlCommand cmd = new SqlCommand("PanelistNotificationIDGet");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                SqlHelper objHelper = new SqlHelper();
                dt = objHelper.GetDataTable(cmd);

                if (dt.Rows.Count > 0)
                {

                    PanelistNotificationIds = ConvertToEntityList<PanelistTPSAppDeviceIds>(dt);

                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                return PanelistNotificationIds;
            }
            return PanelistNotificationIds;

        }
        #endregion
    }
}
