CREATE TABLE AccountEntity (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    AccountEntityName VARCHAR(300) NOT NULL,
    AccountRegionID INT NULL,
    AccountManagerID INT NULL,
    OriginParentID INT NULL,
    AccountLeadID INT NULL,
    SalesID INT NULL,
    ClientCategoryID INT NULL,
    ClientID INT NULL,
    AccountFocus VARCHAR(500) NULL,
    Isapproved INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL
);
