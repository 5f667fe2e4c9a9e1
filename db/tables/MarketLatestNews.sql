CREATE TABLE MarketLatestNews (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    MarketId INT NOT NULL,
    LanguageId INT NOT NULL,
    LatestNews TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedDate DATETIME NULL,
    ModifiedDate DATETIME NULL,
    UNIQUE KEY UX_MarketLatestNews (MarketId, LanguageId)
);
