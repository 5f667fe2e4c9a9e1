-- Procedures of SettingsManager and System.Common.GetSettingValue.
DELIMITER $$

DROP PROCEDURE IF EXISTS SettingsGet $$
CREATE PROCEDURE SettingsGet(IN ID INT, IN `Key` VARCHAR(100))
BEGIN
    SELECT s.ID, s.`Key`, s.`Value`, s.IsActive, s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM Settings s
    WHERE (ID IS NULL OR s.ID = ID) AND (`Key` IS NULL OR s.`Key` = `Key`)
    ORDER BY s.ID;
END $$

DROP PROCEDURE IF EXISTS SettingsSave $$
CREATE PROCEDURE SettingsSave(IN ID INT, IN `Key` VARCHAR(100), IN `Value` TEXT, IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Settings (`Key`, `Value`, IsActive, CreatedBy, CreatedDate)
        VALUES (`Key`, `Value`, IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Settings s
        SET s.`Key` = `Key`, s.`Value` = `Value`, s.IsActive = IFNULL(IsActive, s.IsActive),
            s.ModifiedBy = IFNULL(ModifiedBy, 0), s.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE s.ID = ID;
    END IF;
    CALL SettingsGet(savedId, NULL);
END $$

DROP PROCEDURE IF EXISTS SettingsDelete $$
CREATE PROCEDURE SettingsDelete(IN ID INT)
BEGIN
    DELETE s FROM Settings s WHERE s.ID = ID;
END $$

-- Keys: a comma-separated list; the rows come back in the order the keys are listed.
DROP PROCEDURE IF EXISTS SettingsMultipleValueGet $$
CREATE PROCEDURE SettingsMultipleValueGet(IN `Keys` TEXT)
BEGIN
    SELECT s.ID, s.`Key`, s.`Value`, s.IsActive
    FROM Settings s
    WHERE FIND_IN_SET(s.`Key`, REPLACE(`Keys`, ' ', '')) > 0
    ORDER BY FIND_IN_SET(s.`Key`, REPLACE(`Keys`, ' ', ''));
END $$

-- The latest message that the named logger wrote to the error log.
DROP PROCEDURE IF EXISTS ErrorlogGet $$
CREATE PROCEDURE ErrorlogGet(IN logger VARCHAR(200))
BEGIN
    SELECT e.Message FROM ErrorLog e WHERE e.Logger = logger ORDER BY e.ID DESC LIMIT 1;
END $$

DROP PROCEDURE IF EXISTS InsertProjectlog $$
CREATE PROCEDURE InsertProjectlog(IN Log TEXT)
BEGIN
    INSERT INTO ProjectLog (Log) VALUES (Log);
END $$

DELIMITER ;
