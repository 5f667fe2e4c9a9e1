/*
 * Fetches the roles-and-responsibilities table from a single stored procedure that takes no
 * parameters, and returns it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PMSDAL;

namespace PMSBL.Manager
{
   public class RoleAndResponsibilityManager
    {
       public DataTable GetRolesandResponsibility()
       {
           DataTable dt = new DataTable();

           try
           {
               SqlCommand cmd1 = new SqlCommand("sp_GetRollesanResponsibility");
               cmd1.CommandType = CommandType.StoredProcedure;
               SqlHelper helper = new SqlHelper();
               // The helper's table is returned unchanged, and the catch only rethrows, so any
               // error still reaches the caller.
               dt = helper.GetDataTable(cmd1);


           }
           catch (Exception e)
           {
               throw e;
           }

           return dt;   

       }
    }
}
