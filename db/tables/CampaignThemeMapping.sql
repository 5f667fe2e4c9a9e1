CREATE TABLE CampaignThemeMapping (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CampaignId INT NOT NULL,
    ThemeId INT NOT NULL,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_CampaignThemeMapping_Campaign (CampaignId)
);
