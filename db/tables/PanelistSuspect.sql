CREATE TABLE PanelistSuspect (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    Remark TEXT NULL,
    SuspectedByClientid INT NULL,
    SuspectedByClientName VARCHAR(200) NULL,
    IsWarningMailSent TINYINT(1) NOT NULL DEFAULT 0,
    MailSentDate DATETIME NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_PanelistSuspect_Panelist (PanelistId)
);
