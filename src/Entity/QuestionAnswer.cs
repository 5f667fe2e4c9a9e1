using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A question and one of its answers, as the quota drawing combines them.
    /// </summary>
    [Serializable]
    public class QuestionAnswer<TQuestion, TAnswer>
    {
        public QuestionAnswer(TQuestion questionId, TAnswer answerText)
        {
            QuestionId = questionId;
            AnswerText = answerText;
        }

        public TQuestion QuestionId { get; set; }

        public TAnswer AnswerText { get; set; }
    }
}
