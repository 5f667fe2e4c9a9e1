CREATE TABLE PointsExpiry (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    MarketId INT NOT NULL,
    Points INT NOT NULL DEFAULT 0,
    ExpiryDate DATETIME NOT NULL,
    IsEmailSent TINYINT(1) NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_PointsExpiry_MarketId (MarketId)
);
