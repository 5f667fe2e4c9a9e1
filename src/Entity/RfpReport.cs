using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Monthly RFP report figures.
    /// </summary>
    [Serializable]
    public class RfpReport : BaseEntity
    {
    }
}
