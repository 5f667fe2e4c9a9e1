using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Role and responsibility assigned to a bid.
    /// </summary>
    [Serializable]
    public class RolesandResponsibilities : BaseEntity
    {
        public int RolesAndResponsibilitiesid { get; set; }
        public bool IsBArole { get; set; }
    }
}
