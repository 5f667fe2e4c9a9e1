-- Procedures of FAQManager: questions and answers per category, market and language. FAQGet serves both the derived
-- Get (GetFAQ sets the suffix) and FAQGet(@FAQCategoryID); the inherited Save is SaveFAQ on a fresh manager and
-- FAQSave after a GetFAQ, and GetFAQ is the inherited Get on a fresh manager: the same procedures.
DELIMITER $$

DROP PROCEDURE IF EXISTS FAQGet $$
CREATE PROCEDURE FAQGet(IN ID INT, IN FAQCategoryId INT, IN MarketId INT, IN LanguageId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT f.ID, f.FAQCategoryId, c.Category, f.MarketId, f.LanguageId, f.Question, f.Answer, f.IsActive, f.CreatedBy,
        f.CreatedDate, f.ModifiedBy, f.ModifiedDate
    FROM FAQ f
    LEFT JOIN FAQCategory c ON c.ID = f.FAQCategoryId
    WHERE (ID IS NULL OR f.ID = ID) AND (FAQCategoryId IS NULL OR f.FAQCategoryId = FAQCategoryId)
      AND (MarketId IS NULL OR f.MarketId = MarketId) AND (LanguageId IS NULL OR f.LanguageId = LanguageId)
      AND (IsActive IS NULL OR f.IsActive = IsActive)
    ORDER BY f.FAQCategoryId, f.ID;
END $$

DROP PROCEDURE IF EXISTS GetFAQ $$
CREATE PROCEDURE GetFAQ(IN ID INT, IN FAQCategoryId INT, IN MarketId INT, IN LanguageId INT, IN IsActive TINYINT(1))
BEGIN
    CALL FAQGet(ID, FAQCategoryId, MarketId, LanguageId, IsActive);
END $$

DROP PROCEDURE IF EXISTS FAQSave $$
CREATE PROCEDURE FAQSave(IN ID INT, IN FAQCategoryId INT, IN MarketId INT, IN LanguageId INT, IN Question TEXT,
    IN Answer TEXT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT,
    IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO FAQ (FAQCategoryId, MarketId, LanguageId, Question, Answer, IsActive, CreatedBy, CreatedDate)
        VALUES (IFNULL(FAQCategoryId, 0), IFNULL(MarketId, 0), IFNULL(LanguageId, 0), Question, Answer,
            IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE FAQ f
        SET f.FAQCategoryId = IFNULL(FAQCategoryId, 0), f.MarketId = IFNULL(MarketId, 0),
            f.LanguageId = IFNULL(LanguageId, 0), f.Question = Question, f.Answer = Answer,
            f.IsActive = IFNULL(IsActive, f.IsActive), f.ModifiedBy = IFNULL(ModifiedBy, 0),
            f.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE f.ID = ID;
    END IF;
    CALL FAQGet(savedId, NULL, NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS SaveFAQ $$
CREATE PROCEDURE SaveFAQ(IN ID INT, IN FAQCategoryId INT, IN MarketId INT, IN LanguageId INT, IN Question TEXT,
    IN Answer TEXT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT,
    IN ModifiedDate DATETIME)
BEGIN
    CALL FAQSave(ID, FAQCategoryId, MarketId, LanguageId, Question, Answer, IsActive, CreatedBy, CreatedDate, ModifiedBy,
        ModifiedDate);
END $$

DELIMITER ;
