using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A panelist's membership of a bucket; PanelistIdArr gathers all panelists of one bucket.
    /// </summary>
    [Serializable]
    public class PanelistBucket : BaseEntity
    {
        public byte BucketId { get; set; }
        public string BucketName { get; set; }
        public int PanelistId { get; set; }
        public int[] PanelistIdArr { get; set; }
    }
}
