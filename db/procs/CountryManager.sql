-- Procedures of CountryManager (RolePermissionManager.cs); MarketManager loads a market's country with it too.
DELIMITER $$

DROP PROCEDURE IF EXISTS CountryGet $$
CREATE PROCEDURE CountryGet(IN ID INT, IN CountryName VARCHAR(100), IN CountryCode VARCHAR(10))
BEGIN
    SELECT c.ID, c.CountryName, c.CountryCode, c.IsActive, c.CreatedBy, c.CreatedDate, c.ModifiedBy, c.ModifiedDate
    FROM Country c
    WHERE (ID IS NULL OR c.ID = ID) AND (CountryName IS NULL OR c.CountryName = CountryName)
      AND (CountryCode IS NULL OR c.CountryCode = CountryCode)
    ORDER BY c.CountryName;
END $$

DELIMITER ;
