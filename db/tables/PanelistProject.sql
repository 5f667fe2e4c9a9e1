CREATE TABLE PanelistProject (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    ProjectId INT NOT NULL DEFAULT 0,
    SampleId INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_PanelistProject_SampleId (SampleId)
);
