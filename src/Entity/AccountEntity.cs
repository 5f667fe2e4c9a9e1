/*
 * Defines the account data shapes: AccountEntity is a serializable BaseEntity subclass holding an
 * account's numeric references beside their display names, while AccountEntityRequest,
 * AccountEntityResponse and OfficeLocationResponse are plain property bags. The request is flat
 * and all-string. The response keeps one account with a list of its offices and typed audit
 * fields. None of the classes validates or converts values; they only hold what callers assign.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// Only AccountEntity carries this attribute; the request, response and office classes below
    /// are not marked serializable.
    /// </summary>
    [Serializable]
    public class AccountEntity:BaseEntity
    {
        #region Properties

        /// <summary>
        /// Backing fields for the explicit properties below; each int starts at 0, so an ID that
        /// was never assigned reads as 0 rather than null.
        /// </summary>
        private int _AccountEntityID;
        private string _AccountEntityName;
        private int _AccountRegionID;
        private int _AccountManagerID;
        private int _OriginParentID;
        private int _AccountLeadID;
        private int _SalesID;
        private int _ClientCategoryID;
        private int _ClientID;
        private int _isapproved;

        /// <summary>
        /// These name properties are separate auto-properties with no tie to the matching ID
        /// fields, so setting an ID leaves its name unchanged and the caller must fill both.
        /// </summary>
        public string AccountRegionName { get; set; }
        public string AccountManagerName { get; set; }
        public string OriginParentName { get; set; }
        public string AccountLeadName { get; set; }
        public string ClientCategoryName { get; set; }
        public string ClientName { get; set; }
        public string SalesLead { get; set; }

        public int AccountEntityID
        {
            get { return _AccountEntityID; }
            set { _AccountEntityID = value; }
        }

        public string AccountEntityName
        {
            get { return _AccountEntityName; }
            set { _AccountEntityName = value; }
        }

        public int AccountRegionID
        {
            get { return _AccountRegionID; }
            set { _AccountRegionID = value; }
        }

        public int AccountManagerID
        {
            get { return _AccountManagerID; }
            set { _AccountManagerID = value; }
        }

        public int OriginParentID
        {
            get { return _OriginParentID; }
            set { _OriginParentID = value; }
        }

        public int AccountLeadID
        {
            get { return _AccountLeadID; }
            set { _AccountLeadID = value; }
        }

        public int SalesID
        {
            get { return _SalesID; }
            set { _SalesID = value; }
        }
        public int ClientCategoryID
        {
            get { return _ClientCategoryID; }
            set { _ClientCategoryID = value; }
        }
        public int ClientID
        {
            get { return _ClientID; }
            set { _ClientID = value; }
        }
        
        /// <summary>
        /// Kept as an int, not a bool, and passed through exactly as assigned.
        /// </summary>
        public int Isapproved
        {
            get { return _isapproved; }
            set { _isapproved = value; }
        }
        
        #endregion
    }

    /// <summary>
    /// Every field here is a string, CreatedBy and CreatedDate included, so any parsing into
    /// numbers or dates is left to whoever consumes the request. Office details such as City,
    /// EmailId, PhoneNumber and Designation sit flat on the request but are nested per office in
    /// the response.
    /// </summary>
    public class AccountEntityRequest
    {
        public string EmailId { get; set; }
        public string OriginParentName { get; set; }
        public string OfficeLocation { get; set; }
        public string ClientName { get; set; }
        public string AccountManager { get; set; }
        public string ADLead { get; set; }
        public string AccountFocus { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public string SalesOwner { get; set; }
        public string PhoneNumber { get; set; }
        public string Designation { get; set; }
    }

    /// <summary>
    /// Audit fields are nullable, so an unset creator or date stays null and is distinct from 0 or
    /// DateTime.MinValue.
    /// </summary>
    public class AccountEntityResponse
    {
        public int Id { get; set; }
        public string OriginParentName { get; set; }
        public string AccountRegionName { get; set; }
        public string AccountEntityName { get; set; }
        public string Region { get; set; }
        /// <summary>
        /// One entry per office of the account; the list is null until a caller assigns it.
        /// </summary>
        public List<OfficeLocationResponse> OfficeLocation { get; set; }
        public string AccountManager { get; set; }
        public string ADLead { get; set; }
        public string USSalesLead { get; set; }
        public string EuropeSalesLead { get; set; }
        public string IsSalesLead { get; set; }
        public string AccountFocus { get; set; }
        public Nullable<int> CreatedBy { get; set; }
        public Nullable<DateTime> CreatedDate { get; set; }
        public Nullable<int> ModifiedBy { get; set; }
        public Nullable<DateTime> ModifiedDate { get; set; }
    }

    public class OfficeLocationResponse
    {
        public int Id { get; set; }
        public string Location { get; set; }
        public string City { get; set; }
        public string EmailId { get; set; }
        public string ClientName { get; set; }
        public string SalesOwner { get; set; }
        public string PhoneNumber { get; set; }
        public string Designation { get; set; }
    }

}
