/*
 * Wraps a list of campaign feature ratios in a serializable WSBaseEntity-derived response.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity.PSWebService
{
    [Serializable()]
    public class wsListCampaignFeaturesRatio : WSBaseEntity
    {
        public List<CampaignFeaturesRatio> lstCampaignFeaturesRatio { get; set; }
    }
}
