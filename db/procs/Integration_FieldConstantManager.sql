-- The save that Integration_FieldConstantManager.CallProcedure is given by name: one integration field constant.
DELIMITER $$

DROP PROCEDURE IF EXISTS Integration_FieldConstantsSave $$
CREATE PROCEDURE Integration_FieldConstantsSave(IN ID INT, IN ColumnName VARCHAR(200), IN `Value` VARCHAR(1000),
    IN TableType INT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT,
    IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Integration_FieldConstants (ColumnName, `Value`, TableType, IsActive, CreatedBy, CreatedDate)
        VALUES (ColumnName, `Value`, TableType, IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Integration_FieldConstants f
        SET f.ColumnName = ColumnName, f.`Value` = `Value`, f.TableType = TableType, f.IsActive = IFNULL(IsActive, f.IsActive),
            f.ModifiedBy = IFNULL(ModifiedBy, 0), f.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE f.ID = ID;
    END IF;
    SELECT f.ID, f.ColumnName, f.`Value`, f.TableType, f.IsActive, f.CreatedBy, f.CreatedDate, f.ModifiedBy, f.ModifiedDate
    FROM Integration_FieldConstants f WHERE f.ID = savedId;
END $$

DELIMITER ;
