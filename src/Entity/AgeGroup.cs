using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Age group.
    /// </summary>
    [Serializable]
    public class AgeGroup : BaseEntity
    {
        public string AgeGroupName { get; set; }
    }
}
