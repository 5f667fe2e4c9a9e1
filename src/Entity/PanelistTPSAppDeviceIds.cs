/*
 * Links a panelist to an app device type, a device id and a notification id.
 */
using PMSBL.Entity;

namespace PMSBL.Entity
{
    public class PanelistTPSAppDeviceIds : BaseEntity
    {
        public int PanelistId { get; set; }
        public int AppDeviceTypeID { get; set; }
        public string AppDeviceID { get; set; }
        public string NotificationID { get; set; }
    }
}
