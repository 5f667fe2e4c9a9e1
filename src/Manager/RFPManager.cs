/*
 * Runs three stored procedures through SqlHelper and returns their raw result tables. One looks up
 * details for a single account entity, and the other two return full lists with no parameters.
 * Each method builds its own helper and command, so calls share no state.
 */
using System.Collections.Generic;
using System.Data;
using PMSDAL;
using System.Data.SqlClient;
using PMSBL.Entity;
using System.MyExtensionMethods;

namespace PMSBL.Manager
{
    public class RfpManager : BaseParentChildEntity<PMSBL.Entity.User>
    {

        public DataTable autofillbasedonaccountentity(int accountentityid)
        {
            List<KeyValuePair<string, string>> sqlParams = new List<KeyValuePair<string, string>>();
            // The id goes in as a string key-value pair, because this GetDataTable overload takes
            // its parameters in that form.
            sqlParams.Add(new KeyValuePair<string, string>("@accountentityid", accountentityid.ToStringSafe()));  //to be passed to the stored procedure

            SqlHelper objSqlHelper = new SqlHelper();
            DataTable dt = objSqlHelper.GetDataTable("dbo.SPgetdetails", sqlParams);

            return dt;

        }

        public DataTable FillaccountentityfromDB()
        {
            SqlHelper helper = new SqlHelper();
            // Only the command type and procedure name are set here before GetDataTable receives
            // the command.
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "dbo.SPgetaccountentitydetails";
            DataTable dt = helper.GetDataTable(cmd);
            return dt;

        }
        
        public DataTable FillbidexecutivenamefromDB()
        {
            SqlHelper helper = new SqlHelper();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "dbo.spgetbidexecutivename";
            DataTable dt = helper.GetDataTable(cmd);
            return dt;

        }

    }
}
