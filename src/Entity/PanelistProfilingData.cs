using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// One profile answer of a panelist to a profiling question.
    /// </summary>
    [Serializable]
    public class PanelistProfilingData : BaseEntity
    {
        public int PanelistId { get; set; }
        public short QuestionId { get; set; }
        public string Answer { get; set; }
        public string Comments { get; set; }
    }
}
