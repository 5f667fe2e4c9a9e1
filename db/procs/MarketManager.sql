-- Procedures of MarketManager (markets with their country; the country rows come from CountryGet).
DELIMITER $$

-- Derived Get. MarketName searches by part of the name, CountryCode by the market's country;
-- MarktStyle (sent by MarketGet(bool) for the style pages) lists the live markets only.
DROP PROCEDURE IF EXISTS MarketGet $$
CREATE PROCEDURE MarketGet(IN ID INT, IN MarketName VARCHAR(100), IN CountryCode VARCHAR(10), IN CountryID INT,
    IN IsActive TINYINT(1), IN MarktStyle TINYINT(1))
BEGIN
    SELECT m.ID, m.MarketName, m.CountryID, m.HelpDeskEmailId, m.IncentiveThreshold, m.IncentiveThreshold2,
        m.IncentiveThreshold3, m.ConversionRate, m.JoiningPoints, m.IsOfflineIncentivesOn, m.IsActive,
        m.CreatedBy, m.CreatedDate, m.ModifiedBy, m.ModifiedDate
    FROM Market m
    LEFT JOIN Country c ON c.ID = m.CountryID
    WHERE (ID IS NULL OR m.ID = ID)
      AND (MarketName IS NULL OR m.MarketName LIKE CONCAT('%', MarketName, '%'))
      AND (CountryCode IS NULL OR c.CountryCode = CountryCode)
      AND (CountryID IS NULL OR m.CountryID = CountryID)
      AND (IsActive IS NULL OR m.IsActive = IsActive)
      AND (IFNULL(MarktStyle, 0) = 0 OR m.IsActive = 1)
    ORDER BY m.MarketName, m.ID;
END $$

-- Derived Save: SaveMarket leaves the redemption settings and the help-desk address out (NULL),
-- so an update keeps them; SaveMarketByID sends them all.
DROP PROCEDURE IF EXISTS MarketSave $$
CREATE PROCEDURE MarketSave(IN ID INT, IN MarketName VARCHAR(100), IN CountryID INT, IN HelpDeskEmailId VARCHAR(200),
    IN IncentiveThreshold INT, IN ConversionRate DECIMAL(18,4), IN JoiningPoints INT, IN IncentiveThreshold2 INT,
    IN IncentiveThreshold3 INT, IN IsOfflineIncentivesOn TINYINT(1), IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Market (MarketName, CountryID, HelpDeskEmailId, IncentiveThreshold, ConversionRate, JoiningPoints,
            IncentiveThreshold2, IncentiveThreshold3, IsOfflineIncentivesOn, IsActive, CreatedBy, CreatedDate)
        VALUES (MarketName, CountryID, HelpDeskEmailId, IFNULL(IncentiveThreshold, 0), IFNULL(ConversionRate, 0),
            IFNULL(JoiningPoints, 0), IFNULL(IncentiveThreshold2, 0), IFNULL(IncentiveThreshold3, 0),
            IFNULL(IsOfflineIncentivesOn, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Market m
        SET m.MarketName = IFNULL(MarketName, m.MarketName), m.CountryID = IFNULL(CountryID, m.CountryID),
            m.HelpDeskEmailId = IFNULL(HelpDeskEmailId, m.HelpDeskEmailId),
            m.IncentiveThreshold = IFNULL(IncentiveThreshold, m.IncentiveThreshold),
            m.ConversionRate = IFNULL(ConversionRate, m.ConversionRate),
            m.JoiningPoints = IFNULL(JoiningPoints, m.JoiningPoints),
            m.IncentiveThreshold2 = IFNULL(IncentiveThreshold2, m.IncentiveThreshold2),
            m.IncentiveThreshold3 = IFNULL(IncentiveThreshold3, m.IncentiveThreshold3),
            m.IsOfflineIncentivesOn = IFNULL(IsOfflineIncentivesOn, m.IsOfflineIncentivesOn),
            m.IsActive = IFNULL(IsActive, m.IsActive),
            m.ModifiedBy = IFNULL(ModifiedBy, 0), m.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE m.ID = ID;
    END IF;
    CALL MarketGet(savedId, NULL, NULL, NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS MarketRedemptionSave $$
CREATE PROCEDURE MarketRedemptionSave(IN IncentiveThreshold INT, IN ConversionRate DECIMAL(18,4), IN ID INT,
    IN ModifiedDate DATETIME, IN ModifiedBy INT, IN JoiningPoints INT, IN IncentiveThreshold2 INT,
    IN IncentiveThreshold3 INT, IN IsOfflineIncentivesOn TINYINT(1))
BEGIN
    UPDATE Market m
    SET m.IncentiveThreshold = IFNULL(IncentiveThreshold, 0), m.ConversionRate = IFNULL(ConversionRate, 0),
        m.JoiningPoints = IFNULL(JoiningPoints, 0), m.IncentiveThreshold2 = IFNULL(IncentiveThreshold2, 0),
        m.IncentiveThreshold3 = IFNULL(IncentiveThreshold3, 0),
        m.IsOfflineIncentivesOn = IFNULL(IsOfflineIncentivesOn, 0),
        m.ModifiedBy = IFNULL(ModifiedBy, 0), m.ModifiedDate = IFNULL(ModifiedDate, NOW())
    WHERE m.ID = ID;
END $$

-- The market drop-down: ID and name of each live market.
DROP PROCEDURE IF EXISTS MarketIdNameGet $$
CREATE PROCEDURE MarketIdNameGet()
BEGIN
    SELECT m.ID, m.MarketName FROM Market m WHERE m.IsActive = 1 ORDER BY m.MarketName, m.ID;
END $$

-- Soft delete: the market keeps its row with the IsActive the caller sends (false when deleting).
DROP PROCEDURE IF EXISTS MarketDelete $$
CREATE PROCEDURE MarketDelete(IN ID INT, IN ModifiedDate DATETIME, IN ModifiedBy INT, IN IsActive TINYINT(1))
BEGIN
    UPDATE Market m
    SET m.IsActive = IFNULL(IsActive, 0), m.ModifiedBy = IFNULL(ModifiedBy, 0),
        m.ModifiedDate = IFNULL(ModifiedDate, NOW())
    WHERE m.ID = ID;
END $$

DROP PROCEDURE IF EXISTS GetMarketsSocialInfo $$
CREATE PROCEDURE GetMarketsSocialInfo(IN marketId INT)
BEGIN
    SELECT m.ID AS MarketId, m.MarketName, m.FBLink, m.TwitterUrl, m.LinkedInUrl, m.HelpDeskEmailId
    FROM Market m WHERE m.ID = marketId;
END $$

DROP PROCEDURE IF EXISTS GetMarketsGoogleAnalytics $$
CREATE PROCEDURE GetMarketsGoogleAnalytics(IN marketId INT)
BEGIN
    SELECT m.ID AS MarketId, m.MarketName, m.GoogleAnalyticsCode FROM Market m WHERE m.ID = marketId;
END $$

-- The redemption thresholds of one market.
DROP PROCEDURE IF EXISTS USP_Gettherholdvale $$
CREATE PROCEDURE USP_Gettherholdvale(IN ID INT)
BEGIN
    SELECT m.ID, m.IncentiveThreshold, m.IncentiveThreshold2, m.IncentiveThreshold3, m.ConversionRate,
        m.JoiningPoints, m.IsOfflineIncentivesOn
    FROM Market m WHERE m.ID = ID;
END $$

DELIMITER ;
