CREATE TABLE Emailstatus (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SourceId INT NOT NULL DEFAULT 0,
    UniqueId VARCHAR(200) NOT NULL,
    Status INT NOT NULL DEFAULT 0,
    UpdatedTime DATETIME NULL,
    OpenedTime DATETIME NULL,
    KEY IX_Emailstatus_UniqueId (UniqueId)
);
