using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Email template: name, sender, subject, HTML content and plain-text content.
    /// </summary>
    [Serializable]
    public class EmailTemplate : BaseEntity
    {
        public string TemplateName { get; set; }
        public string Sender { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public string TextContent { get; set; }
        /// <summary>
        /// The category name and the market that the category- and market-wise look-ups filter on.
        /// </summary>
        public string Category { get; set; }
        public int? MarketId { get; set; }
    }
}
