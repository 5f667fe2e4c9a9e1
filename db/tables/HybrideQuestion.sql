CREATE TABLE HybrideQuestion (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    HybrideQuestionName VARCHAR(500) NULL,
    ExpressionText TEXT NULL,
    ExpressionIdText TEXT NULL,
    QuestionTypeId INT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL
);
