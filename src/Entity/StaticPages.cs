using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Content page of the panel site, for a market (or a country) in one language. A translation
    /// has the page it translates as its ParentID; a top-level page has ParentID 0.
    /// </summary>
    [Serializable]
    public class StaticPages : BaseEntity
    {
        public int ParentID { get; set; }
        public string PageName { get; set; }
        public string PageContent { get; set; }
        public int LanguageId { get; set; }
        public Market Market { get; set; }
        public Country Country { get; set; }
        public string CreatedByName { get; set; }
        public string LanguageName { get; set; }
        public string Display { get; set; }
        public string LanguageCulture { get; set; }
    }
}
