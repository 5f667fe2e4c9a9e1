CREATE TABLE CampaignQuestionnaire (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CampaignId INT NOT NULL,
    QuestionId INT NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    KEY IX_CampaignQuestionnaire_Campaign (CampaignId)
);
