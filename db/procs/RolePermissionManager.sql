-- Procedures of RolePermissionManager: what a role may do in a module, one row per role and module.
DELIMITER $$

DROP PROCEDURE IF EXISTS RolePermissionGet $$
CREATE PROCEDURE RolePermissionGet(IN ID INT, IN RoleId INT, IN ModuleId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT p.ID, p.RoleId, p.ModuleId, p.CanView, p.CanEdit, p.IsActive, p.CreatedBy, p.CreatedDate, p.ModifiedBy,
        p.ModifiedDate
    FROM RolePermission p
    WHERE (ID IS NULL OR p.ID = ID) AND (RoleId IS NULL OR p.RoleId = RoleId)
      AND (ModuleId IS NULL OR p.ModuleId = ModuleId) AND p.IsActive = IFNULL(IsActive, 1)
    ORDER BY p.RoleId, p.ModuleId;
END $$

-- Derived Save: a new permission for a role and module that already have one updates that row.
DROP PROCEDURE IF EXISTS RolePermissionSave $$
CREATE PROCEDURE RolePermissionSave(IN ID INT, IN RoleId INT, IN ModuleId INT, IN CanView TINYINT(1), IN CanEdit TINYINT(1),
    IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(savedId, 0) = 0 THEN
        SET savedId = (SELECT p.ID FROM RolePermission p WHERE p.RoleId = RoleId AND p.ModuleId = ModuleId);
    END IF;
    IF IFNULL(savedId, 0) = 0 THEN
        INSERT INTO RolePermission (RoleId, ModuleId, CanView, CanEdit, IsActive, CreatedBy, CreatedDate)
        VALUES (RoleId, ModuleId, IFNULL(CanView, 0), IFNULL(CanEdit, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0),
            IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE RolePermission p
        SET p.RoleId = RoleId, p.ModuleId = ModuleId, p.CanView = IFNULL(CanView, 0), p.CanEdit = IFNULL(CanEdit, 0),
            p.IsActive = IFNULL(IsActive, p.IsActive), p.ModifiedBy = IFNULL(ModifiedBy, 0),
            p.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE p.ID = savedId;
    END IF;
    CALL RolePermissionGet(savedId, NULL, NULL, (SELECT p.IsActive FROM RolePermission p WHERE p.ID = savedId));
END $$

DELIMITER ;
