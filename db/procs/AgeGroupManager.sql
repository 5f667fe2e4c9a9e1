-- Procedures of AgeGroupManager.
DELIMITER $$

DROP PROCEDURE IF EXISTS AgeGroupGet $$
CREATE PROCEDURE AgeGroupGet()
BEGIN
    SELECT t.ID, t.AgeGroupName, t.MinAge, t.MaxAge, t.IsActive FROM AgeGroup t WHERE t.IsActive = 1 ORDER BY t.ID;
END $$

DELIMITER ;
