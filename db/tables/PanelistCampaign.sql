CREATE TABLE PanelistCampaign (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    CampaignId INT NULL,
    SurveyStatusId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_PanelistCampaign_Campaign (CampaignId)
);
