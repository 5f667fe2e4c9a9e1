-- Procedures of StaticPagesManager: content pages of the panel site per market and language. A top-level page has
-- ParentID 0, its translations have ParentID = that page. The page's market and country come from MarketGet and
-- CountryGet (MarketID, CountryID of each row).
DELIMITER $$

-- Derived Get: filters on each parameter given (ParentStaticPagesGet sends ParentID 0, StaticPagesGetPortal IsActive).
DROP PROCEDURE IF EXISTS StaticPagesGet $$
CREATE PROCEDURE StaticPagesGet(IN ID INT, IN ParentID INT, IN MarketID INT, IN CountryID INT, IN LanguageId INT,
    IN PageName VARCHAR(200), IN IsActive TINYINT(1))
BEGIN
    SELECT p.ID, p.ParentID, p.MarketID, p.CountryID, IFNULL(p.LanguageId, 0) AS LanguageId, p.PageName, p.PageContent,
        p.IsActive, p.CreatedBy, p.CreatedDate, p.ModifiedBy, p.ModifiedDate,
        TRIM(CONCAT(IFNULL(u.FirstName, ''), ' ', IFNULL(u.LastName, ''))) AS CreatedByName,
        l.LanguageName, l.LanguageCulture, IF(p.IsActive = 1, 'Yes', 'No') AS Display
    FROM StaticPages p
    LEFT JOIN Language l ON l.ID = p.LanguageId
    LEFT JOIN Users u ON u.ID = p.CreatedBy
    WHERE (ID IS NULL OR p.ID = ID) AND (ParentID IS NULL OR p.ParentID = ParentID)
      AND (MarketID IS NULL OR p.MarketID = MarketID) AND (CountryID IS NULL OR p.CountryID = CountryID)
      AND (LanguageId IS NULL OR p.LanguageId = LanguageId) AND (PageName IS NULL OR p.PageName = PageName)
      AND (IsActive IS NULL OR p.IsActive = IsActive)
    ORDER BY p.MarketID, IF(p.ParentID = 0, p.ID, p.ParentID), p.ParentID, p.ID;
END $$

-- Derived Save (MarketID and CountryID from the page's Market and Country); returns the saved page.
DROP PROCEDURE IF EXISTS StaticPagesSave $$
CREATE PROCEDURE StaticPagesSave(IN ID INT, IN ParentID INT, IN PageName VARCHAR(200), IN PageContent LONGTEXT,
    IN LanguageId INT, IN MarketID INT, IN CountryID INT, IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO StaticPages (ParentID, MarketID, CountryID, LanguageId, PageName, PageContent, IsActive, CreatedBy,
            CreatedDate)
        VALUES (IFNULL(ParentID, 0), MarketID, CountryID, NULLIF(LanguageId, 0), PageName, PageContent,
            IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE StaticPages p
        SET p.ParentID = IFNULL(ParentID, p.ParentID), p.MarketID = MarketID, p.CountryID = CountryID,
            p.LanguageId = NULLIF(LanguageId, 0), p.PageName = PageName, p.PageContent = PageContent,
            p.IsActive = IFNULL(IsActive, p.IsActive), p.ModifiedBy = IFNULL(ModifiedBy, 0),
            p.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE p.ID = ID;
    END IF;
    CALL StaticPagesGet(savedId, NULL, NULL, NULL, NULL, NULL, NULL);
END $$

-- The live page of that name in a market, in each of its languages.
DROP PROCEDURE IF EXISTS StaticPagesGetPageName $$
CREATE PROCEDURE StaticPagesGetPageName(IN MarketID INT, IN PageName VARCHAR(200))
BEGIN
    SELECT p.ID, p.ParentID, p.MarketID, p.CountryID, IFNULL(p.LanguageId, 0) AS LanguageId, p.PageName, p.PageContent,
        p.IsActive, l.LanguageName, l.LanguageCulture
    FROM StaticPages p LEFT JOIN Language l ON l.ID = p.LanguageId
    WHERE p.MarketID = MarketID AND p.PageName = PageName AND p.IsActive = 1
    ORDER BY p.ParentID, p.ID;
END $$

-- The live page PageID of a market with its translations.
DROP PROCEDURE IF EXISTS StaticPagesGetID $$
CREATE PROCEDURE StaticPagesGetID(IN MarketID INT, IN PageID INT)
BEGIN
    SELECT p.ID, p.ParentID, p.MarketID, p.CountryID, IFNULL(p.LanguageId, 0) AS LanguageId, p.PageName, p.PageContent,
        p.IsActive, l.LanguageName, l.LanguageCulture
    FROM StaticPages p LEFT JOIN Language l ON l.ID = p.LanguageId
    WHERE p.MarketID = MarketID AND (p.ID = PageID OR p.ParentID = PageID) AND p.IsActive = 1
    ORDER BY p.ParentID, p.ID;
END $$

-- Deletes a page with its translations.
DROP PROCEDURE IF EXISTS StaticPagesDelete $$
CREATE PROCEDURE StaticPagesDelete(IN ID INT)
BEGIN
    DELETE p FROM StaticPages p WHERE p.ID = ID OR (IFNULL(ID, 0) <> 0 AND p.ParentID = ID);
END $$

DELIMITER ;
