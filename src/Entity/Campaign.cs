/*
 * Carries one campaign's settings and its questionnaire as plain properties; several ids travel
 * with a display name beside them (MarketId and MarketName, VendorId and VendorName,
 * CampaignTypeId and CampaignType), and nothing keeps each pair in step.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// A recruitment campaign with its questionnaire.
    /// </summary>
    [Serializable]
    public class Campaign : BaseEntity
    {
        public string CampaignName { get; set; }
        public string CampaignDescription { get; set; }
        public int MarketId { get; set; }
        public string MarketName { get; set; }
        public int VendorId { get; set; }
        public string VendorName { get; set; }
        /// <summary>
        /// A byte, limited to 0 through 255.
        /// </summary>
        public byte CampaignTypeId { get; set; }
        public string CampaignType { get; set; }
        /// <summary>
        /// LeadsRequired and Loi are shorts, so each holds at most 32767.
        /// </summary>
        public short LeadsRequired { get; set; }
        public decimal Cpa { get; set; }
        public short Loi { get; set; }
        /// <summary>
        /// Nullable, so an unset start or end date stays null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? CampaignStartDate { get; set; }
        public DateTime? CampaignEndDate { get; set; }
        public string RecruitmentType { get; set; }
        public bool QualityFollowUp { get; set; }
        public bool PreScreener { get; set; }
        public string PreScreenerUrl { get; set; }
        public string SurveyLinkUrl { get; set; }
        public string ClientLink { get; set; }
        public string CampaignUrl { get; set; }
        public string Status { get; set; }
        public string PixelCode { get; set; }
        public int Points { get; set; }
        public string CampaignXML { get; set; }
        public string Creator { get; set; }
        public int CampaignThemeId { get; set; }
        public decimal BudgetUtilisationInPercent { get; set; }
        public string UtmSource { get; set; }
        public string UtmMedium { get; set; }
        /// <summary>
        /// Null until assigned; each element keeps its own DisplayOrder, so list order alone need
        /// not be the question order.
        /// </summary>
        public List<CampaignQuestionnaire> CampaignQuestionnaire { get; set; }
    }
}
