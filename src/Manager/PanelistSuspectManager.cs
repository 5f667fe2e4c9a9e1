/*
 * Saves suspected panelists in bulk and handles the mail status of those records through stored
 * procedures. PanelistSuspectExcelSave turns the entity list into a table-valued parameter and
 * returns whatever DataSet the save procedure produces. PanelistSuspectedgetForSendingmail reads
 * rows from one procedure, and PanelistSuspectisMailSentStatusUpdate passes a caller-built table
 * to another. Nothing in this code links those two methods.
 */
namespace PMSBL.Manager
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using PMSBL.Entity;
    using PMSDAL;
    using PMSLIB;
    using System.Collections.Generic;


    public class PanelistSuspectManager : BaseParentChildEntity<PanelistSuspectCS>
    {
        public DataSet PanelistSuspectExcelSave(List<PanelistSuspectCS> objSusspectedPanelistList)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            //create data table to send the panelist data in sql tables

            dt.Columns.Add("Panelistid", typeof(int));
            // Columns bind by position to the procedure's table type, so this order (panelist id,
            // remark, suspecting client name, creator, date) must match it.
            dt.Columns.Add("remark", typeof(string));
            dt.Columns.Add("suspectedBy", typeof(string));
            dt.Columns.Add("createdby", typeof(int));
            dt.Columns.Add("createdDate", typeof(DateTime));
            DataTable dtMailSentStatus = new DataTable();
            try
            {
                //insert values in toa  data table
                if (objSusspectedPanelistList != null && objSusspectedPanelistList.Count > 0)
                {
                    foreach (var item in objSusspectedPanelistList)
                    {
                        dt.Rows.Add(item.PanelistId, item.Remark, item.SuspectedByClientName, item.CreatedBy, item.CreatedDate);
                    }
                }
              
                // A DataTable value makes SqlClient infer a structured parameter; a null or empty
                // input list still reaches the procedure as a zero-row table.
                SqlParameter[] param = { new SqlParameter("@PanelistSuspectedTbl", dt) };
                SqlCommand cmd = new SqlCommand("dbo.PanelistSuspectedListSave");
                cmd.CommandType = CommandType.StoredProcedure;
                // 5000 seconds, a little under 84 minutes.
                cmd.CommandTimeout = 5000;
                cmd.Parameters.AddRange(param);
                SqlHelper objHelper = new SqlHelper();
                ds = objHelper.GetDataSet(cmd);
            }
            catch (Exception ex)
            {
                // Logged with the declaring type and then swallowed, which leaves ds as the empty
                // DataSet created at the start.
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }

            return ds;
        }

        public DataTable PanelistSuspectedgetForSendingmail()
        {
            DataTable dt = null;
            try
            {
                 
                SqlHelper objHelper = new SqlHelper();
                SqlCommand cmd = new SqlCommand("dbo.SendmailSuspectedPanelist");
                cmd.CommandType = CommandType.StoredProcedure;
                dt = objHelper.GetDataTable(cmd);
            }
            catch (Exception)
            {

                // Rethrown without logging, so callers see the original exception.
                throw;
            }
            return dt;

        }
        public bool PanelistSuspectisMailSentStatusUpdate(DataTable dtmailSentRecord)
        {
            bool isSuccess = false;

            try
            {
                // A null or empty table skips the database call and returns false.
                if (dtmailSentRecord != null && dtmailSentRecord.Rows.Count > 0)
                {
                    isSuccess = false;
                    SqlHelper objHelper = new SqlHelper();
                    SqlCommand cmd = new SqlCommand("dbo.PanelistSuspectisMaillSentStatusUpdate");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@IDTable", dtmailSentRecord));
                    isSuccess = objHelper.ExecuteQuery(cmd);
                }

            }
            catch (Exception)
            {
            }
            // Any exception is swallowed without logging, so false means either a failed call or
            // nothing to update.
            return isSuccess;
        }
    }
}
