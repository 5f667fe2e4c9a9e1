-- Procedures that StatusManager's base class derives (GetStatus / SaveStatus).
DELIMITER $$

DROP PROCEDURE IF EXISTS GetStatus $$
CREATE PROCEDURE GetStatus(IN ID INT, IN StatusName VARCHAR(100), IN IsActive TINYINT(1))
BEGIN
    SELECT s.ID, s.StatusName, s.IsActive, s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM Status s
    WHERE (ID IS NULL OR s.ID = ID) AND (StatusName IS NULL OR s.StatusName = StatusName)
      AND (IsActive IS NULL OR s.IsActive = IsActive)
    ORDER BY s.ID;
END $$

DROP PROCEDURE IF EXISTS SaveStatus $$
CREATE PROCEDURE SaveStatus(IN ID INT, IN StatusName VARCHAR(100), IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Status (StatusName, IsActive, CreatedBy, CreatedDate)
        VALUES (StatusName, IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Status s
        SET s.StatusName = IFNULL(StatusName, s.StatusName), s.IsActive = IFNULL(IsActive, s.IsActive),
            s.ModifiedBy = IFNULL(ModifiedBy, 0), s.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE s.ID = ID;
    END IF;
    CALL GetStatus(savedId, NULL, NULL);
END $$

DELIMITER ;
