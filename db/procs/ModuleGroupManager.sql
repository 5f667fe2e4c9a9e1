-- Procedures of ModuleGroupManager (RolePermissionManager.cs).
DELIMITER $$

DROP PROCEDURE IF EXISTS ModuleGroupGet $$
CREATE PROCEDURE ModuleGroupGet(IN ID INT, IN GroupName VARCHAR(100), IN IsActive TINYINT(1))
BEGIN
    SELECT g.ID, g.GroupName, g.IsActive, g.CreatedBy, g.CreatedDate, g.ModifiedBy, g.ModifiedDate
    FROM ModuleGroup g
    WHERE (ID IS NULL OR g.ID = ID) AND (GroupName IS NULL OR g.GroupName = GroupName)
      AND g.IsActive = IFNULL(IsActive, 1)
    ORDER BY g.ID;
END $$

DELIMITER ;
