using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Rate card used to price bids.
    /// </summary>
    [Serializable]
    public class RateCard : BaseEntity
    {
        public string RateCardName { get; set; }
    }
}
