-- Procedures of OperatorManager: the comparison operators each question type offers. QuestionId picks
-- the type of that question (QuestionCategoryId, when given, must be the question's category).
DELIMITER $$

DROP PROCEDURE IF EXISTS OperatorGet $$
CREATE PROCEDURE OperatorGet(IN ID INT, IN QuestionTypeId INT, IN QuestionTypeName VARCHAR(100), IN QuestionId INT,
    IN QuestionCategoryId INT, IN IsVisible TINYINT(1))
BEGIN
    IF QuestionId IS NOT NULL THEN
        SELECT tp.ID, o.ID AS OperatorID, o.OperatorName, o.OperatorText, o.Description, tp.QuestionTypeID,
            qt.QuestionTypeName, q.ID AS QuestionId, tp.IsVisible, o.IsActive
        FROM Question q
        JOIN QuestionTypeOperator tp ON tp.QuestionTypeID = q.QuestionTypeId
        JOIN Operator o ON o.ID = tp.OperatorID AND o.IsActive = 1
        LEFT JOIN QuestionType qt ON qt.ID = tp.QuestionTypeID
        WHERE q.ID = QuestionId AND (QuestionCategoryId IS NULL OR q.QuestionCategoryId = QuestionCategoryId)
          AND (ID IS NULL OR o.ID = ID) AND (IsVisible IS NULL OR tp.IsVisible = IsVisible)
        ORDER BY tp.ID;
    ELSE
        SELECT tp.ID, o.ID AS OperatorID, o.OperatorName, o.OperatorText, o.Description, tp.QuestionTypeID,
            qt.QuestionTypeName, 0 AS QuestionId, tp.IsVisible, o.IsActive
        FROM QuestionTypeOperator tp
        JOIN Operator o ON o.ID = tp.OperatorID AND o.IsActive = 1
        LEFT JOIN QuestionType qt ON qt.ID = tp.QuestionTypeID
        WHERE (QuestionTypeId IS NULL OR tp.QuestionTypeID = QuestionTypeId)
          AND (QuestionTypeName IS NULL OR qt.QuestionTypeName = QuestionTypeName)
          AND (ID IS NULL OR o.ID = ID) AND (IsVisible IS NULL OR tp.IsVisible = IsVisible)
        ORDER BY tp.QuestionTypeID, tp.ID;
    END IF;
END $$

-- Panel builder (OperatorGetPB): the same operators, only those shown to users.
DROP PROCEDURE IF EXISTS GetOperator $$
CREATE PROCEDURE GetOperator(IN ID INT, IN QuestionTypeId INT, IN QuestionTypeName VARCHAR(100), IN QuestionId INT,
    IN QuestionCategoryId INT)
BEGIN
    CALL OperatorGet(ID, QuestionTypeId, QuestionTypeName, QuestionId, QuestionCategoryId, 1);
END $$

DELIMITER ;
