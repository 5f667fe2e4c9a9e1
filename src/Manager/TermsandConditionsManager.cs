/*
 * Loads the terms and conditions records by running dbo.spgettermsandconditions through SqlHelper
 * and mapping the resulting rows to entities with the inherited ConvertToEntityList.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class TermsandConditionsManager : BaseParentChildEntity<TermsandConditions>
    {
        
        
        /// <summary>
        /// Has no try/catch, so database errors reach the caller. A null or empty table returns the
        /// empty list created at the start.
        /// </summary>
        public List<TermsandConditions> LoadTermsandConditions()
        {
            TermsandConditions termsandConditions = new TermsandConditions();
            List<TermsandConditions> objlstTermsandConditions = new List<TermsandConditions>();

            DataTable dt = new DataTable();
            SqlCommand cmd = new SqlCommand();
            SqlHelper sql = new SqlHelper();
            cmd.CommandType = CommandType.StoredProcedure;            
            cmd.CommandText = "dbo.spgettermsandconditions";
            dt = sql.GetDataTable(cmd);

            if (dt != null && dt.Rows.Count > 0)
            {

                objlstTermsandConditions = ConvertToEntityList<TermsandConditions>(dt);

            }

            return objlstTermsandConditions;

        }
        
    }
}
