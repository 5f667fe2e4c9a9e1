/*
 * Holds one FAQ entry's question and answer, keyed by category, market and language ids.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class FAQ : PMSBL.Entity.BaseEntity
    {
        public short FAQCategoryId { get; set; }
        public short MarketId { get; set; }
        public short LanguageId { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }
}
