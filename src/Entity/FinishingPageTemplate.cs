using System;
namespace PMSBL.Entity
{
    [Serializable]
    public class FinishingPageTemplate : BaseEntity
    {
        /// <summary>
        /// TemplateContent starts as an empty string.
        /// </summary>
        private string _templateContent = string.Empty;
        /// <summary>
        /// MarketID, LanguageID and TemplateType are plain ints that default to 0. Code that reads
        /// them cannot tell 0 from "not set".
        /// </summary>
        private int _marketID;
        private int _LanguageID;
        private int _templateType;

        /// <summary>
        /// Gets or sets the Template Content
        /// </summary>
        public string TemplateContent
        {
            get { return _templateContent; }
            set { _templateContent = value; }
        }
        /// <summary>
        /// Gets or sets the Template Type
        /// </summary>
        public int TemplateType
        {
            get { return _templateType; }
            set { _templateType = value; }
        }


        /// <summary>
        /// Gets or sets the Market ID
        /// </summary>
        public int MarketID
        {
            get { return _marketID; }
            set { _marketID = value; }
        }
        /// <summary>
        /// Gets or sets the Language ID
        /// </summary>
        public int LanguageID
        {
            get { return _LanguageID; }
            set { _LanguageID = value; }
        }

    }
}
