CREATE TABLE EmailSender (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    UserName VARCHAR(200) NULL,
    SenderName VARCHAR(200) NULL,
    SenderEmail VARCHAR(200) NOT NULL,
    Password VARCHAR(200) NULL,
    Host VARCHAR(200) NULL,
    Port INT NOT NULL DEFAULT 0,
    EnableSSL TINYINT(1) NOT NULL DEFAULT 0,
    UseDefaultCredentials TINYINT(1) NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_EmailSender_SenderEmail (SenderEmail)
);
