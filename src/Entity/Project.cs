/*
 * Project header with its samples as plain properties; ProjectSample is null until a caller
 * assigns a list.
 */
using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// A survey project with its samples.
    /// </summary>
    [Serializable]
    public class Project : BaseEntity
    {
        /// <summary>
        /// StepID, StatusID and ProjectGroupID are ints with no range checked.
        /// </summary>
        public int StepID { get; set; }
        public string UsersAllowAccess { get; set; }
        public string ProjectName { get; set; }
        public int MarketId { get; set; }
        public int StatusID { get; set; }
        public int ProjectGroupID { get; set; }
        public List<ProjectSample> ProjectSample { get; set; }
    }
}
