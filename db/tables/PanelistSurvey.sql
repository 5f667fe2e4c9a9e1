-- A panelist's invitation to a project's survey. PanelistSurveyStatus: 0 invited (not entered), 1 complete,
-- 2 terminate, 3 quota full, 4 started not completed, 5 quality fail, 6 quality fail pending,
-- 7 quality fail rejected, 8 prescreener terminate, 9 prescreener started not completed.
CREATE TABLE PanelistSurvey (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    ProjectId INT NOT NULL,
    SampleId INT NULL,
    UniqueId VARCHAR(100) NULL,
    SurveyUrl VARCHAR(1000) NULL,
    PanelStationUrl VARCHAR(1000) NULL,
    PanelistSurveyStatus INT NOT NULL DEFAULT 0,
    StartTime DATETIME NULL,
    EndTime DATETIME NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedDate DATETIME NULL,
    KEY IX_PanelistSurvey_Panelist (PanelistId),
    KEY IX_PanelistSurvey_UniqueId (UniqueId)
);
