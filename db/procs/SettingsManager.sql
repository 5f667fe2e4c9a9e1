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

-- projects: the static and dynamic survey URLs of a project.
DELIMITER $$

-- The project's static survey URL (the client's one link for every panelist).
DROP PROCEDURE IF EXISTS StaticUrlGet $$
CREATE PROCEDURE StaticUrlGet(IN ProjectID INT, IN SampleID INT)
BEGIN
    SELECT p.ClientSurveyURL FROM Project p
    WHERE p.ID = IF(IFNULL(ProjectID, 0) = 0, (SELECT s.ProjectId FROM ProjectSample s WHERE s.ID = SampleID), ProjectID);
END $$

-- mode 'static': the static URL; otherwise the next unused dynamic link of the project, which is
-- handed out (marked used). Columns: the URL, then 'static' or the client's id of the link.
DROP PROCEDURE IF EXISTS StaticorDynamicUrlGet $$
CREATE PROCEDURE StaticorDynamicUrlGet(IN ProjectID INT, IN `mode` VARCHAR(20))
BEGIN
    DECLARE lid INT DEFAULT NULL;
    IF LOWER(IFNULL(`mode`, '')) = 'static' THEN
        SELECT p.ClientSurveyURL AS Url, 'static' AS LinkId FROM Project p WHERE p.ID = ProjectID;
    ELSE
        SELECT l.ID INTO lid FROM ProjectDynamicLink l WHERE l.ProjectId = ProjectID AND l.IsUsed = 0 ORDER BY l.ID LIMIT 1 FOR UPDATE;
        UPDATE ProjectDynamicLink l SET l.IsUsed = 1 WHERE l.ID = lid;
        SELECT l.DynamicLink AS Url, IFNULL(l.IDsLinkByClient, '') AS LinkId FROM ProjectDynamicLink l WHERE l.ID = lid;
    END IF;
END $$

DELIMITER ;
