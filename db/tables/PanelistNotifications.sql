CREATE TABLE PanelistNotifications (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistID INT NULL,
    DeviceToken VARCHAR(500) NOT NULL,
    Message TEXT NULL,
    SampleID INT NOT NULL DEFAULT 0,
    IsSent TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_PanelistNotifications_Sample (SampleID)
);
