-- Procedures of ModuleManager.
DELIMITER $$

DROP PROCEDURE IF EXISTS ModuleGet $$
CREATE PROCEDURE ModuleGet(IN ID INT, IN ModuleName VARCHAR(100), IN ModuleGroupId INT, IN RoleId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT m.ID, m.ModuleName, IFNULL(m.ModuleGroupId, 0) AS ModuleGroupId, m.PageUrl, m.IsActive, m.CreatedBy,
        m.CreatedDate, m.ModifiedBy, m.ModifiedDate
    FROM Module m
    WHERE (ID IS NULL OR m.ID = ID) AND (ModuleName IS NULL OR m.ModuleName = ModuleName)
      AND (ModuleGroupId IS NULL OR m.ModuleGroupId = ModuleGroupId)
      AND (RoleId IS NULL OR EXISTS (SELECT 1 FROM RoleModule rm WHERE rm.RoleId = RoleId AND rm.ModuleId = m.ID))
      AND m.IsActive = IFNULL(IsActive, 1)
    ORDER BY m.ModuleGroupId, m.ID;
END $$

DELIMITER ;
