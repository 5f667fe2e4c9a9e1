using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Language available in a market.
    /// </summary>
    [Serializable]
    public class MarketLanguage : BaseEntity
    {
        public int MarketId { get; set; }
        public int LanguageId { get; set; }
    }
}
