-- Procedures of PSStaticContentManager (only the inherited Get and Save: the names without the suffix).
DELIMITER $$

DROP PROCEDURE IF EXISTS GetPSStaticContent $$
CREATE PROCEDURE GetPSStaticContent(IN ID INT, IN MarketId INT, IN LanguageId INT, IN ContentName VARCHAR(200),
    IN IsActive TINYINT(1))
BEGIN
    SELECT c.ID, IFNULL(c.MarketId, 0) AS MarketId, IFNULL(c.LanguageId, 0) AS LanguageId, c.ContentName, c.Content,
        c.IsActive, c.CreatedBy, c.CreatedDate, c.ModifiedBy, c.ModifiedDate
    FROM PSStaticContent c
    WHERE (ID IS NULL OR c.ID = ID) AND (MarketId IS NULL OR c.MarketId = MarketId)
      AND (LanguageId IS NULL OR c.LanguageId = LanguageId) AND (ContentName IS NULL OR c.ContentName = ContentName)
      AND (IsActive IS NULL OR c.IsActive = IsActive)
    ORDER BY c.MarketId, c.ContentName, c.LanguageId, c.ID;
END $$

DROP PROCEDURE IF EXISTS SavePSStaticContent $$
CREATE PROCEDURE SavePSStaticContent(IN ID INT, IN MarketId INT, IN LanguageId INT, IN ContentName VARCHAR(200),
    IN Content LONGTEXT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT,
    IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO PSStaticContent (MarketId, LanguageId, ContentName, Content, IsActive, CreatedBy, CreatedDate)
        VALUES (NULLIF(MarketId, 0), NULLIF(LanguageId, 0), ContentName, Content, IFNULL(IsActive, 1), IFNULL(CreatedBy, 0),
            IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE PSStaticContent c
        SET c.MarketId = NULLIF(MarketId, 0), c.LanguageId = NULLIF(LanguageId, 0), c.ContentName = ContentName,
            c.Content = Content, c.IsActive = IFNULL(IsActive, c.IsActive), c.ModifiedBy = IFNULL(ModifiedBy, 0),
            c.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE c.ID = ID;
    END IF;
    CALL GetPSStaticContent(savedId, NULL, NULL, NULL, NULL);
END $$

DELIMITER ;
