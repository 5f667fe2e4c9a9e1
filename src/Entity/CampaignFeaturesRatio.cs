using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Profiling campaign of a panelist with its progress: the questions (features) of its
    /// questionnaire and how many the panelist has answered.
    /// </summary>
    [Serializable]
    public class CampaignFeaturesRatio : BaseEntity
    {
        public int CampaignId { get; set; }
        public string CampaignName { get; set; }
        public int PanelistCampaignId { get; set; }
        public string CampaignURL { get; set; }
        public int TotalFeatures { get; set; }
        public int FeaturesFilled { get; set; }
        public int PercentageOfComplete { get; set; }
    }
}
