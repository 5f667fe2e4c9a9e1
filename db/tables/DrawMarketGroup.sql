-- The markets a draw is open in; tickets are sold for a draw in a market (a DrawMarketGroup).
CREATE TABLE DrawMarketGroup (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    DrawID INT NOT NULL,
    MarketID INT NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedDate DATETIME NULL,
    KEY IX_DrawMarketGroup_Draw (DrawID)
);
