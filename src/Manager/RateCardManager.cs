/*
 * Wraps three stored procedure calls made through SqlHelper. The first returns the rate cards for
 * a dropdown. The second returns a CPI value that the database derives from a market, an audience,
 * a rate card and the ir, completes and loi figures. The third stores an image string. Each method
 * creates its own command and helper, so the calls share no state and can run in any order.
 */
using PMSBL;
using PMSBL.Entity;
using PMSDAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class RateCardManager : BaseParentChildEntity<PMSBL.Entity.RateCard>
    {
        public List<RateCard> LoadRateCarddropdown()
        {
            // Starts empty so callers get an empty list, never null, when the procedure returns a
            // null table or no rows.
            List<RateCard> entitylist = new List<RateCard>();
            DataTable dt = new DataTable();
            SqlHelper helper = new SqlHelper();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "dbo.spbindratecarddropdown";
            dt = helper.GetDataTable(cmd);

            if (dt != null && dt.Rows.Count > 0)
            {
                entitylist = ConvertToEntityList<RateCard>(dt);
            }
            return entitylist;
        }
        public string GetCpi(string market,int audienceId,string ratecard,int ir,int completes,int loi)
        {
            string CPI;
            try
            {
                SqlCommand cmd = new SqlCommand("GetCPI");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@MarketName", market);
                cmd.Parameters.AddWithValue("@RateCardName", ratecard);
                cmd.Parameters.AddWithValue("@AudienceId", audienceId);
                cmd.Parameters.AddWithValue("@IR", ir);
                cmd.Parameters.AddWithValue("@Completes", completes);
                cmd.Parameters.AddWithValue("@Loi", loi);
                SqlHelper helper = new SqlHelper();
                // The value from ExecuteScalar is returned to the caller as a string, without
                // further conversion.
                CPI = helper.ExecuteScalar(cmd);
            }
            catch (Exception e)
            {

                // A bare throw lets the original exception and its stack trace reach the caller.
                throw;
            }
            return CPI;
        }
        public void insertimage(string img)
        {
            try
            {
                SqlCommand cmd = new SqlCommand("insertimage");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@image", img);
                SqlHelper helper = new SqlHelper();
                helper.ExecuteQuery(cmd);
            }
            catch (Exception e)
            {

                throw e;
            }
            
            
        }

    }
}
