CREATE TABLE BidAudience (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    BidID INT NOT NULL,
    AudienceID INT NOT NULL,
    KEY IX_BidAudience_Bid (BidID)
);
