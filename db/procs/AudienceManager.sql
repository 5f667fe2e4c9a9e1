-- Procedures of AudienceManager: the audiences of a bid; the niche ones feed the niche drop-down.
DELIMITER $$

DROP PROCEDURE IF EXISTS spBindNichedropdownlist $$
CREATE PROCEDURE spBindNichedropdownlist()
BEGIN
    SELECT a.ID, a.AudienceName, a.IsActive FROM Audience a WHERE a.IsActive = 1 AND a.IsNiche = 1 ORDER BY a.ID;
END $$

-- Every live audience, or the one whose ID is aud1.
DROP PROCEDURE IF EXISTS GetAudience $$
CREATE PROCEDURE GetAudience(IN aud1 INT)
BEGIN
    SELECT a.ID, a.AudienceName, a.IsActive FROM Audience a
    WHERE a.IsActive = 1 AND (aud1 IS NULL OR a.ID = aud1)
    ORDER BY a.ID;
END $$

DELIMITER ;
