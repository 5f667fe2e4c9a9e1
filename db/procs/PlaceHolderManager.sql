-- Procedures of PlaceHolderManager (derived Get): the placeholders that templates may use.
DELIMITER $$

DROP PROCEDURE IF EXISTS PlaceHolderGet $$
CREATE PROCEDURE PlaceHolderGet(IN ID INT, IN HolderName VARCHAR(200), IN HolderType VARCHAR(100), IN EventId INT)
BEGIN
    SELECT p.ID, p.HolderName, p.HolderValue, p.Description, p.HolderType, p.EventId,
        p.IsActive, p.CreatedBy, p.CreatedDate, p.ModifiedBy, p.ModifiedDate
    FROM PlaceHolder p
    WHERE p.IsActive = 1 AND (ID IS NULL OR p.ID = ID) AND (HolderName IS NULL OR p.HolderName = HolderName)
      AND (HolderType IS NULL OR p.HolderType = HolderType) AND (EventId IS NULL OR p.EventId = EventId)
    ORDER BY p.ID;
END $$

DELIMITER ;
