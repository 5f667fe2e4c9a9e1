/*
 * Records one panelist session: its session id, IP, device id and logout message, with start and
 * end times that may each be unset.
 */
using System;

namespace PMSBL.Entity
{
    public class PanelistSession : BaseEntity
    {
        public int PanelistId { get; set; }
        public string PSessionId { get; set; }
        public DateTime? SessionStart { get; set; }
        public DateTime? SessionEnd { get; set; }
        public string IP { get; set; }
        public string DeviceId { get; set; }
        public string LogoutMessage { get; set; }
    }    
}
