/*
 * Reads the SQS rows and records bounce-email status updates through stored procedures. GetSQS
 * runs GETSQS and converts its first table into a list, and any exception is logged and then
 * rethrown. BounceEmailStatusUpdate sends the whole bounce DataTable to dbo.BounceUpdate as one
 * table-valued parameter and returns the helper's result. When the table is null or empty it
 * returns false and never touches the database.
 */
using System;

namespace PMSBL.Manager
{
    public class SQSManager
    {
        public SQSManager()
        { }

        public System.Collections.Generic.List<Entity.SQS> GetSQS()
        {
            // Stays null when the first table has no rows, so callers must tell "no rows" apart
            // from a list.
            System.Collections.Generic.List<Entity.SQS> clsQSquePool = null;
            try
            {
                PMSDAL.SqlHelper objSqlHelper = new PMSDAL.SqlHelper();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GETSQS");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                System.Data.DataSet dstQuque = objSqlHelper.GetDataSet(cmd);
                if (dstQuque.Tables[0] != null && dstQuque.Tables[0].Rows.Count > 0)
                {
                    clsQSquePool = (dstQuque.Tables[0]).ConvertToList<Entity.SQS>();
                }
            }
            catch (System.Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
                // A bare throw; rethrows the same exception with its original stack trace once it
                // has been logged.
                throw;
            }
            return clsQSquePool;
        }

        public bool BounceEmailStatusUpdate(System.Data.DataTable BounceMessageTable)
        {
            bool result = false;

            // This method has no try/catch, so exceptions from the helper reach the caller without
            // being logged.
            if (BounceMessageTable != null && BounceMessageTable.Rows.Count > 0)
            {
                result = false;
                PMSDAL.SqlHelper objSqlHelper = new PMSDAL.SqlHelper();
                System.Data.SqlClient.SqlCommand cmdInsert = new System.Data.SqlClient.SqlCommand("dbo.BounceUpdate");
                cmdInsert.CommandType = System.Data.CommandType.StoredProcedure;
                // A DataTable given as a SqlParameter value is sent as a structured (table-valued)
                // parameter, so every row goes in one call.
                cmdInsert.Parameters.Add(new System.Data.SqlClient.SqlParameter("@MessageIdTable", BounceMessageTable));
                result = objSqlHelper.ExecuteQuery(cmdInsert);
            }
            return result;
        }
    }
}
