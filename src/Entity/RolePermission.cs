using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Permission of a role.
    /// </summary>
    [Serializable]
    public class RolePermission : BaseEntity
    {
    }
}
