CREATE TABLE MarketLanguage (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    MarketId INT NOT NULL,
    LanguageId INT NOT NULL,
    IsDefault TINYINT(1) NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_MarketLanguage_Market (MarketId)
);
