using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// The pre-screener and survey sample found for a panelist's unique id.
    /// </summary>
    [Serializable]
    public class PreScreenerPanelistSurveySample : BaseEntity
    {
        public bool IsExternalSample { get; set; }
        public string SurveyURL { get; set; }
        public string PanelistUniqueId { get; set; }
    }
}
