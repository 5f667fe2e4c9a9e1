CREATE TABLE PanelistCampaign (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    CampaignId INT NOT NULL DEFAULT 0,
    SendOutPEId INT NOT NULL DEFAULT 0,
    StatusId INT NOT NULL DEFAULT 1,
    CreatedDate DATETIME NULL,
    KEY IX_PanelistCampaign_SendOut (SendOutPEId)
);
