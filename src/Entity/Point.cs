/*
 * Holds a panelist's points and related campaign details. Points, pixel code, panelist id and the
 * two flags forward to private auto-properties, while the campaign fields are public
 * auto-properties, several of them nullable.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class Point : BaseEntity
    {
        /// <summary>
        /// These private auto-properties act as the backing store for the public properties below;
        /// each one behaves like a field with its own hidden storage.
        /// </summary>
        private int _Points { get; set; }
        private bool _QualityFollowup { get; set; }
        private bool _IsVerified { get; set; }
        private string _pixelCode { get; set; }
        /// <summary>
        /// The panelist id is kept as a string here, whereas other entities in this namespace use
        /// an int for it.
        /// </summary>
        private string _panelistID { get; set; }

        public decimal? BudgetUtilization { get; set; }

        public int? CampaignID { get; set; }

        public string CampaignName { get; set; }

        public int? PanelistLanguage { get; set; }

        public string LanguageCulture { get; set; }

        public int? CampaignStatus { get; set; }

        /// <summary>
        /// AlreadySentMail is a bool?, so null stays distinct from false.
        /// </summary>
        public bool? AlreadySentMail { get; set; }

        public int Points
        {
            get { return _Points; }
            set { _Points = value; }
        }

        public string pixelCode
        {
            get { return _pixelCode; }
            set { _pixelCode = value; }
        }
        public string PanelistID
        {
            get { return _panelistID; }
            set { _panelistID = value; }
        }
        public bool QualityFollowup
        {
            get { return _QualityFollowup; }
            set { _QualityFollowup = value; }
        }
        public bool IsVerified
        {
            get { return _IsVerified; }
            set { _IsVerified = value; }
        }

    }
}
