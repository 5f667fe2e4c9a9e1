/*
 * Carries one panelist's profile answers as plain strings, plus a status flag and message
 * describing the result, and is marked serializable for the runtime's serializers.
 */
using System;

namespace PMSBL.Entity.IMIWebservice
{
    [Serializable()]
    public class PanelistCheckListforIMI
    {
        /// <summary>
        /// Status starts true, so a new instance reports success until something sets it otherwise.
        /// </summary>
        private bool _Status = true;
        public bool Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        /// <summary>
        /// Message starts as an empty string rather than null, so callers can read it without a
        /// null check.
        /// </summary>
        private string _Message = string.Empty;
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        /// <summary>
        /// Date of birth is held as text; this class enforces no format.
        /// </summary>
        public string DateOFBirth { get; set; }
        public string City { get; set; }
        public string EmploymentStatus { get; set; }
        public string Industry { get; set; }
        public string MaritalStatus { get; set; }
        public string PersonalIncome { get; set; }
        public string HouseholdIncome { get; set; }
        public string ElectronicProducts { get; set; }
        public string PaymentPlanforMobile { get; set; }
        /// <summary>
        /// The five SEC fields are separate strings, kept under their own names as they stand.
        /// </summary>
        public string SECIN { get; set; }
        public string SECBR { get; set; }
        public string SECAR { get; set; }
        public string SECTR { get; set; }
        public string SECMX { get; set; }
        public string Education { get; set; }
        public string PaymentPlanforPersonalMobile { get; set; }
        public string PaymentPlanforBusinessMobile { get; set; }
        public string Country { get; set; }
    }
}
