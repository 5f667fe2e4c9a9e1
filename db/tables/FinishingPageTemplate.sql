CREATE TABLE FinishingPageTemplate (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    TemplateType INT NOT NULL DEFAULT 0,
    MarketID INT NOT NULL DEFAULT 0,
    LanguageID INT NOT NULL DEFAULT 0,
    TemplateContent LONGTEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_FinishingPageTemplate_Language (LanguageID, TemplateType)
);
