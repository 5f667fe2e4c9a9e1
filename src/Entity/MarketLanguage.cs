using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Language available in a market.
    /// </summary>
    [Serializable]
    public class MarketLanguage : BaseEntity
    {
    }
}
