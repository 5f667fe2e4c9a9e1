CREATE TABLE Integration_FieldConstants (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ColumnName VARCHAR(200) NOT NULL,
    `Value` VARCHAR(1000) NULL,
    TableType INT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL
);
