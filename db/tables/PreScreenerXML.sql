CREATE TABLE PreScreenerXML (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PreScreenerId INT NOT NULL,
    MarketId INT NOT NULL DEFAULT 0,
    PrescreenerXML LONGTEXT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    UNIQUE KEY UX_PreScreenerXML (PreScreenerId, MarketId)
);
