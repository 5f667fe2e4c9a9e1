using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Voucher code uploaded for a catalogue item and given to a panelist.
    /// </summary>
    [Serializable]
    public class PanelistVoucherCode : BaseEntity
    {
        public string Email { get; set; }
        public string MobileNo { get; set; }
        public string VoucherCode { get; set; }
        public string Pin { get; set; }
        public decimal Amount { get; set; }
        public DateTime ExpiryDate { get; set; }
        public int PSCatalogueID { get; set; }
    }
}
