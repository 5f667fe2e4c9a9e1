using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Header and footer style files of a market's panel site.
    /// </summary>
    [Serializable]
    public class PSStyle : BaseEntity
    {
        public int MarketID { get; set; }
        public string HeaderFilePath { get; set; }
        public string FooterFilePath { get; set; }
    }
}
