-- Procedures of SelectionCriteriaOthersExpressionElementManager.
DELIMITER $$

-- Replaces the elements of the "others" selection criteria named in the table-valued parameter (ID,
-- SelectionCriteriaID, SelectedCriteriaExpression, Category, AnswerChoiceId, QuestionId, OperatorText) with its
-- rows, in their order.
DROP PROCEDURE IF EXISTS SelectionCriteriaOthersExpressionElementsSave $$
CREATE PROCEDURE SelectionCriteriaOthersExpressionElementsSave(IN SelectionCriteriaExpressionElementsTblSave LONGTEXT)
BEGIN
    DELETE e FROM SelectionCriteriaOthersExpressionElements e
    WHERE e.SelectionCriteriaId IN (SELECT t.criteriaId FROM JSON_TABLE(IFNULL(SelectionCriteriaExpressionElementsTblSave, '[]'),
        '$[*]' COLUMNS(criteriaId INT PATH '$[1]')) AS t);
    INSERT INTO SelectionCriteriaOthersExpressionElements (SelectionCriteriaId, SelectedCriteriaExpression, Category,
        QuestionId, AnswerChoiceId, OperatorText, QuestionText, AnswerText, IsActive, CreatedDate)
    SELECT t.criteriaId, t.expr, IFNULL(t.category, 0), IFNULL(t.questionId, 0), IFNULL(t.answerChoiceId, 0), t.operatorText,
        CriteriaElementQuestionText(t.questionId, t.category),
        CriteriaElementAnswerText(t.expr, t.questionId, t.answerChoiceId, t.category), 1, NOW()
    FROM JSON_TABLE(IFNULL(SelectionCriteriaExpressionElementsTblSave, '[]'), '$[*]' COLUMNS(rowNo FOR ORDINALITY,
        criteriaId INT PATH '$[1]', expr TEXT PATH '$[2]', category INT PATH '$[3]', answerChoiceId INT PATH '$[4]',
        questionId INT PATH '$[5]', operatorText VARCHAR(50) PATH '$[6]')) AS t
    ORDER BY t.rowNo;
END $$

-- The elements of "others" criteria, by element, criteria, sample, project or criteria type, in saved order.
DROP PROCEDURE IF EXISTS SelectionCriteriaOthersExpressionElementsGet $$
CREATE PROCEDURE SelectionCriteriaOthersExpressionElementsGet(IN ID INT, IN SelectionCriteriaId INT, IN SampleId INT,
    IN ProjectId INT, IN CriteriaType INT, IN QuestionId INT, IN Category INT)
BEGIN
    SELECT e.ID, e.QuestionId, IFNULL(e.OperatorText, '') AS OperatorText, e.AnswerChoiceId, e.Category,
        IFNULL(e.QuestionText, CriteriaElementQuestionText(e.QuestionId, e.Category)) AS QuestionText,
        IFNULL(e.AnswerText, CriteriaElementAnswerText(e.SelectedCriteriaExpression, e.QuestionId, e.AnswerChoiceId, e.Category)) AS AnswerText,
        e.IsActive, e.CreatedBy, e.CreatedDate, e.ModifiedBy, e.ModifiedDate
    FROM SelectionCriteriaOthersExpressionElements e
    LEFT JOIN SelectionCriteriaOthers c ON c.ID = e.SelectionCriteriaId
    WHERE e.IsActive = 1
      AND (ID IS NULL OR e.ID = ID)
      AND (SelectionCriteriaId IS NULL OR e.SelectionCriteriaId = SelectionCriteriaId)
      AND (SampleId IS NULL OR c.SampleId = SampleId)
      AND (ProjectId IS NULL OR c.ProjectId = ProjectId)
      AND (CriteriaType IS NULL OR c.CriteriaType = CriteriaType)
      AND (QuestionId IS NULL OR e.QuestionId = QuestionId)
      AND (Category IS NULL OR e.Category = Category)
    ORDER BY e.SelectionCriteriaId, e.ID;
END $$

-- Stages the default selection criteria of an external sample with their quota shares: the rows of the
-- table-valued parameter (SampleID, AnswerChoiceText holding the element's expression, AnswerChoiceId,
-- QuestionId, OperatorText, QuotaPercentage) replace what the samples they name had staged.
DROP PROCEDURE IF EXISTS InsertSelectionCriteriaExternalSample $$
CREATE PROCEDURE InsertSelectionCriteriaExternalSample(IN SelectionCriteriaExternalSample LONGTEXT)
BEGIN
    DELETE x FROM SelectionCriteriaExternalSample x
    WHERE x.SampleID IN (SELECT t.sampleId FROM JSON_TABLE(IFNULL(SelectionCriteriaExternalSample, '[]'),
        '$[*]' COLUMNS(sampleId INT PATH '$[0]')) AS t);
    INSERT INTO SelectionCriteriaExternalSample (SampleID, AnswerChoiceText, AnswerChoiceId, QuestionId, OperatorText,
        QuotaPercentage, IsActive, CreatedDate)
    SELECT t.sampleId, t.expr, IFNULL(t.answerChoiceId, 0), IFNULL(t.questionId, 0), t.operatorText, t.quota, 1, NOW()
    FROM JSON_TABLE(IFNULL(SelectionCriteriaExternalSample, '[]'), '$[*]' COLUMNS(rowNo FOR ORDINALITY,
        sampleId INT PATH '$[0]', expr TEXT PATH '$[1]', answerChoiceId INT PATH '$[2]', questionId INT PATH '$[3]',
        operatorText VARCHAR(50) PATH '$[4]', quota DECIMAL(18,4) PATH '$[5]')) AS t
    ORDER BY t.rowNo;
END $$

DELIMITER ;
