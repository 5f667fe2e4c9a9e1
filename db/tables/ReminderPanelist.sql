CREATE TABLE ReminderPanelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    ProjectId INT NULL,
    SampleId INT NULL,
    UniqueId VARCHAR(100) NULL,
    SurveyUrl VARCHAR(1000) NULL,
    PanelStationUrl VARCHAR(1000) NULL,
    CreatedDate DATETIME NULL
);
