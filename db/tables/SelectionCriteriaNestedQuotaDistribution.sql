CREATE TABLE SelectionCriteriaNestedQuotaDistribution (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleID INT NOT NULL,
    QuestionID VARCHAR(500) NULL,
    Criteria TEXT NULL,
    AnswerChoiceID VARCHAR(500) NULL,
    Options TEXT NULL,
    Quota DECIMAL(18,4) NULL,
    AnswerChoiceText VARCHAR(1000) NULL,
    QlevelCount INT NULL,
    IsOpenEnded TINYINT(1) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_SCNQD_Sample (SampleID)
);
