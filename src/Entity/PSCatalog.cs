using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Item of the panel-site rewards catalogue: what it costs in points, in which market.
    /// </summary>
    [Serializable]
    public class PSCatalog : BaseEntity
    {
        public string ItemName { get; set; }
        public string Description { get; set; }
        public string ImageURL { get; set; }
        public int Points { get; set; }
        public int MarketId { get; set; }
        public string MarketName { get; set; }
    }
}
