using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A panelist's registration through a recruitment campaign.
    /// </summary>
    [Serializable]
    public class PanelistCampaign : BaseEntity
    {
        public int PanelistId { get; set; }
        public int? CampaignId { get; set; }
    }
}
