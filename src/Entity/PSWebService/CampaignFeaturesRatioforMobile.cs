using System;

namespace PMSBL.Entity.PSWebService
{
    /// <summary>
    /// Profiling campaign of a panelist for the mobile app: its survey link and how much is filled.
    /// </summary>
    [Serializable()]
    public class CampaignFeaturesRatioforMobile
    {
        public int PanelistCampaignId { get; set; }
        public string CampaignURL { get; set; }
        public string PercentageOfComplete { get; set; }
    }
}
