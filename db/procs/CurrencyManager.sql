-- Procedures of CurrencyManager.
DELIMITER $$

DROP PROCEDURE IF EXISTS spbindcurrencydropdownlist $$
CREATE PROCEDURE spbindcurrencydropdownlist()
BEGIN
    SELECT t.ID, t.CurrencyName, t.CurrencyCode, t.IsActive FROM Currency t WHERE t.IsActive = 1 ORDER BY t.ID;
END $$

DELIMITER ;
