-- Procedures of TermsandConditionsManager: the live terms and conditions (db/data.sql) a bid can refer to.
DELIMITER $$

DROP PROCEDURE IF EXISTS spgettermsandconditions $$
CREATE PROCEDURE spgettermsandconditions()
BEGIN
    SELECT t.ID, t.Title, t.Description, t.IsActive, t.CreatedBy, t.CreatedDate, t.ModifiedBy, t.ModifiedDate
    FROM TermsandConditions t
    WHERE t.IsActive = 1
    ORDER BY t.ID;
END $$

DELIMITER ;
