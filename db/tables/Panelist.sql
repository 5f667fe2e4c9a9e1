CREATE TABLE Panelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Email VARCHAR(200) NULL,
    FirstName VARCHAR(100) NULL,
    LastName VARCHAR(100) NULL,
    MarketId INT NULL,
    LanguageId INT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_Panelist_Email (Email)
);
