using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Application module a role can access.
    /// </summary>
    [Serializable]
    public class Module : BaseEntity
    {
        public string ModuleName { get; set; }
        public int ModuleGroupId { get; set; }
    }
}
