/*
 * Plain record of one external vendor sample: the vendor, its completes, quota-full and terminate
 * links, sampling options and the cost per interview.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A project sample supplied by an external vendor, with the vendor's redirect links.
    /// </summary>
    [Serializable]
    public class ExternalSample : BaseEntity
    {
        public int ExternalVendorId { get; set; }
        public string SampleName { get; set; }
        public string ExternalVendorCompletesLink { get; set; }
        public string ExternalVendorQuotaFullLink { get; set; }
        public string ExternalVendorTerminatesLink { get; set; }
        /// <summary>
        /// These two names are lower case, so anything that maps properties by exact,
        /// case-sensitive name must use them as written.
        /// </summary>
        public string clientqualityfail { get; set; }
        public string panelduplicatelink { get; set; }
        public int ResponseNeeded { get; set; }
        public int StatusId { get; set; }
        public int ProjectId { get; set; }
        public bool IsReverseSampling { get; set; }
        public string PartnerUrl { get; set; }
        public int ProjectSampleId { get; set; }
        public bool UniqueidStatic { get; set; }
        public bool IsRedirectToPartner { get; set; }
        /// <summary>
        /// Decimal, so money amounts keep exact base-ten fractions.
        /// </summary>
        public decimal CostPerInterview { get; set; }
    }
}
