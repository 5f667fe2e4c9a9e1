/*
 * Reads audience rows through stored procedures and turns them into Audience lists with the
 * inherited ConvertToEntityList, returning an empty list when the table is null or has no rows.
 */
using PMSBL.Entity;
using PMSDAL;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class AudienceManager : BaseParentChildEntity<Audience>
    {
        /// <summary>
        /// Loads the niche drop-down entries from spBindNichedropdownlist, which is called with no
        /// parameters.
        /// </summary>
        public List<Audience> FillddlnichefromDB()
        {
            List<Audience> _audienceentitylist = new List<Audience>();
            DataTable dt = new DataTable();

            SqlCommand cmd = new SqlCommand();
            PMSDAL.SqlHelper objSQLHelper = new PMSDAL.SqlHelper();

            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "dbo.spBindNichedropdownlist";


            dt = objSQLHelper.GetDataTable(cmd);

            if (dt != null && dt.Rows.Count > 0)
            {
                _audienceentitylist = ConvertToEntityList<Audience>(dt);
            }

            return _audienceentitylist;
        }
        public List<Audience> GetAudience(int? aud = null)
        {
            List<Audience> _audienceentitylist = new List<Audience>();
            DataTable dt = new DataTable();

            SqlCommand cmd = new SqlCommand();
            PMSDAL.SqlHelper objSQLHelper = new PMSDAL.SqlHelper();

            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "dbo.GetAudience";
            if(aud != null)
            {
                cmd.Parameters.AddWithValue("@aud1", aud);
            }

            dt = objSQLHelper.GetDataTable(cmd);

            if (dt != null && dt.Rows.Count > 0)
            {
                _audienceentitylist = ConvertToEntityList<Audience>(dt);
            }

            return _audienceentitylist;
        }
    }
}
