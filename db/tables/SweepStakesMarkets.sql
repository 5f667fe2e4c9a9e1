-- Markets where panelists can take part in sweepstakes, with the points one ticket costs there.
CREATE TABLE SweepStakesMarkets (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    MarketId INT NOT NULL,
    IsEnabled TINYINT(1) NOT NULL DEFAULT 0,
    Points INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedDate DATETIME NULL,
    UNIQUE KEY UX_SweepStakesMarkets_Market (MarketId)
);
