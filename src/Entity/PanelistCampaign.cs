using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A panelist's registration through a recruitment campaign.
    /// </summary>
    [Serializable]
    public class PanelistCampaign : BaseEntity
    {
    }
}
