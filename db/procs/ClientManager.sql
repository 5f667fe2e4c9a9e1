-- Procedures of ClientManager: the end clients of each market.
DELIMITER $$

DROP PROCEDURE IF EXISTS ClientGet $$
CREATE PROCEDURE ClientGet(IN ID INT, IN MarketId INT, IN ClientName VARCHAR(200), IN IsActive TINYINT(1))
BEGIN
    SELECT c.ID, c.ClientName, IFNULL(c.MarketId, 0) AS MarketId, c.IsActive, c.CreatedBy, c.CreatedDate,
        c.ModifiedBy, c.ModifiedDate
    FROM Client c
    WHERE (ID IS NULL OR c.ID = ID) AND (MarketId IS NULL OR c.MarketId = MarketId)
      AND (ClientName IS NULL OR c.ClientName = ClientName) AND c.IsActive = IFNULL(IsActive, 1)
    ORDER BY c.ClientName, c.ID;
END $$

DROP PROCEDURE IF EXISTS ClientSave $$
CREATE PROCEDURE ClientSave(IN ID INT, IN MarketId INT, IN ClientName VARCHAR(200), IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Client (ClientName, MarketId, IsActive, CreatedBy, CreatedDate)
        VALUES (ClientName, NULLIF(MarketId, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Client c
        SET c.ClientName = ClientName, c.MarketId = NULLIF(MarketId, 0), c.IsActive = IFNULL(IsActive, c.IsActive),
            c.ModifiedBy = IFNULL(ModifiedBy, 0), c.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE c.ID = ID;
    END IF;
    CALL ClientGet(savedId, NULL, NULL, (SELECT c.IsActive FROM Client c WHERE c.ID = savedId));
END $$

-- The client drop-down of a market: ID, name.
DROP PROCEDURE IF EXISTS ClientGetSeedValues $$
CREATE PROCEDURE ClientGetSeedValues(IN MarketId INT)
BEGIN
    SELECT c.ID, c.ClientName FROM Client c WHERE c.MarketId = MarketId AND c.IsActive = 1 ORDER BY c.ClientName;
END $$

DROP PROCEDURE IF EXISTS ClientIDNameGet $$
CREATE PROCEDURE ClientIDNameGet()
BEGIN
    SELECT c.ID, c.ClientName FROM Client c WHERE c.IsActive = 1 ORDER BY c.ClientName;
END $$

-- The client grid: each live client with its market.
DROP PROCEDURE IF EXISTS ClientGetNew $$
CREATE PROCEDURE ClientGetNew()
BEGIN
    SELECT c.ID, c.ClientName, c.MarketId, m.MarketName, c.IsActive, c.CreatedDate, c.ModifiedDate
    FROM Client c LEFT JOIN Market m ON m.ID = c.MarketId
    WHERE c.IsActive = 1
    ORDER BY m.MarketName, c.ClientName;
END $$

-- Soft delete; answers 1 when the client exists (and is now deleted), 0 when there is no such client.
DROP PROCEDURE IF EXISTS ClientDelete $$
CREATE PROCEDURE ClientDelete(IN ID INT)
BEGIN
    UPDATE Client c SET c.IsActive = 0, c.ModifiedDate = NOW() WHERE c.ID = ID AND c.IsActive = 1;
    SELECT COUNT(*) AS Deleted FROM Client c WHERE c.ID = ID;
END $$

DELIMITER ;
