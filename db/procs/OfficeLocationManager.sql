-- Procedures of OfficeLocationManager.
DELIMITER $$

DROP PROCEDURE IF EXISTS sp_GetOfficeLocations $$
CREATE PROCEDURE sp_GetOfficeLocations(IN AccountEntityId INT)
BEGIN
    SELECT o.ID, o.AccountEntityId, o.OfficeLocation, o.City, o.EmailId, o.ClientName, o.SalesOwner, o.PhoneNumber,
        o.Designation
    FROM OfficeLocation o
    WHERE o.AccountEntityId = AccountEntityId AND o.IsActive = 1
    ORDER BY o.OfficeLocation, o.ID;
END $$

DELIMITER ;
