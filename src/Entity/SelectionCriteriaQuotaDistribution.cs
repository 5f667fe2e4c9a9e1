using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Quota set on one answer of a selection criterion.
    /// </summary>
    [Serializable]
    public class SelectionCriteriaQuotaDistribution : BaseEntity
    {
        public int QuestionID { get; set; }
        public int AnswerChoiceID { get; set; }
        public string AnswerChoiceText { get; set; }
        public decimal Quota { get; set; }
        public int Counts { get; set; }
    }
}
