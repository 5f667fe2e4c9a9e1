using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// Panelists picked for one quota criterion, and all that were eligible for it.
    /// </summary>
    [Serializable]
    public class PanelistQueryOutput
    {
        public List<int> PanelistQuotaIds { get; set; }
        public List<int> AllPanelistQuotaIds { get; set; }
    }
}
