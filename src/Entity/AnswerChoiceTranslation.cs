using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// An answer choice's text in one language; QtId is the question translation it belongs to.
    /// </summary>
    [Serializable]
    public class AnswerChoiceTranslation : BaseEntity
    {
        public int QtId { get; set; }
        public int AnswerChoiceId { get; set; }
        public string AnswerChoiceText { get; set; }
        public byte LanguageId { get; set; }
        public string BeforeAnswerText { get; set; }
    }
}
