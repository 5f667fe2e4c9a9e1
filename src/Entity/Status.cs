using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Status.
    /// </summary>
    [Serializable]
    public class Status : BaseEntity
    {
    }
}
