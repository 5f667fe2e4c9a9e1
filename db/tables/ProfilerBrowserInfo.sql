CREATE TABLE ProfilerBrowserInfo (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistCampaignId INT NOT NULL,
    BrowserNameVersion VARCHAR(500) NULL,
    BrowserExtraInfo TEXT NULL,
    CreatedDate DATETIME NULL,
    KEY IX_ProfilerBrowserInfo_PanelistCampaign (PanelistCampaignId)
);
