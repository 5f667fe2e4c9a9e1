CREATE TABLE EmailDecode (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Email VARCHAR(200) NOT NULL,
    EncodedMail VARCHAR(500) NOT NULL,
    ThirtyDaysRetention TINYINT(1) NOT NULL DEFAULT 0,
    SixtyDaysRetention TINYINT(1) NOT NULL DEFAULT 0,
    NinetyDaysRetention TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedDate DATETIME NULL,
    UNIQUE KEY UX_EmailDecode_Email (Email)
);
