CREATE TABLE SendOutPECampaignPanelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SendOutPECampaignID INT NOT NULL,
    CampaignID INT NOT NULL,
    PanelistCampaignID INT NOT NULL,
    PanelistID INT NOT NULL,
    EncryptedID VARCHAR(500) NULL,
    EmailScheduleID INT NULL,
    IsEmailSent TINYINT(1) NOT NULL DEFAULT 0,
    EmailSentDate DATETIME NULL,
    IsEmailOpened TINYINT(1) NOT NULL DEFAULT 0,
    EmailOpenedDate DATETIME NULL,
    IsClicked TINYINT(1) NOT NULL DEFAULT 0,
    ClickedDate DATETIME NULL,
    CreatedDate DATETIME NULL,
    KEY IX_SendOutPECampaignPanelist_SendOut (SendOutPECampaignID),
    KEY IX_SendOutPECampaignPanelist_PanelistCampaign (PanelistCampaignID)
);
