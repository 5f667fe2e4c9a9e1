/*
 * Holds one element of a hybrid criteria expression: a question and answer choice by id and by
 * text, with an operator. HybrideQuestionId is a string while QuestionId is an int.
 */
namespace PMSBL.Entity
{
    public class HybrideCriteriaExpressionElements : BaseEntity
    {
        public string HybrideQuestionId { get; set; }
        public int Category { get; set; }
        public int AnswerChoiceId { get; set; }
        public int QuestionId { get; set; }
        public string OperatorText { get; set; }
        public string QuestionText { get; set; }
        public string AnswerText { get; set; }

        /// <summary>
        /// To get the HybrideCriteriaExpression as a combined expression
        /// </summary>
        public string SelectedCriteriaExpression { get; set; }
    }
}
