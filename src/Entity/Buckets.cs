using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// A panelist bucket; BucketTableList holds the rows that BucketsSave sends.
    /// </summary>
    [Serializable]
    public class Buckets : BaseEntity
    {
        public string BucketName { get; set; }
        public List<BucketTable> BucketTableList { get; set; }
    }
}
