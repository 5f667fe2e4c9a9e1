using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Row of the survey panel summary report: one project's panelists, invites and survey outcomes.
    /// </summary>
    [Serializable]
    public class SurveyPanelSummary : BaseEntity
    {
        public int MarketId { get; set; }
        public string Market { get; set; }
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
        public int PanelistCount { get; set; }
        public int TotalInvites { get; set; }
        public int SNC { get; set; }
        public int C { get; set; }
        public int T { get; set; }
    }
}
