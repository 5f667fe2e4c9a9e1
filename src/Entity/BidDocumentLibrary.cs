using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Document library link attached to a bid.
    /// </summary>
    [Serializable]
    public class BidDocumentLibrary : BaseEntity
    {
        public int DocumentsLinkID { get; set; }
    }
}
