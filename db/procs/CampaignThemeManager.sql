-- Procedures of CampaignThemeManager: HTML themes of campaign (Type 1) and pre-screener (Type 2)
-- pages, one language each. The default theme (IsDefault) of a type and language is its active
-- theme: saving a theme as default takes the flag from the others of its type and language.
-- Campaigns get their themes through CampaignThemeMapping.
DELIMITER $$

-- The columns of CampaignTheme rows (ThemeId is the theme's ID).
DROP PROCEDURE IF EXISTS CampaignThemeRows $$
CREATE PROCEDURE CampaignThemeRows(IN Ids LONGTEXT)
BEGIN
    SELECT t.ID AS ThemeId, t.Type, t.LanguageId, IFNULL(l.LanguageName, '') AS LanguageName,
        IFNULL(t.ThemeURL, '') AS ThemeURL, t.ThemeName, CONCAT(t.ThemeName, ' (', t.ID, ')') AS ThemeNameWithID,
        t.IsDefault, IFNULL(t.HeaderHTML, '') AS HeaderHTML, IFNULL(t.RightbarHTML, '') AS RightbarHTML,
        IFNULL(t.LefttbarHTML, '') AS LefttbarHTML, IFNULL(t.FooterHTML, '') AS FooterHTML,
        t.ID, t.IsActive, t.CreatedBy, t.CreatedDate, t.ModifiedBy, t.ModifiedDate
    FROM CampaignTheme t LEFT JOIN Language l ON l.ID = t.LanguageId
    WHERE FIND_IN_SET(t.ID, Ids) > 0
    ORDER BY t.IsDefault DESC, t.ID;
END $$

-- Without @CampaignId (or 0): the active themes of the language (and type); with it: the themes
-- mapped to the campaign in that language (and type).
DROP PROCEDURE IF EXISTS CampaignThemeGet $$
CREATE PROCEDURE CampaignThemeGet(IN LanguageId INT, IN Type INT, IN CampaignId INT)
BEGIN
    DECLARE ids LONGTEXT;
    SELECT GROUP_CONCAT(t.ID) INTO ids FROM CampaignTheme t
    WHERE t.IsActive = 1 AND (LanguageId IS NULL OR t.LanguageId = LanguageId)
      AND (IFNULL(Type, 0) = 0 OR t.Type = Type)
      AND (IFNULL(CampaignId, 0) = 0
           OR EXISTS (SELECT 1 FROM CampaignThemeMapping m WHERE m.CampaignId = CampaignId AND m.ThemeId = t.ID));
    CALL CampaignThemeRows(IFNULL(ids, ''));
END $$

-- The pre-screener theme of a market: the default Type 2 theme in the language, or in the market's
-- default language when no language is given.
DROP PROCEDURE IF EXISTS PreScreenerThemeGet $$
CREATE PROCEDURE PreScreenerThemeGet(IN MarketId INT, IN LanguageId INT)
BEGIN
    DECLARE lang INT DEFAULT IFNULL(LanguageId, 0);
    DECLARE ids LONGTEXT;
    IF lang = 0 THEN
        SET lang = IFNULL((SELECT ml.LanguageId FROM MarketLanguage ml WHERE ml.MarketId = MarketId
                           ORDER BY ml.IsDefault DESC, ml.ID LIMIT 1), 0);
    END IF;
    SELECT GROUP_CONCAT(t.ID) INTO ids FROM CampaignTheme t
    WHERE t.IsActive = 1 AND t.IsDefault = 1 AND t.Type = 2 AND t.LanguageId = lang;
    CALL CampaignThemeRows(IFNULL(ids, ''));
END $$

-- One theme: the given @Id; else the campaign's theme of that language and type; else the default
-- theme of that language and type.
DROP PROCEDURE IF EXISTS DefaultCampaignThemeGet $$
CREATE PROCEDURE DefaultCampaignThemeGet(IN Id INT, IN LanguageId INT, IN Type INT, IN CampaignId INT)
BEGIN
    DECLARE themeId INT DEFAULT NULL;
    IF IFNULL(Id, 0) <> 0 THEN
        SELECT MAX(t.ID) INTO themeId FROM CampaignTheme t WHERE t.ID = Id AND t.IsActive = 1;
    END IF;
    IF themeId IS NULL AND IFNULL(CampaignId, 0) <> 0 THEN
        SELECT MIN(t.ID) INTO themeId FROM CampaignTheme t
        JOIN CampaignThemeMapping m ON m.ThemeId = t.ID AND m.CampaignId = CampaignId
        WHERE t.IsActive = 1 AND (LanguageId IS NULL OR t.LanguageId = LanguageId) AND (Type IS NULL OR t.Type = Type);
    END IF;
    IF themeId IS NULL THEN
        SELECT MIN(t.ID) INTO themeId FROM CampaignTheme t
        WHERE t.IsActive = 1 AND t.IsDefault = 1 AND (LanguageId IS NULL OR t.LanguageId = LanguageId)
          AND t.Type = IFNULL(Type, 1);
    END IF;
    CALL CampaignThemeRows(IFNULL(themeId, ''));
END $$

-- Admin grid: every theme, narrowed by whichever of id, name, language name and "name (id)" is given.
DROP PROCEDURE IF EXISTS GetAllCampaignTheme $$
CREATE PROCEDURE GetAllCampaignTheme(IN ThemeID INT, IN ThemeName VARCHAR(50), IN LanguageName VARCHAR(50),
    IN ThemeNameWithID VARCHAR(50))
BEGIN
    DECLARE ids LONGTEXT;
    SELECT GROUP_CONCAT(t.ID) INTO ids FROM CampaignTheme t LEFT JOIN Language l ON l.ID = t.LanguageId
    WHERE (IFNULL(ThemeID, 0) = 0 OR t.ID = ThemeID)
      AND (IFNULL(ThemeName, '') = '' OR t.ThemeName LIKE CONCAT('%', ThemeName, '%'))
      AND (IFNULL(LanguageName, '') = '' OR l.LanguageName LIKE CONCAT('%', LanguageName, '%'))
      AND (IFNULL(ThemeNameWithID, '') = '' OR CONCAT(t.ThemeName, ' (', t.ID, ')') LIKE CONCAT('%', ThemeNameWithID, '%'));
    CALL CampaignThemeRows(IFNULL(ids, ''));
END $$

-- The active theme: the default theme of the type and language (each filter optional).
DROP PROCEDURE IF EXISTS GetActiveTheme $$
CREATE PROCEDURE GetActiveTheme(IN Type INT, IN LanguageId INT, IN ThemeId INT)
BEGIN
    DECLARE ids LONGTEXT;
    SELECT GROUP_CONCAT(t.ID) INTO ids FROM CampaignTheme t
    WHERE t.IsActive = 1 AND t.IsDefault = 1 AND (IFNULL(Type, 0) = 0 OR t.Type = Type)
      AND (LanguageId IS NULL OR t.LanguageId = LanguageId) AND (IFNULL(ThemeId, 0) = 0 OR t.ID = ThemeId);
    CALL CampaignThemeRows(IFNULL(ids, ''));
END $$

DROP PROCEDURE IF EXISTS GetPerviewForTempTheme $$
CREATE PROCEDURE GetPerviewForTempTheme(IN ThemeId INT, IN LanguageId INT, IN Type INT)
BEGIN
    DECLARE ids LONGTEXT;
    SELECT GROUP_CONCAT(t.ID) INTO ids FROM CampaignTheme t
    WHERE t.ID = ThemeId AND (IFNULL(LanguageId, 0) = 0 OR t.LanguageId = LanguageId)
      AND (IFNULL(Type, 0) = 0 OR t.Type = Type);
    CALL CampaignThemeRows(IFNULL(ids, ''));
END $$

-- @Return: the saved theme's id; -1 when another theme of the type and language has the name.
DROP PROCEDURE IF EXISTS CampaignThemeSave $$
CREATE PROCEDURE CampaignThemeSave(IN ThemeId INT, IN Type INT, IN LanguageId INT, IN ThemeURL VARCHAR(1000),
    IN ThemeName VARCHAR(200), IN IsDefault TINYINT(1), IN CreatedBy INT, IN ModifiedBy INT, OUT `Return` INT)
BEGIN
    DECLARE savedId INT DEFAULT IFNULL(ThemeId, 0);
    IF EXISTS (SELECT 1 FROM CampaignTheme t WHERE t.ThemeName = ThemeName AND t.Type = Type
               AND t.LanguageId = LanguageId AND t.ID <> savedId AND t.IsActive = 1) THEN
        SET `Return` = -1;
    ELSE
        IF savedId = 0 THEN
            INSERT INTO CampaignTheme (Type, LanguageId, ThemeURL, ThemeName, IsDefault, CreatedBy, CreatedDate)
            VALUES (IFNULL(Type, 1), IFNULL(LanguageId, 0), ThemeURL, ThemeName, IFNULL(IsDefault, 0),
                IFNULL(CreatedBy, 0), NOW());
            SET savedId = LAST_INSERT_ID();
        ELSE
            UPDATE CampaignTheme t SET t.Type = IFNULL(Type, t.Type), t.LanguageId = IFNULL(LanguageId, t.LanguageId),
                t.ThemeURL = ThemeURL, t.ThemeName = IFNULL(ThemeName, t.ThemeName),
                t.IsDefault = IFNULL(IsDefault, t.IsDefault), t.ModifiedBy = IFNULL(ModifiedBy, 0), t.ModifiedDate = NOW()
            WHERE t.ID = savedId;
        END IF;
        IF EXISTS (SELECT 1 FROM CampaignTheme t WHERE t.ID = savedId) THEN
            IF IsDefault = 1 THEN
                UPDATE CampaignTheme t JOIN CampaignTheme s ON s.ID = savedId
                SET t.IsDefault = 0
                WHERE t.ID <> savedId AND t.Type = s.Type AND t.LanguageId = s.LanguageId;
            END IF;
            SET `Return` = savedId;
        ELSE
            SET `Return` = 0;
        END IF;
    END IF;
END $$

DROP PROCEDURE IF EXISTS CampaignThemeUpdate $$
CREATE PROCEDURE CampaignThemeUpdate(IN ThemeID INT, IN HeaderHtml LONGTEXT, IN RightbarHtml LONGTEXT,
    IN LeftbarHtml LONGTEXT, IN FooterHtml LONGTEXT)
BEGIN
    UPDATE CampaignTheme t SET t.HeaderHTML = HeaderHtml, t.RightbarHTML = RightbarHtml,
        t.LefttbarHTML = LeftbarHtml, t.FooterHTML = FooterHtml, t.ModifiedDate = NOW()
    WHERE t.ID = ThemeID;
END $$

DROP PROCEDURE IF EXISTS CampaignThemeDelete $$
CREATE PROCEDURE CampaignThemeDelete(IN ThemeID INT)
BEGIN
    DELETE m FROM CampaignThemeMapping m WHERE m.ThemeId = ThemeID;
    DELETE t FROM CampaignTheme t WHERE t.ID = ThemeID;
END $$

-- Gives the campaign the theme, in place of its theme of the same type and language; no theme
-- (NULL) takes all its themes away. @Return: 1 when done, 0 when the theme or campaign is unknown.
DROP PROCEDURE IF EXISTS CampaignThemeInsert $$
CREATE PROCEDURE CampaignThemeInsert(IN ThemeId INT, IN CampaignId INT, IN CreatedBy INT, IN ModifiedBy INT,
    OUT `Return` TINYINT(1))
BEGIN
    SET `Return` = 0;
    IF EXISTS (SELECT 1 FROM Campaign c WHERE c.ID = CampaignId) THEN
        IF ThemeId IS NULL THEN
            DELETE m FROM CampaignThemeMapping m WHERE m.CampaignId = CampaignId;
            SET `Return` = 1;
        ELSEIF EXISTS (SELECT 1 FROM CampaignTheme t WHERE t.ID = ThemeId AND t.IsActive = 1) THEN
            DELETE m FROM CampaignThemeMapping m
            JOIN CampaignTheme o ON o.ID = m.ThemeId
            JOIN CampaignTheme n ON n.ID = ThemeId
            WHERE m.CampaignId = CampaignId AND o.Type = n.Type AND o.LanguageId = n.LanguageId;
            INSERT INTO CampaignThemeMapping (CampaignId, ThemeId, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate)
            VALUES (CampaignId, ThemeId, IFNULL(CreatedBy, 0), NOW(), IFNULL(ModifiedBy, 0), NOW());
            SET `Return` = 1;
        END IF;
    END IF;
END $$

-- Campaigns with their themes, narrowed by whichever of campaign, theme, language, type and market is given.
DROP PROCEDURE IF EXISTS GetCampaignWithTheme $$
CREATE PROCEDURE GetCampaignWithTheme(IN CampaignId INT, IN ThemeId INT, IN LanguageId INT, IN Type INT, IN MarketId INT)
BEGIN
    SELECT c.ID AS CampaignId, c.CampaignName, c.MarketId, t.ID AS ThemeId, t.ThemeName, t.Type, t.LanguageId,
        IFNULL(l.LanguageName, '') AS LanguageName, IFNULL(t.ThemeURL, '') AS ThemeURL
    FROM CampaignThemeMapping m
    JOIN Campaign c ON c.ID = m.CampaignId
    JOIN CampaignTheme t ON t.ID = m.ThemeId
    LEFT JOIN Language l ON l.ID = t.LanguageId
    WHERE (IFNULL(CampaignId, 0) = 0 OR c.ID = CampaignId) AND (IFNULL(ThemeId, 0) = 0 OR t.ID = ThemeId)
      AND (LanguageId IS NULL OR t.LanguageId = LanguageId) AND (IFNULL(Type, 0) = 0 OR t.Type = Type)
      AND (IFNULL(MarketId, 0) = 0 OR c.MarketId = MarketId)
    ORDER BY c.ID, t.Type, t.LanguageId;
END $$

-- ThemeId of the default theme of the page type (@campaigntypeid; 1 campaign page when not given)
-- in the market's default language.
DROP PROCEDURE IF EXISTS GetDefaultTheme $$
CREATE PROCEDURE GetDefaultTheme(IN MarketId INT, IN campaigntypeid INT)
BEGIN
    SELECT t.ID AS ThemeId, t.ThemeName, t.LanguageId
    FROM CampaignTheme t
    WHERE t.IsActive = 1 AND t.IsDefault = 1 AND t.Type = IF(IFNULL(campaigntypeid, 0) = 0, 1, campaigntypeid)
      AND t.LanguageId = (SELECT ml.LanguageId FROM MarketLanguage ml WHERE ml.MarketId = MarketId
                          ORDER BY ml.IsDefault DESC, ml.ID LIMIT 1)
    ORDER BY t.ID
    LIMIT 1;
END $$

-- The language a campaign's theme of the type should use: the market's default language when it has
-- such a theme, else the first market language that has one, else the market's default language.
DROP PROCEDURE IF EXISTS GetDefaultLanguageForCampaignByMarket $$
CREATE PROCEDURE GetDefaultLanguageForCampaignByMarket(IN CampaignId INT, IN Type INT, OUT DefaultLangForTheme INT)
BEGIN
    SET DefaultLangForTheme = IFNULL((
        SELECT ml.LanguageId
        FROM Campaign c JOIN MarketLanguage ml ON ml.MarketId = c.MarketId
        WHERE c.ID = CampaignId
        ORDER BY EXISTS (SELECT 1 FROM CampaignTheme t WHERE t.LanguageId = ml.LanguageId AND t.IsActive = 1
                         AND (IFNULL(Type, 0) = 0 OR t.Type = Type)) DESC,
                 ml.IsDefault DESC, ml.ID
        LIMIT 1), 0);
END $$

DELIMITER ;
