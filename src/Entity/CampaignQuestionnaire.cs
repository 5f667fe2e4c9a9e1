using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// One question of a campaign's questionnaire, in its place.
    /// </summary>
    [Serializable]
    public class CampaignQuestionnaire : BaseEntity
    {
        public int QuestionId { get; set; }
        public int DisplayOrder { get; set; }
    }
}
