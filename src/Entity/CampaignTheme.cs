/*
 * Plain holder for one theme with its language and four HTML fragments; no markup is checked or
 * encoded here.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Page theme of a campaign or pre-screener: URL and header/sidebar/footer HTML.
    /// </summary>
    [Serializable]
    public class CampaignTheme : BaseEntity
    {
        /// <summary>
        /// Kept beside the inherited ID; Type and LanguageId are ints with no range enforced by
        /// this class.
        /// </summary>
        public int ThemeId { get; set; }
        public int Type { get; set; }
        public int LanguageId { get; set; }
        public string LanguageName { get; set; }
        public string ThemeURL { get; set; }
        public string ThemeName { get; set; }
        public string ThemeNameWithID { get; set; }
        public bool IsDefault { get; set; }
        public string HeaderHTML { get; set; }
        public string RightbarHTML { get; set; }
        public string LefttbarHTML { get; set; }
        public string FooterHTML { get; set; }
    }
}
