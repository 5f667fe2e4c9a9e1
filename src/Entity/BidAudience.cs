using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Audience selected for a bid.
    /// </summary>
    [Serializable]
    public class BidAudience : BaseEntity
    {
        public int AudienceID { get; set; }
    }
}
