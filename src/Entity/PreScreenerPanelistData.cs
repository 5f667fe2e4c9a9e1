using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// One answer of a panelist to a pre-screener question.
    /// </summary>
    [Serializable]
    public class PreScreenerPanelistData : BaseEntity
    {
        public int PreScreenerId { get; set; }
        public string PanelistUniqueId { get; set; }
        public int PanelistId { get; set; }
        public int ProjectId { get; set; }
        public int QuestionId { get; set; }
        public string Answer { get; set; }
    }
}
