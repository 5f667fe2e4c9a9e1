/*
 * Loads the complexity options from dbo.spbindComplexityDropdown and maps them to Complexity
 * entities with the base class's ConvertToEntityList.
 */
using System.Collections.Generic;
using PMSBL.Entity;
using System.Data;
using System.Data.SqlClient;
using PMSDAL;

namespace PMSBL.Manager
{
    public class ComplexityManager : BaseParentChildEntity<Complexity>
    {
        public List<Complexity> LoadComplexitydropdown()
        {
            Complexity complexity = new Complexity();
            List<Complexity> lst = new List<Complexity>();

            DataTable dt = new DataTable();
            SqlCommand cmd = new SqlCommand();
            SqlHelper obj = new SqlHelper();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "dbo.spbindComplexityDropdown";
            dt = obj.GetDataTable(cmd);

            // A null table or one with no rows gives an empty list; exceptions are not caught and
            // reach the caller.
            if (dt != null && dt.Rows.Count > 0)
            {
                lst = ConvertToEntityList<Complexity>(dt);
            }
            return lst;
        }
    }
}
