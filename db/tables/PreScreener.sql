CREATE TABLE PreScreener (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PreScreenerName VARCHAR(500) NOT NULL,
    ProjectID INT NOT NULL DEFAULT 0,
    IsCloned TINYINT(1) NOT NULL DEFAULT 0,
    ClonedPreScreenerID INT NOT NULL DEFAULT 0,
    PreScreenerTestLink TEXT NULL,
    PreScreenerLiveLink TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_PreScreener_Project (ProjectID)
);
