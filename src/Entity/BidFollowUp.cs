using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Follow-up of a bid; Status holds a BidFollowUpStatus name.
    /// </summary>
    [Serializable]
    public class BidFollowUp : BaseEntity
    {
        public int BidId { get; set; }
        public string Status { get; set; }
        public string Remarks { get; set; }
    }
}
