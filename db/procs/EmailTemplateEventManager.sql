-- Procedures of EmailTemplateEventManager: which template an event on a table sends.
DELIMITER $$

DROP PROCEDURE IF EXISTS EmailTemplateEventGet $$
CREATE PROCEDURE EmailTemplateEventGet(IN ID INT, IN EventName VARCHAR(200), IN TableName VARCHAR(200),
    IN TemplateId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT v.ID, v.EventName, v.TableName, v.TemplateId, v.IsActive, v.CreatedBy, v.CreatedDate, v.ModifiedBy,
           v.ModifiedDate
    FROM EmailTemplateEvent v
    WHERE (ID IS NULL OR v.ID = ID) AND (EventName IS NULL OR v.EventName = EventName)
      AND (TableName IS NULL OR v.TableName = TableName) AND (TemplateId IS NULL OR v.TemplateId = TemplateId)
      AND (IsActive IS NULL OR v.IsActive = IsActive)
    ORDER BY v.ID;
END $$

DROP PROCEDURE IF EXISTS EmailTemplateEventSave $$
CREATE PROCEDURE EmailTemplateEventSave(IN ID INT, IN EventName VARCHAR(200), IN TableName VARCHAR(200),
    IN TemplateId INT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT,
    IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO EmailTemplateEvent (EventName, TableName, TemplateId, IsActive, CreatedBy, CreatedDate)
        VALUES (EventName, TableName, IFNULL(TemplateId, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0),
            IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE EmailTemplateEvent v
        SET v.EventName = EventName, v.TableName = TableName, v.TemplateId = IFNULL(TemplateId, 0),
            v.IsActive = IFNULL(IsActive, v.IsActive), v.ModifiedBy = IFNULL(ModifiedBy, 0),
            v.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE v.ID = ID;
    END IF;
    CALL EmailTemplateEventGet(savedId, NULL, NULL, NULL, NULL);
END $$

-- The name the inherited Save derives before a Get wrapper has set AppendGetSetAfterProcName.
DROP PROCEDURE IF EXISTS SaveEmailTemplateEvent $$
CREATE PROCEDURE SaveEmailTemplateEvent(IN ID INT, IN EventName VARCHAR(200), IN TableName VARCHAR(200),
    IN TemplateId INT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT,
    IN ModifiedDate DATETIME)
BEGIN
    CALL EmailTemplateEventSave(ID, EventName, TableName, TemplateId, IsActive, CreatedBy, CreatedDate, ModifiedBy,
        ModifiedDate);
END $$

DELIMITER ;
