CREATE TABLE EmailFailed (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ReferenceID INT NOT NULL DEFAULT 0,
    MailSubject VARCHAR(500) NULL,
    Content LONGTEXT NULL,
    TextContent LONGTEXT NULL,
    ToMail VARCHAR(500) NULL,
    Sender VARCHAR(200) NULL,
    EmailTypeId TINYINT NOT NULL DEFAULT 0,
    SendOccurrence SMALLINT NULL,
    StatusId TINYINT UNSIGNED NULL,
    CreatedDate DATETIME NULL,
    ModifiedDate DATETIME NULL,
    KEY IX_EmailFailed_StatusId (StatusId)
);
