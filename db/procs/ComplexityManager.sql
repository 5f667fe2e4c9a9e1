-- Procedures of ComplexityManager.
DELIMITER $$

DROP PROCEDURE IF EXISTS spbindComplexityDropdown $$
CREATE PROCEDURE spbindComplexityDropdown()
BEGIN
    SELECT t.ID, t.ComplexityName, t.IsActive FROM Complexity t WHERE t.IsActive = 1 ORDER BY t.ID;
END $$

DELIMITER ;
