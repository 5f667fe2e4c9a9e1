/*
 * Serializable holder of one vendor cost row with no logic of its own.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Vendor cost of one bid market and audience (a row of the bid vendor cost table type).
    /// </summary>
    [Serializable]
    public class BidvendorCost : BaseEntity
    {
        public int VendorCostID { get; set; }
        public int MarketID { get; set; }
        public int VendorID { get; set; }
        /// <summary>
        /// Counts, CPI, LOI and incidence are strings here while TotalCost and TotalCostVendor are
        /// decimals, so numeric work on the string fields needs parsing first.
        /// </summary>
        public string CompletesRequired { get; set; }
        public string CompletesFeasible { get; set; }
        public int CurrencyID { get; set; }
        public string CPI { get; set; }
        public decimal TotalCost { get; set; }
        public int BidID { get; set; }
        public string LOI { get; set; }
        public string CPI_BA { get; set; }
        public int MethodologyId { get; set; }
        public string Ir { get; set; }
        public int AudienceId { get; set; }
        /// <summary>
        /// An int, so margins hold whole numbers only.
        /// </summary>
        public int Margin { get; set; }
        public decimal TotalCostVendor { get; set; }
        public string VendorCompletesFeasible { get; set; }
        public string AudienceSegment { get; set; }
    }
}
