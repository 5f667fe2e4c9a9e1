-- Procedures of FAQCategoryManager: FAQ categories per language. As for FAQManager, the inherited Get and Save take
-- the suffixed names after GetFAQCategoy and the prefixed ones on a fresh manager: the same procedures.
DELIMITER $$

DROP PROCEDURE IF EXISTS FAQCategoryGet $$
CREATE PROCEDURE FAQCategoryGet(IN ID INT, IN Category VARCHAR(200), IN LanguageId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT c.ID, c.Category, c.LanguageId, c.IsActive, c.CreatedBy, c.CreatedDate, c.ModifiedBy, c.ModifiedDate
    FROM FAQCategory c
    WHERE (ID IS NULL OR c.ID = ID) AND (Category IS NULL OR c.Category = Category)
      AND (LanguageId IS NULL OR c.LanguageId = LanguageId) AND (IsActive IS NULL OR c.IsActive = IsActive)
    ORDER BY c.LanguageId, c.Category, c.ID;
END $$

DROP PROCEDURE IF EXISTS GetFAQCategory $$
CREATE PROCEDURE GetFAQCategory(IN ID INT, IN Category VARCHAR(200), IN LanguageId INT, IN IsActive TINYINT(1))
BEGIN
    CALL FAQCategoryGet(ID, Category, LanguageId, IsActive);
END $$

DROP PROCEDURE IF EXISTS FAQCategorySave $$
CREATE PROCEDURE FAQCategorySave(IN ID INT, IN Category VARCHAR(200), IN LanguageId INT, IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO FAQCategory (Category, LanguageId, IsActive, CreatedBy, CreatedDate)
        VALUES (Category, IFNULL(LanguageId, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE FAQCategory c
        SET c.Category = Category, c.LanguageId = IFNULL(LanguageId, 0), c.IsActive = IFNULL(IsActive, c.IsActive),
            c.ModifiedBy = IFNULL(ModifiedBy, 0), c.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE c.ID = ID;
    END IF;
    CALL FAQCategoryGet(savedId, NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS SaveFAQCategory $$
CREATE PROCEDURE SaveFAQCategory(IN ID INT, IN Category VARCHAR(200), IN LanguageId INT, IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    CALL FAQCategorySave(ID, Category, LanguageId, IsActive, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate);
END $$

DELIMITER ;
