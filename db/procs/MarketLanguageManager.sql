-- Procedures of MarketLanguageManager; LanguageManager.GetLanguageByMarketIdPS calls LanguageByMarketGet too.
DELIMITER $$

DROP PROCEDURE IF EXISTS MarketLanguageGet $$
CREATE PROCEDURE MarketLanguageGet(IN ID INT, IN MarketId INT, IN LanguageId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT ml.ID, ml.MarketId, ml.LanguageId, ml.IsActive, ml.CreatedBy, ml.CreatedDate, ml.ModifiedBy, ml.ModifiedDate
    FROM MarketLanguage ml
    WHERE (ID IS NULL OR ml.ID = ID) AND (MarketId IS NULL OR ml.MarketId = MarketId)
      AND (LanguageId IS NULL OR ml.LanguageId = LanguageId) AND (IsActive IS NULL OR ml.IsActive = IsActive)
    ORDER BY ml.MarketId, ml.IsDefault DESC, ml.LanguageId;
END $$

-- Every market's live languages, or one market's when MarketId is given.
DROP PROCEDURE IF EXISTS LanguageByMarketGet $$
CREATE PROCEDURE LanguageByMarketGet(IN MarketId INT)
BEGIN
    SELECT ml.MarketId, m.MarketName, l.ID, l.ID AS LanguageId, l.LanguageName, l.LanguageCulture, ml.IsDefault
    FROM MarketLanguage ml
    JOIN Market m ON m.ID = ml.MarketId
    JOIN Language l ON l.ID = ml.LanguageId
    WHERE (MarketId IS NULL OR ml.MarketId = MarketId) AND ml.IsActive = 1 AND l.IsActive = 1
    ORDER BY m.MarketName, ml.IsDefault DESC, l.LanguageName;
END $$

DROP PROCEDURE IF EXISTS GetLanguageByMarket $$
CREATE PROCEDURE GetLanguageByMarket(IN MarketId INT)
BEGIN
    SELECT l.ID, l.ID AS LanguageId, l.LanguageName, l.LanguageCulture, ml.IsDefault
    FROM MarketLanguage ml
    JOIN Language l ON l.ID = ml.LanguageId
    WHERE ml.MarketId = MarketId AND ml.IsActive = 1 AND l.IsActive = 1
    ORDER BY ml.IsDefault DESC, l.LanguageName;
END $$

-- Panel builder / mobile app: the market's languages, then always one row with the market's IdForMobile (NULL
-- when the market has none or does not exist).
DROP PROCEDURE IF EXISTS GetLanguageByMarketPB $$
CREATE PROCEDURE GetLanguageByMarketPB(IN MarketId INT)
BEGIN
    SELECT l.ID, l.LanguageName, l.LanguageCulture, l.IsActive
    FROM MarketLanguage ml
    JOIN Language l ON l.ID = ml.LanguageId
    WHERE ml.MarketId = MarketId AND ml.IsActive = 1 AND l.IsActive = 1
    ORDER BY ml.IsDefault DESC, l.LanguageName;
    SELECT (SELECT m.IdForMobile FROM Market m WHERE m.ID = MarketId) AS IdForMobile;
END $$

-- One latest-news text per market and language: inserted or replaced.
DROP PROCEDURE IF EXISTS MarketLatestnewsSave $$
CREATE PROCEDURE MarketLatestnewsSave(IN MarketId INT, IN LanguageId INT, IN LatestNews TEXT)
BEGIN
    INSERT INTO MarketLatestNews (MarketId, LanguageId, LatestNews, CreatedDate)
    VALUES (MarketId, LanguageId, LatestNews, NOW())
    ON DUPLICATE KEY UPDATE LatestNews = VALUES(LatestNews), ModifiedDate = NOW();
END $$

DROP PROCEDURE IF EXISTS LatestNewsByMarketGet $$
CREATE PROCEDURE LatestNewsByMarketGet(IN MarketId INT, IN LanguageId INT)
BEGIN
    SELECT n.ID, n.MarketId, n.LanguageId, n.LatestNews, n.CreatedDate, n.ModifiedDate
    FROM MarketLatestNews n
    WHERE n.MarketId = MarketId AND n.LanguageId = LanguageId AND n.IsActive = 1;
END $$

DELIMITER ;
