using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Profiling campaign of a panelist with its progress (no members are used by the code yet).
    /// </summary>
    [Serializable]
    public class CampaignFeaturesRatio : BaseEntity
    {
    }
}
