using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Bid executive who handles bids.
    /// </summary>
    [Serializable]
    public class BidExecutive : BaseEntity
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
