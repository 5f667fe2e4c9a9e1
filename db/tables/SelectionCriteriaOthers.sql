CREATE TABLE SelectionCriteriaOthers (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleId INT NOT NULL DEFAULT 0,
    ProjectId INT NOT NULL DEFAULT 0,
    CriteriaType INT NOT NULL DEFAULT 0,
    CombinedFinalExpression TEXT NULL,
    ReminderID INT NOT NULL DEFAULT 0,
    ReminderType VARCHAR(50) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
);
