using System.Data;
using PMSDAL;
using System.Data.SqlClient;
using System.MyExtensionMethods;
using PMSBL.Entity;

namespace PMSBL.Manager
{
    public class RfpReportManager : BaseParentChildEntity<PMSBL.Entity.RfpReport>
    {
        /// <summary>
        /// This field holds the report loaded by the latest call; a month with no rows
        /// leaves it as an empty report.
        /// </summary>
        RfpReport rfpreportobj = new RfpReport();
        /// <summary>
        /// Builds the report for one month. Only the first row of the result is mapped.
        /// </summary>
        public RfpReport getreport(int Year, int Month)
        {
            SqlCommand cmd = new SqlCommand("dbo.spgetbidsforreport");

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@bidyear", Year);
            cmd.Parameters.AddWithValue("@bidmonth", Month);
            SqlHelper helper = new SqlHelper();
            DataTable dt = new DataTable();
            dt = helper.GetDataTable(cmd); 
            rfpreportobj = new RfpReport();


            if (dt != null && dt.Rows.Count > 0)
            {
                rfpreportobj = ConvertToEntity<RfpReport>(dt.Rows[0]);
            }

            return rfpreportobj;
        }
    }
}
