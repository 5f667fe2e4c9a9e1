CREATE TABLE PanelistMobile (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    MobileNo VARCHAR(30) NULL,
    IsVerified TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedDate DATETIME NULL,
    KEY IX_PanelistMobile_Panelist (PanelistId),
    KEY IX_PanelistMobile_MobileNo (MobileNo)
);
