using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Offline points given to a panelist, uploaded in bulk.
    /// </summary>
    [Serializable]
    public class PanelistOfflineIncentives : BaseEntity
    {
        public int PanelistID { get; set; }
        public int Points { get; set; }
    }
}
