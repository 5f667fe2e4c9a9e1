CREATE TABLE PanelistIncentive (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    Points INT NOT NULL DEFAULT 0,
    TransactionDate DATETIME NULL,
    CreatedDate DATETIME NULL,
    KEY IX_PanelistIncentive_PanelistId (PanelistId)
);
