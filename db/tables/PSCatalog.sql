-- The rewards catalogue: what an item costs in points, in which market. A deleted item keeps its row
-- (IsActive 0), since redemptions and vouchers refer to it.
CREATE TABLE PSCatalog (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ItemName VARCHAR(200) NULL,
    Description TEXT NULL,
    ImageURL VARCHAR(500) NULL,
    Points INT NOT NULL DEFAULT 0,
    MarketId INT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL
);
