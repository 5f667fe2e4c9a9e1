CREATE TABLE SendOutReminder (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CampaignID INT NOT NULL DEFAULT 0,
    SendOutID INT NOT NULL DEFAULT 0,
    PanelistCount INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_SendOutReminder_SendOut (SendOutID)
);
