using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Send-out of a profiling (PE) campaign email (no members are used by the code yet).
    /// </summary>
    [Serializable]
    public class SendOutPECampaign : BaseEntity
    {
    }
}
