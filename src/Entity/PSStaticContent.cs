using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A named piece of static content of the panel site for a market in one language.
    /// </summary>
    [Serializable]
    public class PSStaticContent : BaseEntity
    {
        public int MarketId { get; set; }
        public int LanguageId { get; set; }
        public string ContentName { get; set; }
        public string Content { get; set; }
    }
}
