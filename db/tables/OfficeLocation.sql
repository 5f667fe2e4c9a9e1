CREATE TABLE OfficeLocation (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    AccountEntityId INT NOT NULL,
    OfficeLocation VARCHAR(200) NOT NULL,
    City VARCHAR(100) NULL,
    EmailId VARCHAR(200) NULL,
    ClientName VARCHAR(200) NULL,
    SalesOwner VARCHAR(200) NULL,
    PhoneNumber VARCHAR(50) NULL,
    Designation VARCHAR(200) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_OfficeLocation_Account (AccountEntityId)
);
