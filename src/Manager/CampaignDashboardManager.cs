/*
 * Loads one campaign's dashboard figures from the CampaignDashboardGet procedure and maps them
 * onto a new CampaignDashboard. Parameters go to SqlHelper.GetDataTable as name/string pairs, so
 * the campaign id and the optional date bounds are turned into text first. Only the first returned
 * row is read. A DBNull column falls back to zero, an empty string or DateTime.MinValue. Errors
 * are logged and then rethrown to the caller.
 */
using PMSDAL;
using System;
using System.Collections.Generic;
using System.Globalization;
using PMSBL.Entity;

namespace PMSBL.Manager
{
    public class CampaignDashboardManager
    {
        /// <summary>
        /// Never returns null. If the table is null or has no rows, the result is a
        /// CampaignDashboard with all default property values.
        /// </summary>
        public CampaignDashboard Get(Int32 CampaignId, DateTime? startDate, DateTime? EndDate)
        {
            try
            {
                var cmpDashboard = new CampaignDashboard();

                // The campaign id is always sent, while each date bound is added only when it has
                // a value. An omitted bound is simply absent from the parameter list.
                var parameters =
                    new List<KeyValuePair<string, string>>
                        {new KeyValuePair<string, string>("@CampaignId", CampaignId.ToString())};

                if (startDate != null)
                    parameters.Add(new KeyValuePair<string, string>("@StartDate", startDate.Value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)));

                if (EndDate != null)
                    parameters.Add(new KeyValuePair<string, string>("@EndDate", EndDate.Value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)));

                var dt = new SqlHelper().GetDataTable("CampaignDashboardGet", parameters);

                // The null check guards against the helper returning no table. Without it, reading
                // Rows would throw a NullReferenceException into the catch.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Any rows after the first are ignored.
                    var row = dt.Rows[0];
                    cmpDashboard.CampaignId = row.IsNull("CampaignId") ? (0) : Convert.ToInt32(row["CampaignId"]);
                    cmpDashboard.CampaignName = row.IsNull("CampaignName") ? string.Empty : row["CampaignName"].ToString();
                    // Convert.ToByte throws OverflowException for values above 255. The Int16
                    // conversions below do the same above 32767, and the catch logs and rethrows
                    // these.
                    cmpDashboard.MarketId = row.IsNull("MarketId") ? Convert.ToByte(0) : Convert.ToByte(row["MarketId"]);
                    cmpDashboard.MarketName = row.IsNull("MarketName") ? string.Empty : row["MarketName"].ToString();
                    cmpDashboard.RecruitmentType = row.IsNull("RecruitmentType") ? string.Empty : row["RecruitmentType"].ToString();
                    cmpDashboard.CampaignTypeId = row.IsNull("CampaignTypeId") ? Convert.ToByte(0) : Convert.ToByte(row["CampaignTypeId"]);
                    cmpDashboard.CampaignType = row.IsNull("CampaignType") ? string.Empty : row["CampaignType"].ToString();
                    cmpDashboard.VendorId = row.IsNull("VendorId") ? Convert.ToInt32(0) : Convert.ToInt32(row["VendorId"]);
                    cmpDashboard.VendorName = row.IsNull("VendorName") ? string.Empty : row["VendorName"].ToString();
                    cmpDashboard.LeadsRequired = row.IsNull("LeadsRequired") ? (short)0 : (cmpDashboard.LeadsRequired = Convert.ToInt16(row["LeadsRequired"]));
                    cmpDashboard.Cpa = row.IsNull("Cpa") ? decimal.Zero : Convert.ToDecimal(row["Cpa"]);
                    cmpDashboard.Loi = row.IsNull("Loi") ? Convert.ToInt16(0) : Convert.ToInt16(row["Loi"]);
                    // Convert.ToDateTime(null) returns DateTime.MinValue, so a missing CreatedDate
                    // cannot be told apart from that value.
                    cmpDashboard.CreatedDate = row.IsNull("CreatedDate") ? Convert.ToDateTime(null) : Convert.ToDateTime(row["CreatedDate"]);
                    cmpDashboard.Status = row.IsNull("Status") ? string.Empty : row["Status"].ToString();
                    // A null count becomes 0, so a database null and a real zero look the same to
                    // callers.
                    cmpDashboard.SOI = row.IsNull("SOI") ? 0 : Convert.ToInt32(row["SOI"]);
                    cmpDashboard.DOI = row.IsNull("DOI") ? 0 : Convert.ToInt32(row["DOI"]);
                    cmpDashboard.TOI = row.IsNull("TOI") ? 0 : Convert.ToInt32(row["TOI"]);
                    cmpDashboard.Screened = row.IsNull("Screened") ? 0 : Convert.ToInt32(row["Screened"]);
                    cmpDashboard.NoOfClicks = row.IsNull("NoOfClicks") ? 0 : Convert.ToInt32(row["NoOfClicks"]);
                    cmpDashboard.UniqueClicks = row.IsNull("UniqueClicks") ? 0 : Convert.ToInt32(row["UniqueClicks"]);
                    cmpDashboard.StartedNotCompleted = row.IsNull("StartedNotCompleted") ? 0 : Convert.ToInt32(row["StartedNotCompleted"]);
                    cmpDashboard.Completed = row.IsNull("Completed") ? 0 : Convert.ToInt32(row["Completed"]);
                    cmpDashboard.Terminated = row.IsNull("Terminated") ? 0 : Convert.ToInt32(row["Terminated"]);
                    cmpDashboard.QoutaFull = row.IsNull("QoutaFull") ? 0 : Convert.ToInt32(row["QoutaFull"]);
                    // Money and ratio columns default to decimal.Zero. Each is converted from
                    // whatever numeric type the procedure returns.
                    cmpDashboard.TotalBudget = row.IsNull("TotalBudget") ? decimal.Zero : Convert.ToDecimal(row["TotalBudget"]);
                    cmpDashboard.BudgetUtilisationInMoney = row.IsNull("BudgetUtilisationInMoney") ? decimal.Zero : Convert.ToDecimal(row["BudgetUtilisationInMoney"]);
                    cmpDashboard.BudgetUtilisationInPercent = row.IsNull("BudgetUtilisationInPercent") ? decimal.Zero : Convert.ToDecimal(row["BudgetUtilisationInPercent"]);
                    cmpDashboard.CTR = row.IsNull("CTR") ? decimal.Zero : Convert.ToDecimal(row["CTR"]);
                    cmpDashboard.SoiDoiDifrencePercentage = row.IsNull("SoiDoiDifrencePercentage") ? decimal.Zero : Convert.ToDecimal(row["SoiDoiDifrencePercentage"]);
                    cmpDashboard.RR = row.IsNull("RR") ? decimal.Zero : Convert.ToDecimal(row["RR"]);
                    cmpDashboard.CR = row.IsNull("CR") ? decimal.Zero : Convert.ToDecimal(row["CR"]);
                    cmpDashboard.EPCA = row.IsNull("EPCA") ? decimal.Zero : Convert.ToDecimal(row["EPCA"]);
                    cmpDashboard.CumulativeRR = row.IsNull("CumulativeRR") ? decimal.Zero : Convert.ToDecimal(row["CumulativeRR"]);
                    cmpDashboard.CumulativeCR = row.IsNull("CumulativeCR") ? decimal.Zero : Convert.ToDecimal(row["CumulativeCR"]);
                    cmpDashboard.CumulativeEPCA = row.IsNull("CumulativeEPCA") ? decimal.Zero : Convert.ToDecimal(row["CumulativeEPCA"]);
                    // ToStringSafe is only reached for non-null values, and a null column gives an
                    // empty string.
                    cmpDashboard.PreScreener = row.IsNull("PreScreener") ? "" : row["PreScreener"].ToStringSafe();
                    cmpDashboard.CampaignDescription = row.IsNull("CampaignDescription") ? "" : row["CampaignDescription"].ToStringSafe();
                    cmpDashboard.UtmSource = row.IsNull("UTMSource") ? "" : row["UTMSource"].ToStringSafe();
                    cmpDashboard.UtmMedium = row.IsNull("UTMMedium") ? "" : row["UTMMedium"].ToStringSafe();
                }
                return cmpDashboard;
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                // throw without an argument keeps the original stack trace after logging.
                throw;
            }
        }
    }
}
