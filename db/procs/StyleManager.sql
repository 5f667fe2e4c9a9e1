-- Procedures of StyleManager: the header and footer files of each market's panel site (one style a market).
DELIMITER $$

DROP PROCEDURE IF EXISTS StyleGet $$
CREATE PROCEDURE StyleGet(IN MarketID INT)
BEGIN
    SELECT s.ID, s.MarketID, m.MarketName, s.HeaderFilePath, s.FooterFilePath, s.IsActive, s.CreatedBy, s.CreatedDate,
        s.ModifiedBy, s.ModifiedDate
    FROM Style s
    LEFT JOIN Market m ON m.ID = s.MarketID
    WHERE (MarketID IS NULL OR s.MarketID = MarketID)
    ORDER BY m.MarketName, s.MarketID;
END $$

-- Saves the market's style (a new one or the one it has); returns it.
DROP PROCEDURE IF EXISTS StyleSave $$
CREATE PROCEDURE StyleSave(IN MarketID INT, IN HeaderFilePath VARCHAR(500), IN FooterFilePath VARCHAR(500))
BEGIN
    IF EXISTS (SELECT 1 FROM Style s WHERE s.MarketID = MarketID) THEN
        UPDATE Style s
        SET s.HeaderFilePath = HeaderFilePath, s.FooterFilePath = FooterFilePath, s.IsActive = 1, s.ModifiedDate = NOW()
        WHERE s.MarketID = MarketID;
    ELSE
        INSERT INTO Style (MarketID, HeaderFilePath, FooterFilePath, CreatedDate)
        VALUES (MarketID, HeaderFilePath, FooterFilePath, NOW());
    END IF;
    CALL StyleGet(MarketID);
END $$

DROP PROCEDURE IF EXISTS StyleDelete $$
CREATE PROCEDURE StyleDelete(IN MarketID INT)
BEGIN
    DELETE s FROM Style s WHERE s.MarketID = MarketID;
    SELECT ROW_COUNT() AS Deleted;
END $$

-- The live markets that have a style (their panel site's theme).
DROP PROCEDURE IF EXISTS MarketThemeGet $$
CREATE PROCEDURE MarketThemeGet()
BEGIN
    SELECT m.ID, m.MarketName, m.CountryID, m.HelpDeskEmailId, m.IncentiveThreshold, m.IncentiveThreshold2,
        m.IncentiveThreshold3, m.ConversionRate, m.JoiningPoints, m.IsOfflineIncentivesOn, m.IsActive, m.CreatedBy,
        m.CreatedDate, m.ModifiedBy, m.ModifiedDate
    FROM Market m
    WHERE m.IsActive = 1 AND EXISTS (SELECT 1 FROM Style s WHERE s.MarketID = m.ID)
    ORDER BY m.MarketName, m.ID;
END $$

DELIMITER ;
