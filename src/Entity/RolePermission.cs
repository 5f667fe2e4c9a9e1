/*
 * Grants one role view and edit rights on one module; the two flags are stored separately, so edit
 * without view can be recorded.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Permission of a role.
    /// </summary>
    [Serializable]
    public class RolePermission : BaseEntity
    {
        public int RoleId { get; set; }
        public int ModuleId { get; set; }
        public bool CanView { get; set; }
        public bool CanEdit { get; set; }
    }
}
