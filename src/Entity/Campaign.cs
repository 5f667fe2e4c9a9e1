using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// A recruitment campaign (no members are used by the code yet).
    /// </summary>
    [Serializable]
    public class Campaign : BaseEntity
    {
    }
}
