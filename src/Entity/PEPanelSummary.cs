/*
 * Holds per-market, per-campaign panel figures: ids and names, a panelist count, total invites,
 * and three further integer counters.
 */
using System;
namespace PMSBL.Entity
{
    [Serializable]
    public class PEPanelSummary : PMSBL.Entity.BaseEntity
    {
        public int MarketId { get; set; }
        public string Market { get; set; }
        public int CampaignId { get; set; }
        public string CampaignName { get; set; }
        public int PanelistCount { get; set; }
        public int TotalInvites { get; set; }
        public int SNC { get; set; }
        public int C { get; set; }
        public int T { get; set; }
    }
}
