/*
 * Describes a question as it is rendered to a panelist: its text, validation limits and answer
 * choices, and for a grid question the Question rows shown under it.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// A question as shown to a panelist, with its display limits and, for a grid, its sub-questions.
    /// </summary>
    [Serializable]
    public class XQuestion : BaseEntity
    {
        public int QuestionTypeId { get; set; }
        public string QuestionText { get; set; }
        public string Instructions { get; set; }
        /// <summary>
        /// The length and range limits are kept as strings, so callers must parse them before
        /// comparing.
        /// </summary>
        public string MaxLength { get; set; }
        public string MinLength { get; set; }
        public string Validation { get; set; }
        public bool Mandatory { get; set; }
        public bool IsNonEditable { get; set; }
        public string MinRange { get; set; }
        public string MaxRange { get; set; }
        /// <summary>
        /// Nullable, so either date bound can be left unset.
        /// </summary>
        public DateTime? MinDt { get; set; }
        public DateTime? MaxDt { get; set; }
        public bool? IsGridType { get; set; }
        /// <summary>
        /// Each sub-question is a Question with its own AnswerChoice list, not an XQuestion.
        /// </summary>
        public List<Question> SubQuestions { get; set; }
        public string GridTypeQuestionView { get; set; }
        public List<AnswerChoice> AnswerChoice { get; set; }
    }
}
