using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Static content of the panel site (no members are used by the code yet).
    /// </summary>
    [Serializable]
    public class PSStaticContent : BaseEntity
    {
    }
}
