using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Group of application modules.
    /// </summary>
    [Serializable]
    public class ModuleGroup : BaseEntity
    {
        public string GroupName { get; set; }
    }
}
