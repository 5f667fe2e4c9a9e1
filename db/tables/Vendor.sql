CREATE TABLE Vendor (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    VendorName VARCHAR(300) NOT NULL,
    VendorAddress TEXT NULL,
    Tier INT NOT NULL DEFAULT 0,
    VendorStatus VARCHAR(100) NULL,
    Country TEXT NULL,
    Audience TEXT NULL,
    Methodology TEXT NULL,
    Remarks TEXT NULL,
    E28Path VARCHAR(500) NULL,
    PanelBookPath VARCHAR(500) NULL,
    RateCardPath VARCHAR(500) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL
);
