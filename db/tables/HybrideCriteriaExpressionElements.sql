CREATE TABLE HybrideCriteriaExpressionElements (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    HybrideQuestionId INT NOT NULL DEFAULT 0,
    SelectedCriteriaExpression TEXT NULL,
    Category INT NOT NULL DEFAULT 0,
    QuestionId INT NOT NULL DEFAULT 0,
    AnswerChoiceId INT NOT NULL DEFAULT 0,
    OperatorText VARCHAR(50) NULL,
    QuestionText TEXT NULL,
    AnswerText TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_HybrideCriteriaExpressionElements_Question (HybrideQuestionId)
);
