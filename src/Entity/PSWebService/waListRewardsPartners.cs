/*
 * Holds reward partner entries and a WSBaseEntity-derived wrapper that lists them.
 */
using System.Collections.Generic;

namespace PMSBL.Entity.PSWebService
{
    public class RewardsPartners
    {
        public int Id { get; set; }
        public string PartnerName { get; set; }
        public string Description { get; set; }
        public string ImageURL { get; set; }
    }
    public class waListRewardsPartners:WSBaseEntity
    {
        /// <summary>
        /// A public field rather than a property, and null until assigned.
        /// </summary>
        public List<RewardsPartners> lstRewardpartners;
    }
}
