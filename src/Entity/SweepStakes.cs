using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A sweepstakes draw.
    /// </summary>
    [Serializable]
    public class SweepStakes : BaseEntity
    {
        public int DrawID { get; set; }
    }
}
