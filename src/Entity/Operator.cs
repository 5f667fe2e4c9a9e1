/*
 * Describes a comparison operator by id, name, text and description, along with the question type
 * and question it applies to and a visibility flag.
 */
using System;

namespace PMSBL.Entity
{
    [Serializable]
    public class Operator : PMSBL.Entity.BaseEntity
    {
        public int OperatorID { get; set; }

        public string OperatorName { get; set; }

        public string OperatorText { get; set; }

        public string Description { get; set; }

        public int QuestionTypeID { get; set; }
        public string QuestionTypeName { get; set; }
        public int QuestionId { get; set; }
        public bool IsVisible { get; set; }
    }
}
