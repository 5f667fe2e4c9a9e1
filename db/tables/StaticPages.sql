-- Content pages of the panel site: a top-level page (ParentID 0) and its translations (ParentID = that page),
-- each for a market (or a country) in one language.
CREATE TABLE StaticPages (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    MarketID INT NULL,
    CountryID INT NULL,
    LanguageId INT NULL,
    PageName VARCHAR(200) NULL,
    PageContent LONGTEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_StaticPages_Market (MarketID)
);
