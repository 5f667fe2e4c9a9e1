CREATE TABLE EmailRecipientStatus (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    IsSymelor TINYINT(1) NOT NULL DEFAULT 0,
    EmailScheduleID INT NOT NULL DEFAULT 0,
    EmailRowID INT NOT NULL,
    SenderType INT NOT NULL DEFAULT 0,
    RecipientID INT NOT NULL,
    SentDate DATETIME NOT NULL,
    UNIQUE KEY UX_EmailRecipientStatus (IsSymelor, EmailRowID, SenderType, RecipientID)
);
