using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Quota of one answer as a fraction (25% is 0.25), keyed by answer text.
    /// </summary>
    [Serializable]
    public class QuestionQuota
    {
        public string AnswerText { get; set; }
        public decimal Percentage { get; set; }
    }
}
