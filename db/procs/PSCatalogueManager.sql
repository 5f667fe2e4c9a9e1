-- Procedures of PSCatalogueManager: the rewards catalogue. A deleted item keeps its row (redemptions refer to it)
-- and leaves the lists, which show the live items unless IsActive is asked for.
DELIMITER $$

DROP PROCEDURE IF EXISTS PSCatalogGet $$
CREATE PROCEDURE PSCatalogGet(IN ID INT, IN ItemName VARCHAR(200), IN MarketId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT c.ID, c.ItemName, c.Description, c.ImageURL, c.Points, IFNULL(c.MarketId, 0) AS MarketId, m.MarketName,
        c.IsActive, c.CreatedBy, c.CreatedDate, c.ModifiedBy, c.ModifiedDate
    FROM PSCatalog c
    LEFT JOIN Market m ON m.ID = c.MarketId
    WHERE (ID IS NULL OR c.ID = ID) AND (ItemName IS NULL OR c.ItemName = ItemName)
      AND (MarketId IS NULL OR c.MarketId = MarketId) AND c.IsActive = IFNULL(IsActive, 1)
    ORDER BY m.MarketName, c.Points, c.ItemName, c.ID;
END $$

-- Derived Save (all but MarketName); returns the saved item.
DROP PROCEDURE IF EXISTS PSCatalogSave $$
CREATE PROCEDURE PSCatalogSave(IN ID INT, IN ItemName VARCHAR(200), IN Description TEXT, IN ImageURL VARCHAR(500),
    IN Points INT, IN MarketId INT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME,
    IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO PSCatalog (ItemName, Description, ImageURL, Points, MarketId, IsActive, CreatedBy, CreatedDate)
        VALUES (ItemName, Description, ImageURL, IFNULL(Points, 0), NULLIF(MarketId, 0), IFNULL(IsActive, 1),
            IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE PSCatalog c
        SET c.ItemName = ItemName, c.Description = Description, c.ImageURL = ImageURL, c.Points = IFNULL(Points, 0),
            c.MarketId = NULLIF(MarketId, 0), c.IsActive = IFNULL(IsActive, c.IsActive),
            c.ModifiedBy = IFNULL(ModifiedBy, 0), c.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE c.ID = ID;
    END IF;
    SELECT c.ID, c.ItemName, c.Description, c.ImageURL, c.Points, IFNULL(c.MarketId, 0) AS MarketId, m.MarketName,
        c.IsActive, c.CreatedBy, c.CreatedDate, c.ModifiedBy, c.ModifiedDate
    FROM PSCatalog c LEFT JOIN Market m ON m.ID = c.MarketId
    WHERE c.ID = savedId;
END $$

DROP PROCEDURE IF EXISTS PSCatalogDelete $$
CREATE PROCEDURE PSCatalogDelete(IN ID INT)
BEGIN
    UPDATE PSCatalog c SET c.IsActive = 0, c.ModifiedDate = NOW() WHERE c.ID = ID;
    SELECT ROW_COUNT() AS Deleted;
END $$

DELIMITER ;
