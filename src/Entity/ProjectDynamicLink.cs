using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// A per-panelist survey link of a project; ProjectDynamicTableType carries the rows of a bulk save.
    /// </summary>
    [Serializable]
    public class ProjectDynamicLink : BaseEntity
    {
        public int ProjectId { get; set; }
        public string DynamicLink { get; set; }
        public string IDsLinkByClient { get; set; }
        public bool IsUsed { get; set; }
        public List<ProjectDynamicLink> ProjectDynamicTableType { get; set; }
    }
}
