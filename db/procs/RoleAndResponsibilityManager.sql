-- Procedures of RoleAndResponsibilityManager: the roles and responsibilities a bid can list.
DELIMITER $$

DROP PROCEDURE IF EXISTS sp_GetRollesanResponsibility $$
CREATE PROCEDURE sp_GetRollesanResponsibility()
BEGIN
    SELECT r.ID, r.RolesAndResponsibilities FROM RolesAndResponsibilities r WHERE r.IsActive = 1 ORDER BY r.ID;
END $$

DELIMITER ;
