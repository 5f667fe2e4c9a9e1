CREATE TABLE PanelistMobileVerificationTracking (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    CodeGenerated INT NOT NULL DEFAULT 0,
    Verified INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL
);
