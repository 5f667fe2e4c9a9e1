CREATE TABLE ExternalPanelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Email VARCHAR(200) NULL,
    FirstName VARCHAR(100) NULL,
    LastName VARCHAR(100) NULL,
    MobileNo VARCHAR(30) NULL,
    Gender VARCHAR(20) NULL,
    City VARCHAR(100) NULL,
    SpecialtyId INT NULL,
    SubSpecialtyId INT NULL,
    PanelistId INT NULL,
    CreatedDate DATETIME NULL
);
