CREATE TABLE RecruitmentEmail (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Email VARCHAR(200) NULL,
    PanelistCampaignID INT NOT NULL DEFAULT 0,
    IsSent TINYINT(1) NOT NULL DEFAULT 0,
    ErrorMessage TEXT NULL,
    CreatedDate DATETIME NULL,
    ModifiedDate DATETIME NULL,
    KEY IX_RecruitmentEmail_PanelistCampaignID (PanelistCampaignID)
);
