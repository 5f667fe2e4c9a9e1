CREATE TABLE PanelistEmailCommunique (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    EmailCommuniqueId INT NULL,
    CampaignId INT NULL,
    IsEmailOpened TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL
);
