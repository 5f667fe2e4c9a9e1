/*
 * Holds an FAQ category name for one language id.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class FAQCategory : PMSBL.Entity.BaseEntity
    {
        public string Category { get; set; }
        public short LanguageId { get; set; }
    }
}
