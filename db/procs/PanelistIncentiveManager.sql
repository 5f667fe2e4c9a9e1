-- Procedures of PanelistIncentiveManager: points earned and spent, vouchers, offline points, exports.
-- PanelistIncentive keeps every transaction as positive Points: IsRedemption 0 earned, 1 spent. A panelist's
-- balance is earned minus spent; redeeming needs a balance of at least the market's IncentiveThreshold.
DELIMITER $$

-- The balance (the sweepstakes' tickets are paid from it too).
DROP FUNCTION IF EXISTS PanelistPointBalance $$
CREATE FUNCTION PanelistPointBalance(pPanelistId INT) RETURNS INT READS SQL DATA
BEGIN
    RETURN (SELECT IFNULL(SUM(IF(i.IsRedemption = 0, i.Points, -i.Points)), 0)
            FROM PanelistIncentive i WHERE i.PanelistId = pPanelistId AND i.IsActive = 1);
END $$

-- Why a redemption of pPoints (or, when 0, the catalogue item's points) cannot be made, NULL when it can.
DROP PROCEDURE IF EXISTS PanelistRedemptionCheck $$
CREATE PROCEDURE PanelistRedemptionCheck(IN pPanelistId INT, INOUT pPoints INT, IN pCatalogueId INT,
    IN pNeedsVerifiedMobile TINYINT(1), OUT pError VARCHAR(500))
BEGIN
    DECLARE vBalance INT;
    DECLARE vThreshold INT DEFAULT 0;
    DECLARE vVerified TINYINT(1);
    SET pError = NULL;
    IF IFNULL(pPoints, 0) <= 0 THEN
        SET pPoints = IFNULL((SELECT c.Points FROM PSCatalog c WHERE c.ID = pCatalogueId), 0);
    END IF;
    SELECT p.IsMobileNumberVerified, IFNULL(m.IncentiveThreshold, 0) INTO vVerified, vThreshold
    FROM Panelist p LEFT JOIN Market m ON m.ID = p.MarketId WHERE p.ID = pPanelistId;
    SET vBalance = PanelistPointBalance(pPanelistId);
    IF vVerified IS NULL THEN
        SET pError = 'Panelist not found.';
    ELSEIF pPoints <= 0 THEN
        SET pError = 'Please choose a reward.';
    ELSEIF pNeedsVerifiedMobile = 1 AND vVerified = 0 THEN
        SET pError = 'Please verify your mobile number before redeeming your points.';
    ELSEIF vBalance < vThreshold THEN
        SET pError = CONCAT('You need a balance of at least ', vThreshold, ' points to redeem.');
    ELSEIF vBalance < pPoints THEN
        SET pError = CONCAT('You do not have enough points for this reward: your balance is ', vBalance, ' points.');
    END IF;
END $$

-- Gives each pending redemption, oldest first, an unused voucher of its catalogue item (one uploaded for the
-- panelist's e-mail or mobile number first, else one for anybody) and marks it Processed.
DROP PROCEDURE IF EXISTS PanelistVoucherAssign $$
CREATE PROCEDURE PanelistVoucherAssign()
BEGIN
    DECLARE vDone TINYINT(1) DEFAULT 0;
    DECLARE vIncentiveId INT;
    DECLARE vPanelistId INT;
    DECLARE vCatalogueId INT;
    DECLARE vVoucherId INT;
    DECLARE cur CURSOR FOR
        SELECT i.ID, i.PanelistId, i.PSCatalogueId FROM PanelistIncentive i
        WHERE i.IsRedemption = 1 AND i.RedemptionStatus = 'Pending' AND i.PSCatalogueId IS NOT NULL AND i.IsActive = 1
        ORDER BY i.ID;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET vDone = 1;
    OPEN cur;
    assign: LOOP
        FETCH cur INTO vIncentiveId, vPanelistId, vCatalogueId;
        IF vDone = 1 THEN
            LEAVE assign;
        END IF;
        SET vVoucherId = NULL;
        SELECT v.ID INTO vVoucherId FROM PanelistVoucherCode v JOIN Panelist p ON p.ID = vPanelistId
        WHERE v.PanelistIncentiveId IS NULL AND v.PSCatalogueId = vCatalogueId
          AND (v.ExpiryDate IS NULL OR v.ExpiryDate >= NOW())
          AND (IFNULL(v.Email, '') = '' OR v.Email = p.Email) AND (IFNULL(v.MobileNo, '') = '' OR v.MobileNo = p.MobileNo)
        ORDER BY (IFNULL(v.Email, '') <> '' OR IFNULL(v.MobileNo, '') <> '') DESC, v.ID LIMIT 1;
        SET vDone = 0;
        IF vVoucherId IS NOT NULL THEN
            UPDATE PanelistVoucherCode v SET v.PanelistId = vPanelistId, v.PanelistIncentiveId = vIncentiveId, v.AssignedDate = NOW()
            WHERE v.ID = vVoucherId;
            UPDATE PanelistIncentive i SET i.RedemptionStatus = 'Processed', i.ModifiedDate = NOW() WHERE i.ID = vIncentiveId;
        END IF;
    END LOOP;
    CLOSE cur;
END $$

DROP PROCEDURE IF EXISTS PanelistRedeem $$
CREATE PROCEDURE PanelistRedeem(IN pPanelistId INT, IN pPoints INT, IN pCatalogueId INT, IN pCreatedBy INT)
BEGIN
    INSERT INTO PanelistIncentive (PanelistId, Points, TransactionDate, IsRedemption, RedemptionStatus, Source, PSCatalogueId,
        CreatedBy, CreatedDate)
    VALUES (pPanelistId, pPoints, NOW(), 1, 'Pending', 'Redemption', pCatalogueId, IFNULL(pCreatedBy, 0), NOW());
    CALL PanelistVoucherAssign();
END $$

-- Redemption from the web site; a refused one raises its reason as an error.
DROP PROCEDURE IF EXISTS PanelistIncentivesRedeem $$
CREATE PROCEDURE PanelistIncentivesRedeem(IN PanelistId INT, IN Points INT, IN PSCatalogueId INT, IN CreatedBy INT)
BEGIN
    DECLARE vPoints INT DEFAULT Points;
    DECLARE vError VARCHAR(500);
    CALL PanelistRedemptionCheck(PanelistId, vPoints, PSCatalogueId, 0, vError);
    IF vError IS NOT NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = vError;
    END IF;
    CALL PanelistRedeem(PanelistId, vPoints, PSCatalogueId, CreatedBy);
END $$

-- Redemption from the app, which also needs a verified mobile number; a refused one comes back in ErrorMessage.
DROP PROCEDURE IF EXISTS spPanelistRedemptionSaveMobileAPI $$
CREATE PROCEDURE spPanelistRedemptionSaveMobileAPI(IN PanelistId INT, IN Points INT, IN PSCatalogueId INT, IN CreatedBy INT,
    OUT ErrorMessage VARCHAR(500))
BEGIN
    DECLARE vPoints INT DEFAULT Points;
    DECLARE vError VARCHAR(500);
    CALL PanelistRedemptionCheck(PanelistId, vPoints, PSCatalogueId, 1, vError);
    SET ErrorMessage = IFNULL(vError, '');
    IF vError IS NULL THEN
        CALL PanelistRedeem(PanelistId, vPoints, PSCatalogueId, CreatedBy);
    END IF;
END $$

-- Points spent on sweepstakes tickets: one row with Result (1 spent, 0 refused), Message and the new balance.
DROP PROCEDURE IF EXISTS PanelistIncentivesSweepstakes $$
CREATE PROCEDURE PanelistIncentivesSweepstakes(IN PanelistId INT, IN Points INT, IN CreatedBy INT)
BEGIN
    DECLARE vBalance INT;
    DECLARE vResult INT DEFAULT 0;
    DECLARE vMessage VARCHAR(200);
    SET vBalance = PanelistPointBalance(PanelistId);
    IF IFNULL(Points, 0) <= 0 THEN
        SET vMessage = 'Please choose the points to spend.';
    ELSEIF vBalance < Points THEN
        SET vMessage = 'You do not have enough points.';
    ELSE
        INSERT INTO PanelistIncentive (PanelistId, Points, TransactionDate, IsRedemption, RedemptionStatus, Source, CreatedBy,
            CreatedDate)
        VALUES (PanelistId, Points, NOW(), 1, 'Processed', 'SweepStakes', IFNULL(CreatedBy, 0), NOW());
        SET vResult = 1, vMessage = 'Points spent on the sweepstakes.', vBalance = vBalance - Points;
    END IF;
    SELECT vResult AS Result, vMessage AS Message, PanelistId AS PanelistId, vBalance AS PointBalance;
END $$

-- Points earned (a survey, a campaign, ...).
DROP PROCEDURE IF EXISTS PanelistIncentivesSave $$
CREATE PROCEDURE PanelistIncentivesSave(IN PanelistId INT, IN PointsEarned INT, IN TransactionDate DATETIME,
    IN CampaignID INT, IN PSCatalogueId INT, IN ProjectID INT, IN CreatedBy INT, IN ModifiedBy INT,
    IN ModifiedDate DATETIME, IN SampleID INT)
BEGIN
    INSERT INTO PanelistIncentive (PanelistId, Points, TransactionDate, IsRedemption, Source, CampaignID, PSCatalogueId,
        ProjectID, SampleID, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate)
    VALUES (PanelistId, IFNULL(PointsEarned, 0), IFNULL(TransactionDate, NOW()), 0,
        CASE WHEN ProjectID IS NOT NULL THEN 'Survey' WHEN CampaignID IS NOT NULL THEN 'Campaign' ELSE 'Manual' END,
        CampaignID, PSCatalogueId, ProjectID, SampleID, IFNULL(CreatedBy, 0), NOW(), IFNULL(ModifiedBy, 0), ModifiedDate);
END $$

-- A panelist's transactions, newest first, with what each was for and the balance after it.
DROP PROCEDURE IF EXISTS PanelistIncentivesHistory $$
CREATE PROCEDURE PanelistIncentivesHistory(IN pPanelistId INT)
BEGIN
    SELECT i.ID, i.PanelistId, i.TransactionDate, i.Points, i.IsRedemption, i.Source,
        COALESCE(pr.ProjectName, c.ItemName, ca.CampaignName, i.Source) AS Description, i.RedemptionStatus,
        v.VoucherCode, v.Pin, v.ExpiryDate AS VoucherExpiryDate,
        SUM(IF(i.IsRedemption = 0, i.Points, -i.Points)) OVER (ORDER BY i.TransactionDate, i.ID) AS Balance
    FROM PanelistIncentive i
    LEFT JOIN Project pr ON pr.ID = i.ProjectID
    LEFT JOIN PSCatalog c ON c.ID = i.PSCatalogueId
    LEFT JOIN Campaign ca ON ca.ID = i.CampaignID
    LEFT JOIN PanelistVoucherCode v ON v.PanelistIncentiveId = i.ID
    WHERE i.PanelistId = pPanelistId AND i.IsActive = 1
    ORDER BY i.TransactionDate DESC, i.ID DESC;
END $$

DROP PROCEDURE IF EXISTS PanelistIncentivesHistoryGet $$
CREATE PROCEDURE PanelistIncentivesHistoryGet(IN PanelistId INT)
BEGIN
    CALL PanelistIncentivesHistory(PanelistId);
END $$

-- The app's points page: the history, whether the mobile number is verified and the market's redemption
-- threshold.
DROP PROCEDURE IF EXISTS GetPanelistIncentivesWebAPI $$
CREATE PROCEDURE GetPanelistIncentivesWebAPI(IN PanelistId INT, OUT IsMobileVerified TINYINT(1), OUT thresholdPoints INT)
BEGIN
    SELECT p.IsMobileNumberVerified, IFNULL(m.IncentiveThreshold, 0) INTO IsMobileVerified, thresholdPoints
    FROM Panelist p LEFT JOIN Market m ON m.ID = p.MarketId WHERE p.ID = PanelistId;
    SET IsMobileVerified = IFNULL(IsMobileVerified, 0), thresholdPoints = IFNULL(thresholdPoints, 0);
    CALL PanelistIncentivesHistory(PanelistId);
END $$

-- Voucher upload, rows of (ID, Email, MobileNo, VoucherCode, Pin, Amount, ExpiryDate, PSCatalogueId). The vouchers
-- go to the pending redemptions (see PanelistVoucherAssign); the one value back is the number of unused vouchers
-- left in stock for the uploaded catalogue items.
DROP PROCEDURE IF EXISTS PanelistIncentiveExcelSave $$
CREATE PROCEDURE PanelistIncentiveExcelSave(IN PanelistVoucherCodeTable LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpVouchers;
    CREATE TEMPORARY TABLE tmpVouchers AS
    SELECT t.RowNo, NULLIF(TRIM(t.Email), '') AS Email, NULLIF(TRIM(t.MobileNo), '') AS MobileNo, t.VoucherCode, t.Pin,
        IFNULL(t.Amount, 0) AS Amount, IF(YEAR(t.ExpiryDate) < 1900, NULL, t.ExpiryDate) AS ExpiryDate, t.PSCatalogueId
    FROM JSON_TABLE(IFNULL(PanelistVoucherCodeTable, '[]'), '$[*]' COLUMNS(RowNo FOR ORDINALITY, Email VARCHAR(200) PATH '$[1]',
         MobileNo VARCHAR(30) PATH '$[2]', VoucherCode VARCHAR(200) PATH '$[3]', Pin VARCHAR(100) PATH '$[4]',
         Amount DECIMAL(18,4) PATH '$[5]', ExpiryDate DATETIME PATH '$[6]', PSCatalogueId INT PATH '$[7]')) t
    WHERE IFNULL(t.VoucherCode, '') <> '';
    INSERT INTO PanelistVoucherCode (Email, MobileNo, VoucherCode, Pin, Amount, ExpiryDate, PSCatalogueId, CreatedDate)
    SELECT t.Email, t.MobileNo, t.VoucherCode, t.Pin, t.Amount, t.ExpiryDate, t.PSCatalogueId, NOW()
    FROM tmpVouchers t ORDER BY t.RowNo;
    CALL PanelistVoucherAssign();
    SELECT COUNT(*) AS VouchersInStock FROM PanelistVoucherCode v
    WHERE v.PanelistIncentiveId IS NULL AND (v.ExpiryDate IS NULL OR v.ExpiryDate >= NOW())
      AND v.PSCatalogueId IN (SELECT DISTINCT t.PSCatalogueId FROM tmpVouchers t);
END $$

-- Offline points upload, rows of (ID, PanelistID, Points); rows of unknown panelists or without points are skipped.
DROP PROCEDURE IF EXISTS PanelistOfflineIncentiveExcelSave $$
CREATE PROCEDURE PanelistOfflineIncentiveExcelSave(IN PanelistOfflineIncentivesTable LONGTEXT, IN CreatedBy INT)
BEGIN
    INSERT INTO PanelistIncentive (PanelistId, Points, TransactionDate, IsRedemption, Source, CreatedBy, CreatedDate)
    SELECT t.PanelistId, t.Points, NOW(), 0, 'Offline', IFNULL(CreatedBy, 0), NOW()
    FROM JSON_TABLE(IFNULL(PanelistOfflineIncentivesTable, '[]'), '$[*]' COLUMNS(RowNo FOR ORDINALITY,
         PanelistId INT PATH '$[1]', Points INT PATH '$[2]')) t
    WHERE IFNULL(t.Points, 0) > 0 AND EXISTS(SELECT 1 FROM Panelist p WHERE p.ID = t.PanelistId)
    ORDER BY t.RowNo;
END $$

-- The first day of the month of a text: yyyy-MM[-dd], MM/yyyy, MM-yyyy or a month number of this year.
DROP PROCEDURE IF EXISTS PanelistMonthStart $$
CREATE PROCEDURE PanelistMonthStart(IN pText VARCHAR(30), OUT pDate DATETIME)
BEGIN
    DECLARE vText VARCHAR(30) DEFAULT TRIM(pText);
    DECLARE CONTINUE HANDLER FOR SQLWARNING, SQLEXCEPTION SET pDate = NULL;
    SET pDate = NULL;
    IF vText REGEXP '^[0-9]{1,2}$' THEN
        SET pDate = MAKEDATE(YEAR(NOW()), 1) + INTERVAL (CAST(vText AS UNSIGNED) - 1) MONTH;
    ELSEIF vText REGEXP '^[0-9]{4}-[0-9]{1,2}' THEN
        SET pDate = STR_TO_DATE(CONCAT(SUBSTRING_INDEX(vText, '-', 2), '-01'), '%Y-%m-%d');
    ELSEIF vText REGEXP '^[0-9]{1,2}[/-][0-9]{4}$' THEN
        SET pDate = STR_TO_DATE(CONCAT('01/', REPLACE(vText, '-', '/')), '%d/%m/%Y');
    END IF;
END $$

-- Redemptions for the export: of a market (all when none), from a month (FromMonth) or between two dates.
DROP PROCEDURE IF EXISTS PanelistIncentivesToExcelGet $$
CREATE PROCEDURE PanelistIncentivesToExcelGet(IN MarketID INT, IN FromMonth VARCHAR(30), IN FromDate DATETIME,
    IN ToDate DATETIME)
BEGIN
    DECLARE vFrom DATETIME DEFAULT FromDate;
    IF vFrom IS NULL THEN
        CALL PanelistMonthStart(FromMonth, vFrom);
    END IF;
    SELECT i.ID, i.PanelistId, p.Email, p.FirstName, p.LastName, p.MobileNo, m.MarketName, c.ItemName, i.Points,
        i.TransactionDate, i.RedemptionStatus, v.VoucherCode
    FROM PanelistIncentive i JOIN Panelist p ON p.ID = i.PanelistId
    LEFT JOIN Market m ON m.ID = p.MarketId LEFT JOIN PSCatalog c ON c.ID = i.PSCatalogueId
    LEFT JOIN PanelistVoucherCode v ON v.PanelistIncentiveId = i.ID
    WHERE i.IsRedemption = 1 AND i.Source = 'Redemption' AND i.IsActive = 1
      AND (IFNULL(MarketID, 0) = 0 OR p.MarketId = MarketID)
      AND (vFrom IS NULL OR i.TransactionDate >= vFrom) AND (ToDate IS NULL OR i.TransactionDate < ToDate + INTERVAL 1 DAY)
    ORDER BY i.TransactionDate, i.ID;
END $$

-- Offline points for the export: of a market (all when none), from a month.
DROP PROCEDURE IF EXISTS PanelistOfflineIncentivesToExcelGet $$
CREATE PROCEDURE PanelistOfflineIncentivesToExcelGet(IN MarketID INT, IN FromMonth VARCHAR(30))
BEGIN
    DECLARE vFrom DATETIME;
    CALL PanelistMonthStart(FromMonth, vFrom);
    SELECT i.ID, i.PanelistId, p.Email, p.FirstName, p.LastName, m.MarketName, i.Points, i.TransactionDate
    FROM PanelistIncentive i JOIN Panelist p ON p.ID = i.PanelistId LEFT JOIN Market m ON m.ID = p.MarketId
    WHERE i.IsRedemption = 0 AND i.Source = 'Offline' AND i.IsActive = 1
      AND (IFNULL(MarketID, 0) = 0 OR p.MarketId = MarketID) AND (vFrom IS NULL OR i.TransactionDate >= vFrom)
    ORDER BY i.TransactionDate, i.ID;
END $$

-- The points of every panelist who has any: earned, spent and balance.
DROP PROCEDURE IF EXISTS PanelistIncentivesToExcelGet_Demo1 $$
CREATE PROCEDURE PanelistIncentivesToExcelGet_Demo1()
BEGIN
    SELECT p.ID AS PanelistId, p.Email, p.FirstName, p.LastName, m.MarketName,
        SUM(IF(i.IsRedemption = 0, i.Points, 0)) AS PointsEarned, SUM(IF(i.IsRedemption = 1, i.Points, 0)) AS PointsSpent,
        SUM(IF(i.IsRedemption = 0, i.Points, -i.Points)) AS PointBalance
    FROM PanelistIncentive i JOIN Panelist p ON p.ID = i.PanelistId LEFT JOIN Market m ON m.ID = p.MarketId
    WHERE i.IsActive = 1
    GROUP BY p.ID, p.Email, p.FirstName, p.LastName, m.MarketName
    ORDER BY p.ID;
END $$

DELIMITER ;
