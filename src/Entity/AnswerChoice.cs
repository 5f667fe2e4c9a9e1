using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// One answer choice of a question; QId is the question it belongs to.
    /// </summary>
    [Serializable]
    public class AnswerChoice : BaseEntity
    {
        public int QId { get; set; }
        public short AnswerChoiceSequence { get; set; }
        public string AnswerChoiceText { get; set; }
        public bool IsThisDefaultAnswer { get; set; }
        public bool IsNoneoftheAbove { get; set; }
        public int ParentAnswerChoice { get; set; }
        public bool KeepPosition { get; set; }
        public string BeforeAnswerText { get; set; }
    }
}
