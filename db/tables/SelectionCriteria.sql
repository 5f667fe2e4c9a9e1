CREATE TABLE SelectionCriteria (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleId INT NOT NULL DEFAULT 0,
    SendOutPEId INT NOT NULL DEFAULT 0,
    ProjectID INT NOT NULL DEFAULT 0,
    CombinedFinalExpression TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_SelectionCriteria_Sample (SampleId)
);
