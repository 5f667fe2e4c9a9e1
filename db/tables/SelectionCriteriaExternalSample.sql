CREATE TABLE SelectionCriteriaExternalSample (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleID INT NOT NULL,
    AnswerChoiceText TEXT NULL,
    AnswerChoiceId INT NOT NULL DEFAULT 0,
    QuestionId INT NOT NULL DEFAULT 0,
    OperatorText VARCHAR(100) NULL,
    QuotaPercentage DECIMAL(18,4) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedDate DATETIME NULL,
    KEY IX_SelectionCriteriaExternalSample_Sample (SampleID)
);
