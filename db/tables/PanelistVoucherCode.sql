CREATE TABLE PanelistVoucherCode (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Email VARCHAR(200) NULL,
    MobileNo VARCHAR(30) NULL,
    VoucherCode VARCHAR(200) NOT NULL,
    Pin VARCHAR(100) NULL,
    Amount DECIMAL(18,4) NOT NULL DEFAULT 0,
    ExpiryDate DATETIME NULL,
    PSCatalogueId INT NULL,
    PanelistId INT NULL,
    PanelistIncentiveId INT NULL,
    AssignedDate DATETIME NULL,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_PanelistVoucherCode_Incentive (PanelistIncentiveId)
);
