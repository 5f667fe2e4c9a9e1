using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    #region class QuestionTranslation
    [Serializable]
    public class QuestionTranslation : BaseEntity
    {
        /// <summary>
        /// Text fields start as empty strings, so readers of a new instance get "" rather than null
        /// until a value is set.
        /// </summary>
        private string _questionText = string.Empty;
        private string _instructions = string.Empty;
        private short _questionId = 0;
        private byte _languageId = 0;
        private string _languageName = string.Empty;

        public short QuestionId
        {
            get { return _questionId; }
            set { _questionId = value; }
        }
        public String QuestionText
        {
            get { return _questionText; }
            set { _questionText = value; }
        }
        public String Instructions
        {
            get { return _instructions; }
            set { _instructions = value; }
        }
        public byte LanguageId
        {
            get { return _languageId; }
            set { _languageId = value; }
        }
        public string LanguageName
        {
            get { return _languageName; }
            set { _languageName = value; }
        }
        /// <summary>
        /// Created empty per instance, so callers can add choices without a null check; a setter
        /// can still replace it with null.
        /// </summary>
        private List<AnswerChoiceTranslation> _answerChoiceTranslation = new List<AnswerChoiceTranslation>();
        public List<AnswerChoiceTranslation> AnswerChoiceTranslation
        {
            get { return _answerChoiceTranslation; }
            set { _answerChoiceTranslation = value; }
        }
        /// <summary>
        /// Unlike AnswerChoiceTranslation, this list is not initialised and stays null until
        /// assigned.
        /// </summary>
        public List<QuestionTranslation> SubQuestionTranslation
        {

            get;
            set;

        }

        /// <summary>
        /// Gets or sets the question text in the English language
        /// </summary>
        public string QuestionTextEnglish
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text before the answer.
        /// </summary>
        /// <value>The text before the answer.</value>
        public String TextBeforeAnswer
        {
            get;
            set;

        }

        /// <summary>
        /// Gets or sets the text after the answer.
        /// </summary>
        /// <value>The text after the answer.</value>
        public String TextAfterAnswer
        {
            get;
            set;

        }
    }
    #endregion
}
