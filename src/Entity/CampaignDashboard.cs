/*
 * Summary row for one campaign: identifying fields like those of Campaign, whole-number counters,
 * and decimal money and rate figures, held as plain properties; no figure is computed in this
 * class.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Dashboard figures of one campaign: counts, budget and rates.
    /// </summary>
    [Serializable]
    public class CampaignDashboard : BaseEntity
    {
        public int CampaignId { get; set; }
        public string CampaignName { get; set; }
        /// <summary>
        /// A byte here although Campaign.MarketId is an int, so a market id above 255 cannot be
        /// carried in this type.
        /// </summary>
        public byte MarketId { get; set; }
        public string MarketName { get; set; }
        public string RecruitmentType { get; set; }
        public byte CampaignTypeId { get; set; }
        public string CampaignType { get; set; }
        public int VendorId { get; set; }
        public string VendorName { get; set; }
        public short LeadsRequired { get; set; }
        public decimal Cpa { get; set; }
        public short Loi { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Counters are ints that read 0 until set, so a zero cannot be told apart from a missing
        /// value.
        /// </summary>
        public int SOI { get; set; }
        public int DOI { get; set; }
        public int TOI { get; set; }
        public int Screened { get; set; }
        public int NoOfClicks { get; set; }
        public int UniqueClicks { get; set; }
        public int StartedNotCompleted { get; set; }
        public int Completed { get; set; }
        public int Terminated { get; set; }
        public int QoutaFull { get; set; }
        public decimal TotalBudget { get; set; }
        public decimal BudgetUtilisationInMoney { get; set; }
        /// <summary>
        /// Budget use appears both as money and as a percent; this class does not derive one from
        /// the other.
        /// </summary>
        public decimal BudgetUtilisationInPercent { get; set; }
        public decimal CTR { get; set; }
        public decimal SoiDoiDifrencePercentage { get; set; }
        public decimal RR { get; set; }
        public decimal CR { get; set; }
        public decimal EPCA { get; set; }
        public decimal CumulativeRR { get; set; }
        public decimal CumulativeCR { get; set; }
        public decimal CumulativeEPCA { get; set; }
        /// <summary>
        /// A string here, while Campaign.PreScreener is a bool.
        /// </summary>
        public string PreScreener { get; set; }
        public string CampaignDescription { get; set; }
        public string UtmSource { get; set; }
        public string UtmMedium { get; set; }
    }
}
