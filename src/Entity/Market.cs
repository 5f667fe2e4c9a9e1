/*
 * Market record with a nested Country object and whole-number point thresholds; the Country
 * reference is null until assigned.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Market (panel country site) with its country and redemption settings.
    /// </summary>
    [Serializable]
    public class Market : BaseEntity
    {
        public Country Country { get; set; }
        public string MarketName { get; set; }
        public string HelpDeskEmailId { get; set; }
        public int IncentiveThreshold { get; set; }
        public decimal ConversionRate { get; set; }
        public int JoiningPoints { get; set; }
        /// <summary>
        /// Three separate thresholds, each an int with no ordering enforced between them.
        /// </summary>
        public int IncentiveThreshold2 { get; set; }
        public int IncentiveThreshold3 { get; set; }
        public bool IsOfflineIncentivesOn { get; set; }
    }
}
