-- Procedures of InternalFieldManager: the panelist fields that selection criteria can test directly.
DELIMITER $$

DROP PROCEDURE IF EXISTS InternalFieldsGet $$
CREATE PROCEDURE InternalFieldsGet(IN ID INT, IN FieldName VARCHAR(100), IN QuestionTypeId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT f.ID, f.FieldName, f.DisplayName, f.TableName, f.QuestionTypeId, f.IsActive
    FROM InternalFields f
    WHERE (ID IS NULL OR f.ID = ID) AND (FieldName IS NULL OR f.FieldName = FieldName)
      AND (QuestionTypeId IS NULL OR f.QuestionTypeId = QuestionTypeId) AND f.IsActive = IFNULL(IsActive, 1)
    ORDER BY f.ID;
END $$

-- The answer choices of an internal field (its ID comes as the question ID).
DROP PROCEDURE IF EXISTS AnswerChoiceForInternalQusGet $$
CREATE PROCEDURE AnswerChoiceForInternalQusGet(IN QuesionId INT)
BEGIN
    SELECT c.ID, c.`Text`, c.`Value` FROM InternalFieldAnswerChoice c
    WHERE c.InternalFieldId = QuesionId AND c.IsActive = 1
    ORDER BY c.Sequence, c.ID;
END $$

-- The text/value items of an internal field offered for a sample's criteria; every sample gets the
-- field's own items.
DROP PROCEDURE IF EXISTS InternalAnswerChoiceGet $$
CREATE PROCEDURE InternalAnswerChoiceGet(IN QuestionID INT, IN SampleID INT)
BEGIN
    SELECT c.`Text`, c.`Value` FROM InternalFieldAnswerChoice c
    WHERE c.InternalFieldId = QuestionID AND c.IsActive = 1
    ORDER BY c.Sequence, c.ID;
END $$

DELIMITER ;
