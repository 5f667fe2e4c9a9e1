using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A panelist's participation in a project survey, identified by its unique id.
    /// </summary>
    [Serializable]
    public class PanelistSurvey : BaseEntity
    {
        public string UniqueId { get; set; }
        public int PanelistSurveyStatus { get; set; }
        public int ProjectId { get; set; }
    }
}
