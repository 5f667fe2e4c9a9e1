CREATE TABLE PreScreenerPanelistData (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PreScreenerId INT NOT NULL,
    PanelistUniqueId VARCHAR(100) NULL,
    PanelistId INT NOT NULL DEFAULT 0,
    ProjectId INT NOT NULL DEFAULT 0,
    QuestionId INT NOT NULL DEFAULT 0,
    Answer TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_PreScreenerPanelistData (PreScreenerId, PanelistUniqueId)
);
