-- Procedures of ToolManager.
DELIMITER $$

DROP PROCEDURE IF EXISTS spbindToolDropdown $$
CREATE PROCEDURE spbindToolDropdown()
BEGIN
    SELECT t.ID, t.ToolName, t.IsActive FROM Tool t WHERE t.IsActive = 1 ORDER BY t.ID;
END $$

DELIMITER ;
