using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Complexity level of a translation or other cost.
    /// </summary>
    [Serializable]
    public class Complexity : BaseEntity
    {
        public string ComplexityName { get; set; }
    }
}
