-- Procedures of MethodologyManager.
DELIMITER $$

DROP PROCEDURE IF EXISTS spBinddropdownlist $$
CREATE PROCEDURE spBinddropdownlist()
BEGIN
    SELECT t.ID, t.ID AS MethodologyID, t.MethodologyName, t.IsActive FROM Methodology t WHERE t.IsActive = 1 ORDER BY t.ID;
END $$

DELIMITER ;
