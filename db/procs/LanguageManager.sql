-- Procedures of LanguageManager (LanguageByMarketGet is in MarketLanguageManager.sql).
DELIMITER $$

DROP PROCEDURE IF EXISTS LanguageGet $$
CREATE PROCEDURE LanguageGet(IN ID INT, IN LanguageName VARCHAR(100), IN LanguageCulture VARCHAR(20), IN IsActive TINYINT(1))
BEGIN
    SELECT l.ID, l.LanguageName, l.LanguageCulture, l.IsActive, l.CreatedBy, l.CreatedDate, l.ModifiedBy, l.ModifiedDate
    FROM Language l
    WHERE (ID IS NULL OR l.ID = ID) AND (LanguageName IS NULL OR l.LanguageName = LanguageName)
      AND (LanguageCulture IS NULL OR l.LanguageCulture = LanguageCulture)
      AND (IsActive IS NULL OR l.IsActive = IsActive)
    ORDER BY l.ID;
END $$

-- The live languages of a market, its default language first.
DROP PROCEDURE IF EXISTS GetLanguageByMarketId $$
CREATE PROCEDURE GetLanguageByMarketId(IN MarketId INT)
BEGIN
    SELECT l.ID, l.LanguageName, l.LanguageCulture
    FROM MarketLanguage ml
    JOIN Language l ON l.ID = ml.LanguageId
    WHERE ml.MarketId = MarketId AND ml.IsActive = 1 AND l.IsActive = 1
    ORDER BY ml.IsDefault DESC, l.LanguageName;
END $$

-- The market's languages that the static page ParentId has no live translation in yet
-- (for a new page, ParentId 0, every language of the market).
DROP PROCEDURE IF EXISTS GetLanguageByStaticPages $$
CREATE PROCEDURE GetLanguageByStaticPages(IN MarketId INT, IN ParentId INT)
BEGIN
    SELECT l.ID, l.LanguageName, l.LanguageCulture
    FROM MarketLanguage ml
    JOIN Language l ON l.ID = ml.LanguageId
    WHERE ml.MarketId = MarketId AND ml.IsActive = 1 AND l.IsActive = 1
      AND NOT EXISTS (SELECT 1 FROM StaticPages p
                      WHERE IFNULL(ParentId, 0) <> 0 AND p.IsActive = 1 AND p.LanguageId = l.ID
                        AND (p.ID = ParentId OR p.ParentID = ParentId))
    ORDER BY ml.IsDefault DESC, l.LanguageName;
END $$

DELIMITER ;
