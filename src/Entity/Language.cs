/*
 * Serializable holder of a language's name and culture string.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Language.
    /// </summary>
    [Serializable]
    public class Language : BaseEntity
    {
        public string LanguageName { get; set; }
        /// <summary>
        /// It is stored as text and never checked.
        /// </summary>
        public string LanguageCulture { get; set; }
    }
}
