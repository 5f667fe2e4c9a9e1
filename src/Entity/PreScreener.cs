/*
 * Holds a pre-screener's identity, project and market, clone details, test and live links, XML
 * definition, and created and modified audit fields.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class PreScreener : BaseEntity
    {
        public int PreScreenerID { get; set; }
        public string PreScreenerName { get; set; }
        public string PreScreenerCloneName { get; set; }
        public int ProjectID { get; set; }
        /// <summary>
        /// IsCloned and IsActive are nullable, so they can be left unset. ClonedPreScreenerID is a
        /// plain int reading 0 when unset, and nothing ties it to IsCloned.
        /// </summary>
        public bool? IsCloned { get; set; }
        public int ClonedPreScreenerID { get; set; }
        public bool? IsActive { get; set; }
        public string PreScreenerTestLink { get; set; }
        public string PreScreenerLiveLink { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string PrescreenerXML { get; set; }
        public int MarketID { get; set; }
        public string PreScreenerIdName { get; set; }
    }
}
