-- Procedures of PanelistMappingManager: which question a panelist column maps to.
DELIMITER $$

DROP PROCEDURE IF EXISTS PanelistMappingGet $$
CREATE PROCEDURE PanelistMappingGet(IN ID INT, IN ColumnName VARCHAR(200), IN QuestionId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT m.ID, m.ColumnName, m.QuestionId, m.IsActive, m.CreatedBy, m.CreatedDate, m.ModifiedBy, m.ModifiedDate
    FROM PanelistMapping m
    WHERE (ID IS NULL OR m.ID = ID) AND (ColumnName IS NULL OR m.ColumnName = ColumnName)
      AND (QuestionId IS NULL OR m.QuestionId = QuestionId) AND (IsActive IS NULL OR m.IsActive = IsActive)
    ORDER BY m.ID;
END $$

DROP PROCEDURE IF EXISTS PanelistMappingSave $$
CREATE PROCEDURE PanelistMappingSave(IN ID INT, IN ColumnName VARCHAR(200), IN QuestionId INT, IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO PanelistMapping (ColumnName, QuestionId, IsActive, CreatedBy, CreatedDate)
        VALUES (ColumnName, IFNULL(QuestionId, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE PanelistMapping m
        SET m.ColumnName = IFNULL(ColumnName, m.ColumnName), m.QuestionId = IFNULL(QuestionId, m.QuestionId),
            m.IsActive = IFNULL(IsActive, m.IsActive), m.ModifiedBy = IFNULL(ModifiedBy, 0),
            m.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE m.ID = ID;
    END IF;
    CALL PanelistMappingGet(savedId, NULL, NULL, NULL);
END $$

DELIMITER ;
