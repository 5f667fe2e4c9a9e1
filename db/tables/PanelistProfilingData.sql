CREATE TABLE PanelistProfilingData (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    QuestionId INT NOT NULL,
    Answer TEXT NULL,
    Comments TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_PanelistProfilingData_Panelist (PanelistId, QuestionId),
    KEY IX_PanelistProfilingData_Question (QuestionId)
);
