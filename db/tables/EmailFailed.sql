CREATE TABLE EmailFailed (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ReferenceID INT NULL,
    MailSubject VARCHAR(500) NULL,
    ToMail VARCHAR(200) NULL,
    EmailTypeId INT NULL,
    StatusId INT NULL,
    CreatedDate DATETIME NULL
);
