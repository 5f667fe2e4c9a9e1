using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A sweepstakes draw. A recurring draw (DrawFrequencyId) is followed, once drawn, by a new draw
    /// whose ParentDrawId is the first draw of the series.
    /// </summary>
    [Serializable]
    public class SweepStakes : BaseEntity
    {
        public int DrawID { get; set; }
        public string DrawName { get; set; }
        public DateTime? DrawDate { get; set; }
        public int DrawFrequencyId { get; set; }
        public int Threshold { get; set; }
        public int Prizes { get; set; }
        public string DrawImage { get; set; }
        public int ParentDrawId { get; set; }
        public string DrawType { get; set; }
        public string DrawFrequency { get; set; }
        public string DrawStatusName { get; set; }
        public int MarketId { get; set; }
        public string MarketName { get; set; }
    }
}
