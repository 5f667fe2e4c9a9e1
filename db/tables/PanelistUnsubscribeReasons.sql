CREATE TABLE PanelistUnsubscribeReasons (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    ReasonId INT NULL,
    Reason TEXT NULL,
    CreatedDate DATETIME NULL
);
