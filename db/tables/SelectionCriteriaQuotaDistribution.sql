CREATE TABLE SelectionCriteriaQuotaDistribution (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleID INT NOT NULL,
    QuestionID INT NOT NULL DEFAULT 0,
    AnswerChoiceID INT NOT NULL DEFAULT 0,
    AnswerChoiceText VARCHAR(1000) NULL,
    Quota DECIMAL(18,4) NOT NULL DEFAULT 0,
    Counts INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_SCQD_Sample (SampleID)
);
