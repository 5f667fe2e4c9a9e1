-- Procedures of SelectionCriteriaManager: a sample's combined selection expression (one per sample and
-- send-out). GetSelectionCriteria is the same Get under the name a manager without the flag derives.
DELIMITER $$

DROP PROCEDURE IF EXISTS SelectionCriteriaGet $$
CREATE PROCEDURE SelectionCriteriaGet(IN ID INT, IN SampleId INT, IN SendOutPEId INT)
BEGIN
    SELECT s.ID, s.SampleId, s.SendOutPEId, s.CombinedFinalExpression, s.ProjectID,
        s.IsActive, s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM SelectionCriteria s
    WHERE (ID IS NULL OR s.ID = ID) AND (SampleId IS NULL OR s.SampleId = SampleId)
      AND (SendOutPEId IS NULL OR s.SendOutPEId = SendOutPEId)
    ORDER BY s.ID;
END $$

DROP PROCEDURE IF EXISTS GetSelectionCriteria $$
CREATE PROCEDURE GetSelectionCriteria(IN ID INT, IN SampleId INT, IN SendOutPEId INT)
BEGIN
    CALL SelectionCriteriaGet(ID, SampleId, SendOutPEId);
END $$

DROP PROCEDURE IF EXISTS SelectionCriteriaSave $$
CREATE PROCEDURE SelectionCriteriaSave(IN ID INT, IN SampleId INT, IN SendOutPEId INT, IN CombinedFinalExpression TEXT,
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT NULLIF(ID, 0);
    IF savedId IS NULL THEN
        SELECT s.ID INTO savedId FROM SelectionCriteria s
        WHERE s.SampleId = IFNULL(SampleId, 0) AND s.SendOutPEId = IFNULL(SendOutPEId, 0) LIMIT 1;
    END IF;
    IF savedId IS NULL THEN
        INSERT INTO SelectionCriteria (SampleId, SendOutPEId, CombinedFinalExpression, CreatedBy, CreatedDate)
        VALUES (IFNULL(SampleId, 0), IFNULL(SendOutPEId, 0), CombinedFinalExpression, IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE SelectionCriteria s SET s.CombinedFinalExpression = CombinedFinalExpression, s.ModifiedBy = IFNULL(ModifiedBy, 0),
            s.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE s.ID = savedId;
    END IF;
    CALL SelectionCriteriaGet(savedId, NULL, NULL);
END $$

DELIMITER ;
