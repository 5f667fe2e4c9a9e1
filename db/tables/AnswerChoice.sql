CREATE TABLE AnswerChoice (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    QuestionId INT NOT NULL,
    AnswerChoiceSequence SMALLINT NOT NULL DEFAULT 0,
    AnswerChoiceText TEXT NULL,
    IsThisDefaultAnswer TINYINT(1) NOT NULL DEFAULT 0,
    IsNoneoftheAbove TINYINT(1) NOT NULL DEFAULT 0,
    ParentAnswerChoice INT NOT NULL DEFAULT 0,
    KeepPosition TINYINT(1) NOT NULL DEFAULT 0,
    BeforeAnswerText TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_AnswerChoice_QuestionId (QuestionId)
);
