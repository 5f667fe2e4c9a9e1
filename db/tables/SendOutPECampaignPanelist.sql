CREATE TABLE SendOutPECampaignPanelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SendOutPECampaignID INT NOT NULL,
    CampaignID INT NOT NULL,
    PanelistCampaignID INT NOT NULL DEFAULT 0,
    PanelistID INT NOT NULL,
    IsEmailOpened TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_SendOutPECampaignPanelist_SendOut (SendOutPECampaignID)
);
