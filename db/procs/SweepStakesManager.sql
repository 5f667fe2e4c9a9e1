-- Procedures of SweepStakesManager: prize draws that panelists enter with their points.
-- A draw (SweepStakes) is open in markets (DrawMarketGroup) where sweepstakes are enabled (SweepStakesMarkets, with
-- the points a ticket costs there) and has prizes (DrawPrizeGroup, PrizeTypeID = the place). A ticket is bought for a
-- draw in a market: its points are spent as one PanelistIncentive row (IsRedemption 1, Source 'SweepStakes'); the
-- balance (PanelistPointBalance in PanelistIncentiveManager.sql: earned minus spent) must reach the draw's Threshold.
-- Drawing picks Prizes winners (or one a prize) at random among the draw's tickets, one prize a panelist; a recurring
-- draw (DrawFrequency with an interval) is then followed by the next one of its series (ParentDrawId = the first).
-- Draw status (DrawStatus): 1 Open, 2 Postponed, 3 Drawn. Ticket status (TicketStatus): 1 Active, 2 Won, 3 Not won,
-- 4 Cancelled. Region of a draw (AutoDraw<Region>): India, China, Brazil or Mexico when all its markets are in that
-- country (CountryCode IN, CN, BR, MX), else Global.
DELIMITER $$

DROP FUNCTION IF EXISTS SweepStakesMarketRegion $$
CREATE FUNCTION SweepStakesMarketRegion(pMarketId INT) RETURNS VARCHAR(20) READS SQL DATA
BEGIN
    RETURN IFNULL((SELECT CASE c.CountryCode WHEN 'IN' THEN 'India' WHEN 'CN' THEN 'China' WHEN 'BR' THEN 'Brazil'
                                             WHEN 'MX' THEN 'Mexico' END
                   FROM Market m LEFT JOIN Country c ON c.ID = m.CountryID WHERE m.ID = pMarketId), 'Global');
END $$

DROP FUNCTION IF EXISTS SweepStakesDrawRegion $$
CREATE FUNCTION SweepStakesDrawRegion(pDrawId INT) RETURNS VARCHAR(20) READS SQL DATA
BEGIN
    RETURN (SELECT IF(COUNT(DISTINCT x.Region) = 1, MIN(x.Region), 'Global')
            FROM (SELECT SweepStakesMarketRegion(g.MarketID) AS Region FROM DrawMarketGroup g
                  WHERE g.DrawID = pDrawId AND g.IsActive = 1) x);
END $$

-- Derived Get (SweepStakesedit sends DrawId): the live draws unless IsActive is asked for. MarketId is the market
-- asked for (else the draw's first), MarketName the names of all its markets; DrawType is the draw's region.
DROP PROCEDURE IF EXISTS SweepStakesGet $$
CREATE PROCEDURE SweepStakesGet(IN ID INT, IN DrawId INT, IN DrawName VARCHAR(200), IN MarketId INT,
    IN ParentDrawId INT, IN DrawFrequencyId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT s.ID, s.ID AS DrawID, s.DrawName, s.DrawDate, s.DrawFrequencyId, IFNULL(f.DrawFrequency, '') AS DrawFrequency,
        s.Threshold, s.Prizes, s.DrawImage, s.ParentDrawId, SweepStakesDrawRegion(s.ID) AS DrawType,
        s.DrawStatusId, ds.DrawStatusName,
        IFNULL(MarketId, IFNULL((SELECT MIN(g.MarketID) FROM DrawMarketGroup g WHERE g.DrawID = s.ID AND g.IsActive = 1), 0))
            AS MarketId,
        (SELECT GROUP_CONCAT(m.MarketName ORDER BY m.MarketName SEPARATOR ', ') FROM DrawMarketGroup g
         JOIN Market m ON m.ID = g.MarketID WHERE g.DrawID = s.ID AND g.IsActive = 1) AS MarketName,
        s.IsActive, s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM SweepStakes s
    LEFT JOIN DrawFrequency f ON f.ID = s.DrawFrequencyId
    LEFT JOIN DrawStatus ds ON ds.ID = s.DrawStatusId
    WHERE (ID IS NULL OR s.ID = ID) AND (DrawId IS NULL OR s.ID = DrawId) AND (DrawName IS NULL OR s.DrawName = DrawName)
      AND (MarketId IS NULL OR EXISTS (SELECT 1 FROM DrawMarketGroup g WHERE g.DrawID = s.ID AND g.MarketID = MarketId
                                        AND g.IsActive = 1))
      AND (ParentDrawId IS NULL OR s.ParentDrawId = ParentDrawId)
      AND (DrawFrequencyId IS NULL OR s.DrawFrequencyId = DrawFrequencyId)
      AND s.IsActive = IFNULL(IsActive, 1)
    ORDER BY s.DrawDate DESC, s.ID DESC;
END $$

-- Derived Save (SaveDraw leaves out DrawID, ParentDrawId, DrawType, IsActive, DrawFrequency, DrawStatusName, MarketId,
-- MarketName); returns the saved draw with its DrawID.
DROP PROCEDURE IF EXISTS SweepStakesSave $$
CREATE PROCEDURE SweepStakesSave(IN ID INT, IN DrawName VARCHAR(200), IN DrawDate DATETIME, IN DrawFrequencyId INT,
    IN Threshold INT, IN Prizes INT, IN DrawImage VARCHAR(500), IN CreatedBy INT, IN CreatedDate DATETIME,
    IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO SweepStakes (DrawName, DrawDate, DrawFrequencyId, Threshold, Prizes, DrawImage, CreatedBy, CreatedDate)
        VALUES (DrawName, DrawDate, IFNULL(DrawFrequencyId, 0), IFNULL(Threshold, 0), IFNULL(Prizes, 0), DrawImage,
            IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE SweepStakes s
        SET s.DrawName = DrawName, s.DrawDate = IFNULL(DrawDate, s.DrawDate),
            s.DrawFrequencyId = IFNULL(DrawFrequencyId, s.DrawFrequencyId), s.Threshold = IFNULL(Threshold, 0),
            s.Prizes = IFNULL(Prizes, 0), s.DrawImage = DrawImage, s.ModifiedBy = IFNULL(ModifiedBy, 0),
            s.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE s.ID = ID;
    END IF;
    CALL SweepStakesGet(savedId, NULL, NULL, NULL, NULL, NULL, NULL);
END $$

-- Opens a draw in a market (MarketID), or, with NewDrawId, opens the new draw in every market of DrawID; returns the
-- market groups of the draw saved to.
DROP PROCEDURE IF EXISTS DrawMarketGroupSave $$
CREATE PROCEDURE DrawMarketGroupSave(IN MarketID INT, IN DrawID INT, IN NewDrawId INT)
BEGIN
    DECLARE vDrawId INT DEFAULT IF(IFNULL(NewDrawId, 0) <> 0, NewDrawId, DrawID);
    IF IFNULL(NewDrawId, 0) <> 0 THEN
        INSERT INTO DrawMarketGroup (DrawID, MarketID, CreatedDate)
        SELECT NewDrawId, g.MarketID, NOW() FROM DrawMarketGroup g
        WHERE g.DrawID = DrawID AND g.IsActive = 1
          AND NOT EXISTS (SELECT 1 FROM DrawMarketGroup n WHERE n.DrawID = NewDrawId AND n.MarketID = g.MarketID);
        UPDATE DrawMarketGroup n JOIN DrawMarketGroup g ON g.MarketID = n.MarketID AND g.DrawID = DrawID AND g.IsActive = 1
        SET n.IsActive = 1 WHERE n.DrawID = NewDrawId;
    ELSEIF IFNULL(MarketID, 0) <> 0 THEN
        IF EXISTS (SELECT 1 FROM DrawMarketGroup g WHERE g.DrawID = DrawID AND g.MarketID = MarketID) THEN
            UPDATE DrawMarketGroup g SET g.IsActive = 1 WHERE g.DrawID = DrawID AND g.MarketID = MarketID;
        ELSE
            INSERT INTO DrawMarketGroup (DrawID, MarketID, CreatedDate) VALUES (DrawID, MarketID, NOW());
        END IF;
    END IF;
    SELECT g.ID AS DrawMarketGroupID, g.ID, g.DrawID, g.MarketID, m.MarketName
    FROM DrawMarketGroup g LEFT JOIN Market m ON m.ID = g.MarketID
    WHERE g.DrawID = vDrawId AND g.IsActive = 1 AND (IFNULL(NewDrawId, 0) <> 0 OR IFNULL(MarketID, 0) = 0
                                                     OR g.MarketID = MarketID)
    ORDER BY g.ID;
END $$

-- Gives a draw a prize (PrizeID at place PrizeTypeID), or, with NewDrawID, gives the new draw every prize of DrawID;
-- returns the prizes of the draw saved to.
DROP PROCEDURE IF EXISTS DrawPrizeGroupSave $$
CREATE PROCEDURE DrawPrizeGroupSave(IN DrawID INT, IN NewDrawID INT, IN PrizeID INT, IN PrizeTypeID INT)
BEGIN
    DECLARE vDrawId INT DEFAULT IF(IFNULL(NewDrawID, 0) <> 0, NewDrawID, DrawID);
    IF IFNULL(NewDrawID, 0) <> 0 THEN
        IF NOT EXISTS (SELECT 1 FROM DrawPrizeGroup n WHERE n.DrawID = NewDrawID AND n.IsActive = 1) THEN
            INSERT INTO DrawPrizeGroup (DrawID, PrizeID, PrizeTypeID, CreatedDate)
            SELECT NewDrawID, p.PrizeID, p.PrizeTypeID, NOW() FROM DrawPrizeGroup p
            WHERE p.DrawID = DrawID AND p.IsActive = 1 ORDER BY p.PrizeTypeID, p.ID;
        END IF;
    ELSEIF IFNULL(PrizeID, 0) <> 0 THEN
        INSERT INTO DrawPrizeGroup (DrawID, PrizeID, PrizeTypeID, CreatedDate)
        VALUES (DrawID, PrizeID, IFNULL(PrizeTypeID, 0), NOW());
    END IF;
    SELECT dp.ID AS DrawPrizeGroupID, dp.ID, dp.DrawID, dp.PrizeID, p.PrizeName, dp.PrizeTypeID
    FROM DrawPrizeGroup dp LEFT JOIN Prize p ON p.ID = dp.PrizeID
    WHERE dp.DrawID = vDrawId AND dp.IsActive = 1
    ORDER BY dp.PrizeTypeID, dp.ID;
END $$

DROP PROCEDURE IF EXISTS SweepStakesupdate $$
CREATE PROCEDURE SweepStakesupdate(IN DrawId INT, IN DrawName VARCHAR(200), IN Threshold INT, IN Prizes INT,
    IN DrawImage VARCHAR(500))
BEGIN
    UPDATE SweepStakes s
    SET s.DrawName = DrawName, s.Threshold = IFNULL(Threshold, 0), s.Prizes = IFNULL(Prizes, 0), s.DrawImage = DrawImage,
        s.ModifiedDate = NOW()
    WHERE s.ID = DrawId;
END $$

-- Moves a draw that has not been drawn to a new date (and frequency); it is then Postponed.
DROP PROCEDURE IF EXISTS PostponeDraw $$
CREATE PROCEDURE PostponeDraw(IN DrawId INT, IN DrawDate DATETIME, IN DrawFrequency INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM SweepStakes s WHERE s.ID = DrawId AND s.IsActive = 1 AND s.DrawStatusId <> 3) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Only a live draw that has not been drawn can be postponed.';
    END IF;
    UPDATE SweepStakes s
    SET s.DrawDate = IFNULL(DrawDate, s.DrawDate), s.DrawFrequencyId = IFNULL(DrawFrequency, s.DrawFrequencyId),
        s.DrawStatusId = 2, s.ModifiedDate = NOW()
    WHERE s.ID = DrawId;
END $$

-- Deletes a draw (it keeps its row, IsActive 0). The tickets of a draw not yet drawn are cancelled and their points
-- given back (their transactions leave the balance).
DROP PROCEDURE IF EXISTS DrawDelete $$
CREATE PROCEDURE DrawDelete(IN ID INT)
BEGIN
    IF EXISTS (SELECT 1 FROM SweepStakes s WHERE s.ID = ID AND s.DrawStatusId <> 3 AND s.IsActive = 1) THEN
        UPDATE PanelistIncentive i
        JOIN (SELECT DISTINCT t.PanellistIncentiveID FROM SweepStakesTickets t
              JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
              WHERE g.DrawID = ID AND t.TicketStatusID = 1) x ON x.PanellistIncentiveID = i.ID
        SET i.IsActive = 0, i.ModifiedDate = NOW();
        UPDATE SweepStakesTickets t JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
        SET t.TicketStatusID = 4 WHERE g.DrawID = ID AND t.TicketStatusID = 1;
    END IF;
    UPDATE SweepStakes s SET s.IsActive = 0, s.ModifiedDate = NOW() WHERE s.ID = ID;
    SELECT ROW_COUNT() AS Deleted;
END $$

DROP PROCEDURE IF EXISTS PrizeGet $$
CREATE PROCEDURE PrizeGet()
BEGIN
    SELECT p.ID, p.PrizeName FROM Prize p WHERE p.IsActive = 1 ORDER BY p.ID;
END $$

DROP PROCEDURE IF EXISTS DrawFrequencyGet $$
CREATE PROCEDURE DrawFrequencyGet()
BEGIN
    SELECT f.ID, f.DrawFrequency, f.IntervalDays, f.IntervalMonths FROM DrawFrequency f ORDER BY f.ID;
END $$

-- The draws not yet drawn of a market with that frequency (a market should not get two of them).
DROP PROCEDURE IF EXISTS Sweepstakescheck $$
CREATE PROCEDURE Sweepstakescheck(IN MarketId INT, IN Frequency INT)
BEGIN
    SELECT s.ID AS DrawID, s.DrawName, s.DrawDate, s.DrawFrequencyId, g.ID AS DrawMarketGroupID, g.MarketID
    FROM SweepStakes s JOIN DrawMarketGroup g ON g.DrawID = s.ID AND g.IsActive = 1
    WHERE g.MarketID = MarketId AND s.DrawFrequencyId = Frequency AND s.IsActive = 1 AND s.DrawStatusId IN (1, 2)
    ORDER BY s.DrawDate, s.ID;
END $$

-- A draw with its figures: tickets sold, panelists taking part, points spent.
DROP PROCEDURE IF EXISTS SweepStakesDrawSummary $$
CREATE PROCEDURE SweepStakesDrawSummary(IN pWhere VARCHAR(20), IN pDrawId INT)
BEGIN
    SELECT s.ID AS DrawID, s.DrawName, s.DrawDate, s.DrawnDate, s.DrawFrequencyId, IFNULL(f.DrawFrequency, '') AS DrawFrequency,
        s.Threshold, s.Prizes, s.DrawImage, s.ParentDrawId, ds.DrawStatusName, SweepStakesDrawRegion(s.ID) AS DrawType,
        (SELECT GROUP_CONCAT(m.MarketName ORDER BY m.MarketName SEPARATOR ', ') FROM DrawMarketGroup g
         JOIN Market m ON m.ID = g.MarketID WHERE g.DrawID = s.ID AND g.IsActive = 1) AS MarketName,
        (SELECT COUNT(*) FROM SweepStakesTickets t JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
         WHERE g.DrawID = s.ID AND t.TicketStatusID <> 4) AS TicketsSold,
        (SELECT COUNT(DISTINCT t.PanelistId) FROM SweepStakesTickets t JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
         WHERE g.DrawID = s.ID AND t.TicketStatusID <> 4) AS Panelists,
        (SELECT COUNT(*) FROM DrawWinner w WHERE w.DrawID = s.ID) AS Winners
    FROM SweepStakes s
    LEFT JOIN DrawFrequency f ON f.ID = s.DrawFrequencyId
    LEFT JOIN DrawStatus ds ON ds.ID = s.DrawStatusId
    WHERE s.IsActive = 1
      AND ((pWhere = 'current' AND s.DrawStatusId IN (1, 2)
            AND (IFNULL(pDrawId, 0) = 0 OR IF(s.ParentDrawId = 0, s.ID, s.ParentDrawId) =
                 (SELECT IF(d.ParentDrawId = 0, d.ID, d.ParentDrawId) FROM SweepStakes d WHERE d.ID = pDrawId)))
        OR (pWhere = 'past' AND s.DrawStatusId = 3
            AND (IFNULL(pDrawId, 0) = 0 OR s.ID = pDrawId OR s.ParentDrawId = pDrawId)))
    ORDER BY IF(pWhere = 'past', s.DrawnDate, NULL) DESC, s.DrawDate, s.ID;
END $$

-- The current draw of the series of DrawId (the draw itself until drawn, then its successor); all current draws for 0.
DROP PROCEDURE IF EXISTS CurrentDrawGet $$
CREATE PROCEDURE CurrentDrawGet(IN DrawId INT)
BEGIN
    CALL SweepStakesDrawSummary('current', DrawId);
END $$

-- The drawn draws of the series that ParentDrawId began, newest first; all drawn draws for 0.
DROP PROCEDURE IF EXISTS PastDrawGet $$
CREATE PROCEDURE PastDrawGet(IN ParentDrawId INT)
BEGIN
    CALL SweepStakesDrawSummary('past', ParentDrawId);
END $$

-- Tickets of a draw (not cancelled) with their buyers.
DROP PROCEDURE IF EXISTS TicketsSoldGet $$
CREATE PROCEDURE TicketsSoldGet(IN DrawId INT)
BEGIN
    SELECT t.ID AS TicketID, t.Ticket, g.DrawID, t.DrawMarketGroupID, g.MarketID, m.MarketName, t.PanelistId, p.FirstName,
        p.LastName, p.Email, t.TicketStatusID, ts.TicketStatus, t.CreatedDate AS PurchaseDate
    FROM SweepStakesTickets t
    JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
    LEFT JOIN Market m ON m.ID = g.MarketID
    LEFT JOIN Panelist p ON p.ID = t.PanelistId
    LEFT JOIN TicketStatus ts ON ts.ID = t.TicketStatusID
    WHERE g.DrawID = DrawId AND t.TicketStatusID <> 4
    ORDER BY t.ID;
END $$

-- Markets with their sweepstakes settings: step 0 every live market, 1 the enabled ones, 2 the others.
DROP PROCEDURE IF EXISTS SweepstakesMarketStatus $$
CREATE PROCEDURE SweepstakesMarketStatus(IN step INT)
BEGIN
    SELECT m.ID AS MarketId, m.MarketName, IFNULL(sm.IsEnabled, 0) AS IsEnabled, IFNULL(sm.Points, 0) AS Points
    FROM Market m LEFT JOIN SweepStakesMarkets sm ON sm.MarketId = m.ID
    WHERE m.IsActive = 1
      AND (IFNULL(step, 0) = 0 OR (step = 1 AND IFNULL(sm.IsEnabled, 0) = 1) OR (step = 2 AND IFNULL(sm.IsEnabled, 0) = 0))
    ORDER BY m.MarketName, m.ID;
END $$

-- Markets a draw can be opened in: the enabled ones (Step 0), or those of them with no draw not yet drawn (Step 1).
DROP PROCEDURE IF EXISTS GetSweepStakesMarkets $$
CREATE PROCEDURE GetSweepStakesMarkets(IN Step INT)
BEGIN
    SELECT m.ID AS MarketId, m.MarketName, sm.Points
    FROM SweepStakesMarkets sm JOIN Market m ON m.ID = sm.MarketId
    WHERE sm.IsEnabled = 1 AND m.IsActive = 1
      AND (IFNULL(Step, 0) = 0 OR NOT EXISTS (SELECT 1 FROM DrawMarketGroup g JOIN SweepStakes s ON s.ID = g.DrawID
                                              WHERE g.MarketID = m.ID AND g.IsActive = 1 AND s.IsActive = 1
                                                AND s.DrawStatusId IN (1, 2)))
    ORDER BY m.MarketName, m.ID;
END $$

-- The sweepstakes settings of a market (of every market set up for 0).
DROP PROCEDURE IF EXISTS SweepStakesMarketsGet $$
CREATE PROCEDURE SweepStakesMarketsGet(IN MarketId INT)
BEGIN
    SELECT sm.ID, sm.MarketId, m.MarketName, sm.IsEnabled, sm.Points, sm.CreatedDate, sm.ModifiedDate
    FROM SweepStakesMarkets sm LEFT JOIN Market m ON m.ID = sm.MarketId
    WHERE IFNULL(MarketId, 0) = 0 OR sm.MarketId = MarketId
    ORDER BY m.MarketName, sm.MarketId;
END $$

-- Enables (IsEnabled 1) or disables a market's sweepstakes with the points a ticket costs there; returns the settings.
DROP PROCEDURE IF EXISTS SweepStakesmarketsSave $$
CREATE PROCEDURE SweepStakesmarketsSave(IN MarketId INT, IN IsEnabled INT, IN Points INT)
BEGIN
    IF EXISTS (SELECT 1 FROM SweepStakesMarkets sm WHERE sm.MarketId = MarketId) THEN
        UPDATE SweepStakesMarkets sm
        SET sm.IsEnabled = IF(IFNULL(IsEnabled, 0) <> 0, 1, 0), sm.Points = IFNULL(Points, sm.Points),
            sm.ModifiedDate = NOW()
        WHERE sm.MarketId = MarketId;
    ELSE
        INSERT INTO SweepStakesMarkets (MarketId, IsEnabled, Points, CreatedDate)
        VALUES (MarketId, IF(IFNULL(IsEnabled, 0) <> 0, 1, 0), IFNULL(Points, 0), NOW());
    END IF;
    CALL SweepStakesMarketsGet(MarketId);
END $$

-- Takes a market out of the sweepstakes (its settings stay, disabled).
DROP PROCEDURE IF EXISTS SweepStakesMarketsupdate $$
CREATE PROCEDURE SweepStakesMarketsupdate(IN MarketId INT)
BEGIN
    UPDATE SweepStakesMarkets sm SET sm.IsEnabled = 0, sm.ModifiedDate = NOW() WHERE sm.MarketId = MarketId;
END $$

-- The markets of a draw with the points a ticket costs in each.
DROP PROCEDURE IF EXISTS SweepstakesMarketpoints $$
CREATE PROCEDURE SweepstakesMarketpoints(IN DrawId INT)
BEGIN
    SELECT g.ID AS DrawMarketGroupID, g.DrawID, g.MarketID AS MarketId, m.MarketName, IFNULL(sm.IsEnabled, 0) AS IsEnabled,
        IFNULL(sm.Points, 0) AS Points
    FROM DrawMarketGroup g
    LEFT JOIN Market m ON m.ID = g.MarketID
    LEFT JOIN SweepStakesMarkets sm ON sm.MarketId = g.MarketID
    WHERE g.DrawID = DrawId AND g.IsActive = 1
    ORDER BY m.MarketName, g.ID;
END $$

-- The draws a market's panelists can buy tickets for (live, not drawn, date to come, market enabled), soonest first;
-- DrawMarketGroupGet sends a DrawId too, for the market group of that draw.
DROP PROCEDURE IF EXISTS AvailableDrawsGet $$
CREATE PROCEDURE AvailableDrawsGet(IN MarketId INT, IN DrawId INT)
BEGIN
    SELECT g.ID AS DrawMarketGroupID, s.ID AS DrawID, s.DrawName, s.DrawDate, s.DrawImage, s.Threshold, s.Prizes,
        sm.Points AS TicketValue, g.MarketID AS MarketId, m.MarketName, ds.DrawStatusName
    FROM DrawMarketGroup g
    JOIN SweepStakes s ON s.ID = g.DrawID
    JOIN SweepStakesMarkets sm ON sm.MarketId = g.MarketID
    LEFT JOIN Market m ON m.ID = g.MarketID
    LEFT JOIN DrawStatus ds ON ds.ID = s.DrawStatusId
    WHERE g.MarketID = MarketId AND (IFNULL(DrawId, 0) = 0 OR s.ID = DrawId)
      AND g.IsActive = 1 AND s.IsActive = 1 AND s.DrawStatusId IN (1, 2) AND sm.IsEnabled = 1
      AND (s.DrawDate IS NULL OR s.DrawDate > NOW())
    ORDER BY s.DrawDate, s.ID;
END $$

-- The draw open to a panelist (in the panelist's market, soonest first) with the points available.
DROP PROCEDURE IF EXISTS GetPanelistSweepsTakesDetails $$
CREATE PROCEDURE GetPanelistSweepsTakesDetails(IN PanelistID INT)
BEGIN
    DECLARE vMarketId INT;
    SET vMarketId = (SELECT p.MarketId FROM Panelist p WHERE p.ID = PanelistID AND p.IsActive = 1);
    IF vMarketId IS NULL THEN
        SELECT 'Panelist not found.' AS ErrorMessage;
    ELSE
        SELECT g.ID AS DrawMarketGroupID, s.ID AS DrawId, s.DrawName, s.DrawDate, s.Threshold, sm.Points AS TicketValue,
            PanelistPointBalance(PanelistID) AS AvailablePoints
        FROM DrawMarketGroup g
        JOIN SweepStakes s ON s.ID = g.DrawID
        JOIN SweepStakesMarkets sm ON sm.MarketId = g.MarketID
        WHERE g.MarketID = vMarketId AND g.IsActive = 1 AND s.IsActive = 1 AND s.DrawStatusId IN (1, 2)
          AND sm.IsEnabled = 1 AND (s.DrawDate IS NULL OR s.DrawDate > NOW())
        ORDER BY s.DrawDate, s.ID;
    END IF;
END $$

-- Issues Count tickets of a draw-market group, paid by the transaction pIncentiveId; returns their numbers (draw id,
-- then the ticket's number in the draw).
DROP PROCEDURE IF EXISTS SweepStakesTicketsIssue $$
CREATE PROCEDURE SweepStakesTicketsIssue(IN pGroupId INT, IN pPanelistId INT, IN pIncentiveId INT, IN pCount INT,
    IN pStatusId INT, IN pTicket VARCHAR(50), OUT pTickets TEXT)
BEGIN
    DECLARE vDrawId INT;
    DECLARE vNumber INT;
    DECLARE i INT DEFAULT 0;
    DECLARE CONTINUE HANDLER FOR NOT FOUND BEGIN END;
    SET vDrawId = (SELECT g.DrawID FROM DrawMarketGroup g WHERE g.ID = pGroupId);
    SELECT s.ID INTO vDrawId FROM SweepStakes s WHERE s.ID = vDrawId FOR UPDATE;
    SET vNumber = (SELECT COUNT(*) FROM SweepStakesTickets t JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
                   WHERE g.DrawID = vDrawId);
    SET pTickets = NULL;
    WHILE i < pCount DO
        SET i = i + 1;
        INSERT INTO SweepStakesTickets (Ticket, DrawMarketGroupID, PanelistId, PanellistIncentiveID, TicketStatusID, CreatedDate)
        VALUES (IF(IFNULL(pTicket, '') = '', CONCAT(vDrawId, '-', LPAD(vNumber + i, 6, '0')), pTicket), pGroupId, pPanelistId,
            pIncentiveId, IFNULL(NULLIF(pStatusId, 0), 1), NOW());
        SET pTickets = CONCAT_WS(',', pTickets, (SELECT t.Ticket FROM SweepStakesTickets t WHERE t.ID = LAST_INSERT_ID()));
    END WHILE;
END $$

-- A panelist buys NumberOfTickets tickets of a draw in the panelist's market: refused (ErrorMessage) unless the draw is
-- open there, the balance reaches the draw's Threshold and covers the tickets; else the points are spent and the
-- tickets issued (Tickets: their numbers, comma-separated).
DROP PROCEDURE IF EXISTS PanelistSweepstakesTicketSave $$
CREATE PROCEDURE PanelistSweepstakesTicketSave(IN PanelistID INT, IN NumberOfTickets INT, IN DrawMarketGroupID INT)
BEGIN
    DECLARE vMarketId INT;
    DECLARE vGroupMarketId INT;
    DECLARE vDrawId INT;
    DECLARE vTicketValue INT;
    DECLARE vThreshold INT;
    DECLARE vBalance INT;
    DECLARE vCost INT;
    DECLARE vIncentiveId INT;
    DECLARE vTickets TEXT;
    DECLARE vError VARCHAR(500);
    DECLARE CONTINUE HANDLER FOR NOT FOUND BEGIN END;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;

    START TRANSACTION;
    SELECT p.MarketId INTO vMarketId FROM Panelist p WHERE p.ID = PanelistID AND p.IsActive = 1 FOR UPDATE;
    SELECT g.MarketID, s.ID, sm.Points, s.Threshold INTO vGroupMarketId, vDrawId, vTicketValue, vThreshold
    FROM DrawMarketGroup g
    JOIN SweepStakes s ON s.ID = g.DrawID
    JOIN SweepStakesMarkets sm ON sm.MarketId = g.MarketID
    WHERE g.ID = DrawMarketGroupID AND g.IsActive = 1 AND s.IsActive = 1 AND s.DrawStatusId IN (1, 2) AND sm.IsEnabled = 1
      AND (s.DrawDate IS NULL OR s.DrawDate > NOW());
    SET vBalance = PanelistPointBalance(PanelistID);
    SET vCost = IFNULL(NumberOfTickets, 0) * IFNULL(vTicketValue, 0);
    IF vMarketId IS NULL THEN
        SET vError = 'Panelist not found.';
    ELSEIF IFNULL(NumberOfTickets, 0) <= 0 THEN
        SET vError = 'Please choose the number of tickets.';
    ELSEIF vDrawId IS NULL THEN
        SET vError = 'This draw is not open.';
    ELSEIF vGroupMarketId <> vMarketId THEN
        SET vError = 'This draw is not open in your market.';
    ELSEIF vBalance < vThreshold THEN
        SET vError = CONCAT('You need a balance of at least ', vThreshold, ' points to take part in this draw: your balance is ',
            vBalance, ' points.');
    ELSEIF vBalance < vCost THEN
        SET vError = CONCAT('You do not have enough points for ', NumberOfTickets, ' tickets: they cost ', vCost,
            ' points and your balance is ', vBalance, ' points.');
    END IF;
    IF vError IS NOT NULL THEN
        ROLLBACK;
        SELECT vError AS ErrorMessage;
    ELSE
        INSERT INTO PanelistIncentive (PanelistId, Points, TransactionDate, IsRedemption, RedemptionStatus, Source, CreatedDate)
        VALUES (PanelistID, vCost, NOW(), 1, 'Processed', 'SweepStakes', NOW());
        SET vIncentiveId = LAST_INSERT_ID();
        CALL SweepStakesTicketsIssue(DrawMarketGroupID, PanelistID, vIncentiveId, NumberOfTickets, 1, NULL, vTickets);
        COMMIT;
        SELECT vTickets AS Tickets, vTicketValue AS TicketValue, p.FirstName, p.LastName,
            IFNULL(p.LanguageId, 0) AS LanguagePreference, p.Email, s.ID AS DrawId, s.DrawName, NumberOfTickets AS NumberOfTickets,
            vCost AS PointsSpent, vBalance - vCost AS AvailablePoints
        FROM Panelist p JOIN SweepStakes s ON s.ID = vDrawId
        WHERE p.ID = PanelistID;
    END IF;
END $$

-- Saves one ticket of a draw-market group paid by a transaction (the number given, or the next one of the draw).
DROP PROCEDURE IF EXISTS SweepStakesTicketsSave $$
CREATE PROCEDURE SweepStakesTicketsSave(IN Ticket VARCHAR(50), IN DrawMarketGroupID INT, IN PanellistIncentiveID INT,
    IN TicketStatusID INT)
BEGIN
    DECLARE vTickets TEXT;
    DECLARE vPanelistId INT;
    SET vPanelistId = (SELECT i.PanelistId FROM PanelistIncentive i WHERE i.ID = PanellistIncentiveID);
    CALL SweepStakesTicketsIssue(DrawMarketGroupID, vPanelistId, PanellistIncentiveID, 1, TicketStatusID, Ticket, vTickets);
    SELECT t.ID AS TicketID, t.Ticket, t.DrawMarketGroupID, g.DrawID, t.PanelistId, t.PanellistIncentiveID, t.TicketStatusID
    FROM SweepStakesTickets t JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
    WHERE t.ID = LAST_INSERT_ID();
END $$

-- Tickets of a draw and/or a panelist (0: any), or only those numbered in Tickets (comma-separated).
DROP PROCEDURE IF EXISTS SweepStakesTicketsGet $$
CREATE PROCEDURE SweepStakesTicketsGet(IN DrawId INT, IN Panelistid INT, IN Tickets TEXT)
BEGIN
    SELECT t.ID AS TicketID, t.Ticket, g.DrawID, s.DrawName, s.DrawDate, t.DrawMarketGroupID, g.MarketID, t.PanelistId,
        t.PanellistIncentiveID, t.TicketStatusID, ts.TicketStatus, t.CreatedDate AS PurchaseDate
    FROM SweepStakesTickets t
    JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
    JOIN SweepStakes s ON s.ID = g.DrawID
    LEFT JOIN TicketStatus ts ON ts.ID = t.TicketStatusID
    WHERE (IFNULL(DrawId, 0) = 0 OR g.DrawID = DrawId) AND (IFNULL(Panelistid, 0) = 0 OR t.PanelistId = Panelistid)
      AND (IFNULL(TRIM(Tickets), '') = '' OR FIND_IN_SET(t.Ticket, REPLACE(Tickets, ' ', '')) > 0)
    ORDER BY g.DrawID, t.ID;
END $$

-- Draws the winners of a draw not drawn yet: Prizes winners (one a prize when Prizes is 0), each a ticket of the
-- draw picked at random among those of panelists who have not won in it; the k-th winner gets the draw's k-th prize.
-- The other tickets have not won; a recurring draw is followed by the next of its series, in the same markets with
-- the same prizes.
DROP PROCEDURE IF EXISTS SweepStakesDrawRun $$
CREATE PROCEDURE SweepStakesDrawRun(IN pDrawId INT)
BEGIN
    DECLARE vSlots INT;
    DECLARE vOffset INT DEFAULT 0;
    DECLARE vTicketId INT;
    DECLARE vPanelistId INT;
    DECLARE vPrizeGroupId INT;
    DECLARE vNextDate DATETIME;
    DECLARE vNewDrawId INT;
    DECLARE vOpen INT;
    DECLARE CONTINUE HANDLER FOR NOT FOUND BEGIN END;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;

    START TRANSACTION;
    SELECT COUNT(*) INTO vOpen FROM SweepStakes s WHERE s.ID = pDrawId AND s.IsActive = 1 AND s.DrawStatusId <> 3 FOR UPDATE;
    IF vOpen > 0 THEN
        SET vSlots = (SELECT IF(s.Prizes > 0, s.Prizes,
                                (SELECT COUNT(*) FROM DrawPrizeGroup dp WHERE dp.DrawID = s.ID AND dp.IsActive = 1))
                      FROM SweepStakes s WHERE s.ID = pDrawId);
        picking: WHILE vOffset < vSlots DO
            SET vTicketId = NULL;
            SELECT t.ID, t.PanelistId INTO vTicketId, vPanelistId
            FROM SweepStakesTickets t JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
            WHERE g.DrawID = pDrawId AND t.TicketStatusID = 1
              AND NOT EXISTS (SELECT 1 FROM DrawWinner w WHERE w.DrawID = pDrawId AND w.PanelistId = t.PanelistId)
            ORDER BY RAND() LIMIT 1;
            IF vTicketId IS NULL THEN
                LEAVE picking;
            END IF;
            SET vPrizeGroupId = (SELECT dp.ID FROM DrawPrizeGroup dp WHERE dp.DrawID = pDrawId AND dp.IsActive = 1
                                 ORDER BY dp.PrizeTypeID, dp.ID LIMIT vOffset, 1);
            INSERT INTO DrawWinner (DrawID, TicketID, PanelistId, DrawPrizeGroupID, PrizeID, PrizeTypeID, CreatedDate)
            SELECT pDrawId, vTicketId, vPanelistId, vPrizeGroupId, dp.PrizeID, IFNULL(dp.PrizeTypeID, vOffset + 1), NOW()
            FROM (SELECT 1) one LEFT JOIN DrawPrizeGroup dp ON dp.ID = vPrizeGroupId;
            UPDATE SweepStakesTickets t SET t.TicketStatusID = 2 WHERE t.ID = vTicketId;
            SET vOffset = vOffset + 1;
        END WHILE;
        UPDATE SweepStakesTickets t JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
        SET t.TicketStatusID = 3 WHERE g.DrawID = pDrawId AND t.TicketStatusID = 1;
        UPDATE SweepStakes s SET s.DrawStatusId = 3, s.DrawnDate = NOW(), s.ModifiedDate = NOW() WHERE s.ID = pDrawId;

        SET vNextDate = (SELECT IFNULL(s.DrawDate, NOW()) + INTERVAL f.IntervalMonths MONTH + INTERVAL f.IntervalDays DAY
                         FROM SweepStakes s JOIN DrawFrequency f ON f.ID = s.DrawFrequencyId
                         WHERE s.ID = pDrawId AND (f.IntervalMonths > 0 OR f.IntervalDays > 0));
        IF vNextDate IS NOT NULL THEN
            WHILE vNextDate <= NOW() DO
                SET vNextDate = (SELECT vNextDate + INTERVAL f.IntervalMonths MONTH + INTERVAL f.IntervalDays DAY
                                 FROM SweepStakes s JOIN DrawFrequency f ON f.ID = s.DrawFrequencyId WHERE s.ID = pDrawId);
            END WHILE;
            INSERT INTO SweepStakes (DrawName, DrawDate, DrawFrequencyId, Threshold, Prizes, DrawImage, ParentDrawId, CreatedBy,
                CreatedDate)
            SELECT s.DrawName, vNextDate, s.DrawFrequencyId, s.Threshold, s.Prizes, s.DrawImage,
                IF(s.ParentDrawId = 0, s.ID, s.ParentDrawId), s.CreatedBy, NOW()
            FROM SweepStakes s WHERE s.ID = pDrawId;
            SET vNewDrawId = LAST_INSERT_ID();
            INSERT INTO DrawMarketGroup (DrawID, MarketID, CreatedDate)
            SELECT vNewDrawId, g.MarketID, NOW() FROM DrawMarketGroup g WHERE g.DrawID = pDrawId AND g.IsActive = 1;
            INSERT INTO DrawPrizeGroup (DrawID, PrizeID, PrizeTypeID, CreatedDate)
            SELECT vNewDrawId, dp.PrizeID, dp.PrizeTypeID, NOW() FROM DrawPrizeGroup dp WHERE dp.DrawID = pDrawId AND dp.IsActive = 1;
        END IF;
    END IF;
    COMMIT;
END $$

-- The winners of the draws in pDrawIds (comma-separated), by draw and place.
DROP PROCEDURE IF EXISTS SweepStakesWinnersList $$
CREATE PROCEDURE SweepStakesWinnersList(IN pDrawIds TEXT)
BEGIN
    SELECT w.DrawID AS DrawId, s.DrawName, s.DrawnDate, w.PrizeTypeID, w.PrizeID, pr.PrizeName, w.TicketID, t.Ticket,
        w.PanelistId, p.FirstName, p.LastName, p.Email, IFNULL(p.LanguageId, 0) AS LanguagePreference, g.MarketID AS MarketId,
        m.MarketName
    FROM DrawWinner w
    JOIN SweepStakes s ON s.ID = w.DrawID
    JOIN SweepStakesTickets t ON t.ID = w.TicketID
    JOIN DrawMarketGroup g ON g.ID = t.DrawMarketGroupID
    LEFT JOIN Market m ON m.ID = g.MarketID
    LEFT JOIN Panelist p ON p.ID = w.PanelistId
    LEFT JOIN Prize pr ON pr.ID = w.PrizeID
    WHERE FIND_IN_SET(w.DrawID, pDrawIds) > 0
    ORDER BY w.DrawID, w.PrizeTypeID, w.ID;
END $$

-- ExecuteDraw: draws the draw (unless it has been drawn) and returns its winners.
DROP PROCEDURE IF EXISTS SweepStakesWinners $$
CREATE PROCEDURE SweepStakesWinners(IN DrawId INT)
BEGIN
    CALL SweepStakesDrawRun(DrawId);
    CALL SweepStakesWinnersList(CAST(DrawId AS CHAR));
END $$

-- Draws the draw (unless it has been drawn) and returns each of its prizes, in order, with its winner (none when no
-- ticket was left for it); a draw without prizes lists its winners.
DROP PROCEDURE IF EXISTS PrizeDraw $$
CREATE PROCEDURE PrizeDraw(IN DrawId INT)
BEGIN
    CALL SweepStakesDrawRun(DrawId);
    SELECT dp.DrawID AS DrawId, dp.PrizeTypeID, dp.PrizeID, pr.PrizeName, w.TicketID, t.Ticket, w.PanelistId, p.FirstName,
        p.LastName, p.Email
    FROM DrawPrizeGroup dp
    LEFT JOIN Prize pr ON pr.ID = dp.PrizeID
    LEFT JOIN DrawWinner w ON w.DrawPrizeGroupID = dp.ID
    LEFT JOIN SweepStakesTickets t ON t.ID = w.TicketID
    LEFT JOIN Panelist p ON p.ID = w.PanelistId
    WHERE dp.DrawID = DrawId AND dp.IsActive = 1
    UNION ALL
    SELECT w.DrawID, w.PrizeTypeID, NULL, NULL, w.TicketID, t.Ticket, w.PanelistId, p.FirstName, p.LastName, p.Email
    FROM DrawWinner w
    JOIN SweepStakesTickets t ON t.ID = w.TicketID
    LEFT JOIN Panelist p ON p.ID = w.PanelistId
    WHERE w.DrawID = DrawId AND w.DrawPrizeGroupID IS NULL
    ORDER BY PrizeTypeID;
END $$

-- The scheduled draw of a region: draws every live draw of the region whose date has come; returns their winners.
DROP PROCEDURE IF EXISTS SweepStakesAutoDraw $$
CREATE PROCEDURE SweepStakesAutoDraw(IN pRegion VARCHAR(20))
BEGIN
    DECLARE vDrawIds TEXT;
    DECLARE vDrawId INT DEFAULT 0;
    SET vDrawIds = (SELECT GROUP_CONCAT(s.ID ORDER BY s.DrawDate, s.ID) FROM SweepStakes s
                    WHERE s.IsActive = 1 AND s.DrawStatusId IN (1, 2) AND s.DrawDate <= NOW()
                      AND SweepStakesDrawRegion(s.ID) = pRegion);
    drawing: LOOP
        SET vDrawId = (SELECT MIN(s.ID) FROM SweepStakes s WHERE FIND_IN_SET(s.ID, vDrawIds) > 0 AND s.ID > vDrawId);
        IF vDrawId IS NULL THEN
            LEAVE drawing;
        END IF;
        CALL SweepStakesDrawRun(vDrawId);
    END LOOP;
    CALL SweepStakesWinnersList(IFNULL(vDrawIds, ''));
END $$

DROP PROCEDURE IF EXISTS AutoDrawIndia $$
CREATE PROCEDURE AutoDrawIndia()
BEGIN
    CALL SweepStakesAutoDraw('India');
END $$

DROP PROCEDURE IF EXISTS AutoDrawGlobal $$
CREATE PROCEDURE AutoDrawGlobal()
BEGIN
    CALL SweepStakesAutoDraw('Global');
END $$

DROP PROCEDURE IF EXISTS AutoDrawChina $$
CREATE PROCEDURE AutoDrawChina()
BEGIN
    CALL SweepStakesAutoDraw('China');
END $$

DROP PROCEDURE IF EXISTS AutoDrawBrazil $$
CREATE PROCEDURE AutoDrawBrazil()
BEGIN
    CALL SweepStakesAutoDraw('Brazil');
END $$

DROP PROCEDURE IF EXISTS AutoDrawMexico $$
CREATE PROCEDURE AutoDrawMexico()
BEGIN
    CALL SweepStakesAutoDraw('Mexico');
END $$

DELIMITER ;
