-- criteria (borrowed until main has the projects area's ProjectManager procedures): the ones the criteria tests use.
DELIMITER $$

DROP PROCEDURE IF EXISTS ProjectGet $$
CREATE PROCEDURE ProjectGet(IN ID INT, IN ProjectName VARCHAR(250), IN StatusID INT, IN MarketId INT,
    IN ProjectGroupID INT, IN IsActive TINYINT(1), IN CreatedBy INT)
BEGIN
    SELECT p.ID, p.ProjectName, p.StepID, p.StatusID, ps.StatusName, p.MarketId, p.ProjectGroupID,
           IFNULL(p.UsersAllowAccess, '') AS UsersAllowAccess, p.ClientSurveyURL, p.IsActive,
           p.CreatedBy, p.CreatedDate, p.ModifiedBy, p.ModifiedDate
    FROM Project p
    LEFT JOIN ProjectStatus ps ON ps.ID = p.StatusID
    WHERE (ID IS NULL OR p.ID = ID)
      AND (ProjectName IS NULL OR p.ProjectName = ProjectName)
      AND (StatusID IS NULL OR p.StatusID = StatusID)
      AND (MarketId IS NULL OR p.MarketId = MarketId)
      AND (ProjectGroupID IS NULL OR p.ProjectGroupID = ProjectGroupID)
      AND (IsActive IS NULL OR p.IsActive = IsActive)
      AND (CreatedBy IS NULL OR p.CreatedBy = CreatedBy)
    ORDER BY p.ID DESC;
END $$

DROP PROCEDURE IF EXISTS ProjectSave $$
CREATE PROCEDURE ProjectSave(IN ID INT, IN ProjectName VARCHAR(250), IN StepID INT, IN UsersAllowAccess VARCHAR(1000),
    IN MarketId INT, IN StatusID INT, IN ProjectGroupID INT, IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    DECLARE portal TEXT DEFAULT (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'PortalURL');
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Project (ProjectName, StepID, StatusID, MarketId, ProjectGroupID, UsersAllowAccess,
            CompleteLink, TerminateLink, QuotaFullLink, QualityFailLink, IsActive, CreatedBy, CreatedDate)
        VALUES (ProjectName, IFNULL(StepID, 0), IF(IFNULL(StatusID, 0) = 0, 1, StatusID), IFNULL(MarketId, 0),
            IFNULL(ProjectGroupID, 0), UsersAllowAccess,
            CONCAT(IFNULL(portal, ''), 'Complete.aspx?ID=<#uniqueid#>'), CONCAT(IFNULL(portal, ''), 'Terminate.aspx?ID=<#uniqueid#>'),
            CONCAT(IFNULL(portal, ''), 'QuotaFull.aspx?ID=<#uniqueid#>'), CONCAT(IFNULL(portal, ''), 'QualityFail.aspx?ID=<#uniqueid#>'),
            IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Project p
        SET p.ProjectName = IFNULL(ProjectName, p.ProjectName), p.StepID = IFNULL(StepID, p.StepID),
            p.StatusID = IF(IFNULL(StatusID, 0) = 0, p.StatusID, StatusID), p.MarketId = IFNULL(MarketId, p.MarketId),
            p.ProjectGroupID = IFNULL(ProjectGroupID, p.ProjectGroupID), p.UsersAllowAccess = IFNULL(UsersAllowAccess, p.UsersAllowAccess),
            p.IsActive = IFNULL(IsActive, p.IsActive), p.ModifiedBy = IFNULL(ModifiedBy, 0), p.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE p.ID = ID;
    END IF;
    CALL ProjectGet(savedId, NULL, NULL, NULL, NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS StatusUpdateCheck $$
CREATE PROCEDURE StatusUpdateCheck(IN UniqueID VARCHAR(100), IN StatusID INT, IN ProjectNID VARCHAR(20), OUT ok TINYINT(1), OUT msg VARCHAR(100))
BEGIN
    DECLARE cur INT DEFAULT NULL;
    DECLARE pid INT;
    SELECT x.PanelistSurveyStatus, x.ProjectID INTO cur, pid FROM PanelistSurvey x WHERE x.UniqueID = UniqueID;
    SET ok = 0;
    IF cur IS NULL THEN SET msg = 'Unique id not issued';
    ELSEIF IFNULL(CAST(NULLIF(TRIM(ProjectNID), '') AS INT), 0) NOT IN (0, pid) THEN SET msg = 'Unique id of another project';
    ELSEIF cur >= 3 THEN SET msg = 'Survey already ended';
    ELSEIF IFNULL(StatusID, 0) NOT BETWEEN 3 AND 8 THEN SET msg = 'Invalid status';
    ELSE SET ok = 1, msg = 'Valid';
    END IF;
END $$

DROP PROCEDURE IF EXISTS ProjectStatusupdate $$
CREATE PROCEDURE ProjectStatusupdate(IN UniqueID VARCHAR(100), IN StatusID INT, IN ProjectNID VARCHAR(20), OUT IsProjectComplete TINYINT(1))
BEGIN
    DECLARE ok TINYINT(1);
    DECLARE msg VARCHAR(100);
    DECLARE pid INT;
    DECLARE target INT;
    DECLARE completes INT;
    SET IsProjectComplete = 0;
    CALL StatusUpdateCheck(UniqueID, StatusID, ProjectNID, ok, msg);
    IF ok = 1 THEN
        UPDATE PanelistSurvey x SET x.PanelistSurveyStatus = StatusID, x.EndDate = NOW(), x.ModifiedDate = NOW() WHERE x.UniqueID = UniqueID;
        SET msg = 'Updated';
        SELECT x.ProjectID INTO pid FROM PanelistSurvey x WHERE x.UniqueID = UniqueID AND x.IsTest = 0;
        IF StatusID = 3 AND pid IS NOT NULL THEN
            SELECT IFNULL(SUM(s.NumberNeeded), 0) INTO target FROM ProjectSample s WHERE s.ProjectId = pid AND s.IsActive = 1;
            SELECT COUNT(*) INTO completes FROM PanelistSurvey x WHERE x.ProjectID = pid AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3;
            IF target > 0 AND completes >= target AND EXISTS(SELECT 1 FROM Project p WHERE p.ID = pid AND p.StatusID <> 3) THEN
                UPDATE Project p SET p.StatusID = 3, p.ModifiedDate = NOW() WHERE p.ID = pid;
                SET IsProjectComplete = 1;
            END IF;
        END IF;
    END IF;
    SELECT ok AS Result, msg AS Message, UniqueID AS UniqueID, IFNULL(x.PanelistID, 0) AS PanelistID,
           IFNULL(x.PanelistSurveyStatus, 0) AS StatusID, IFNULL(x.SampleID, 0) AS SampleID, IFNULL(p.ProjectName, '') AS ProjectName
    FROM (SELECT 1 AS one) o
    LEFT JOIN PanelistSurvey x ON x.UniqueID = UniqueID
    LEFT JOIN Project p ON p.ID = x.ProjectID;
END $$

DELIMITER ;
