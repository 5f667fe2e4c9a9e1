CREATE TABLE SelectionCriteriaOthers (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleId INT NOT NULL DEFAULT 0,
    ProjectId INT NOT NULL DEFAULT 0,
    CriteriaType INT NOT NULL DEFAULT 0,
    CombinedFinalExpression TEXT NULL,
    ProjectQuotaMonitorId INT NULL,
    ReminderID INT NOT NULL DEFAULT 0,
    ReminderType VARCHAR(50) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_SelectionCriteriaOthers_Sample (SampleId)
);
