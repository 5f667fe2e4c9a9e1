CREATE TABLE QuestionTranslation (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    QuestionId INT NOT NULL,
    LanguageId INT NOT NULL,
    QuestionText TEXT NULL,
    Instructions TEXT NULL,
    TextBeforeAnswer TEXT NULL,
    TextAfterAnswer TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_QuestionTranslation_Question (QuestionId, LanguageId)
);
