using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Content page of the panel site (no members are used by the code yet).
    /// </summary>
    [Serializable]
    public class StaticPages : BaseEntity
    {
    }
}
