-- Procedures that DocumentManager's base class derives (GetDocumentsLibrary / SaveDocumentsLibrary).
DELIMITER $$

DROP PROCEDURE IF EXISTS GetDocumentsLibrary $$
CREATE PROCEDURE GetDocumentsLibrary(IN ID INT, IN DocumentsLink VARCHAR(1000), IN IsActive TINYINT(1))
BEGIN
    SELECT d.ID, d.DocumentsLink, d.IsActive, d.CreatedBy, d.CreatedDate, d.ModifiedBy, d.ModifiedDate
    FROM DocumentsLibrary d
    WHERE (ID IS NULL OR d.ID = ID) AND (DocumentsLink IS NULL OR d.DocumentsLink = DocumentsLink)
      AND (IsActive IS NULL OR d.IsActive = IsActive)
    ORDER BY d.ID;
END $$

DROP PROCEDURE IF EXISTS SaveDocumentsLibrary $$
CREATE PROCEDURE SaveDocumentsLibrary(IN ID INT, IN DocumentsLink VARCHAR(1000), IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO DocumentsLibrary (DocumentsLink, IsActive, CreatedBy, CreatedDate)
        VALUES (DocumentsLink, IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE DocumentsLibrary d
        SET d.DocumentsLink = IFNULL(DocumentsLink, d.DocumentsLink), d.IsActive = IFNULL(IsActive, d.IsActive),
            d.ModifiedBy = IFNULL(ModifiedBy, 0), d.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE d.ID = ID;
    END IF;
    CALL GetDocumentsLibrary(savedId, NULL, NULL);
END $$

DELIMITER ;
