/*
 * Holds the data for previewing a pre-screener. It repeats the core PreScreener fields without the
 * clone and id names, and adds market and language names, a language culture, a mode and a project
 * test URL.
 */
using System;


namespace PMSBL.Entity
{
    [Serializable]
    public class PreScreenerPreview : BaseEntity
    {
        public int PreScreenerID { get; set; }
        public string PreScreenerName { get; set; }
        public int ProjectID { get; set; }
        public bool? IsCloned { get; set; }
        public int ClonedPreScreenerID { get; set; }
        public bool? IsActive { get; set; }
        public string PreScreenerTestLink { get; set; }
        public string PreScreenerLiveLink { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string PrescreenerXML { get; set; }
        public int MarketID { get; set; }
        /// <summary>
        /// The market and language are each carried as an id and a name, stored separately with
        /// nothing keeping them in step.
        /// </summary>
        public string MarketName { get; set; }
        public int LanguageId { get; set; }
        public string LanguageName { get; set; }
        public string LanguageCulture { get; set; }
        /// <summary>
        /// Mode is a plain int, and this class assigns no meaning to its values.
        /// </summary>
        public int Mode { get; set; }
        public string ProjectTestURL { get; set; }
    }
}
