-- Procedures of VendorManager: vendors, the id/name look-ups, partners, UTM sources and mediums, the project check.
DELIMITER $$

-- Derived Get (VendorGet; GetVendor when the manager's AppendGetSetAfterProcName is off): each filter applies when
-- given; VendorName matches a part of the name.
DROP PROCEDURE IF EXISTS VendorGet $$
CREATE PROCEDURE VendorGet(IN ID INT, IN VendorName VARCHAR(300), IN IsActive TINYINT(1))
BEGIN
    SELECT v.ID, v.VendorName, v.VendorKey, v.IsActive, v.CreatedBy, v.CreatedDate, v.ModifiedBy, v.ModifiedDate
    FROM Vendor v
    WHERE (ID IS NULL OR v.ID = ID) AND (VendorName IS NULL OR v.VendorName LIKE CONCAT('%', VendorName, '%'))
      AND (IsActive IS NULL OR v.IsActive = IsActive)
    ORDER BY v.VendorName, v.ID;
END $$

DROP PROCEDURE IF EXISTS GetVendor $$
CREATE PROCEDURE GetVendor(IN ID INT, IN VendorName VARCHAR(300), IN IsActive TINYINT(1))
BEGIN
    CALL VendorGet(ID, VendorName, IsActive);
END $$

-- A new vendor gets a new GUID as its VendorKey, by which the vendor portal finds it; an update keeps the key.
DROP PROCEDURE IF EXISTS VendorSave $$
CREATE PROCEDURE VendorSave(IN ID INT, IN VendorName VARCHAR(300), IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Vendor (VendorName, VendorKey, IsActive, CreatedBy, CreatedDate)
        VALUES (VendorName, UUID(), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Vendor v
        SET v.VendorName = IFNULL(VendorName, v.VendorName), v.IsActive = IFNULL(IsActive, v.IsActive),
            v.ModifiedBy = IFNULL(ModifiedBy, 0), v.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE v.ID = ID;
    END IF;
    CALL VendorGet(savedId, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS VendorDelete $$
CREATE PROCEDURE VendorDelete(IN ID INT, IN ModifiedDate DATETIME, IN ModifiedBy INT)
BEGIN
    UPDATE Vendor v SET v.IsActive = 0, v.ModifiedDate = IFNULL(ModifiedDate, NOW()), v.ModifiedBy = IFNULL(ModifiedBy, 0)
    WHERE v.ID = ID;
END $$

DROP PROCEDURE IF EXISTS VendorIdNameGet $$
CREATE PROCEDURE VendorIdNameGet()
BEGIN
    SELECT v.ID, v.VendorName FROM Vendor v WHERE v.IsActive = 1 ORDER BY v.VendorName, v.ID;
END $$

-- The sample partners (the active vendors); the callers send no market.
DROP PROCEDURE IF EXISTS PartnersIdNameGet $$
CREATE PROCEDURE PartnersIdNameGet(IN MarketId INT)
BEGIN
    SELECT v.ID, v.VendorName FROM Vendor v WHERE v.IsActive = 1 ORDER BY v.VendorName, v.ID;
END $$

-- The partners of a project's purchase orders: the vendors with costs on the project.
DROP PROCEDURE IF EXISTS usp_Get_po_patnername $$
CREATE PROCEDURE usp_Get_po_patnername(IN Projectid INT)
BEGIN
    SELECT DISTINCT v.ID, v.VendorName
    FROM ProjectVendorCost c JOIN Vendor v ON v.ID = c.VendorId
    WHERE c.ProjectId = Projectid ORDER BY v.VendorName, v.ID;
END $$

-- Two result sets: the UTM sources, then the UTM mediums.
DROP PROCEDURE IF EXISTS GetUtmSourceMedium $$
CREATE PROCEDURE GetUtmSourceMedium()
BEGIN
    SELECT s.ID, s.SourceName FROM UtmSource s ORDER BY s.ID;
    SELECT m.ID, m.MediumName FROM UtmMedium m ORDER BY m.ID;
END $$

-- usp_projectexist, which ProjectSampleManager calls too, is in ProjectSampleManager.sql.

DELIMITER ;
