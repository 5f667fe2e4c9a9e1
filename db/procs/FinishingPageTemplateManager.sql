-- Procedures of FinishingPageTemplateManager: the survey end pages, one per template type and language.
DELIMITER $$

DROP PROCEDURE IF EXISTS FinishingPageTemplateGet $$
CREATE PROCEDURE FinishingPageTemplateGet(IN ID INT, IN TemplateType INT, IN LanguageID INT, IN MarketID INT)
BEGIN
    SELECT f.ID, f.TemplateContent, f.TemplateType, f.MarketID, f.LanguageID,
        f.IsActive, f.CreatedBy, f.CreatedDate, f.ModifiedBy, f.ModifiedDate
    FROM FinishingPageTemplate f
    WHERE (ID IS NULL OR f.ID = ID) AND (TemplateType IS NULL OR f.TemplateType = TemplateType)
      AND (LanguageID IS NULL OR f.LanguageID = LanguageID) AND (MarketID IS NULL OR f.MarketID = MarketID)
    ORDER BY f.LanguageID, f.TemplateType;
END $$

-- ID 0 updates the template of the same type and language when there is one.
DROP PROCEDURE IF EXISTS FinishingPageTemplateSave $$
CREATE PROCEDURE FinishingPageTemplateSave(IN ID INT, IN TemplateContent LONGTEXT, IN TemplateType INT, IN LanguageID INT,
    IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT NULLIF(ID, 0);
    IF savedId IS NULL THEN
        SELECT f.ID INTO savedId FROM FinishingPageTemplate f
        WHERE f.TemplateType = TemplateType AND f.LanguageID = LanguageID ORDER BY f.ID LIMIT 1;
    END IF;
    IF savedId IS NULL THEN
        INSERT INTO FinishingPageTemplate (TemplateContent, TemplateType, LanguageID, IsActive, CreatedBy, CreatedDate)
        VALUES (TemplateContent, IFNULL(TemplateType, 0), IFNULL(LanguageID, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0),
            IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE FinishingPageTemplate f
        SET f.TemplateContent = TemplateContent, f.TemplateType = IFNULL(TemplateType, f.TemplateType),
            f.LanguageID = IFNULL(LanguageID, f.LanguageID), f.IsActive = IFNULL(IsActive, f.IsActive),
            f.ModifiedBy = IFNULL(ModifiedBy, 0), f.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE f.ID = savedId;
    END IF;
    CALL FinishingPageTemplateGet(savedId, NULL, NULL, NULL);
END $$

-- The end-page templates of a language (every template type).
DROP PROCEDURE IF EXISTS FinishingPageTemplateContentGet $$
CREATE PROCEDURE FinishingPageTemplateContentGet(IN LanguageID INT)
BEGIN
    SELECT f.ID, f.TemplateType, f.TemplateContent, f.LanguageID
    FROM FinishingPageTemplate f WHERE f.LanguageID = LanguageID AND f.IsActive = 1 ORDER BY f.TemplateType;
END $$

DELIMITER ;
