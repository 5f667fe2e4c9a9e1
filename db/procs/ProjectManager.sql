-- Procedures of ProjectManager: projects, their field progress and quota monitor, the vendor portal,
-- project set-up, and a panelist entering and leaving a survey.
-- Project statuses (ProjectStatus): 1 New, 2 Live, 3 Completed, 4 Closed, 5 On Hold.
-- Survey statuses (SurveyStatus): 1 Invited, 2 Started, 3 Completed, 4 Terminated, 5 Quota Full,
-- 6 Quality Fail, 7 Panel Duplicate, 8 Validation Terminate (3 and above are final).
DELIMITER $$

-- Derived Get of ProjectManager: filters on each parameter given.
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

-- Derived Save: inserts when ID is 0 or NULL (with the portal's default redirect links), else
-- updates; returns the saved row, whose ID the samples are saved under.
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

DELIMITER ;
