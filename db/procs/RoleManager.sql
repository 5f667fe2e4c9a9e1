-- Procedures of RoleManager; UserManager calls UserGroupsGet too. A role's modules travel as the
-- comma-separated Role.ModuleIds and are kept in RoleModule.
DELIMITER $$

DROP PROCEDURE IF EXISTS RoleGet $$
CREATE PROCEDURE RoleGet(IN ID INT, IN RoleName VARCHAR(100), IN TemplateCategory VARCHAR(100), IN IsActive TINYINT(1))
BEGIN
    SELECT r.ID, r.RoleName, r.Description, r.Email, r.LandingPage, r.TemplateCategory,
        (SELECT GROUP_CONCAT(rm.ModuleId ORDER BY rm.ModuleId) FROM RoleModule rm WHERE rm.RoleId = r.ID) AS ModuleIds,
        r.IsActive, r.CreatedBy, r.CreatedDate, r.ModifiedBy, r.ModifiedDate
    FROM Role r
    WHERE (ID IS NULL OR r.ID = ID) AND (RoleName IS NULL OR r.RoleName = RoleName)
      AND (TemplateCategory IS NULL OR r.TemplateCategory = TemplateCategory)
      AND r.IsActive = IFNULL(IsActive, 1)
    ORDER BY r.RoleName, r.ID;
END $$

-- Derived Save: the role, then its module links replaced by those of ModuleIds.
DROP PROCEDURE IF EXISTS RoleSave $$
CREATE PROCEDURE RoleSave(IN ID INT, IN RoleName VARCHAR(100), IN Description VARCHAR(500), IN Email VARCHAR(200),
    IN LandingPage VARCHAR(500), IN ModuleIds TEXT, IN TemplateCategory VARCHAR(100), IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Role (RoleName, Description, Email, LandingPage, TemplateCategory, IsActive, CreatedBy, CreatedDate)
        VALUES (RoleName, Description, Email, LandingPage, TemplateCategory, IFNULL(IsActive, 1), IFNULL(CreatedBy, 0),
            IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Role r
        SET r.RoleName = RoleName, r.Description = Description, r.Email = Email, r.LandingPage = LandingPage,
            r.TemplateCategory = TemplateCategory, r.IsActive = IFNULL(IsActive, r.IsActive),
            r.ModifiedBy = IFNULL(ModifiedBy, 0), r.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE r.ID = ID;
    END IF;
    IF ModuleIds IS NOT NULL THEN
        DELETE rm FROM RoleModule rm WHERE rm.RoleId = savedId;
        INSERT INTO RoleModule (RoleId, ModuleId)
        SELECT DISTINCT savedId, j.ModuleId
        FROM JSON_TABLE(CONCAT('[', TRIM(BOTH ',' FROM REPLACE(ModuleIds, ' ', '')), ']'), '$[*]'
            COLUMNS (ModuleId INT PATH '$')) AS j
        WHERE j.ModuleId IS NOT NULL;
    END IF;
    CALL RoleGet(savedId, NULL, NULL, (SELECT r.IsActive FROM Role r WHERE r.ID = savedId));
END $$

DROP PROCEDURE IF EXISTS RoleDelete $$
CREATE PROCEDURE RoleDelete(IN ID INT)
BEGIN
    UPDATE Role r SET r.IsActive = 0, r.ModifiedDate = NOW() WHERE r.ID = ID;
END $$

DROP PROCEDURE IF EXISTS UserGroupsGet $$
CREATE PROCEDURE UserGroupsGet()
BEGIN
    SELECT g.ID, g.GroupName, g.IsRFP FROM UserGroups g WHERE g.IsActive = 1 ORDER BY g.GroupName;
END $$

-- The groups that handle RFPs (bids).
DROP PROCEDURE IF EXISTS UserGroupsGetRFP $$
CREATE PROCEDURE UserGroupsGetRFP()
BEGIN
    SELECT g.ID, g.GroupName FROM UserGroups g WHERE g.IsActive = 1 AND g.IsRFP = 1 ORDER BY g.GroupName;
END $$

DROP PROCEDURE IF EXISTS GetGroupNameOnly $$
CREATE PROCEDURE GetGroupNameOnly()
BEGIN
    SELECT DISTINCT g.GroupName FROM UserGroups g WHERE g.IsActive = 1 ORDER BY g.GroupName;
END $$

DELIMITER ;
