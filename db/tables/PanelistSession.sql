CREATE TABLE PanelistSession (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    PSessionId VARCHAR(200) NULL,
    SessionStart DATETIME NULL,
    SessionEnd DATETIME NULL,
    IP VARCHAR(200) NULL,
    DeviceId VARCHAR(200) NULL,
    LogoutMessage VARCHAR(500) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_PanelistSession_Panelist (PanelistId, PSessionId)
);
