-- Procedures of PanelistTPSAPPDeviceManager: the apps' push notification ids.
DELIMITER $$

-- The app devices of the listed panelists (PanelistID: ids separated by commas) that have a notification id.
DROP PROCEDURE IF EXISTS PanelistNotificationIDGet $$
CREATE PROCEDURE PanelistNotificationIDGet(IN PanelistID TEXT)
BEGIN
    SELECT d.ID, d.PanelistId, d.AppDeviceTypeID, d.AppDeviceID, d.NotificationID, d.IsActive, d.CreatedBy, d.CreatedDate,
        d.ModifiedBy, d.ModifiedDate
    FROM PanelistTPSAppDeviceIds d
    WHERE FIND_IN_SET(d.PanelistId, REPLACE(PanelistID, ' ', '')) > 0 AND d.IsActive = 1 AND IFNULL(d.NotificationID, '') <> ''
    ORDER BY d.PanelistId, d.AppDeviceTypeID;
END $$

DELIMITER ;
