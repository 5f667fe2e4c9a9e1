-- Procedures of VendorMangementManager: the vendor register (vendors with their tier, status, countries, audiences,
-- methodologies and documents) and the ratings of vendors on projects. The writes answer in the output `status`.
DELIMITER $$

-- The register's rows: one vendor (ID), or the active vendors whose name holds VendorName and whose countries
-- (a comma-separated list) hold Country; an empty filter applies no filter.
DROP PROCEDURE IF EXISTS VendorRegisterList $$
CREATE PROCEDURE VendorRegisterList(IN ID INT, IN VendorName VARCHAR(300), IN Country VARCHAR(100))
BEGIN
    SELECT v.ID, v.VendorName, v.VendorAddress, v.Tier, v.VendorStatus, v.Country, v.Audience, v.Methodology, v.Remarks,
        v.E28Path, v.PanelBookPath, v.RateCardPath,
        (SELECT CAST(AVG(r.Rating) AS DECIMAL(18,2)) FROM VendorRating r WHERE r.VendorId = v.ID) AS Rating,
        v.IsActive, v.CreatedBy, v.CreatedDate, v.ModifiedBy, v.ModifiedDate
    FROM Vendor v
    WHERE (ID IS NOT NULL AND v.ID = ID)
       OR (ID IS NULL AND v.IsActive = 1
           AND (IFNULL(VendorName, '') = '' OR v.VendorName LIKE CONCAT('%', VendorName, '%'))
           AND (IFNULL(Country, '') = ''
                OR CONCAT(',', REPLACE(IFNULL(v.Country, ''), ', ', ','), ',') LIKE CONCAT('%,', Country, ',%')))
    ORDER BY v.VendorName, v.ID;
END $$

-- The number of active vendors in each vendor status.
DROP PROCEDURE IF EXISTS VendorCount $$
CREATE PROCEDURE VendorCount()
BEGIN
    SELECT s.StatusName AS VendorStatus, COUNT(v.ID) AS VendorCount
    FROM VendorStatus s LEFT JOIN Vendor v ON v.VendorStatus = s.StatusName AND v.IsActive = 1
    GROUP BY s.ID, s.StatusName ORDER BY s.ID;
END $$

DROP PROCEDURE IF EXISTS GetCountryList $$
CREATE PROCEDURE GetCountryList()
BEGIN
    SELECT c.ID, c.CountryName FROM Country c WHERE c.IsActive = 1 ORDER BY c.CountryName;
END $$

DROP PROCEDURE IF EXISTS GetStatusforVendor $$
CREATE PROCEDURE GetStatusforVendor()
BEGIN
    SELECT s.ID, s.StatusName FROM VendorStatus s ORDER BY s.ID;
END $$

DROP PROCEDURE IF EXISTS GetVendorDetails $$
CREATE PROCEDURE GetVendorDetails()
BEGIN
    CALL VendorRegisterList(NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS SearchBasedonName $$
CREATE PROCEDURE SearchBasedonName(IN VendorName VARCHAR(300))
BEGIN
    CALL VendorRegisterList(NULL, VendorName, NULL);
END $$

DROP PROCEDURE IF EXISTS SearchBasedonCountry $$
CREATE PROCEDURE SearchBasedonCountry(IN Country VARCHAR(100))
BEGIN
    CALL VendorRegisterList(NULL, NULL, Country);
END $$

DROP PROCEDURE IF EXISTS SearchVendorDetails $$
CREATE PROCEDURE SearchVendorDetails(IN VendorName VARCHAR(300), IN Country VARCHAR(100))
BEGIN
    CALL VendorRegisterList(NULL, VendorName, Country);
END $$

DROP PROCEDURE IF EXISTS GetDataonEdit $$
CREATE PROCEDURE GetDataonEdit(IN ID INT)
BEGIN
    CALL VendorRegisterList(IFNULL(ID, 0), NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS GetDataonEditlink $$
CREATE PROCEDURE GetDataonEditlink(IN ID INT)
BEGIN
    SELECT v.ID, v.E28Path, v.PanelBookPath, v.RateCardPath FROM Vendor v WHERE v.ID = ID;
END $$

DROP PROCEDURE IF EXISTS InsertVendorDetails $$
CREATE PROCEDURE InsertVendorDetails(IN VendorName VARCHAR(300), IN VenderAdress TEXT, IN Tier INT,
    IN Vendorstatus VARCHAR(100), IN Country TEXT, IN Audience TEXT, IN Methodolgy TEXT, IN Remarks TEXT,
    IN E28Path VARCHAR(500), IN PanelBookPath VARCHAR(500), IN RateCardPath VARCHAR(500), IN CreatedBy INT,
    OUT `status` VARCHAR(250))
BEGIN
    IF EXISTS (SELECT 1 FROM Vendor v WHERE v.VendorName = VendorName AND v.IsActive = 1) THEN
        SET `status` = 'Vendor already exists';
    ELSE
        INSERT INTO Vendor (VendorName, VendorKey, VendorAddress, Tier, VendorStatus, Country, Audience, Methodology, Remarks,
            E28Path, PanelBookPath, RateCardPath, IsActive, CreatedBy, CreatedDate)
        VALUES (VendorName, UUID(), VenderAdress, IFNULL(Tier, 0), Vendorstatus, Country, Audience, Methodolgy, Remarks,
            E28Path, PanelBookPath, RateCardPath, 1, IFNULL(CreatedBy, 0), NOW());
        SET `status` = 'Vendor details saved successfully';
    END IF;
END $$

-- Updates the vendor's details and, when given (UpdateVendorDetails), its document paths.
DROP PROCEDURE IF EXISTS VendorRegisterUpdate $$
CREATE PROCEDURE VendorRegisterUpdate(IN ID INT, IN VendorName VARCHAR(300), IN VenderAdress TEXT, IN Tier INT,
    IN Vendorstatus VARCHAR(100), IN Country TEXT, IN Audience TEXT, IN Methodolgy TEXT, IN Remarks TEXT,
    IN E28Path VARCHAR(500), IN PanelBookPath VARCHAR(500), IN RateCardPath VARCHAR(500), IN ModifiedBy INT,
    OUT `status` VARCHAR(250))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Vendor v WHERE v.ID = ID AND v.IsActive = 1) THEN
        SET `status` = 'Vendor not found';
    ELSEIF EXISTS (SELECT 1 FROM Vendor v WHERE v.VendorName = VendorName AND v.IsActive = 1 AND v.ID <> ID) THEN
        SET `status` = 'Vendor already exists';
    ELSE
        UPDATE Vendor v
        SET v.VendorName = VendorName, v.VendorAddress = VenderAdress, v.Tier = IFNULL(Tier, v.Tier),
            v.VendorStatus = Vendorstatus, v.Country = Country, v.Audience = Audience, v.Methodology = Methodolgy,
            v.Remarks = Remarks, v.E28Path = IFNULL(E28Path, v.E28Path),
            v.PanelBookPath = IFNULL(PanelBookPath, v.PanelBookPath), v.RateCardPath = IFNULL(RateCardPath, v.RateCardPath),
            v.ModifiedBy = IFNULL(ModifiedBy, 0), v.ModifiedDate = NOW()
        WHERE v.ID = ID;
        SET `status` = 'Vendor details updated successfully';
    END IF;
END $$

DROP PROCEDURE IF EXISTS UpdateVendor $$
CREATE PROCEDURE UpdateVendor(IN ID INT, IN VendorName VARCHAR(300), IN VenderAdress TEXT, IN Tier INT,
    IN Vendorstatus VARCHAR(100), IN Country TEXT, IN Audience TEXT, IN Methodolgy TEXT, IN Remarks TEXT,
    IN ModifiedBy INT, OUT `status` VARCHAR(250))
BEGIN
    DECLARE vStatus VARCHAR(250);
    CALL VendorRegisterUpdate(ID, VendorName, VenderAdress, Tier, Vendorstatus, Country, Audience, Methodolgy, Remarks,
        NULL, NULL, NULL, ModifiedBy, vStatus);
    SET `status` = vStatus;
END $$

DROP PROCEDURE IF EXISTS UpdateVendorDetails $$
CREATE PROCEDURE UpdateVendorDetails(IN ID INT, IN VendorName VARCHAR(300), IN VenderAdress TEXT, IN Tier INT,
    IN Vendorstatus VARCHAR(100), IN Country TEXT, IN Audience TEXT, IN Methodolgy TEXT, IN Remarks TEXT,
    IN E28Path VARCHAR(500), IN PanelBookPath VARCHAR(500), IN RateCardPath VARCHAR(500), IN ModifiedBy INT,
    OUT `status` VARCHAR(250))
BEGIN
    DECLARE vStatus VARCHAR(250);
    CALL VendorRegisterUpdate(ID, VendorName, VenderAdress, Tier, Vendorstatus, Country, Audience, Methodolgy, Remarks,
        E28Path, PanelBookPath, RateCardPath, ModifiedBy, vStatus);
    SET `status` = vStatus;
END $$

DROP PROCEDURE IF EXISTS DeleteVendorDetails $$
CREATE PROCEDURE DeleteVendorDetails(IN ID INT, IN UserID INT, OUT `status` VARCHAR(250))
BEGIN
    UPDATE Vendor v SET v.IsActive = 0, v.ModifiedBy = IFNULL(UserID, 0), v.ModifiedDate = NOW()
    WHERE v.ID = ID AND v.IsActive = 1;
    SET `status` = IF(ROW_COUNT() > 0, 'Vendor deleted successfully', 'Vendor not found');
END $$

-- The vendor's document paths: panel book (GetFilepath), rate card (GetRatepath) and E28 form (GetEpath).
DROP PROCEDURE IF EXISTS GetFilepath $$
CREATE PROCEDURE GetFilepath(IN ID INT, OUT `status` VARCHAR(250))
BEGIN
    SET `status` = (SELECT v.PanelBookPath FROM Vendor v WHERE v.ID = ID);
END $$

DROP PROCEDURE IF EXISTS GetRatepath $$
CREATE PROCEDURE GetRatepath(IN ID INT, OUT `status` VARCHAR(250))
BEGIN
    SET `status` = (SELECT v.RateCardPath FROM Vendor v WHERE v.ID = ID);
END $$

DROP PROCEDURE IF EXISTS GetEpath $$
CREATE PROCEDURE GetEpath(IN ID INT, OUT `status` VARCHAR(250))
BEGIN
    SET `status` = (SELECT v.E28Path FROM Vendor v WHERE v.ID = ID);
END $$

-- The vendors with costs on the project (ProjectVendorCost), and whether each is rated on it.
DROP PROCEDURE IF EXISTS GetVendorFromProject $$
CREATE PROCEDURE GetVendorFromProject(IN ProjectID INT)
BEGIN
    SELECT DISTINCT v.ID AS VendorId, v.VendorName,
        EXISTS (SELECT 1 FROM VendorRating r WHERE r.ProjectId = ProjectID AND r.VendorId = v.ID) AS IsRated
    FROM ProjectVendorCost c JOIN Vendor v ON v.ID = c.VendorId
    WHERE c.ProjectId = ProjectID ORDER BY v.VendorName, v.ID;
END $$

-- A vendor is rated once on a project.
DROP PROCEDURE IF EXISTS InsertRating $$
CREATE PROCEDURE InsertRating(IN ProjectId INT, IN VendorId INT, IN Feasibility DECIMAL(18,4),
    IN PriceCompetiveness DECIMAL(18,4), IN QualityOfSamples DECIMAL(18,4), IN Delivery DECIMAL(18,4),
    IN PositiveComments TEXT, IN NegativeComments TEXT, IN Rating DECIMAL(18,4), IN CreatedBy INT, OUT `status` VARCHAR(250))
BEGIN
    IF EXISTS (SELECT 1 FROM VendorRating r WHERE r.ProjectId = ProjectId AND r.VendorId = VendorId) THEN
        SET `status` = 'Vendor already rated for this project';
    ELSE
        INSERT INTO VendorRating (ProjectId, VendorId, Feasibility, PriceCompetiveness, QualityOfSamples, Delivery,
            PositiveComments, NegativeComments, Rating, CreatedBy, CreatedDate)
        VALUES (ProjectId, VendorId, IFNULL(Feasibility, 0), IFNULL(PriceCompetiveness, 0), IFNULL(QualityOfSamples, 0),
            IFNULL(Delivery, 0), PositiveComments, NegativeComments, IFNULL(Rating, 0), IFNULL(CreatedBy, 0), NOW());
        SET `status` = 'Rating saved successfully';
    END IF;
END $$

DROP PROCEDURE IF EXISTS CheckForRatings $$
CREATE PROCEDURE CheckForRatings(IN ProjectId INT, IN VendorId INT)
BEGIN
    SELECT r.ID, r.ProjectId, r.VendorId, r.Rating, r.CreatedDate
    FROM VendorRating r WHERE r.ProjectId = ProjectId AND r.VendorId = VendorId;
END $$

-- The rating summary of the vendors selected (VendorID: one id or a comma-separated list).
DROP PROCEDURE IF EXISTS GetInfoText $$
CREATE PROCEDURE GetInfoText(IN VendorID VARCHAR(1000))
BEGIN
    SELECT v.ID AS VendorId, v.VendorName, v.Tier, v.VendorStatus, COUNT(r.ID) AS RatingCount,
        CAST(IFNULL(AVG(r.Feasibility), 0) AS DECIMAL(18,2)) AS Feasibility,
        CAST(IFNULL(AVG(r.PriceCompetiveness), 0) AS DECIMAL(18,2)) AS PriceCompetiveness,
        CAST(IFNULL(AVG(r.QualityOfSamples), 0) AS DECIMAL(18,2)) AS QualityOfSamples,
        CAST(IFNULL(AVG(r.Delivery), 0) AS DECIMAL(18,2)) AS Delivery,
        CAST(IFNULL(AVG(r.Rating), 0) AS DECIMAL(18,2)) AS Rating,
        CONCAT(v.VendorName, ': ', COUNT(r.ID), ' rating(s), average ', CAST(IFNULL(AVG(r.Rating), 0) AS DECIMAL(18,2))) AS InfoText
    FROM Vendor v LEFT JOIN VendorRating r ON r.VendorId = v.ID
    WHERE FIND_IN_SET(v.ID, REPLACE(IFNULL(VendorID, ''), ' ', '')) > 0
    GROUP BY v.ID, v.VendorName, v.Tier, v.VendorStatus ORDER BY v.VendorName, v.ID;
END $$

DROP PROCEDURE IF EXISTS GetdetailedRatinglist $$
CREATE PROCEDURE GetdetailedRatinglist(IN VendorID INT)
BEGIN
    SELECT r.ID, r.ProjectId, p.ProjectName, r.VendorId, r.Feasibility, r.PriceCompetiveness, r.QualityOfSamples,
        r.Delivery, r.PositiveComments, r.NegativeComments, r.Rating, r.CreatedBy, r.CreatedDate
    FROM VendorRating r LEFT JOIN Project p ON p.ID = r.ProjectId
    WHERE r.VendorId = VendorID ORDER BY r.ID;
END $$

DELIMITER ;
