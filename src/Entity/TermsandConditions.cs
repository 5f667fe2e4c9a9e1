using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Terms and conditions text that a bid refers to (Bid.TermsandConditionsID).
    /// </summary>
    [Serializable]
    public class TermsandConditions : BaseEntity
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
