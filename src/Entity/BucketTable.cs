using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// One bucket row as sent in the @BucketTable table-valued parameter.
    /// </summary>
    [Serializable]
    public class BucketTable : BaseEntity
    {
        public string BucketName { get; set; }
        public string Criteria { get; set; }
        public bool IsIncluded { get; set; }
        public short Priority { get; set; }
    }
}
