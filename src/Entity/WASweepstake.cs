using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Web-API answer with the sweepstakes draw open to a panelist and the points available.
    /// </summary>
    [Serializable]
    public class WASweepstake : BaseEntity
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public int DrawMarketGroupID { get; set; }
        public string DrawName { get; set; }
        public int TicketValue { get; set; }
        public int AvailablePoints { get; set; }
    }
}
