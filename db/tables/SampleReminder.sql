CREATE TABLE SampleReminder (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectID INT NOT NULL DEFAULT 0,
    SampleID INT NOT NULL DEFAULT 0,
    PanelistCount INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_SampleReminder_Sample (SampleID),
    KEY IX_SampleReminder_Project (ProjectID)
);
