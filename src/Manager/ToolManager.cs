/*
 * Fills the tool dropdown by running dbo.spbindToolDropdown and mapping each returned row to a
 * Tool with the inherited ConvertToEntityList.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class ToolManager : BaseParentChildEntity<Tool>
    {
        /// <summary>
        /// Exceptions are not caught here. With no rows or a null table, the empty list created at
        /// the start is returned.
        /// </summary>
        public List<Tool> LoadTooldropdown()
        {
            Tool Tool = new Tool();
            List<Tool> objlstTool = new List<Tool>();

            DataTable dt = new DataTable();
            SqlCommand cmd = new SqlCommand();
            SqlHelper sql = new SqlHelper();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "dbo.spbindToolDropdown";
            dt = sql.GetDataTable(cmd);

            if (dt != null && dt.Rows.Count > 0)
            {

                objlstTool = ConvertToEntityList<Tool>(dt);

            }

            return objlstTool;

        }
    }
}
