CREATE TABLE CampaignQuestionnaire (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CampaignId INT NOT NULL,
    QuestionId INT NOT NULL,
    DisplayOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_CampaignQuestionnaire_Campaign (CampaignId)
);
