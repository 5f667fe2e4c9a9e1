CREATE TABLE PanelistTPSAppDeviceIds (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    AppDeviceTypeID INT NOT NULL DEFAULT 0,
    AppDeviceID VARCHAR(500) NULL,
    NotificationID VARCHAR(500) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_PanelistTPSAppDeviceIds_Panelist (PanelistId, AppDeviceTypeID)
);
