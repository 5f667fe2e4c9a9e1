using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Client of a market.
    /// </summary>
    [Serializable]
    public class Client : BaseEntity
    {
        public int MarketId { get; set; }
        public string ClientName { get; set; }
    }
}
