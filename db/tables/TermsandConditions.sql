-- Terms and conditions a bid refers to (Bid.TermsandConditionsID).
CREATE TABLE TermsandConditions (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Title VARCHAR(200) NULL,
    Description TEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL
);
