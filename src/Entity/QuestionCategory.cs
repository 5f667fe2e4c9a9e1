using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A question category look-up row (e.g. "Internal Fields", "Hybrid").
    /// </summary>
    [Serializable]
    public class QuestionCategory : BaseEntity
    {
        public string CategoryName { get; set; }
    }
}
