using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Country a market belongs to.
    /// </summary>
    [Serializable]
    public class Country : BaseEntity
    {
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
    }
}
