/*
 * Loads one panelist's summary, with earned and redemption history, from a single stored procedure
 * that returns up to three result sets. Table 0 supplies the summary row, and tables 1 and 2
 * supply the two histories as Transactiondetails lists.
 */
using System;
using PMSBL.Entity;
using System.Data;
using PMSDAL;
using System.Data.SqlClient;
using PMSLIB;
namespace PMSBL.Manager
{
    public class PanelistSummaryReportManager : BaseParentChildEntity<PanelistSummaryReport>
    {
        /// <summary>
        /// get the panelist summary.
        /// </summary>
        /// <returns></returns>
        public PanelistSummaryReport PanelistSummaryGet(int PanelistId,string Email)
        {
            PanelistSummaryReport list = null;
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.PanelistSummaryGet");
                cmd.CommandType = CommandType.StoredProcedure;

                // Both filters are optional: a zero ID or a null or empty Email leaves that
                // parameter off, so calling with (0, null) sends no parameters at all.
                if (PanelistId != 0)
                {
                    cmd.Parameters.AddWithValue("@ID", PanelistId);
                }

                if (Email != null && Email != string.Empty)
                {
                    cmd.Parameters.AddWithValue("@Email", Email);
                }
                SqlHelper helper = new SqlHelper();
                using (DataSet dataSet = helper.GetDataSet(cmd))
                {
                    if (dataSet != null && dataSet.Tables.Count > 0)
                    {
                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                            // Only the first row is mapped; when table 0 has no rows the result
                            // stays null.
                            list = dataSet.Tables[0].Rows[0].ConvertToEntity<PanelistSummaryReport>();
                        }
                        if (dataSet.Tables.Count > 1 && dataSet.Tables[1].Rows.Count > 0)
                        {
                            list.EarnedHistory = dataSet.Tables[1].ConvertToList<Transactiondetails>();
                        }
                        if (dataSet.Tables.Count > 2 && dataSet.Tables[2].Rows.Count > 0)
                        {
                            list.RedemptionHistory = dataSet.Tables[2].ConvertToList<Transactiondetails>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so a failed read reaches the caller rather than returning
                // null.
                ExceptionLogger.Log(ex);
                throw;
            }
            return list;
        }
    }
}
