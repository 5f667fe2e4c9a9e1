-- Procedures of QuestionCategoryManager (derived Get).
DELIMITER $$

DROP PROCEDURE IF EXISTS QuestionCategoryGet $$
CREATE PROCEDURE QuestionCategoryGet(IN ID INT, IN CategoryName VARCHAR(200))
BEGIN
    SELECT c.ID, c.CategoryName, c.IsActive, c.CreatedBy, c.CreatedDate, c.ModifiedBy, c.ModifiedDate
    FROM QuestionCategory c
    WHERE c.IsActive = 1 AND (ID IS NULL OR c.ID = ID) AND (CategoryName IS NULL OR c.CategoryName = CategoryName)
    ORDER BY c.CategoryName;
END $$

DELIMITER ;
