CREATE TABLE EmailCommuniquePanelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    EmailCommuniqueID INT NOT NULL,
    PanelistID INT NOT NULL,
    IsEmailSent TINYINT(1) NOT NULL DEFAULT 0,
    IsFailed TINYINT(1) NOT NULL DEFAULT 0,
    EmailScheduleID INT NULL,
    SentDate DATETIME NULL,
    CreatedDate DATETIME NULL,
    UNIQUE KEY UX_EmailCommuniquePanelist (EmailCommuniqueID, PanelistID)
);
