-- Procedures of BidManager: bids (costing proposals) saved in wizard steps, their RFP, access, status and the
-- HealthSight (HS) RFP import. The step saves take the bid header as a table-valued parameter (JSON rows, the
-- columns of BidManager.CreateBidTable in their order) and return the bid's id (BIDID) and its revision (RevisionId).
-- A revision stays open while the steps are saved with its id; finalising the bid (the RFP) closes it, and the
-- next save of the bid opens revision n + 1.
DELIMITER $$

-- Saves the header row of Bidtable (inserts the bid when its BidID is 0 or unknown, updates it when BidFlag is set)
-- and keeps or opens the revision. Without a header row the bid is the one of RevisionId. A NULL header value
-- leaves the stored value as it is.
DROP PROCEDURE IF EXISTS BidHeaderSave $$
CREATE PROCEDURE BidHeaderSave(IN Bidtable LONGTEXT, IN BidFlag TINYINT(1), INOUT RevisionId INT, OUT BIDID INT)
BEGIN
    DECLARE vBid INT DEFAULT 0;
    DECLARE vRows INT DEFAULT 0;
    DECLARE vRevBid INT;
    DECLARE vFinal TINYINT DEFAULT 1;
    DECLARE vNo INT;
    DROP TEMPORARY TABLE IF EXISTS tmpBidHeader;
    CREATE TEMPORARY TABLE tmpBidHeader AS
    SELECT t.* FROM JSON_TABLE(IFNULL(Bidtable, '[]'), '$[*]' COLUMNS(
        BidID INT PATH '$[0]', AccountEntityID INT PATH '$[1]', BidExecutiveID INT PATH '$[2]',
        OppurtunityName VARCHAR(500) PATH '$[3]', MethodologyID VARCHAR(200) PATH '$[4]', TypeOfStudyID INT PATH '$[5]',
        RfpDescription TEXT PATH '$[6]', CurrencyID INT PATH '$[7]', CostingTemplateID INT PATH '$[8]',
        RateCardID INT PATH '$[9]', CreatedBy INT PATH '$[10]', CreatedDate DATETIME PATH '$[11]',
        ModifiedBy INT PATH '$[12]', ModifiedDate DATETIME PATH '$[13]', TermsandConditionsID INT PATH '$[14]',
        UniqueId VARCHAR(50) PATH '$[15]', BidStatusID INT PATH '$[16]', IsActive INT PATH '$[17]',
        Comments TEXT PATH '$[18]', AllowAccessTo VARCHAR(1000) PATH '$[19]', ShowGrandTotal INT PATH '$[20]',
        ShowCompositeCPI INT PATH '$[21]', OfficeLocation INT PATH '$[22]', ClientName VARCHAR(300) PATH '$[23]',
        ShowDataCollectionCosts INT PATH '$[24]', ClientFileName VARCHAR(500) PATH '$[25]',
        OtherActivitiesComments TEXT PATH '$[26]', CurrencyConversioRate DECIMAL(18,4) PATH '$[27]',
        RatecardGenpop INT PATH '$[28]', RatecardB2B INT PATH '$[29]', SalesOwner INT PATH '$[30]',
        StudyForm INT PATH '$[31]', TargetList INT PATH '$[32]', ProfitMargin INT PATH '$[33]')) t LIMIT 1;

    SELECT COUNT(*), IFNULL(MAX(h.BidID), 0) INTO vRows, vBid FROM tmpBidHeader h;
    IF vBid > 0 AND NOT EXISTS (SELECT 1 FROM Bid b WHERE b.ID = vBid) THEN
        SET vBid = 0;
    END IF;
    IF vBid = 0 AND IFNULL(RevisionId, 0) > 0 THEN
        SET vBid = IFNULL((SELECT r.BidID FROM BidRevision r WHERE r.ID = RevisionId), 0);
    END IF;

    IF vBid = 0 AND vRows > 0 THEN
        INSERT INTO Bid (AccountEntityID, BidExecutiveID, OppurtunityName, MethodologyID, TypeOfStudyID, RfpDescription,
            CurrencyID, CostingTemplateID, RateCardID, TermsandConditionsID, UniqueId, BidStatusID, Comments, AllowAccessTo,
            ShowGrandTotal, ShowCompositeCPI, OfficeLocation, ClientName, ShowDataCollectionCosts, ClientFileName,
            OtherActivitiesComments, CurrencyConversioRate, RatecardGenpop, RatecardB2B, SalesOwner, StudyForm, TargetList,
            ProfitMargin, IsActive, CreatedBy, CreatedDate)
        SELECT IFNULL(h.AccountEntityID, 0), IFNULL(h.BidExecutiveID, 0), h.OppurtunityName, h.MethodologyID,
            IFNULL(h.TypeOfStudyID, 0), h.RfpDescription, IFNULL(h.CurrencyID, 0), IFNULL(h.CostingTemplateID, 0),
            IFNULL(h.RateCardID, 0), IFNULL(h.TermsandConditionsID, 0), IFNULL(NULLIF(h.UniqueId, ''), UUID()),
            IF(IFNULL(h.BidStatusID, 0) > 0, h.BidStatusID, 1), h.Comments, h.AllowAccessTo, IFNULL(h.ShowGrandTotal, 0),
            IFNULL(h.ShowCompositeCPI, 0), IFNULL(h.OfficeLocation, 0), h.ClientName, IFNULL(h.ShowDataCollectionCosts, 0),
            h.ClientFileName, h.OtherActivitiesComments, IFNULL(h.CurrencyConversioRate, 0), IFNULL(h.RatecardGenpop, 0),
            IFNULL(h.RatecardB2B, 0), IFNULL(h.SalesOwner, 0), IFNULL(h.StudyForm, 0), IFNULL(h.TargetList, 0),
            IFNULL(h.ProfitMargin, 0), 1, IFNULL(h.CreatedBy, 0), IFNULL(h.CreatedDate, NOW())
        FROM tmpBidHeader h;
        SET vBid = LAST_INSERT_ID();
    ELSEIF vBid > 0 AND vRows > 0 AND IFNULL(BidFlag, 0) = 1 THEN
        UPDATE Bid b JOIN tmpBidHeader h
        SET b.AccountEntityID = IFNULL(h.AccountEntityID, b.AccountEntityID),
            b.BidExecutiveID = IFNULL(h.BidExecutiveID, b.BidExecutiveID),
            b.OppurtunityName = IFNULL(h.OppurtunityName, b.OppurtunityName),
            b.MethodologyID = IFNULL(h.MethodologyID, b.MethodologyID),
            b.TypeOfStudyID = IFNULL(h.TypeOfStudyID, b.TypeOfStudyID),
            b.RfpDescription = IFNULL(h.RfpDescription, b.RfpDescription),
            b.CurrencyID = IFNULL(h.CurrencyID, b.CurrencyID),
            b.CostingTemplateID = IFNULL(h.CostingTemplateID, b.CostingTemplateID),
            b.RateCardID = IFNULL(h.RateCardID, b.RateCardID),
            b.TermsandConditionsID = IFNULL(h.TermsandConditionsID, b.TermsandConditionsID),
            b.Comments = IFNULL(h.Comments, b.Comments),
            b.AllowAccessTo = IFNULL(h.AllowAccessTo, b.AllowAccessTo),
            b.ShowGrandTotal = IFNULL(h.ShowGrandTotal, b.ShowGrandTotal),
            b.ShowCompositeCPI = IFNULL(h.ShowCompositeCPI, b.ShowCompositeCPI),
            b.OfficeLocation = IFNULL(h.OfficeLocation, b.OfficeLocation),
            b.ClientName = IFNULL(h.ClientName, b.ClientName),
            b.ShowDataCollectionCosts = IFNULL(h.ShowDataCollectionCosts, b.ShowDataCollectionCosts),
            b.ClientFileName = IFNULL(h.ClientFileName, b.ClientFileName),
            b.OtherActivitiesComments = IFNULL(h.OtherActivitiesComments, b.OtherActivitiesComments),
            b.CurrencyConversioRate = IFNULL(h.CurrencyConversioRate, b.CurrencyConversioRate),
            b.RatecardGenpop = IFNULL(h.RatecardGenpop, b.RatecardGenpop),
            b.RatecardB2B = IFNULL(h.RatecardB2B, b.RatecardB2B),
            b.SalesOwner = IFNULL(h.SalesOwner, b.SalesOwner),
            b.StudyForm = IFNULL(h.StudyForm, b.StudyForm),
            b.TargetList = IFNULL(h.TargetList, b.TargetList),
            b.ProfitMargin = IFNULL(h.ProfitMargin, b.ProfitMargin),
            b.ModifiedBy = IFNULL(h.ModifiedBy, b.ModifiedBy),
            b.ModifiedDate = IFNULL(h.ModifiedDate, NOW())
        WHERE b.ID = vBid;
    END IF;

    IF vBid > 0 THEN
        SET vRevBid = (SELECT r.BidID FROM BidRevision r WHERE r.ID = RevisionId);
        SET vFinal = IFNULL((SELECT r.IsFinal FROM BidRevision r WHERE r.ID = RevisionId), 1);
        IF vRevBid IS NULL OR vRevBid <> vBid OR vFinal = 1 THEN
            SET vNo = IFNULL((SELECT MAX(r.RevisionNo) FROM BidRevision r WHERE r.BidID = vBid), 0) + 1;
            INSERT INTO BidRevision (BidID, RevisionNo, IsFinal, CreatedBy, CreatedDate)
            SELECT vBid, vNo, 0, IFNULL((SELECT IF(IFNULL(h.ModifiedBy, 0) > 0, h.ModifiedBy, h.CreatedBy) FROM tmpBidHeader h), 0), NOW();
            SET RevisionId = LAST_INSERT_ID();
            UPDATE Bid b SET b.RevisionNo = vNo, b.BidStatusID = IF(b.BidStatusID = 2, 1, b.BidStatusID) WHERE b.ID = vBid;
        END IF;
    END IF;
    SET BIDID = vBid;
    DROP TEMPORARY TABLE IF EXISTS tmpBidHeader;
END $$

-- Closes the revision and marks the bid Submitted (its RFP is created); returns the addresses to notify: the bid
-- executive's and those of the active users the bid is shared with (AllowAccessTo).
DROP PROCEDURE IF EXISTS BidFinalise $$
CREATE PROCEDURE BidFinalise(IN BidId INT, IN RevisionId INT)
BEGIN
    UPDATE BidRevision r SET r.IsFinal = 1, r.FinalisedDate = NOW() WHERE r.ID = RevisionId AND r.BidID = BidId;
    UPDATE Bid b SET b.BidStatusID = 2 WHERE b.ID = BidId;
    SELECT DISTINCT x.email FROM (
        SELECT e.Email AS email FROM Bid b JOIN BidExecutive e ON e.ID = b.BidExecutiveID WHERE b.ID = BidId
        UNION
        SELECT u.Email FROM Bid b JOIN Users u ON FIND_IN_SET(u.ID, REPLACE(IFNULL(b.AllowAccessTo, ''), ' ', '')) > 0
        WHERE b.ID = BidId AND u.IsActive = 1
    ) x WHERE IFNULL(x.email, '') <> '';
END $$

DROP PROCEDURE IF EXISTS spSaveBidBasicDetails_test $$
CREATE PROCEDURE spSaveBidBasicDetails_test(IN Bidtable LONGTEXT, IN BidAudience LONGTEXT, IN BidFlag TINYINT(1),
    IN BidAudienceFlag TINYINT(1), OUT BIDID INT, INOUT RevisionId INT)
BEGIN
    DECLARE vBid INT;
    CALL BidHeaderSave(Bidtable, BidFlag, RevisionId, vBid);
    IF vBid > 0 AND IFNULL(BidAudienceFlag, 0) = 1 THEN
        DELETE a FROM BidAudience a WHERE a.BidID = vBid;
        INSERT INTO BidAudience (BidID, AudienceID)
        SELECT vBid, t.AudienceID FROM JSON_TABLE(IFNULL(BidAudience, '[]'), '$[*]' COLUMNS(AudienceID INT PATH '$[2]')) t;
    END IF;
    SET BIDID = vBid;
END $$

DROP PROCEDURE IF EXISTS spSaveBidVendorDataCollectionCosts_test $$
CREATE PROCEDURE spSaveBidVendorDataCollectionCosts_test(IN Bidtable LONGTEXT, IN StandardTemplatetable LONGTEXT,
    IN BidVendorCost LONGTEXT, IN BidFlag TINYINT(1), IN StandardtmpFlag TINYINT(1), IN vendorFlag TINYINT(1),
    OUT BIDID INT, INOUT RevisionId INT)
BEGIN
    DECLARE vBid INT;
    CALL BidHeaderSave(Bidtable, BidFlag, RevisionId, vBid);
    IF vBid > 0 AND IFNULL(StandardtmpFlag, 0) = 1 THEN
        DELETE s FROM BidStandardTemplate s WHERE s.BidID = vBid;
        INSERT INTO BidStandardTemplate (BidID, MarketID, AudienceId, AudienceSegment, IR, CompletesRequired, Feasibility,
            LOIinminutes, CPI, TotalCosts, FieldTime, TableName)
        SELECT vBid, IFNULL(t.MarketID, 0), IFNULL(t.AudienceId, 0), t.AudienceSegment, t.IR, t.CompletesRequired,
            t.Feasibility, t.LOIinminutes, t.CPI, t.TotalCosts, t.FieldTime, t.TableName
        FROM JSON_TABLE(IFNULL(StandardTemplatetable, '[]'), '$[*]' COLUMNS(
            MarketID INT PATH '$[2]', AudienceId INT PATH '$[3]', AudienceSegment VARCHAR(300) PATH '$[4]',
            IR VARCHAR(50) PATH '$[5]', CompletesRequired VARCHAR(50) PATH '$[6]', Feasibility VARCHAR(50) PATH '$[7]',
            LOIinminutes VARCHAR(50) PATH '$[8]', CPI VARCHAR(50) PATH '$[9]', TotalCosts VARCHAR(50) PATH '$[10]',
            FieldTime VARCHAR(100) PATH '$[11]', TableName VARCHAR(200) PATH '$[12]')) t;
    END IF;
    IF vBid > 0 AND IFNULL(vendorFlag, 0) = 1 THEN
        DELETE v FROM BidVendorCost v WHERE v.BidID = vBid;
        INSERT INTO BidVendorCost (BidID, MarketID, VendorID, CompletesRequired, CompletesFeasible, CurrencyID, CPI,
            TotalCost, LOI, CPI_BA, MethodologyId, Ir, AudienceId, Margin, TotalCostVendor, VendorCompletesFeasible,
            AudienceSegment)
        SELECT vBid, IFNULL(t.MarketID, 0), IFNULL(t.VendorID, 0), t.CompletesRequired, t.CompletesFeasible,
            IFNULL(t.CurrencyID, 0), t.CPI, IFNULL(t.TotalCost, 0), t.LOI, t.CPI_BA, IFNULL(t.MethodologyId, 0), t.Ir,
            IFNULL(t.AudienceId, 0), IFNULL(t.Margin, 0), IFNULL(t.TotalCostVendor, 0), t.VendorCompletesFeasible,
            t.AudienceSegment
        FROM JSON_TABLE(IFNULL(BidVendorCost, '[]'), '$[*]' COLUMNS(
            MarketID INT PATH '$[1]', VendorID INT PATH '$[2]', CompletesRequired VARCHAR(50) PATH '$[3]',
            CompletesFeasible VARCHAR(50) PATH '$[4]', CurrencyID INT PATH '$[5]', CPI VARCHAR(50) PATH '$[6]',
            TotalCost DECIMAL(18,4) PATH '$[7]', LOI VARCHAR(50) PATH '$[9]', CPI_BA VARCHAR(50) PATH '$[10]',
            MethodologyId INT PATH '$[11]', Ir VARCHAR(50) PATH '$[12]', AudienceId INT PATH '$[13]',
            Margin INT PATH '$[14]', TotalCostVendor DECIMAL(18,4) PATH '$[15]',
            VendorCompletesFeasible VARCHAR(50) PATH '$[16]', AudienceSegment VARCHAR(300) PATH '$[17]')) t;
    END IF;
    SET BIDID = vBid;
END $$

-- Replaces the bid's other costs with the rows of the other-costs table (CreateOthercostTable's 16 columns).
DROP PROCEDURE IF EXISTS BidOtherCostsReplace $$
CREATE PROCEDURE BidOtherCostsReplace(IN BidId INT, IN othercoststable LONGTEXT)
BEGIN
    DELETE o FROM BidOtherCost o WHERE o.BidID = BidId;
    INSERT INTO BidOtherCost (BidID, NumberOfMarkets, NumberOfWords, CostPermarket, ToolID, ComplexityID, CostTypeID,
        TranslationText, NoOfCompletes, PerCompleteCost, NoOfOpenends, CostPerCodeOrOpenEnd, NoOfBanners, CostPerBanner,
        TotalCost, FieldTime)
    SELECT BidId, IFNULL(t.NumberOfMarkets, 0), IFNULL(t.NumberOfWords, 0), IFNULL(t.CostPermarket, 0), IFNULL(t.ToolID, 0),
        IFNULL(t.ComplexityID, 0), IFNULL(t.CostTypeID, 0), t.TranslationText, IFNULL(t.NoOfCompletes, 0),
        IFNULL(t.PerCompleteCost, 0), IFNULL(t.NoOfOpenends, 0), IFNULL(t.CostPerCodeOrOpenEnd, 0), IFNULL(t.NoOfBanners, 0),
        IFNULL(t.CostPerBanner, 0), IFNULL(t.TotalCost, 0), t.FieldTime
    FROM JSON_TABLE(IFNULL(othercoststable, '[]'), '$[*]' COLUMNS(
        NumberOfMarkets INT PATH '$[1]', NumberOfWords INT PATH '$[2]', CostPermarket DECIMAL(18,4) PATH '$[3]',
        ToolID INT PATH '$[4]', ComplexityID INT PATH '$[5]', CostTypeID INT PATH '$[6]', TranslationText TEXT PATH '$[7]',
        NoOfCompletes INT PATH '$[8]', PerCompleteCost DECIMAL(18,4) PATH '$[9]', NoOfOpenends INT PATH '$[10]',
        CostPerCodeOrOpenEnd DECIMAL(18,4) PATH '$[11]', NoOfBanners INT PATH '$[12]', CostPerBanner DECIMAL(18,4) PATH '$[13]',
        TotalCost DECIMAL(18,4) PATH '$[14]', FieldTime VARCHAR(100) PATH '$[15]')) t;
END $$

-- Replaces the bid's documents with the rows of the documents table (ID, BidID, DocumentsLinkID).
DROP PROCEDURE IF EXISTS BidDocumentsReplace $$
CREATE PROCEDURE BidDocumentsReplace(IN BidId INT, IN BidDocumentsLibrarytable LONGTEXT)
BEGIN
    DELETE d FROM BidDocumentLibrary d WHERE d.BidID = BidId;
    INSERT INTO BidDocumentLibrary (BidID, DocumentsLinkID)
    SELECT BidId, t.DocumentsLinkID
    FROM JSON_TABLE(IFNULL(BidDocumentsLibrarytable, '[]'), '$[*]' COLUMNS(DocumentsLinkID INT PATH '$[2]')) t;
END $$

DROP PROCEDURE IF EXISTS spSaveBidOtherCosts_test $$
CREATE PROCEDURE spSaveBidOtherCosts_test(IN Bidtable LONGTEXT, IN othercoststable LONGTEXT, IN BidFlag TINYINT(1),
    IN OthercostFlag TINYINT(1), OUT BIDID INT, INOUT RevisionId INT)
BEGIN
    DECLARE vBid INT;
    CALL BidHeaderSave(Bidtable, BidFlag, RevisionId, vBid);
    IF vBid > 0 AND IFNULL(OthercostFlag, 0) = 1 THEN
        CALL BidOtherCostsReplace(vBid, othercoststable);
    END IF;
    SET BIDID = vBid;
END $$

-- Final step of a full-service bid: header, other costs (with their field times), documents and the roles and
-- responsibilities; then the RFP is created and the addresses to notify come back (column email).
DROP PROCEDURE IF EXISTS spSaveFullServiceBidFinalDetails_test $$
CREATE PROCEDURE spSaveFullServiceBidFinalDetails_test(IN Bidtable LONGTEXT, IN othercoststable LONGTEXT,
    IN BidDocumentsLibrarytable LONGTEXT, IN Bidroleandresponsibility LONGTEXT, IN BidFlag TINYINT(1),
    IN BidDocFlag TINYINT(1), IN othrcstFlag TINYINT(1), IN BidRRFlag TINYINT(1), OUT BIDID INT, INOUT RevisionId INT)
BEGIN
    DECLARE vBid INT;
    CALL BidHeaderSave(Bidtable, BidFlag, RevisionId, vBid);
    IF vBid > 0 THEN
        IF IFNULL(othrcstFlag, 0) = 1 THEN
            CALL BidOtherCostsReplace(vBid, othercoststable);
        END IF;
        IF IFNULL(BidDocFlag, 0) = 1 THEN
            CALL BidDocumentsReplace(vBid, BidDocumentsLibrarytable);
        END IF;
        IF IFNULL(BidRRFlag, 0) = 1 THEN
            DELETE r FROM BidRolesAndResponsibilities r WHERE r.BidID = vBid;
            INSERT INTO BidRolesAndResponsibilities (BidID, RolesAndResponsibilitiesID, IsBArole)
            SELECT vBid, t.RolesAndResponsibilitiesID, IFNULL(t.IsBArole, 0)
            FROM JSON_TABLE(IFNULL(Bidroleandresponsibility, '[]'), '$[*]' COLUMNS(
                RolesAndResponsibilitiesID INT PATH '$[1]', IsBArole INT PATH '$[2]')) t;
        END IF;
        CALL BidFinalise(vBid, RevisionId);
    END IF;
    SET BIDID = vBid;
END $$

DROP PROCEDURE IF EXISTS spSaveSampleOnlyBidFinalDetails_test $$
CREATE PROCEDURE spSaveSampleOnlyBidFinalDetails_test(IN Bidtable LONGTEXT, IN BidDocumentsLibrarytable LONGTEXT,
    IN BidFlag TINYINT(1), IN BidDocFlag TINYINT(1), OUT BIDID INT, INOUT RevisionId INT)
BEGIN
    DECLARE vBid INT;
    CALL BidHeaderSave(Bidtable, BidFlag, RevisionId, vBid);
    IF vBid > 0 THEN
        IF IFNULL(BidDocFlag, 0) = 1 THEN
            CALL BidDocumentsReplace(vBid, BidDocumentsLibrarytable);
        END IF;
        CALL BidFinalise(vBid, RevisionId);
    END IF;
    SET BIDID = vBid;
END $$

DROP PROCEDURE IF EXISTS getUniqueId $$
CREATE PROCEDURE getUniqueId(IN BidId INT)
BEGIN
    SELECT b.UniqueId FROM Bid b WHERE b.ID = BidId;
END $$

-- The bid with its names, then its audiences, standard template, vendor costs, other costs, documents and roles.
DROP PROCEDURE IF EXISTS spGetBid $$
CREATE PROCEDURE spGetBid(IN Bidid INT)
BEGIN
    SELECT b.ID, b.ID AS BidID, b.AccountEntityID, b.BidExecutiveID, e.Name AS BidExecutiveName, b.OppurtunityName,
        b.MethodologyID, b.TypeOfStudyID, b.RfpDescription, b.CurrencyID, b.CostingTemplateID, b.RateCardID,
        b.TermsandConditionsID, b.UniqueId, b.BidStatusID, s.StatusName AS BidStatus, b.Comments, b.AllowAccessTo,
        b.ShowGrandTotal, b.ShowCompositeCPI, b.OfficeLocation, b.ClientName, b.ShowDataCollectionCosts, b.ClientFileName,
        b.OtherActivitiesComments, b.CurrencyConversioRate, b.RatecardGenpop, b.RatecardB2B, b.SalesOwner, b.StudyForm,
        b.TargetList, b.ProfitMargin, b.RevisionNo,
        (SELECT MAX(r.ID) FROM BidRevision r WHERE r.BidID = b.ID) AS RevisionId,
        b.FollowUpStatus, b.FollowUpRemarks, b.FollowUpDate, b.BidFileName, b.IsHS, b.HsBidUniqueId, b.EmailId,
        b.IsActive, b.CreatedBy, b.CreatedDate, b.ModifiedBy, b.ModifiedDate
    FROM Bid b
    LEFT JOIN BidExecutive e ON e.ID = b.BidExecutiveID
    LEFT JOIN BidStatus s ON s.ID = b.BidStatusID
    WHERE b.ID = Bidid;
    SELECT a.ID, a.BidID, a.AudienceID FROM BidAudience a WHERE a.BidID = Bidid ORDER BY a.ID;
    SELECT s.ID, s.BidID AS BIDid, s.MarketID, s.AudienceId, s.AudienceSegment, s.IR, s.CompletesRequired, s.Feasibility,
        s.LOIinminutes, s.CPI, s.RC, s.IC, s.PMfee, s.IsOtherPhysician, s.TotalCosts, s.FieldTime, s.TableName, s.TableID,
        s.IsIncluded
    FROM BidStandardTemplate s WHERE s.BidID = Bidid ORDER BY s.ID;
    SELECT v.ID AS VendorCostID, v.MarketID, v.VendorID, v.CompletesRequired, v.CompletesFeasible, v.CurrencyID, v.CPI,
        v.TotalCost, v.BidID, v.LOI, v.CPI_BA, v.MethodologyId, v.Ir, v.AudienceId, v.Margin, v.TotalCostVendor,
        v.VendorCompletesFeasible, v.AudienceSegment
    FROM BidVendorCost v WHERE v.BidID = Bidid ORDER BY v.ID;
    SELECT o.ID AS CostID, o.NumberOfMarkets, o.NumberOfWords, o.CostPermarket, o.ToolID, o.ComplexityID, o.CostTypeID,
        o.TranslationText, o.NoOfCompletes, o.PerCompleteCost, o.NoOfOpenends, o.CostPerCodeOrOpenEnd, o.NoOfBanners,
        o.CostPerBanner, o.TotalCost, o.FieldTime
    FROM BidOtherCost o WHERE o.BidID = Bidid ORDER BY o.ID;
    SELECT d.ID, d.BidID, d.DocumentsLinkID FROM BidDocumentLibrary d WHERE d.BidID = Bidid ORDER BY d.ID;
    SELECT r.ID, r.BidID, r.RolesAndResponsibilitiesID, r.IsBArole FROM BidRolesAndResponsibilities r
    WHERE r.BidID = Bidid ORDER BY r.ID;
END $$

-- The RFP of a bid, found by the bid's unique id.
DROP PROCEDURE IF EXISTS getRfpDetails $$
CREATE PROCEDURE getRfpDetails(IN UniqueId VARCHAR(50))
BEGIN
    SELECT b.ID AS BidID, b.UniqueId, b.OppurtunityName, b.ClientName, b.AccountEntityID, b.BidExecutiveID,
        e.Name AS BidExecutiveName, e.Email AS BidExecutiveEmail, b.MethodologyID, b.TypeOfStudyID, b.RfpDescription,
        b.CurrencyID, b.RateCardID, b.BidStatusID, s.StatusName AS BidStatus, b.RevisionNo, b.Comments,
        b.OtherActivitiesComments, b.ClientFileName, b.CreatedBy, b.CreatedDate
    FROM Bid b
    LEFT JOIN BidExecutive e ON e.ID = b.BidExecutiveID
    LEFT JOIN BidStatus s ON s.ID = b.BidStatusID
    WHERE b.UniqueId = UniqueId;
END $$

-- The active bids the user created or that are shared with the user (AllowAccessTo).
DROP PROCEDURE IF EXISTS spChkUsrAccessToBid $$
CREATE PROCEDURE spChkUsrAccessToBid(IN UserID INT)
BEGIN
    SELECT b.ID, b.ID AS BidID, b.OppurtunityName, b.BidExecutiveID, b.AllowAccessTo, b.UniqueId, b.BidStatusID,
        b.IsActive, b.CreatedBy, b.CreatedDate
    FROM Bid b WHERE b.IsActive = 1 AND (b.CreatedBy = UserID OR FIND_IN_SET(UserID, b.AllowAccessTo) > 0) ORDER BY b.ID;
END $$

-- UID is the bid's id; Allowaccessto the comma-separated ids of the users it is shared with.
DROP PROCEDURE IF EXISTS spUpdateAllowAccessForBid $$
CREATE PROCEDURE spUpdateAllowAccessForBid(IN UID INT, IN Allowaccessto VARCHAR(1000))
BEGIN
    UPDATE Bid b SET b.AllowAccessTo = Allowaccessto, b.ModifiedDate = NOW() WHERE b.ID = UID;
END $$

DROP PROCEDURE IF EXISTS spGetBidAccessDetails $$
CREATE PROCEDURE spGetBidAccessDetails(IN UID INT)
BEGIN
    SELECT b.AllowAccessTo FROM Bid b WHERE b.ID = UID;
END $$

-- Deleting a bid makes it inactive; its rows stay for the report.
DROP PROCEDURE IF EXISTS spDeleteBid $$
CREATE PROCEDURE spDeleteBid(IN BidId INT)
BEGIN
    UPDATE Bid b SET b.IsActive = 0, b.ModifiedDate = NOW() WHERE b.ID = BidId;
END $$

-- Reopens a submitted bid for revision: its status goes back to In Progress (the next save opens a new revision).
DROP PROCEDURE IF EXISTS spchangebidstatus $$
CREATE PROCEDURE spchangebidstatus(IN BidId INT)
BEGIN
    UPDATE Bid b SET b.BidStatusID = 1, b.ModifiedDate = NOW() WHERE b.ID = BidId AND b.BidStatusID = 2;
END $$

DROP PROCEDURE IF EXISTS spUpdateHSbidStatus $$
CREATE PROCEDURE spUpdateHSbidStatus(IN HsBIDID INT, IN BidStatus INT)
BEGIN
    UPDATE Bid b SET b.BidStatusID = BidStatus, b.ModifiedDate = NOW() WHERE b.ID = HsBIDID;
END $$

-- FollowupStatus: BidFollowUpStatus (1 Done, 2 NotDone).
DROP PROCEDURE IF EXISTS spUpdateBidFollowUp $$
CREATE PROCEDURE spUpdateBidFollowUp(IN BidId INT, IN FollowupStatus INT, IN Remarks TEXT)
BEGIN
    UPDATE Bid b SET b.FollowUpStatus = FollowupStatus, b.FollowUpRemarks = Remarks, b.FollowUpDate = NOW()
    WHERE b.ID = BidId;
END $$

DROP PROCEDURE IF EXISTS spSaveBidFile $$
CREATE PROCEDURE spSaveBidFile(IN BIDID INT, IN fileName VARCHAR(500))
BEGIN
    UPDATE Bid b SET b.BidFileName = fileName, b.ModifiedDate = NOW() WHERE b.ID = BIDID;
END $$

-- A batch of HealthSight bids with their child rows; each child row names its bid. A bid whose BidID exists is
-- updated (keeping its unique id) and its child rows replaced; another is inserted under that BidID (a new id
-- when 0). Returns the saved bids.
DROP PROCEDURE IF EXISTS SaveHealthSightRfp $$
CREATE PROCEDURE SaveHealthSightRfp(IN Bidtable LONGTEXT, IN StandardTemplatetable LONGTEXT, IN BidAudience LONGTEXT,
    IN BidVendorCost LONGTEXT, IN BidDocumentLibrary LONGTEXT, IN OtherCost LONGTEXT, IN RolesandResponsibilities LONGTEXT)
BEGIN
    DECLARE done INT DEFAULT 0;
    DECLARE vIn INT;
    DECLARE vBid INT;
    DECLARE cur CURSOR FOR SELECT IFNULL(h.BidID, 0) FROM tmpHsBid h;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = 1;
    DROP TEMPORARY TABLE IF EXISTS tmpHsBid;
    DROP TEMPORARY TABLE IF EXISTS tmpHsMap;
    CREATE TEMPORARY TABLE tmpHsMap (BidID INT NOT NULL, SavedID INT NOT NULL);
    CREATE TEMPORARY TABLE tmpHsBid AS
    SELECT t.* FROM JSON_TABLE(IFNULL(Bidtable, '[]'), '$[*]' COLUMNS(
        BidID INT PATH '$[0]', AccountEntityID INT PATH '$[1]', BidExecutiveID INT PATH '$[2]',
        OppurtunityName VARCHAR(500) PATH '$[3]', MethodologyID VARCHAR(200) PATH '$[4]', TypeOfStudyID INT PATH '$[5]',
        RfpDescription TEXT PATH '$[6]', CurrencyID INT PATH '$[7]', CostingTemplateID INT PATH '$[8]',
        RateCardID INT PATH '$[9]', CreatedBy VARCHAR(200) PATH '$[10]', CreatedDate DATETIME PATH '$[11]',
        ModifiedBy INT PATH '$[12]', ModifiedDate DATETIME PATH '$[13]', TermsandConditionsID INT PATH '$[14]',
        UniqueId VARCHAR(50) PATH '$[15]', BidStatusID INT PATH '$[16]', IsActive INT PATH '$[17]',
        Comments TEXT PATH '$[18]', AllowAccessTo VARCHAR(1000) PATH '$[19]', ShowGrandTotal INT PATH '$[20]',
        ShowCompositeCPI INT PATH '$[21]', OfficeLocation INT PATH '$[22]', ClientName VARCHAR(300) PATH '$[23]',
        ShowDataCollectionCosts INT PATH '$[24]', ClientFileName VARCHAR(500) PATH '$[25]',
        OtherActivitiesComments TEXT PATH '$[26]', CurrencyConversioRate DECIMAL(18,4) PATH '$[27]',
        RatecardGenpop INT PATH '$[28]', RatecardB2B INT PATH '$[29]', SalesOwner INT PATH '$[30]',
        StudyForm INT PATH '$[31]', TargetList INT PATH '$[32]', ProfitMargin INT PATH '$[33]',
        BidUniqueId VARCHAR(100) PATH '$[34]', EmailId VARCHAR(200) PATH '$[35]')) t;

    OPEN cur;
    hs: LOOP
        FETCH cur INTO vIn;
        IF done = 1 THEN LEAVE hs; END IF;
        SET vBid = vIn;
        IF vBid > 0 AND EXISTS (SELECT 1 FROM Bid b WHERE b.ID = vBid) THEN
            UPDATE Bid b JOIN tmpHsBid h ON IFNULL(h.BidID, 0) = vIn
            SET b.AccountEntityID = IFNULL(h.AccountEntityID, 0), b.BidExecutiveID = IFNULL(h.BidExecutiveID, 0),
                b.OppurtunityName = h.OppurtunityName, b.MethodologyID = h.MethodologyID,
                b.TypeOfStudyID = IFNULL(h.TypeOfStudyID, 0), b.RfpDescription = h.RfpDescription,
                b.CurrencyID = IFNULL(h.CurrencyID, 0), b.CostingTemplateID = IFNULL(h.CostingTemplateID, 0),
                b.RateCardID = IFNULL(h.RateCardID, 0), b.TermsandConditionsID = IFNULL(h.TermsandConditionsID, 0),
                b.BidStatusID = IF(IFNULL(h.BidStatusID, 0) > 0, h.BidStatusID, b.BidStatusID), b.Comments = h.Comments,
                b.AllowAccessTo = h.AllowAccessTo, b.ShowGrandTotal = IFNULL(h.ShowGrandTotal, 0),
                b.ShowCompositeCPI = IFNULL(h.ShowCompositeCPI, 0), b.OfficeLocation = IFNULL(h.OfficeLocation, 0),
                b.ClientName = h.ClientName, b.ShowDataCollectionCosts = IFNULL(h.ShowDataCollectionCosts, 0),
                b.ClientFileName = h.ClientFileName, b.OtherActivitiesComments = h.OtherActivitiesComments,
                b.CurrencyConversioRate = IFNULL(h.CurrencyConversioRate, 0), b.RatecardGenpop = IFNULL(h.RatecardGenpop, 0),
                b.RatecardB2B = IFNULL(h.RatecardB2B, 0), b.SalesOwner = IFNULL(h.SalesOwner, 0),
                b.StudyForm = IFNULL(h.StudyForm, 0), b.TargetList = IFNULL(h.TargetList, 0),
                b.ProfitMargin = IFNULL(h.ProfitMargin, 0), b.IsHS = 1, b.HsBidUniqueId = h.BidUniqueId,
                b.HsCreatedBy = h.CreatedBy, b.EmailId = h.EmailId, b.ModifiedBy = IFNULL(h.ModifiedBy, 0),
                b.ModifiedDate = IFNULL(h.ModifiedDate, NOW())
            WHERE b.ID = vBid;
        ELSE
            INSERT INTO Bid (ID, AccountEntityID, BidExecutiveID, OppurtunityName, MethodologyID, TypeOfStudyID,
                RfpDescription, CurrencyID, CostingTemplateID, RateCardID, TermsandConditionsID, UniqueId, BidStatusID,
                Comments, AllowAccessTo, ShowGrandTotal, ShowCompositeCPI, OfficeLocation, ClientName,
                ShowDataCollectionCosts, ClientFileName, OtherActivitiesComments, CurrencyConversioRate, RatecardGenpop,
                RatecardB2B, SalesOwner, StudyForm, TargetList, ProfitMargin, RevisionNo, IsHS, HsBidUniqueId, HsCreatedBy,
                EmailId, IsActive, CreatedBy, CreatedDate)
            SELECT NULLIF(vBid, 0), IFNULL(h.AccountEntityID, 0), IFNULL(h.BidExecutiveID, 0), h.OppurtunityName,
                h.MethodologyID, IFNULL(h.TypeOfStudyID, 0), h.RfpDescription, IFNULL(h.CurrencyID, 0),
                IFNULL(h.CostingTemplateID, 0), IFNULL(h.RateCardID, 0), IFNULL(h.TermsandConditionsID, 0),
                IFNULL(NULLIF(h.UniqueId, ''), UUID()), IF(IFNULL(h.BidStatusID, 0) > 0, h.BidStatusID, 2), h.Comments,
                h.AllowAccessTo, IFNULL(h.ShowGrandTotal, 0), IFNULL(h.ShowCompositeCPI, 0), IFNULL(h.OfficeLocation, 0),
                h.ClientName, IFNULL(h.ShowDataCollectionCosts, 0), h.ClientFileName, h.OtherActivitiesComments,
                IFNULL(h.CurrencyConversioRate, 0), IFNULL(h.RatecardGenpop, 0), IFNULL(h.RatecardB2B, 0),
                IFNULL(h.SalesOwner, 0), IFNULL(h.StudyForm, 0), IFNULL(h.TargetList, 0), IFNULL(h.ProfitMargin, 0), 1, 1,
                h.BidUniqueId, h.CreatedBy, h.EmailId, 1, 0, IFNULL(h.CreatedDate, NOW())
            FROM tmpHsBid h WHERE IFNULL(h.BidID, 0) = vBid LIMIT 1;
            SET vBid = LAST_INSERT_ID();
            INSERT INTO BidRevision (BidID, RevisionNo, IsFinal, CreatedDate, FinalisedDate) VALUES (vBid, 1, 1, NOW(), NOW());
        END IF;
        INSERT INTO tmpHsMap (BidID, SavedID) VALUES (vIn, vBid);
    END LOOP;
    CLOSE cur;

    DELETE a FROM BidAudience a JOIN tmpHsMap h ON h.SavedID = a.BidID;
    INSERT INTO BidAudience (BidID, AudienceID)
    SELECT h.SavedID, t.AudienceID FROM JSON_TABLE(IFNULL(BidAudience, '[]'), '$[*]' COLUMNS(
        BidID INT PATH '$[1]', AudienceID INT PATH '$[2]')) t JOIN tmpHsMap h ON h.BidID = IFNULL(t.BidID, 0);

    DELETE s FROM BidStandardTemplate s JOIN tmpHsMap h ON h.SavedID = s.BidID;
    INSERT INTO BidStandardTemplate (BidID, MarketID, AudienceId, AudienceSegment, IR, CompletesRequired, Feasibility,
        LOIinminutes, CPI, RC, IC, PMfee, IsOtherPhysician, TotalCosts, FieldTime, TableName, TableID, IsIncluded)
    SELECT h.SavedID, IFNULL(t.MarketID, 0), IFNULL(t.AudienceId, 0), t.AudienceSegment, t.IR, t.CompletesRequired,
        t.Feasibility, t.LOIinminutes, t.CPI, t.RC, t.IC, t.PMfee, IFNULL(t.IsOtherPhysician, 0), t.TotalCosts,
        t.FieldTime, t.TableName, IFNULL(t.TableId, 0), IFNULL(t.IsIncluded, 1)
    FROM JSON_TABLE(IFNULL(StandardTemplatetable, '[]'), '$[*]' COLUMNS(
        BidID INT PATH '$[1]', MarketID INT PATH '$[2]', AudienceId INT PATH '$[3]', AudienceSegment VARCHAR(300) PATH '$[4]',
        IR VARCHAR(50) PATH '$[5]', CompletesRequired VARCHAR(50) PATH '$[6]', Feasibility VARCHAR(50) PATH '$[7]',
        LOIinminutes VARCHAR(50) PATH '$[8]', CPI VARCHAR(50) PATH '$[9]', RC VARCHAR(50) PATH '$[10]',
        IC VARCHAR(50) PATH '$[11]', PMfee VARCHAR(50) PATH '$[12]', IsOtherPhysician INT PATH '$[13]',
        TotalCosts VARCHAR(50) PATH '$[14]', FieldTime VARCHAR(100) PATH '$[15]', TableName VARCHAR(200) PATH '$[16]',
        TableId INT PATH '$[17]', IsIncluded INT PATH '$[18]')) t
    JOIN tmpHsMap h ON h.BidID = IFNULL(t.BidID, 0);

    DELETE v FROM BidVendorCost v JOIN tmpHsMap h ON h.SavedID = v.BidID;
    INSERT INTO BidVendorCost (BidID, MarketID, VendorID, CompletesRequired, CompletesFeasible, CurrencyID, CPI, TotalCost,
        LOI, CPI_BA, MethodologyId, Ir, AudienceId, Margin, TotalCostVendor, VendorCompletesFeasible, AudienceSegment)
    SELECT h.SavedID, IFNULL(t.MarketID, 0), IFNULL(t.VendorID, 0), t.CompletesRequired, t.CompletesFeasible,
        IFNULL(t.CurrencyID, 0), t.CPI, IFNULL(t.TotalCost, 0), t.LOI, t.CPI_BA, IFNULL(t.MethodologyId, 0), t.Ir,
        IFNULL(t.AudienceId, 0), IFNULL(t.Margin, 0), IFNULL(t.TotalCostVendor, 0), t.VendorCompletesFeasible,
        t.AudienceSegment
    FROM JSON_TABLE(IFNULL(BidVendorCost, '[]'), '$[*]' COLUMNS(
        MarketID INT PATH '$[1]', VendorID INT PATH '$[2]', CompletesRequired VARCHAR(50) PATH '$[3]',
        CompletesFeasible VARCHAR(50) PATH '$[4]', CurrencyID INT PATH '$[5]', CPI VARCHAR(50) PATH '$[6]',
        TotalCost DECIMAL(18,4) PATH '$[7]', BidID INT PATH '$[8]', LOI VARCHAR(50) PATH '$[9]',
        CPI_BA VARCHAR(50) PATH '$[10]', MethodologyId INT PATH '$[11]', Ir VARCHAR(50) PATH '$[12]',
        AudienceId INT PATH '$[13]', Margin INT PATH '$[14]', TotalCostVendor DECIMAL(18,4) PATH '$[15]',
        VendorCompletesFeasible VARCHAR(50) PATH '$[16]', AudienceSegment VARCHAR(300) PATH '$[17]')) t
    JOIN tmpHsMap h ON h.BidID = IFNULL(t.BidID, 0);

    DELETE d FROM BidDocumentLibrary d JOIN tmpHsMap h ON h.SavedID = d.BidID;
    INSERT INTO BidDocumentLibrary (BidID, DocumentsLinkID)
    SELECT h.SavedID, t.DocumentsLinkID FROM JSON_TABLE(IFNULL(BidDocumentLibrary, '[]'), '$[*]' COLUMNS(
        BidID INT PATH '$[1]', DocumentsLinkID INT PATH '$[2]')) t JOIN tmpHsMap h ON h.BidID = IFNULL(t.BidID, 0);

    DELETE o FROM BidOtherCost o JOIN tmpHsMap h ON h.SavedID = o.BidID;
    INSERT INTO BidOtherCost (BidID, NumberOfMarkets, NumberOfWords, CostPermarket, ToolID, ComplexityID, CostTypeID,
        TranslationText, NoOfCompletes, PerCompleteCost, NoOfOpenends, CostPerCodeOrOpenEnd, NoOfBanners, CostPerBanner,
        TotalCost, FieldTime)
    SELECT h.SavedID, IFNULL(t.NumberOfMarkets, 0), IFNULL(t.NumberOfWords, 0), IFNULL(t.CostPermarket, 0),
        IFNULL(t.ToolID, 0), IFNULL(t.ComplexityID, 0), IFNULL(t.CostTypeID, 0), t.TranslationText,
        IFNULL(t.NoOfCompletes, 0), IFNULL(t.PerCompleteCost, 0), IFNULL(t.NoOfOpenends, 0),
        IFNULL(t.CostPerCodeOrOpenEnd, 0), IFNULL(t.NoOfBanners, 0), IFNULL(t.CostPerBanner, 0), IFNULL(t.TotalCost, 0),
        t.FieldTime
    FROM JSON_TABLE(IFNULL(OtherCost, '[]'), '$[*]' COLUMNS(
        NumberOfMarkets INT PATH '$[1]', NumberOfWords INT PATH '$[2]', CostPermarket DECIMAL(18,4) PATH '$[3]',
        ToolID INT PATH '$[4]', ComplexityID INT PATH '$[5]', CostTypeID INT PATH '$[6]', TranslationText TEXT PATH '$[7]',
        NoOfCompletes INT PATH '$[8]', PerCompleteCost DECIMAL(18,4) PATH '$[9]', NoOfOpenends INT PATH '$[10]',
        CostPerCodeOrOpenEnd DECIMAL(18,4) PATH '$[11]', NoOfBanners INT PATH '$[12]', CostPerBanner DECIMAL(18,4) PATH '$[13]',
        TotalCost DECIMAL(18,4) PATH '$[14]', FieldTime VARCHAR(100) PATH '$[15]', BidID INT PATH '$[16]')) t
    JOIN tmpHsMap h ON h.BidID = IFNULL(t.BidID, 0);

    -- The roles table carries the bid's id in its first column.
    DELETE r FROM BidRolesAndResponsibilities r JOIN tmpHsMap h ON h.SavedID = r.BidID;
    INSERT INTO BidRolesAndResponsibilities (BidID, RolesAndResponsibilitiesID, IsBArole)
    SELECT h.SavedID, t.RolesAndResponsibilitiesID, IFNULL(t.IsBArole, 0)
    FROM JSON_TABLE(IFNULL(RolesandResponsibilities, '[]'), '$[*]' COLUMNS(
        BidID INT PATH '$[0]', RolesAndResponsibilitiesID INT PATH '$[1]', IsBArole INT PATH '$[2]')) t
    JOIN tmpHsMap h ON h.BidID = IFNULL(t.BidID, 0);

    SELECT b.ID AS BidID, b.UniqueId, b.OppurtunityName FROM Bid b JOIN tmpHsMap h ON h.SavedID = b.ID ORDER BY b.ID;
    DROP TEMPORARY TABLE IF EXISTS tmpHsBid;
    DROP TEMPORARY TABLE IF EXISTS tmpHsMap;
END $$

-- The address of an HS bid's creator (its CreatedBy as HealthSight sends it), else the bid's EmailId.
DROP PROCEDURE IF EXISTS GetHsRfpCreatedBy $$
CREATE PROCEDURE GetHsRfpCreatedBy(IN hsBidid INT)
BEGIN
    SELECT IFNULL(NULLIF(b.HsCreatedBy, ''), b.EmailId) AS EmailId FROM Bid b WHERE b.ID = hsBidid;
END $$

DELIMITER ;
