using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Message read from the SQS pool.
    /// </summary>
    [Serializable]
    public class SQS : BaseEntity
    {
        public string QueueName { get; set; }
        public string QueueUrl { get; set; }
    }
}
