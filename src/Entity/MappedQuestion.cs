using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// The question that another question is mapped to.
    /// </summary>
    [Serializable]
    public class MappedQuestion
    {
        public int QuestionId { get; set; }
        public string QuestionText { get; set; }
    }
}
