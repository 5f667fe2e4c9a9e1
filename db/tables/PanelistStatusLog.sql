CREATE TABLE PanelistStatusLog (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    OldStatusId INT NULL,
    StatusId INT NULL,
    IsApplied TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL
);
