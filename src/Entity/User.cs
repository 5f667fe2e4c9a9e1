using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Application user.
    /// </summary>
    [Serializable]
    public class User : BaseEntity
    {
        public string RoleName { get; set; }
        public string RoleTemplateCategory { get; set; }
        public string SmTeamMemberName { get; set; }
    }
}
