/*
 * Gathers one panelist's summary for reporting: profile details, id and name pairs for status,
 * language and market, counts of responses, invites and outcomes, point totals, two decimal rates,
 * and two lists of Transactiondetails. All values are plain properties filled by a caller, and
 * nothing is computed here.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    [Serializable]
    public class PanelistSummaryReport : BaseEntity
    {
        public int PanelistID { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public DateTime? DateOfJoining { get; set; }
        /// <summary>
        /// Status, language and market each come as an id and a name stored separately; nothing
        /// keeps the two in step.
        /// </summary>
        public byte StatusId { get; set; }
        public string Status { get; set; }
        public byte LanguagePreferenceId { get; set; }
        public string LanguagePreference { get; set; }
        /// <summary>
        /// MarketId, StatusId and LanguagePreferenceId are bytes, so they can only hold values from
        /// 0 to 255.
        /// </summary>
        public byte MarketId { get; set; }
        public string Market { get; set; }
        public string MobileNo { get; set; }
        public bool IsMobileNumberVerified { get; set; }
        public int NoOfResponse { get; set; }
        public int TotalInvites { get; set; }
        public int PointBalance { get; set; }
        public int PointsEarned { get; set; }
        public int PointsSpent { get; set; }
        public int TotalSNC { get; set; }
        public int TotalCompletes { get; set; }
        public int TotalQF { get; set; }
        public int TotalQFP { get; set; }
        public int TotalQFR { get; set; }
        public int TotalPT { get; set; }
        public int TotalPSNC { get; set; }
        public int TotalTerminates { get; set; }
        /// <summary>
        /// RR and CR are stored as given, not derived from the counts above.
        /// </summary>
        public decimal RR { get; set; }
        public decimal CR { get; set; }
        /// <summary>
        /// Both lists hold the same Transactiondetails type and are not initialized, so they read
        /// null until assigned.
        /// </summary>
        public List<Transactiondetails> RedemptionHistory { get; set; }
        public List<Transactiondetails> EarnedHistory { get; set; }
    }
    /// <summary>
    /// Describes one points transaction, with a date, points, source details and a redemption
    /// status.
    /// </summary>
    [Serializable]
    public class Transactiondetails {
        public int ID { get; set; }
        public DateTime? TransactionDate { get; set; }
        public int Points { get; set; }
        public string RedemptionStatus { get; set; }
        /// <summary>
        /// Marks whether this item is a redemption; nothing checks that it matches the list the
        /// item is placed in.
        /// </summary>
        public bool IsRedemption { get; set; }
        public string RedeemChoices { get; set; }
        public string Source { get; set; }
        public int SourceId { get; set; }
        public string SourceStatus { get; set; }
    }
}
