/*
 * Holds a hybrid question's name, its expression in text and id-text forms, and a nullable
 * question type id.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class HybrideQuestion : BaseEntity
    {
        public string ExpressionText { get; set; }
        public string ExpressionIdText { get; set; }
        public string HybrideQuestionName { get; set; }
        public int? QuestionTypeId { get; set; }
    }
}
