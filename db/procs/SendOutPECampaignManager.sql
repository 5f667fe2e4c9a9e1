-- Procedures of SendOutPECampaignManager: e-mail send-outs of a profile-enrichment campaign to
-- panelists. A send-out (SendOutPECampaign) picks panelists; each gets a panelist campaign (made when
-- missing) and a result row (SendOutPECampaignPanelist) that records sending, opening and clicking.
DELIMITER $$

DROP PROCEDURE IF EXISTS SendOutPECampaignSave $$
CREATE PROCEDURE SendOutPECampaignSave(IN ID INT, IN CampaignID INT, IN CreatedDate DATETIME, IN CreatedBy INT)
BEGIN
    DECLARE savedId INT DEFAULT IFNULL(ID, 0);
    IF savedId = 0 THEN
        INSERT INTO SendOutPECampaign (CampaignID, CreatedBy, CreatedDate)
        VALUES (CampaignID, IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE SendOutPECampaign s SET s.CampaignID = IFNULL(CampaignID, s.CampaignID),
            s.ModifiedBy = IFNULL(CreatedBy, s.ModifiedBy), s.ModifiedDate = IFNULL(CreatedDate, NOW())
        WHERE s.ID = savedId;
    END IF;
    SELECT s.ID, s.CampaignID, s.CreatedBy, s.CreatedDate FROM SendOutPECampaign s WHERE s.ID = savedId;
END $$

-- The recipients of a send-out with what their mail needs.
DROP PROCEDURE IF EXISTS SendOutPanelistGet $$
CREATE PROCEDURE SendOutPanelistGet(IN CampaignID INT, IN SendOutPEID INT)
BEGIN
    SELECT r.PanelistCampaignID, r.PanelistID, IFNULL(p.FirstName, '') AS FirstName, IFNULL(p.LastName, '') AS LastName,
        IFNULL(p.Email, '') AS Email, p.LanguageId, r.CampaignID, c.CampaignName, IFNULL(c.CampaignUrl, '') AS CampaignUrl,
        IFNULL(r.EncryptedID, '') AS EncryptedID, r.SendOutPECampaignID, r.IsEmailSent, r.IsEmailOpened, r.IsClicked
    FROM SendOutPECampaignPanelist r
    JOIN Campaign c ON c.ID = r.CampaignID
    LEFT JOIN Panelist p ON p.ID = r.PanelistID
    WHERE r.SendOutPECampaignID = SendOutPEID AND (IFNULL(CampaignID, 0) = 0 OR r.CampaignID = CampaignID)
    ORDER BY r.ID;
END $$

-- Adds the panelists in the temporary table SendOutSelected to the send-out; returns its recipients.
DROP PROCEDURE IF EXISTS SendOutPECampaignAddSelected $$
CREATE PROCEDURE SendOutPECampaignAddSelected(IN SendOutPECampaignID INT, IN CampaignID INT, IN CreatedDate DATETIME)
BEGIN
    INSERT INTO PanelistCampaign (PanelistId, CampaignId, CreatedDate)
    SELECT s.PanelistID, CampaignID, IFNULL(CreatedDate, NOW()) FROM SendOutSelected s
    WHERE NOT EXISTS (SELECT 1 FROM PanelistCampaign pc WHERE pc.PanelistId = s.PanelistID AND pc.CampaignId = CampaignID);
    INSERT INTO SendOutPECampaignPanelist (SendOutPECampaignID, CampaignID, PanelistCampaignID, PanelistID, CreatedDate)
    SELECT SendOutPECampaignID, CampaignID,
        (SELECT MAX(pc.ID) FROM PanelistCampaign pc WHERE pc.PanelistId = s.PanelistID AND pc.CampaignId = CampaignID),
        s.PanelistID, IFNULL(CreatedDate, NOW())
    FROM SendOutSelected s
    WHERE NOT EXISTS (SELECT 1 FROM SendOutPECampaignPanelist r
                      WHERE r.SendOutPECampaignID = SendOutPECampaignID AND r.PanelistID = s.PanelistID);
    DROP TEMPORARY TABLE IF EXISTS SendOutSelected;
    CALL SendOutPanelistGet(CampaignID, SendOutPECampaignID);
END $$

-- Picks the campaign market's active panelists who joined within the range; unless @FilledCampaign,
-- not those who filled the campaign's questionnaire; with @ReminderCount, only those sent the campaign
-- at most that many times before.
DROP PROCEDURE IF EXISTS PanelistCampaignPESendOutSave $$
CREATE PROCEDURE PanelistCampaignPESendOutSave(IN SendOutPECampaignID INT, IN CampaignID INT,
    IN FilledCampaign TINYINT(1), IN ReminderCount INT, IN DOJStart DATETIME, IN DOJEnd DATETIME, IN CreatedDate DATETIME)
BEGIN
    DECLARE total INT DEFAULT 0;
    SELECT COUNT(*) INTO total FROM CampaignQuestionnaire q WHERE q.CampaignId = CampaignID AND q.IsActive = 1;
    DROP TEMPORARY TABLE IF EXISTS SendOutSelected;
    CREATE TEMPORARY TABLE SendOutSelected (PanelistID INT PRIMARY KEY);
    INSERT INTO SendOutSelected (PanelistID)
    SELECT p.ID FROM Panelist p JOIN Campaign c ON c.ID = CampaignID AND p.MarketId = c.MarketId
    WHERE p.IsActive = 1
      AND (DOJStart IS NULL OR IFNULL(p.DateOfJoining, p.CreatedDate) >= DOJStart)
      AND (DOJEnd IS NULL OR IFNULL(p.DateOfJoining, p.CreatedDate) < DOJEnd + INTERVAL 1 DAY)
      AND (IFNULL(FilledCampaign, 0) = 1 OR total = 0
           OR (SELECT COUNT(DISTINCT d.QuestionId) FROM PanelistProfilingData d JOIN CampaignQuestionnaire q
               ON q.QuestionId = d.QuestionId AND q.CampaignId = CampaignID AND q.IsActive = 1
               WHERE d.PanelistId = p.ID) < total)
      AND (ReminderCount IS NULL
           OR (SELECT COUNT(*) FROM SendOutPECampaignPanelist r WHERE r.PanelistID = p.ID AND r.CampaignID = CampaignID) <= ReminderCount);
    CALL SendOutPECampaignAddSelected(SendOutPECampaignID, CampaignID, CreatedDate);
END $$

-- @PanelistIDs: rows [PanelistID]; the active ones are added.
DROP PROCEDURE IF EXISTS PanelistCampaignPEAdhocSendOutSave $$
CREATE PROCEDURE PanelistCampaignPEAdhocSendOutSave(IN SendOutPECampaignID INT, IN CampaignID INT,
    IN CreatedDate DATETIME, IN PanelistIDs LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS SendOutSelected;
    CREATE TEMPORARY TABLE SendOutSelected (PanelistID INT PRIMARY KEY);
    INSERT IGNORE INTO SendOutSelected (PanelistID)
    SELECT p.ID FROM JSON_TABLE(IFNULL(PanelistIDs, '[]'), '$[*]' COLUMNS (PanelistID INT PATH '$[0]')) AS t
    JOIN Panelist p ON p.ID = t.PanelistID AND p.IsActive = 1;
    CALL SendOutPECampaignAddSelected(SendOutPECampaignID, CampaignID, CreatedDate);
END $$

-- @EncryptedIDTable: rows [PanelistCampaignID, EncryptedID], the id that the panelist's mail links carry.
DROP PROCEDURE IF EXISTS PanelistCampaignEncryptedIDSave $$
CREATE PROCEDURE PanelistCampaignEncryptedIDSave(IN EncryptedIDTable LONGTEXT)
BEGIN
    UPDATE SendOutPECampaignPanelist r
    JOIN JSON_TABLE(IFNULL(EncryptedIDTable, '[]'), '$[*]' COLUMNS (PanelistCampaignID INT PATH '$[0]',
        EncryptedID VARCHAR(500) PATH '$[1]')) AS t ON t.PanelistCampaignID = r.PanelistCampaignID
    SET r.EncryptedID = t.EncryptedID;
END $$

-- The placeholders of a send-out mail (Emails row): one row a recipient not yet sent to.
DROP PROCEDURE IF EXISTS PESendOutMailPlaceholdersGet $$
CREATE PROCEDURE PESendOutMailPlaceholdersGet(IN EmailId INT)
BEGIN
    SELECT r.PanelistCampaignID, r.PanelistID, IFNULL(p.Email, '') AS Email, IFNULL(p.FirstName, '') AS FirstName,
        IFNULL(p.LastName, '') AS LastName, CONCAT_WS(' ', p.FirstName, p.LastName) AS ToName,
        c.CampaignName, IFNULL(c.CampaignUrl, '') AS CampaignUrl, IFNULL(r.EncryptedID, '') AS EncryptedID
    FROM Emails e
    JOIN SendOutPECampaignPanelist r ON r.SendOutPECampaignID = e.SendOutPEId
    JOIN Campaign c ON c.ID = r.CampaignID
    LEFT JOIN Panelist p ON p.ID = r.PanelistID
    WHERE e.ID = EmailId AND r.IsEmailSent = 0
    ORDER BY r.ID;
END $$

-- Marks each listed panelist campaign's latest send-out sent (or failed) by the schedule.
DROP PROCEDURE IF EXISTS SendOutEmailSentResultSave $$
CREATE PROCEDURE SendOutEmailSentResultSave(IN EmailScheduleID INT, IN Result TINYINT(1), IN PanelistCampaignIDs LONGTEXT)
BEGIN
    UPDATE SendOutPECampaignPanelist r
    JOIN (SELECT MAX(x.ID) AS ID FROM SendOutPECampaignPanelist x
          JOIN JSON_TABLE(IFNULL(PanelistCampaignIDs, '[]'), '$[*]' COLUMNS (PanelistCampaignID INT PATH '$[0]')) AS t
            ON t.PanelistCampaignID = x.PanelistCampaignID
          GROUP BY x.PanelistCampaignID) l ON l.ID = r.ID
    SET r.IsEmailSent = IFNULL(Result, 0), r.EmailSentDate = IF(Result = 1, NOW(), r.EmailSentDate),
        r.EmailScheduleID = EmailScheduleID;
    IF Result = 1 THEN
        UPDATE PanelistCampaign pc
        JOIN JSON_TABLE(IFNULL(PanelistCampaignIDs, '[]'), '$[*]' COLUMNS (PanelistCampaignID INT PATH '$[0]')) AS t
          ON t.PanelistCampaignID = pc.ID
        SET pc.IsMailSent = 1;
    END IF;
END $$

DROP PROCEDURE IF EXISTS SendOutEmailSentResultSave_SYMELOR $$
CREATE PROCEDURE SendOutEmailSentResultSave_SYMELOR(IN EmailScheduleID INT, IN Result TINYINT(1), IN PanelistCampaignIDs LONGTEXT)
BEGIN
    CALL SendOutEmailSentResultSave(EmailScheduleID, Result, PanelistCampaignIDs);
END $$

-- An open of the mail (tracking image): marks the panelist campaign's latest send-out opened.
DROP PROCEDURE IF EXISTS IsEmailOpenedUpdatePE $$
CREATE PROCEDURE IsEmailOpenedUpdatePE(IN PanelistCampaignID INT)
BEGIN
    UPDATE SendOutPECampaignPanelist r
    SET r.IsEmailOpened = 1, r.EmailOpenedDate = IFNULL(r.EmailOpenedDate, NOW())
    WHERE r.ID = (SELECT MAX(x.ID) FROM SendOutPECampaignPanelist x WHERE x.PanelistCampaignID = PanelistCampaignID);
    UPDATE PanelistCampaign pc SET pc.IsEmailOpened = 1 WHERE pc.ID = PanelistCampaignID;
END $$

DROP PROCEDURE IF EXISTS PanelistIDBySendOutGet $$
CREATE PROCEDURE PanelistIDBySendOutGet(IN SendOutID INT)
BEGIN
    SELECT r.PanelistID, r.PanelistCampaignID FROM SendOutPECampaignPanelist r
    WHERE r.SendOutPECampaignID = SendOutID ORDER BY r.ID;
END $$

-- The results of a send-out: recipients, sent, failed, not yet sent, opened, clicked.
DROP PROCEDURE IF EXISTS PECampaignSendOutCountBySendOutID $$
CREATE PROCEDURE PECampaignSendOutCountBySendOutID(IN SendOutID INT)
BEGIN
    SELECT s.ID AS SendOutID, s.CampaignID, s.CreatedDate, COUNT(r.ID) AS Total,
        IFNULL(SUM(r.IsEmailSent), 0) AS Sent,
        IFNULL(SUM(r.IsEmailSent = 0 AND r.EmailScheduleID IS NOT NULL), 0) AS Failed,
        IFNULL(SUM(r.IsEmailSent = 0 AND r.EmailScheduleID IS NULL), 0) AS Pending,
        IFNULL(SUM(r.IsEmailOpened), 0) AS Opened, IFNULL(SUM(r.IsClicked), 0) AS Clicked
    FROM SendOutPECampaign s LEFT JOIN SendOutPECampaignPanelist r ON r.SendOutPECampaignID = s.ID
    WHERE s.ID = SendOutID
    GROUP BY s.ID, s.CampaignID, s.CreatedDate;
END $$

DELIMITER ;
