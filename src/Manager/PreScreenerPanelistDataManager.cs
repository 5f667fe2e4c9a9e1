/*
 * Stores and reads a panelist's answers to pre-screener questions. The save path copies a list of
 * PreScreenerPanelistData into a DataTable and sends it as one table-valued parameter to
 * dbo.PreScreenerPanelistDataSave, then reads an int back from @Result. The read path sets the
 * inherited BaseParentChildEntity options and delegates to its Get. Both paths log exceptions and
 * return 0 or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using PMSBL.Entity;
using PMSBL;
using System.Data;
using System.Data.SqlClient;
using PMSDAL;
using PMSLIB;
namespace PMSBL.Manager
{
    public class PreScreenerPanelistDataManager : BaseParentChildEntity<PreScreenerPanelistData>, IDisposable
    {
        public void Dispose()
        {
        }
        public int PreScreenerPanelistSave(List<PreScreenerPanelistData> lstPrescreenerdata, int preScreenerId, string panelistUniqueId)
        {
            int isDeleted = 0;
            DataTable dtPreScreenerPanelist = new DataTable();
            // Rows.Add below fills columns by position, and SQL Server matches a table-valued
            // parameter's columns to its table type by ordinal. So this column order, the Rows.Add
            // argument order and the server table type must all stay aligned.
            dtPreScreenerPanelist.Columns.Add("ID", typeof(int));
            dtPreScreenerPanelist.Columns.Add("PreScreenerId", typeof(int));
            dtPreScreenerPanelist.Columns.Add("PanelistUniqueId", typeof(string));
            dtPreScreenerPanelist.Columns.Add("PanelistId", typeof(int));
            dtPreScreenerPanelist.Columns.Add("ProjectId", typeof(int));
            dtPreScreenerPanelist.Columns.Add("QuestionId", typeof(int));
            dtPreScreenerPanelist.Columns.Add("Answer", typeof(string));
            dtPreScreenerPanelist.Columns.Add("CreatedBy", typeof(int));
            dtPreScreenerPanelist.Columns.Add("CreatedDate", typeof(DateTime));
            dtPreScreenerPanelist.Columns.Add("ModifiedBy", typeof(int));
            dtPreScreenerPanelist.Columns.Add("ModifiedDate", typeof(DateTime));
            try
            {

                if (lstPrescreenerdata != null)
                {
                    if (lstPrescreenerdata.Count > 0)
                    {
                        foreach (PreScreenerPanelistData prescreenerpanelistdata in lstPrescreenerdata)
                        {
                            dtPreScreenerPanelist.Rows.Add(prescreenerpanelistdata.ID, prescreenerpanelistdata.PreScreenerId, prescreenerpanelistdata.PanelistUniqueId, prescreenerpanelistdata.PanelistId, prescreenerpanelistdata.ProjectId, prescreenerpanelistdata.QuestionId, prescreenerpanelistdata.Answer, prescreenerpanelistdata.CreatedBy, prescreenerpanelistdata.CreatedDate.ToDateTimeSafe(), prescreenerpanelistdata.ModifiedBy, prescreenerpanelistdata.ModifiedDate.ToDateTimeSafe());
                        }
                    }
                    SqlParameter[] param ={  
                                         new SqlParameter("@PreScreenerPanelistData",dtPreScreenerPanelist),
                                         new SqlParameter("@PanelistUniqueId",panelistUniqueId),
                                         new SqlParameter("@PreScreenerId",preScreenerId)
                                 };
                    // Structured makes ADO.NET send the DataTable as a table-valued parameter
                    // rather than a scalar.
                    param[0].SqlDbType = SqlDbType.Structured;

                    SqlParameter result = new SqlParameter("@Result", SqlDbType.Int);
                    result.Direction = ParameterDirection.Output;

                    SqlCommand cmd = new SqlCommand("dbo.PreScreenerPanelistDataSave");
                    // Allows 180 seconds for the procedure instead of the 30-second default.
                    cmd.CommandTimeout= 180;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);
                    cmd.Parameters.Add(result);

                    SqlHelper objSqlHelper = new SqlHelper();
                    objSqlHelper.ExecuteQuery(cmd);

                    isDeleted = cmd.Parameters["@Result"].Value.ToIntSafe();
                }
                return isDeleted;

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                return isDeleted;
            }
        }

        /// <summary>
        /// The three settings are instance state on the base class. They are set on every call
        /// before Get and remain set on the instance afterward. Returns null when an exception is
        /// logged.
        /// </summary>
        public List<PreScreenerPanelistData> PreScreenerPanelistGet(List<KeyValuePair<string, object>> list)
        {
            try
            {
                AppendGetSetAfterProcName = true;
                ExcludedAllOneToManyFieldsForGet = true;
                CustomProcedure = "PreScreenerPanelistDataGet";
                return this.Get(list);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                return null;
            }
        }
    }
}
