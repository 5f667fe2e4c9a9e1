using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// One stored criterion of an "others" selection criteria.
    /// </summary>
    [Serializable]
    public class SelectionCriteriaOthersExpressionElements : BaseEntity
    {
        public int QuestionId { get; set; }
        public string QuestionText { get; set; }
        public string OperatorText { get; set; }
        public int AnswerChoiceId { get; set; }
        public string AnswerText { get; set; }
        public int Category { get; set; }
    }
}
