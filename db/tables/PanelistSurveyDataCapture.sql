CREATE TABLE PanelistSurveyDataCapture (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    UniqueID VARCHAR(100) NULL,
    StatusID INT NULL,
    ProjectID INT NOT NULL DEFAULT 0,
    QId VARCHAR(50) NULL,
    Ansid VARCHAR(500) NULL,
    SampleType VARCHAR(50) NULL,
    CreatedDate DATETIME NULL,
    KEY IX_PanelistSurveyDataCapture_UniqueID (UniqueID)
);
