CREATE TABLE Vendor (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    VendorName VARCHAR(250) NULL,
    VendorKey CHAR(36) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_Vendor_Key (VendorKey)
);
