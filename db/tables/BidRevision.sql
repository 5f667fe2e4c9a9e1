CREATE TABLE BidRevision (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    BidID INT NOT NULL,
    RevisionNo INT NOT NULL,
    IsFinal TINYINT(1) NOT NULL DEFAULT 0,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    FinalisedDate DATETIME NULL,
    KEY IX_BidRevision_Bid (BidID)
);
