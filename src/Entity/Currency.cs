using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Currency.
    /// </summary>
    [Serializable]
    public class Currency : BaseEntity
    {
    }
}
