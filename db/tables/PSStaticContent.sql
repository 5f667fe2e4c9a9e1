CREATE TABLE PSStaticContent (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    MarketId INT NULL,
    LanguageId INT NULL,
    ContentName VARCHAR(200) NULL,
    Content LONGTEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL
);
