using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// Points transaction of a panelist, with the voucher and offline-points upload lists.
    /// </summary>
    [Serializable]
    public class PanelistIncentive : BaseEntity
    {
        public int PanelistId { get; set; }
        public int Points { get; set; }
        public DateTime? TransactionDate { get; set; }
        public int? CampaignID { get; set; }
        public int? PSCatalogueId { get; set; }
        public int? ProjectID { get; set; }
        public int? SampleID { get; set; }
        public List<PanelistVoucherCode> PanelistVoucherCode { get; set; }
        public List<PanelistOfflineIncentives> listPanelistOfflineIncentives { get; set; }
    }
}
