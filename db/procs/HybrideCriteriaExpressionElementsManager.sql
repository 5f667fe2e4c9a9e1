-- Procedures of HybrideCriteriaExpressionElementsManager (all its pieces).
DELIMITER $$

-- Replaces the elements of the hybrid questions named in the table-valued parameter (ID, the hybrid
-- question's id, SelectedCriteriaExpression, Category, AnswerChoiceId, QuestionId, OperatorText) with its
-- rows, in their order.
DROP PROCEDURE IF EXISTS HybrideCriteriaExpressionElementsSave $$
CREATE PROCEDURE HybrideCriteriaExpressionElementsSave(IN SelectionCriteriaExpressionElementsTblSave LONGTEXT)
BEGIN
    DELETE e FROM HybrideCriteriaExpressionElements e
    WHERE e.HybrideQuestionId IN (SELECT t.hybridId FROM JSON_TABLE(IFNULL(SelectionCriteriaExpressionElementsTblSave, '[]'),
        '$[*]' COLUMNS(hybridId INT PATH '$[1]')) AS t);
    INSERT INTO HybrideCriteriaExpressionElements (HybrideQuestionId, SelectedCriteriaExpression, Category, QuestionId,
        AnswerChoiceId, OperatorText, QuestionText, AnswerText, IsActive, CreatedDate)
    SELECT t.hybridId, t.expr, IFNULL(t.category, 0), IFNULL(t.questionId, 0), IFNULL(t.answerChoiceId, 0), t.operatorText,
        CriteriaElementQuestionText(t.questionId, t.category),
        CriteriaElementAnswerText(t.expr, t.questionId, t.answerChoiceId, t.category), 1, NOW()
    FROM JSON_TABLE(IFNULL(SelectionCriteriaExpressionElementsTblSave, '[]'), '$[*]' COLUMNS(rowNo FOR ORDINALITY,
        hybridId INT PATH '$[1]', expr TEXT PATH '$[2]', category INT PATH '$[3]', answerChoiceId INT PATH '$[4]',
        questionId INT PATH '$[5]', operatorText VARCHAR(50) PATH '$[6]')) AS t
    ORDER BY t.rowNo;
END $$

-- The elements of a hybrid question in saved order. Every caller passes the hybrid question's id as @ID.
DROP PROCEDURE IF EXISTS HybrideCriteriaExpressionElementsGet $$
CREATE PROCEDURE HybrideCriteriaExpressionElementsGet(IN ID INT, IN HybrideQuestionId INT)
BEGIN
    SELECT e.ID, e.HybrideQuestionId, e.Category, e.AnswerChoiceId, e.QuestionId, IFNULL(e.OperatorText, '') AS OperatorText,
        IFNULL(e.QuestionText, CriteriaElementQuestionText(e.QuestionId, e.Category)) AS QuestionText,
        IFNULL(e.AnswerText, CriteriaElementAnswerText(e.SelectedCriteriaExpression, e.QuestionId, e.AnswerChoiceId, e.Category)) AS AnswerText,
        IFNULL(e.SelectedCriteriaExpression, '') AS SelectedCriteriaExpression,
        e.IsActive, e.CreatedBy, e.CreatedDate, e.ModifiedBy, e.ModifiedDate
    FROM HybrideCriteriaExpressionElements e
    WHERE e.IsActive = 1
      AND (ID IS NULL OR e.HybrideQuestionId = ID)
      AND (HybrideQuestionId IS NULL OR e.HybrideQuestionId = HybrideQuestionId)
    ORDER BY e.HybrideQuestionId, e.ID;
END $$

DELIMITER ;
