/*
 * Loads methodology entries from dbo.spBinddropdownlist, which takes no parameters, and turns the
 * returned rows into Methodology entities through the base ConvertToEntityList. A null or empty
 * table gives an empty list. Database errors are not caught here, so they reach the caller.
 */
using System.Collections.Generic;
using PMSDAL;
using System.Data;
using PMSBL.Entity;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class MethodologyManager : BaseParentChildEntity<Methodology>
    {
        public List<Methodology> FillMethodologyfromDB()
        {

            List<Methodology> cltmethodology = new List<Methodology>();
            DataTable dt = new DataTable();
            SqlCommand cmd = new SqlCommand();
            SqlHelper SqlHelper = new SqlHelper();

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "dbo.spBinddropdownlist";
            dt = SqlHelper.GetDataTable(cmd);
            if (dt != null && dt.Rows.Count > 0)
            {
                cltmethodology = ConvertToEntityList<Methodology>(dt);
            }
            return cltmethodology;
        }
    }
}
