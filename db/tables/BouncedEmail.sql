CREATE TABLE BouncedEmail (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    MessageId VARCHAR(200) NOT NULL,
    Email VARCHAR(200) NULL,
    BounceType VARCHAR(100) NULL,
    BounceCount INT NOT NULL DEFAULT 1,
    BouncedDate DATETIME NULL,
    UNIQUE KEY UX_BouncedEmail_MessageId (MessageId)
);
