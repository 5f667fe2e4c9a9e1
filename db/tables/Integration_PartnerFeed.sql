CREATE TABLE Integration_PartnerFeed (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ClientID VARCHAR(100) NULL,
    UpdateOperationType VARCHAR(50) NULL,
    RowData TEXT NULL,
    CreatedDate DATETIME NULL
);
