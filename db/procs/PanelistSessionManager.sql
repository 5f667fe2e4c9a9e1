-- Procedures of PanelistSessionManager: panelist login sessions and their devices.
DELIMITER $$

DROP PROCEDURE IF EXISTS PanelistSessionGet $$
CREATE PROCEDURE PanelistSessionGet(IN ID INT, IN PanelistId INT, IN PSessionId VARCHAR(200), IN DeviceId VARCHAR(200))
BEGIN
    SELECT s.ID, s.PanelistId, s.PSessionId, s.SessionStart, s.SessionEnd, s.IP, s.DeviceId, s.LogoutMessage, s.IsActive,
        s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM PanelistSession s
    WHERE (ID IS NULL OR s.ID = ID) AND (PanelistId IS NULL OR s.PanelistId = PanelistId)
      AND (PSessionId IS NULL OR s.PSessionId = PSessionId) AND (DeviceId IS NULL OR s.DeviceId = DeviceId)
    ORDER BY s.ID;
END $$

-- The save sends no ID: the panelist's session of the same PSessionId is updated, or a new one is opened.
DROP PROCEDURE IF EXISTS PanelistSessionSave $$
CREATE PROCEDURE PanelistSessionSave(IN PanelistId INT, IN PSessionId VARCHAR(200), IN IP VARCHAR(200), IN DeviceId VARCHAR(200))
BEGIN
    DECLARE savedId INT;
    SELECT MAX(s.ID) INTO savedId FROM PanelistSession s WHERE s.PanelistId = PanelistId AND s.PSessionId <=> PSessionId;
    IF savedId IS NULL THEN
        INSERT INTO PanelistSession (PanelistId, PSessionId, SessionStart, IP, DeviceId, IsActive, CreatedDate)
        VALUES (PanelistId, PSessionId, NOW(), IP, DeviceId, 1, NOW());
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE PanelistSession s SET s.IP = IFNULL(IP, s.IP), s.DeviceId = IFNULL(DeviceId, s.DeviceId), s.ModifiedDate = NOW()
        WHERE s.ID = savedId;
    END IF;
    CALL PanelistSessionGet(savedId, NULL, NULL, NULL);
END $$

-- The device of each listed panelist's latest session that had one (PanelistID: ids separated by commas).
DROP PROCEDURE IF EXISTS PanelistDeviceIDGet $$
CREATE PROCEDURE PanelistDeviceIDGet(IN PanelistID TEXT)
BEGIN
    SELECT s.ID, s.PanelistId, s.PSessionId, s.SessionStart, s.SessionEnd, s.IP, s.DeviceId, s.LogoutMessage, s.IsActive,
        s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM PanelistSession s
    WHERE s.ID IN (SELECT MAX(l.ID) FROM PanelistSession l
                   WHERE FIND_IN_SET(l.PanelistId, REPLACE(PanelistID, ' ', '')) > 0 AND IFNULL(l.DeviceId, '') <> ''
                   GROUP BY l.PanelistId)
    ORDER BY s.PanelistId;
END $$

DELIMITER ;
