-- Procedures of QuestionTypeManager: only the derived Get and Save (the entity has no members of its own,
-- so a save sets the active flag and audit fields).
DELIMITER $$

DROP PROCEDURE IF EXISTS GetQuestionType $$
CREATE PROCEDURE GetQuestionType(IN ID INT)
BEGIN
    SELECT t.ID, t.QuestionTypeName, t.IsActive, t.CreatedBy, t.CreatedDate, t.ModifiedBy, t.ModifiedDate
    FROM QuestionType t WHERE (ID IS NULL OR t.ID = ID) ORDER BY t.ID;
END $$

DROP PROCEDURE IF EXISTS SaveQuestionType $$
CREATE PROCEDURE SaveQuestionType(IN ID INT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME,
    IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    UPDATE QuestionType t SET t.IsActive = IFNULL(IsActive, t.IsActive), t.ModifiedBy = IFNULL(ModifiedBy, 0),
        t.ModifiedDate = IFNULL(ModifiedDate, NOW())
    WHERE t.ID = ID;
    CALL GetQuestionType(ID);
END $$

DELIMITER ;
