/*
 * Fetches the office locations for one account entity by running dbo.sp_GetOfficeLocations with
 * @AccountEntityId, then turns the table into OfficeLocations through ConvertToList. Nothing is
 * logged here, and any exception goes back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;

namespace PMSBL.Manager
{
    public class OfficeLocationManager : BaseParentChildEntity<OfficeLocations>
    {
        public OfficeLocationManager()
        {
        }

        public List<OfficeLocations> GetOfficeLocations(int accountEntityId)
        {
            List<OfficeLocations> lstOfficeLocations = new List<OfficeLocations>();
            try
            {
                DataTable dtLocations = new DataTable();
                var cmdText = new SqlCommand("dbo.sp_GetOfficeLocations");
                cmdText.CommandType = CommandType.StoredProcedure;
                cmdText.Parameters.AddWithValue("@AccountEntityId", accountEntityId);
                SqlHelper sqlHelper = new SqlHelper();
                dtLocations = sqlHelper.GetDataTable(cmdText);
                // The result of ConvertToList replaces the empty list created at the start, so the
                // caller receives that output directly.
                lstOfficeLocations = dtLocations.ConvertToList<OfficeLocations>();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lstOfficeLocations;
        }
    }
}
