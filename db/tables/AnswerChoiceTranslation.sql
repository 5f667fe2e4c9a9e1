CREATE TABLE AnswerChoiceTranslation (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    QuestionTranslationId INT NOT NULL,
    AnswerChoiceId INT NOT NULL,
    LanguageId INT NOT NULL,
    AnswerChoiceText TEXT NULL,
    BeforeAnswerText TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_AnswerChoiceTranslation_Choice (AnswerChoiceId, LanguageId),
    KEY IX_AnswerChoiceTranslation_Parent (QuestionTranslationId)
);
