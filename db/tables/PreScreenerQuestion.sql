CREATE TABLE PreScreenerQuestion (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PreScreenerId INT NOT NULL,
    MarketId INT NOT NULL DEFAULT 0,
    QuestionId INT NOT NULL,
    Sequence INT NOT NULL DEFAULT 0,
    Mandatory TINYINT(1) NOT NULL DEFAULT 0,
    KEY IX_PreScreenerQuestion (PreScreenerId, MarketId)
);
