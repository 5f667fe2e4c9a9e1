using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Bid dashboard entry.
    /// </summary>
    [Serializable]
    public class DashBoadEntity : BaseEntity
    {
    }
}
