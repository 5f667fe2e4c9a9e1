CREATE TABLE SendOutPECampaign (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CampaignID INT NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_SendOutPECampaign_Campaign (CampaignID)
);
