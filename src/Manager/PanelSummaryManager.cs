/*
 * Runs two parameterless stored procedures that return panel summary rows, and maps the first
 * result table of each into a typed list. Both methods follow the same steps: build a
 * stored-procedure command with an 1800-second (30-minute) timeout, fetch a DataSet through
 * SqlHelper, and convert table 0 only when it has rows. Neither method uses any state from the
 * inherited base class.
 */
using System;
using System.Collections.Generic;
using PMSBL.Entity;
using System.Data;
using PMSDAL;
using System.Data.SqlClient;
using PMSLIB;
namespace PMSBL.Manager
{
    public class PanelSummaryManager : BaseParentChildEntity<PanelistSummaryReport>
    {
        /// <summary>
        /// get the Survey Panel Summary.
        /// </summary>
        /// <returns></returns>
        public List<SurveyPanelSummary> SurveyPanelSummaryGet()
        {
            // Stays null unless table 0 has at least one row, so callers get null rather than an
            // empty list when the procedure returns no tables or no rows.
            List<SurveyPanelSummary> list = null;
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.SurveyPanelSummary");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 1800;
                SqlHelper helper = new SqlHelper();
                // The using block disposes the DataSet once its first table has been converted to
                // the list.
                using (DataSet dataSet = helper.GetDataSet(cmd))
                {
                    if (dataSet != null && dataSet.Tables.Count > 0)
                    {
                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                            list = dataSet.Tables[0].ConvertToList<SurveyPanelSummary>();
                        }
                     }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and then rethrown with their original stack, so a failure
                // reaches the caller instead of producing null.
                ExceptionLogger.Log(ex);
                throw;
            }
            return list;
        }
        /// <summary>
        /// get the Pending earning Panel Summary.
        /// </summary>
        /// <returns></returns>
        public List<PEPanelSummary> PEPanelSummaryGet()
        {
            List<PEPanelSummary> list = null;
            try
            {
                // Same flow as SurveyPanelSummaryGet; only the procedure name and the row type
                // differ, and null again means no rows.
                SqlCommand cmd = new SqlCommand("dbo.PEPanelSummary");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandTimeout = 1800;
                SqlHelper helper = new SqlHelper();
                using (DataSet dataSet = helper.GetDataSet(cmd))
                {
                    if (dataSet != null && dataSet.Tables.Count > 0)
                    {
                        if (dataSet.Tables[0].Rows.Count > 0)
                        {
                            list = dataSet.Tables[0].ConvertToList<PEPanelSummary>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return list;
        }
    }
}
