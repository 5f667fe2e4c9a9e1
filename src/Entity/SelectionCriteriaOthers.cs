using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Selection criteria of a sample or project other than the quota distribution.
    /// </summary>
    [Serializable]
    public class SelectionCriteriaOthers : BaseEntity
    {
        public int SampleId { get; set; }
        public int ProjectId { get; set; }
        public int CriteriaType { get; set; }
        public string CombinedFinalExpression { get; set; }
    }
}
