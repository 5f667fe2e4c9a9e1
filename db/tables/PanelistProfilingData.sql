CREATE TABLE PanelistProfilingData (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    QuestionId INT NOT NULL,
    Answer TEXT NULL,
    KEY IX_PanelistProfilingData_Panelist (PanelistId, QuestionId)
);
