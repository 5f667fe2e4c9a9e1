CREATE TABLE ProjectQuotaMonitor (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL DEFAULT 0,
    SampleID INT NOT NULL DEFAULT 0,
    Name VARCHAR(500) NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_ProjectQuotaMonitor_Project (ProjectID)
);
