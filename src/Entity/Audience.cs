using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Audience (niche) of a bid.
    /// </summary>
    [Serializable]
    public class Audience : BaseEntity
    {
        public string AudienceName { get; set; }
    }
}
