/*
 * Carries one month's bid counts for the RFP report as a serializable record keyed by ReportYear
 * and ReportMonth.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Monthly RFP report figures.
    /// </summary>
    [Serializable]
    public class RfpReport : BaseEntity
    {
        public int ReportYear { get; set; }
        public int ReportMonth { get; set; }
        /// <summary>
        /// Nothing here ties TotalBids to the per-status counts below; each count is stored as
        /// given.
        /// </summary>
        public int TotalBids { get; set; }
        public int InProgressBids { get; set; }
        public int SubmittedBids { get; set; }
        public int WonBids { get; set; }
        public int LostBids { get; set; }
        public int HSBids { get; set; }
        public int Revisions { get; set; }
    }
}
