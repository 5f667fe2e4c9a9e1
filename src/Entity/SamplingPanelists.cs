using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A panelist in the sampling pool with its response rate and bucket; IsBucketIncluded is
    /// 0 or 1, and 2 when the bucket gives no value.
    /// </summary>
    [Serializable]
    public class SamplingPanelists
    {
        public int PanelistId { get; set; }
        public decimal ResponseRate { get; set; }
        public int BucketId { get; set; }
        public int BucketPriority { get; set; }
        public int IsBucketIncluded { get; set; }
    }
}
