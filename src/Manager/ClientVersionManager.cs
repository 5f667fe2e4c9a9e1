/*
 * Runs spBindClientVersionDetails for a unique id, returns the full DataSet, and passes the
 * procedure's @typeofstudy output back through the ref argument.
 */
using System.Data;
using System.Data.SqlClient;
using PMSDAL;
using PMSBL.Entity;


namespace PMSBL.Manager
{
    public class ClientVersionManager : BaseEntity
    {
        public DataSet GetClientData(string UniqueId, ref int typeofstudy)
        {
            DataSet dtResult = new DataSet();

            SqlCommand cmd = new SqlCommand("spBindClientVersionDetails");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@UniqueId", UniqueId);
            SqlParameter parameter = new SqlParameter("@typeofstudy", SqlDbType.Int);
            parameter.Direction = ParameterDirection.Output;
            cmd.Parameters.Add(parameter);


            SqlHelper objSql = new SqlHelper();
            dtResult = objSql.GetDataSet(cmd);

            // The output value is read only after GetDataSet returns. There is no try block, so an
            // exception leaves typeofstudy unchanged and reaches the caller.
            typeofstudy = parameter.Value.ToIntSafe();
            return dtResult;
        }          

    }
}
