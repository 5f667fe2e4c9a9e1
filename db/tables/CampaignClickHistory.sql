CREATE TABLE CampaignClickHistory (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CampaignId INT NOT NULL DEFAULT 0,
    PanelistCampaignId INT NULL,
    PanelistId INT NULL,
    ModeType INT NOT NULL DEFAULT 0,
    IPAddress VARCHAR(50) NULL,
    BrowserInfo VARCHAR(1000) NULL,
    Referrer VARCHAR(1000) NULL,
    UtmSource VARCHAR(200) NULL,
    UtmMedium VARCHAR(200) NULL,
    CreatedDate DATETIME NULL,
    KEY IX_CampaignClickHistory_Campaign (CampaignId)
);
