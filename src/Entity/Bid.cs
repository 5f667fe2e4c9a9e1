/*
 * Serializable data holder for a bid header; every member is an auto-property with no logic, so
 * values come out exactly as set, with 0 or false for unset value types and null for unset
 * strings.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Bid (RFP) header: one row of the bid header table type sent by the BidManager save methods.
    /// </summary>
    [Serializable]
    public class Bid : BaseEntity
    {
        /// <summary>
        /// Separate from the inherited ID, so a Bid carries two integer keys that callers fill
        /// independently.
        /// </summary>
        public int BidID { get; set; }
        public int AccountEntityID { get; set; }
        public int BidExecutiveID { get; set; }
        public string OppurtunityName { get; set; }
        public string MethodologyID { get; set; }
        public int TypeOfStudyID { get; set; }
        public string RfpDescription { get; set; }
        public int CurrencyID { get; set; }
        public int CostingTemplateID { get; set; }
        public int RateCardID { get; set; }
        public int TermsandConditionsID { get; set; }
        public string UniqueId { get; set; }
        /// <summary>
        /// A byte, so status ids are limited to 0 through 255.
        /// </summary>
        public byte BidStatusID { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// A single string here, whereas BidDetails holds the same name as a list of strings.
        /// </summary>
        public string AllowAccessTo { get; set; }
        public bool ShowGrandTotal { get; set; }
        public bool ShowCompositeCPI { get; set; }
        public int OfficeLocation { get; set; }
        public string ClientName { get; set; }
        public bool ShowDataCollectionCosts { get; set; }
        public string ClientFileName { get; set; }
        public string OtherActivitiesComments { get; set; }
        public decimal CurrencyConversioRate { get; set; }
        public int RatecardGenpop { get; set; }
        public int RatecardB2B { get; set; }
    }
}
