CREATE TABLE ProjectDynamicLink (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectId INT NOT NULL,
    DynamicLink TEXT NULL,
    IDsLinkByClient VARCHAR(500) NULL,
    IsUsed TINYINT(1) NOT NULL DEFAULT 0,
    UsedByUniqueID VARCHAR(100) NULL,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_ProjectDynamicLink_Project (ProjectId)
);
