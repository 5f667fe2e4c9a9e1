using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A named quota monitor of a project.
    /// </summary>
    [Serializable]
    public class ProjectQuotaMonitor : BaseEntity
    {
        public string Name { get; set; }
    }
}
