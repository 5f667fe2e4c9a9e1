CREATE TABLE RateCardDetail (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    RateCardID INT NOT NULL,
    MarketName VARCHAR(200) NOT NULL,
    AudienceId INT NOT NULL,
    IRFrom INT NOT NULL,
    IRTo INT NOT NULL,
    LOIFrom INT NOT NULL,
    LOITo INT NOT NULL,
    CompletesFrom INT NOT NULL,
    CompletesTo INT NOT NULL,
    CPI DECIMAL(18,4) NOT NULL,
    KEY IX_RateCardDetail_Card (RateCardID, MarketName)
);
