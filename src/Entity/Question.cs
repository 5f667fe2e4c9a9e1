/*
 * Holds one profiling question's text, type, category and display flags with its answer choices,
 * as a serializable record with no behaviour of its own.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// A profiling question with its answer choices.
    /// </summary>
    [Serializable]
    public class Question : BaseEntity
    {
        public int OldFeatureID { get; set; }
        /// <summary>
        /// A byte, so only category ids 0 to 255 fit; Enumerations compares it with 17.
        /// </summary>
        public byte QuestionCategoryId { get; set; }
        public int QuestionTypeId { get; set; }
        public string QuestionName { get; set; }
        public string QuestionText { get; set; }
        public string Instructions { get; set; }
        public string QuestionCategory { get; set; }
        public string QuestionType { get; set; }
        public bool IsRandom { get; set; }
        /// <summary>
        /// Nullable, so a question can be marked grid, not grid, or neither.
        /// </summary>
        public bool? IsGridType { get; set; }
        public int GroupId { get; set; }
        public bool IsHtmlType { get; set; }
        public string TextBeforeAnswer { get; set; }
        public string TextAfterAnswer { get; set; }
        public List<AnswerChoice> AnswerChoice { get; set; }
    }
}
