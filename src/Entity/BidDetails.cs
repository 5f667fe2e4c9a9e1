/*
 * Flattened bid header plus six child lists, all plain auto-properties; the lists stay null until
 * a caller assigns them, so code reading them must allow for null.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// A complete HealthSight bid with its child lists, saved in one batch by BidManager.SaveHSRfpDetails.
    /// </summary>
    [Serializable]
    public class BidDetails : BaseEntity
    {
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
        /// <summary>
        /// The new modifier hides the inherited int CreatedBy with a string; code holding the
        /// object as BaseEntity reads and writes the int property, code holding it as BidDetails
        /// the string one, and the two never share a value.
        /// </summary>
        public new string CreatedBy { get; set; }
        public int TermsandConditionsID { get; set; }
        public byte BidStatusID { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// A list here, unlike the single string of Bid.AllowAccessTo, so moving values between the
        /// two types needs an explicit join or split.
        /// </summary>
        public List<string> AllowAccessTo { get; set; }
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
        public int SalesOwner { get; set; }
        public int StudyForm { get; set; }
        public bool TargetList { get; set; }
        public int ProfitMargin { get; set; }
        /// <summary>
        /// Kept beside BidID and the inherited ID; nothing in this class ties the three together.
        /// </summary>
        public string BidUniqueId { get; set; }
        public string EmailId { get; set; }
        public List<BidAudience> BidAudience { get; set; }
        public List<StandardTemplate> StandardTemplate { get; set; }
        public List<BidvendorCost> BidVendorCost { get; set; }
        public List<OtherCosts> OtherCost { get; set; }
        public List<BidDocumentLibrary> BidDocumentLibrary { get; set; }
        public List<RolesandResponsibilities> BidRolesAndResponsibility { get; set; }
    }
}
