-- The header and footer files of a market's panel site (one style a market).
CREATE TABLE Style (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    MarketID INT NOT NULL,
    HeaderFilePath VARCHAR(500) NULL,
    FooterFilePath VARCHAR(500) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    UNIQUE KEY UX_Style_Market (MarketID)
);
