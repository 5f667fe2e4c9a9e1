CREATE TABLE PanelistSurveyReminders (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    ProjectId INT NULL,
    SampleId INT NULL,
    UniqueId VARCHAR(100) NULL,
    CreatedDate DATETIME NULL
);
