using System;
using System.Collections.Generic;

namespace PMSBL.Entity
{
    /// <summary>
    /// A panel member, read from the login and profile procedures and saved with its profile answers.
    /// </summary>
    [Serializable]
    public class Panelist : BaseEntity
    {
        public string ErrorMessage { get; set; }
        public string ReasonForUnsubscription { get; set; }
        public List<PanelistProfilingData> PanelistProfilingData { get; set; }
    }
}
