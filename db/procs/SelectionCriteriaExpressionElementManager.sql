-- Procedures of SelectionCriteriaExpressionElementManager, and the functions that the element tables of the
-- criteria managers share.
DELIMITER $$

-- What a criteria element shows as its question: an internal field's display name, a hybrid question's name,
-- else the question's text (its name when it has no text).
DROP FUNCTION IF EXISTS CriteriaElementQuestionText $$
CREATE FUNCTION CriteriaElementQuestionText(questionId INT, categoryId INT) RETURNS TEXT READS SQL DATA
BEGIN
    DECLARE categoryName VARCHAR(200) DEFAULT '';
    DECLARE result TEXT;
    SELECT TRIM(c.CategoryName) INTO categoryName FROM QuestionCategory c WHERE c.ID = categoryId LIMIT 1;
    IF categoryName = 'Internal Fields' THEN
        SELECT COALESCE(NULLIF(f.DisplayName, ''), f.FieldName) INTO result FROM InternalFields f WHERE f.ID = questionId LIMIT 1;
    ELSEIF categoryName = 'Hybrid' THEN
        SELECT h.HybrideQuestionName INTO result FROM HybrideQuestion h WHERE h.ID = questionId LIMIT 1;
    ELSE
        SELECT COALESCE(NULLIF(q.QuestionText, ''), q.QuestionName) INTO result FROM Question q WHERE q.ID = questionId LIMIT 1;
    END IF;
    RETURN IFNULL(result, '');
END $$

-- The answer of a criteria element: the text of its answer choice when it has one, else what its expression
-- ("Q12 = A$5") holds after "A$".
DROP FUNCTION IF EXISTS CriteriaElementAnswerText $$
CREATE FUNCTION CriteriaElementAnswerText(expression TEXT, questionId INT, answerChoiceId INT, categoryId INT)
    RETURNS TEXT READS SQL DATA
BEGIN
    DECLARE categoryName VARCHAR(200) DEFAULT '';
    DECLARE result TEXT;
    SELECT TRIM(c.CategoryName) INTO categoryName FROM QuestionCategory c WHERE c.ID = categoryId LIMIT 1;
    IF IFNULL(answerChoiceId, 0) <> 0 AND IFNULL(categoryName, '') NOT IN ('Internal Fields', 'Hybrid') THEN
        SELECT a.AnswerChoiceText INTO result FROM AnswerChoice a WHERE a.ID = answerChoiceId AND a.QuestionId = questionId LIMIT 1;
    END IF;
    IF result IS NULL AND LOCATE(' A$', IFNULL(expression, '')) > 0 THEN
        SET result = SUBSTRING(expression, LOCATE(' A$', expression) + 3);
    END IF;
    RETURN result;
END $$

-- Replaces the elements of the selection criteria named in the table-valued parameter (ID, SelectionCriteriaId,
-- SelectedCriteriaExpression, Category, AnswerChoiceId, QuestionId, OperatorText) with its rows, in their
-- order, keeping the question and answer texts they stand for.
DROP PROCEDURE IF EXISTS SelectionCriteriaExpressionElementsSave $$
CREATE PROCEDURE SelectionCriteriaExpressionElementsSave(IN SelectionCriteriaExpressionElementsTblSave LONGTEXT)
BEGIN
    DELETE e FROM SelectionCriteriaExpressionElement e
    WHERE e.SelectionCriteriaId IN (SELECT t.criteriaId FROM JSON_TABLE(IFNULL(SelectionCriteriaExpressionElementsTblSave, '[]'),
        '$[*]' COLUMNS(criteriaId INT PATH '$[1]')) AS t);
    INSERT INTO SelectionCriteriaExpressionElement (SelectionCriteriaId, SelectedCriteriaExpression, Category, QuestionId,
        AnswerChoiceId, OperatorText, QuestionText, AnswerText, IsActive, CreatedDate)
    SELECT t.criteriaId, t.expr, IFNULL(t.category, 0), IFNULL(t.questionId, 0), IFNULL(t.answerChoiceId, 0), t.operatorText,
        CriteriaElementQuestionText(t.questionId, t.category),
        CriteriaElementAnswerText(t.expr, t.questionId, t.answerChoiceId, t.category), 1, NOW()
    FROM JSON_TABLE(IFNULL(SelectionCriteriaExpressionElementsTblSave, '[]'), '$[*]' COLUMNS(rowNo FOR ORDINALITY,
        criteriaId INT PATH '$[1]', expr TEXT PATH '$[2]', category INT PATH '$[3]', answerChoiceId INT PATH '$[4]',
        questionId INT PATH '$[5]', operatorText VARCHAR(50) PATH '$[6]')) AS t
    ORDER BY t.rowNo;
END $$

-- The elements of a sample's selection criteria (or of one criteria, or one element), in saved order.
DROP PROCEDURE IF EXISTS SelectionCriteriaExpressionElementGet $$
CREATE PROCEDURE SelectionCriteriaExpressionElementGet(IN ID INT, IN SelectionCriteriaId INT, IN SampleId INT,
    IN SendOutPEId INT, IN QuestionId INT, IN Category INT)
BEGIN
    SELECT e.ID, e.SelectionCriteriaId, IFNULL(e.SelectedCriteriaExpression, '') AS SelectedCriteriaExpression,
        e.Category, e.QuestionId, e.AnswerChoiceId, IFNULL(e.OperatorText, '') AS OperatorText,
        IFNULL(e.QuestionText, CriteriaElementQuestionText(e.QuestionId, e.Category)) AS QuestionText,
        IFNULL(e.AnswerText, CriteriaElementAnswerText(e.SelectedCriteriaExpression, e.QuestionId, e.AnswerChoiceId, e.Category)) AS AnswerText,
        e.IsActive, e.CreatedBy, e.CreatedDate, e.ModifiedBy, e.ModifiedDate
    FROM SelectionCriteriaExpressionElement e
    LEFT JOIN SelectionCriteria c ON c.ID = e.SelectionCriteriaId
    WHERE e.IsActive = 1
      AND (ID IS NULL OR e.ID = ID)
      AND (SelectionCriteriaId IS NULL OR e.SelectionCriteriaId = SelectionCriteriaId)
      AND (SampleId IS NULL OR c.SampleId = SampleId)
      AND (SendOutPEId IS NULL OR c.SendOutPEId = SendOutPEId)
      AND (QuestionId IS NULL OR e.QuestionId = QuestionId)
      AND (Category IS NULL OR e.Category = Category)
    ORDER BY e.SelectionCriteriaId, e.ID;
END $$

-- Routing on the database side: the first live sample that the panelist of @UniqueID may be routed to
-- (RoutingSurvey in ProjectManager.sql); its id, or nothing.
DROP PROCEDURE IF EXISTS GetRoutingSampleIdforPanelist $$
CREATE PROCEDURE GetRoutingSampleIdforPanelist(IN UniqueID VARCHAR(100))
BEGIN
    CALL RoutingSurvey(UniqueID);
END $$

DELIMITER ;
