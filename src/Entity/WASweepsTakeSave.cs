/*
 * Carries a web-API reply to a sweepstakes ticket purchase: a success flag and message, then the
 * ticket, panelist and draw details.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Web-API answer to a sweepstakes ticket purchase.
    /// </summary>
    [Serializable]
    public class WASweepsTakeSave : BaseEntity
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public string Tickets { get; set; }
        public int TicketValue { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// A language id held as a number, not as a culture name.
        /// </summary>
        public int LanguagePreference { get; set; }
        public string Email { get; set; }
        public int DrawId { get; set; }
        public string DrawName { get; set; }
    }
}
