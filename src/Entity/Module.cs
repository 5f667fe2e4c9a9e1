using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Application module a role can access.
    /// </summary>
    [Serializable]
    public class Module : BaseEntity
    {
    }
}
