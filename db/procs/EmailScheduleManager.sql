-- Procedures of EmailScheduleManager (and the SYMELOR copies EmailScheduleManager_SYMELOR and
-- EmailManager_SYMELOR use): e-mail schedules, the schedulers' reads of due batches, the recipients
-- of a batch with their placeholder values, the recipients' sent status, schedule logs, communique
-- recipients, points-expiry notices and the response-rate alert.
--
-- The kind of an e-mail (the schedulers' @SenderType; table EmailType): 1 sample invitation (the
-- panelists of Emails.SampleId: their PanelistSurvey rows), 2 campaign send-out (the
-- SendOutPECampaignPanelist rows of Emails.SendOutPEId), 3 communique (Emails.EmailCommuniqueID), 4 redemption (Emails.IncentiveBatchID;
-- recipients the panelist area's), 5 points expiry (Category 'Points Expiry': the notices of the
-- template's market). @SenderType 0 (Unknown) or NULL reads every kind.
-- A batch is due when its schedule is active and scheduled (IsEmailScheduled), its BatchStartTime
-- has come, the weekday of the read is not switched off (SendOn<day> = 0; NULL leaves it open) and
-- the time of day lies within FromTime..ToTime when both are set. Each due batch is one row of the
-- first result set (EmailScheduleData); the second holds the sender accounts of those rows.
DELIMITER $$

-- The e-mail rows and schedules of both copies, told apart by IsSymelor (1: Emails_SYMELOR and
-- EmailSchedule_SYMELOR, whose columns are those of Emails and EmailSchedule), for the readers below.
CREATE OR REPLACE VIEW EmailRows AS
    SELECT 0 AS IsSymelor, e.* FROM Emails e UNION ALL SELECT 1, e.* FROM Emails_SYMELOR e $$
CREATE OR REPLACE VIEW EmailScheduleRows AS
    SELECT 0 AS IsSymelor, es.* FROM EmailSchedule es UNION ALL SELECT 1, es.* FROM EmailSchedule_SYMELOR es $$

-- A batch time sent as text (DateTime.ToString of the caller's culture): month first as SQL Server
-- reads it by default, else ISO, else day first. NULL or empty: now.
DROP FUNCTION IF EXISTS EmailScheduleParseTime $$
CREATE FUNCTION EmailScheduleParseTime(s VARCHAR(50)) RETURNS DATETIME DETERMINISTIC
BEGIN
    DECLARE t DATETIME DEFAULT NULL;
    IF IFNULL(TRIM(s), '') = '' THEN
        RETURN NOW();
    END IF;
    SET s = TRIM(s);
    IF s REGEXP '^[0-9]{4}-' THEN
        RETURN CAST(REPLACE(s, 'T', ' ') AS DATETIME);
    END IF;
    IF s REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}' THEN
        IF s REGEXP '[AaPp][Mm]$' THEN
            SET t = STR_TO_DATE(s, '%m/%d/%Y %h:%i:%s %p');
        ELSEIF CAST(SUBSTRING_INDEX(s, '/', 1) AS UNSIGNED) <= 12 THEN
            SET t = STR_TO_DATE(s, '%m/%d/%Y %H:%i:%s');
        ELSE
            SET t = STR_TO_DATE(s, '%d/%m/%Y %H:%i:%s');
        END IF;
    ELSEIF s REGEXP '^[0-9]{1,2}[.-][0-9]{1,2}[.-][0-9]{4}' THEN
        SET t = STR_TO_DATE(REPLACE(s, '-', '.'), '%d.%m.%Y %H:%i:%s');
    END IF;
    RETURN t;
END $$

DROP FUNCTION IF EXISTS EmailRowType $$
CREATE FUNCTION EmailRowType(SampleId INT, SendOutPEId INT, EmailCommuniqueID INT, IncentiveBatchID INT,
    Category VARCHAR(100)) RETURNS INT DETERMINISTIC
BEGIN
    RETURN CASE WHEN IFNULL(EmailCommuniqueID, 0) <> 0 THEN 3
                WHEN IFNULL(SendOutPEId, 0) <> 0 THEN 2
                WHEN IFNULL(IncentiveBatchID, 0) <> 0 THEN 4
                WHEN Category = 'Points Expiry' THEN 5
                WHEN IFNULL(SampleId, 0) <> 0 THEN 1
                ELSE 0 END;
END $$

-- How many recipients of an e-mail row (of Emails, or of Emails_SYMELOR when symelor = 1) have not
-- been sent to yet.
DROP FUNCTION IF EXISTS EmailPendingCount $$
CREATE FUNCTION EmailPendingCount(symelor TINYINT(1), emailRowId INT, emailType INT) RETURNS INT
    READS SQL DATA
BEGIN
    DECLARE vSampleId INT DEFAULT 0;
    DECLARE vCommuniqueId INT DEFAULT 0;
    DECLARE vSendOutId INT DEFAULT 0;
    DECLARE vMarketId INT DEFAULT NULL;
    DECLARE n INT DEFAULT 0;
    SELECT e.SampleId, e.EmailCommuniqueID, e.SendOutPEId, t.MarketId INTO vSampleId, vCommuniqueId, vSendOutId, vMarketId
    FROM EmailRows e LEFT JOIN EmailTemplate t ON t.ID = e.TemplateId WHERE e.IsSymelor = symelor AND e.ID = emailRowId;
    IF emailType = 1 THEN
        SELECT COUNT(*) INTO n FROM PanelistSurvey ps
        WHERE vSampleId <> 0 AND ps.SampleID = vSampleId AND ps.IsActive = 1
          AND NOT EXISTS (SELECT 1 FROM EmailRecipientStatus r WHERE r.IsSymelor = symelor AND r.EmailRowID = emailRowId
                          AND r.SenderType = 1 AND r.RecipientID = ps.ID);
    ELSEIF emailType = 2 THEN
        SELECT COUNT(*) INTO n FROM SendOutPECampaignPanelist so
        WHERE vSendOutId <> 0 AND so.SendOutPECampaignID = vSendOutId AND so.IsEmailSent = 0;
    ELSEIF emailType = 3 THEN
        SELECT COUNT(*) INTO n FROM EmailCommuniquePanelist cp
        WHERE vCommuniqueId <> 0 AND cp.EmailCommuniqueID = vCommuniqueId AND cp.IsEmailSent = 0 AND cp.IsFailed = 0;
    ELSEIF emailType = 5 THEN
        SELECT COUNT(*) INTO n FROM PointsExpiry x WHERE x.MarketId = vMarketId AND x.IsEmailSent = 0;
    END IF;
    RETURN n;
END $$

-- The due batches of a read. variant: '' every due batch; 'aboveN' those with more than N
-- recipients still to send; 'Scheduled' those whose schedule names weekdays to send on;
-- 'OBRELIN' / 'Cint' / 'Fulcrum' the schedules of that integration (SamplePageType), 'OBRELIN' with
-- the market of the e-mail's template: 'australia', 'indonesia' or 'Remaining' (the other markets);
-- 'SafeCount' those that still have recipients to send; 'test' every schedule of a sample's e-mails,
-- due or not; 'communiquetest' every schedule of a communique's e-mails.
DROP PROCEDURE IF EXISTS EmailScheduleBatchesGet $$
CREATE PROCEDURE EmailScheduleBatchesGet(IN symelor TINYINT(1), IN bt DATETIME, IN SenderType INT,
    IN variant VARCHAR(40), IN above INT, IN integration VARCHAR(40), IN market VARCHAR(40), IN forSampleId INT,
    IN forCommuniqueId INT)
BEGIN
    DECLARE isTest TINYINT(1) DEFAULT (variant IN ('test', 'communiquetest'));
    SET bt = IFNULL(bt, NOW());
    DROP TEMPORARY TABLE IF EXISTS tmpEmailBatch;
    CREATE TEMPORARY TABLE tmpEmailBatch (
        SchedulerId INT, ID INT, Subject VARCHAR(500), SenderEmail VARCHAR(200), Content LONGTEXT, SampleId INT,
        CampaignId INT, TemplateId INT, Name VARCHAR(200), TextContent LONGTEXT, SendOutPEId INT,
        EmailCommuniqueID INT, EmailType INT, SampleReminderID INT, SendOutReminderID INT, ProjectId INT,
        SamplePageType VARCHAR(100), HasPlan TINYINT(1), BatchStartTime DATETIME, Pending INT, MarketName VARCHAR(100));
    INSERT INTO tmpEmailBatch
    SELECT es.ID, e.ID, e.Subject, e.Sender, e.Content, e.SampleId, e.CampaignId, e.TemplateId, e.Name,
           e.TextContent, e.SendOutPEId, e.EmailCommuniqueID,
           EmailRowType(e.SampleId, e.SendOutPEId, e.EmailCommuniqueID, e.IncentiveBatchID, e.Category),
           e.SampleReminderID, e.SendOutReminderID, e.ProjectID, es.SamplePageType,
           (IFNULL(es.SendOnMonday, 0) + IFNULL(es.SendOnTuesday, 0) + IFNULL(es.SendOnWednesday, 0)
            + IFNULL(es.SendOnThursday, 0) + IFNULL(es.SendOnFriday, 0) + IFNULL(es.SendOnSaturday, 0)
            + IFNULL(es.SendOnSunday, 0)) > 0,
           es.BatchStartTime, 0, NULL
    FROM EmailScheduleRows es JOIN EmailRows e ON e.IsSymelor = es.IsSymelor AND e.ID = es.EmailRowId
    WHERE es.IsSymelor = symelor AND es.IsActive = 1 AND e.IsActive = 1
      AND (isTest = 1 OR (es.IsEmailScheduled = 1 AND es.BatchStartTime <= bt
           AND IFNULL(ELT(DAYOFWEEK(bt), es.SendOnSunday, es.SendOnMonday, es.SendOnTuesday, es.SendOnWednesday,
                          es.SendOnThursday, es.SendOnFriday, es.SendOnSaturday), 1) = 1
           AND (es.FromTime IS NULL OR es.ToTime IS NULL OR TIME(bt) BETWEEN TIME(es.FromTime) AND TIME(es.ToTime))))
      AND (forSampleId IS NULL OR e.SampleId = forSampleId)
      AND (forCommuniqueId IS NULL OR e.EmailCommuniqueID = forCommuniqueId);
    DELETE FROM tmpEmailBatch WHERE IFNULL(SenderType, 0) <> 0 AND EmailType <> SenderType;
    UPDATE tmpEmailBatch b SET b.Pending = EmailPendingCount(symelor, b.ID, b.EmailType),
        b.MarketName = (SELECT m.MarketName FROM EmailTemplate t JOIN Market m ON m.ID = t.MarketId WHERE t.ID = b.TemplateId);
    IF above IS NOT NULL THEN
        DELETE FROM tmpEmailBatch WHERE Pending <= above;
    END IF;
    IF variant = 'Scheduled' THEN
        DELETE FROM tmpEmailBatch WHERE HasPlan = 0;
    ELSEIF variant = 'SafeCount' THEN
        DELETE FROM tmpEmailBatch WHERE Pending = 0;
    END IF;
    IF integration IS NOT NULL THEN
        DELETE FROM tmpEmailBatch WHERE IFNULL(SamplePageType, '') <> integration;
    END IF;
    IF market = 'Remaining' THEN
        DELETE FROM tmpEmailBatch WHERE MarketName IN ('Australia', 'Indonesia');
    ELSEIF market IS NOT NULL THEN
        DELETE FROM tmpEmailBatch WHERE IFNULL(MarketName, '') <> market;
    END IF;
    SELECT b.SchedulerId, b.ID, b.Subject, b.SenderEmail,
           (SELECT CAST(s.ID AS CHAR) FROM EmailSender s WHERE s.SenderEmail = b.SenderEmail AND s.IsActive = 1
            ORDER BY s.ID LIMIT 1) AS SenderID,
           b.Content, b.SampleId, b.CampaignId, b.TemplateId, b.Name, b.TextContent, b.SendOutPEId, b.EmailCommuniqueID,
           b.EmailType, b.SampleReminderID, b.SendOutReminderID, b.ProjectId
    FROM tmpEmailBatch b ORDER BY b.BatchStartTime, b.SchedulerId;
    SELECT s.ID, s.UserName, s.SenderName, s.SenderEmail, s.Password, s.Host, s.Port, s.EnableSSL,
           s.UseDefaultCredentials, s.IsActive
    FROM EmailSender s
    WHERE s.IsActive = 1 AND s.SenderEmail IN (SELECT b.SenderEmail FROM tmpEmailBatch b)
    ORDER BY s.ID;
    DROP TEMPORARY TABLE tmpEmailBatch;
END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGet $$
CREATE PROCEDURE EmailScheduleDataGet(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, '', NULL, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGet_SYMELOR $$
CREATE PROCEDURE EmailScheduleDataGet_SYMELOR(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(1, EmailScheduleParseTime(BatchStartTime), SenderType, '', NULL, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetabove1000 $$
CREATE PROCEDURE EmailScheduleDataGetabove1000(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, 'above', 1000, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetabove2000 $$
CREATE PROCEDURE EmailScheduleDataGetabove2000(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, 'above', 2000, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetabove3000 $$
CREATE PROCEDURE EmailScheduleDataGetabove3000(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, 'above', 3000, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetabove3001 $$
CREATE PROCEDURE EmailScheduleDataGetabove3001(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, 'above', 3001, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetabove5000 $$
CREATE PROCEDURE EmailScheduleDataGetabove5000(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, 'above', 5000, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleScheduledDataGet $$
CREATE PROCEDURE EmailScheduleScheduledDataGet(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, 'Scheduled', NULL, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleScheduledDataGetabove3000 $$
CREATE PROCEDURE EmailScheduleScheduledDataGetabove3000(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, 'Scheduled', 3000, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetOBRELIN $$
CREATE PROCEDURE EmailScheduleDataGetOBRELIN(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, '', NULL, 'OBRELIN', NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetOBRELIN_australia $$
CREATE PROCEDURE EmailScheduleDataGetOBRELIN_australia(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, '', NULL, 'OBRELIN', 'Australia', NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetOBRELIN_indonesia $$
CREATE PROCEDURE EmailScheduleDataGetOBRELIN_indonesia(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, '', NULL, 'OBRELIN', 'Indonesia', NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetOBRELIN_Remaining $$
CREATE PROCEDURE EmailScheduleDataGetOBRELIN_Remaining(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, '', NULL, 'OBRELIN', 'Remaining', NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetCint $$
CREATE PROCEDURE EmailScheduleDataGetCint(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, '', NULL, 'Cint', NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetFulcrum $$
CREATE PROCEDURE EmailScheduleDataGetFulcrum(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, '', NULL, 'Fulcrum', NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetSafeCount $$
CREATE PROCEDURE EmailScheduleDataGetSafeCount(IN BatchStartTime VARCHAR(50), IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, EmailScheduleParseTime(BatchStartTime), SenderType, 'SafeCount', NULL, NULL, NULL, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGettest $$
CREATE PROCEDURE EmailScheduleDataGettest(IN Sampleid INT, IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, NULL, SenderType, 'test', NULL, NULL, NULL, IFNULL(Sampleid, 0), NULL); END $$

DROP PROCEDURE IF EXISTS EmailScheduleDataGetemailcommuniquetest $$
CREATE PROCEDURE EmailScheduleDataGetemailcommuniquetest(IN Emailcommuniqueid INT, IN SenderType INT)
BEGIN CALL EmailScheduleBatchesGet(0, NULL, SenderType, 'communiquetest', NULL, NULL, NULL, NULL, IFNULL(Emailcommuniqueid, 0)); END $$

-- The due schedules (rows of EmailSchedule) of one kind of e-mail.
DROP PROCEDURE IF EXISTS EmailScheduleDueGet $$
CREATE PROCEDURE EmailScheduleDueGet(IN symelor TINYINT(1), IN bt DATETIME, IN emailType INT)
BEGIN
    SET bt = IFNULL(bt, NOW());
    SELECT es.ID, es.EmailRowId, es.EmailPerBatch, es.FrequencyInMinutes, es.SendOnMonday, es.SendOnTuesday,
           es.SendOnWednesday, es.SendOnThursday, es.SendOnFriday, es.SendOnSaturday, es.SendOnSunday, es.TimeFrame,
           es.FromTime, es.ToTime, es.BatchStartTime, es.IsEmailScheduled, es.ReminderDate, es.ReminderCount,
           es.SamplePageType, es.CombinedFinalExpression, es.ProjectID, es.IsActive, es.CreatedBy, es.CreatedDate,
           es.ModifiedBy, es.ModifiedDate
    FROM EmailScheduleRows es JOIN EmailRows e ON e.IsSymelor = es.IsSymelor AND e.ID = es.EmailRowId
    WHERE es.IsSymelor = symelor AND es.IsActive = 1 AND e.IsActive = 1 AND es.IsEmailScheduled = 1 AND es.BatchStartTime <= bt
      AND EmailRowType(e.SampleId, e.SendOutPEId, e.EmailCommuniqueID, e.IncentiveBatchID, e.Category) = emailType
    ORDER BY es.BatchStartTime, es.ID;
END $$

DROP PROCEDURE IF EXISTS EmailSchedulePEGet $$
CREATE PROCEDURE EmailSchedulePEGet(IN BatchStartTime DATETIME)
BEGIN CALL EmailScheduleDueGet(0, BatchStartTime, 2); END $$

DROP PROCEDURE IF EXISTS EmailSchedulePEGet_SYMELOR $$
CREATE PROCEDURE EmailSchedulePEGet_SYMELOR(IN BatchStartTime DATETIME)
BEGIN CALL EmailScheduleDueGet(1, BatchStartTime, 2); END $$

DROP PROCEDURE IF EXISTS EmailScheduleCommuniqueGet $$
CREATE PROCEDURE EmailScheduleCommuniqueGet(IN BatchStartTime DATETIME)
BEGIN CALL EmailScheduleDueGet(0, BatchStartTime, 3); END $$

-- The recipients of an e-mail row not sent to yet, at most one batch (EmailPerBatch of its active
-- schedule): the recipient row's ID (what the status updates name), the panelist and the values
-- the placeholders take.
DROP PROCEDURE IF EXISTS EmailRecipientsGet $$
CREATE PROCEDURE EmailRecipientsGet(IN symelor TINYINT(1), IN emailRowId INT, IN emailType INT)
BEGIN
    DECLARE vSampleId INT DEFAULT 0;
    DECLARE vCommuniqueId INT DEFAULT 0;
    DECLARE vSendOutId INT DEFAULT 0;
    DECLARE vMarketId INT DEFAULT NULL;
    DECLARE vBatch INT DEFAULT NULL;
    SELECT e.SampleId, e.EmailCommuniqueID, e.SendOutPEId, t.MarketId INTO vSampleId, vCommuniqueId, vSendOutId, vMarketId
    FROM EmailRows e LEFT JOIN EmailTemplate t ON t.ID = e.TemplateId WHERE e.IsSymelor = symelor AND e.ID = emailRowId;
    SELECT es.EmailPerBatch INTO vBatch FROM EmailScheduleRows es
    WHERE es.IsSymelor = symelor AND es.EmailRowId = emailRowId AND es.IsActive = 1 ORDER BY es.ID DESC LIMIT 1;
    IF IFNULL(vBatch, 0) <= 0 THEN
        SET vBatch = 2147483647;
    END IF;
    IF emailType = 1 THEN
        SELECT ps.ID, ps.PanelistID AS PanelistId, p.Email, p.FirstName, p.LastName,
               TRIM(CONCAT_WS(' ', p.FirstName, p.LastName)) AS ToName, ps.ProjectID AS ProjectId, ps.SampleID AS SampleId,
               ps.UniqueID, ps.SurveyUrl
        FROM PanelistSurvey ps JOIN Panelist p ON p.ID = ps.PanelistID
        WHERE vSampleId <> 0 AND ps.SampleID = vSampleId AND ps.IsActive = 1
          AND NOT EXISTS (SELECT 1 FROM EmailRecipientStatus r WHERE r.IsSymelor = symelor AND r.EmailRowID = emailRowId
                          AND r.SenderType = 1 AND r.RecipientID = ps.ID)
        ORDER BY ps.ID LIMIT vBatch;
    ELSEIF emailType = 2 THEN
        SELECT so.ID, so.PanelistID AS PanelistId, p.Email, p.FirstName, p.LastName,
               TRIM(CONCAT_WS(' ', p.FirstName, p.LastName)) AS ToName, so.PanelistCampaignID, so.EncryptedID, so.CampaignID
        FROM SendOutPECampaignPanelist so JOIN Panelist p ON p.ID = so.PanelistID
        WHERE vSendOutId <> 0 AND so.SendOutPECampaignID = vSendOutId AND so.IsEmailSent = 0
        ORDER BY so.ID LIMIT vBatch;
    ELSEIF emailType = 3 THEN
        SELECT cp.ID, cp.PanelistID AS PanelistId, p.Email, p.FirstName, p.LastName,
               TRIM(CONCAT_WS(' ', p.FirstName, p.LastName)) AS ToName, cp.EmailCommuniqueID
        FROM EmailCommuniquePanelist cp JOIN Panelist p ON p.ID = cp.PanelistID
        WHERE vCommuniqueId <> 0 AND cp.EmailCommuniqueID = vCommuniqueId AND cp.IsEmailSent = 0 AND cp.IsFailed = 0
        ORDER BY cp.ID LIMIT vBatch;
    ELSEIF emailType = 5 THEN
        SELECT x.ID, x.PanelistId, p.Email, p.FirstName, p.LastName, TRIM(CONCAT_WS(' ', p.FirstName, p.LastName)) AS ToName,
               x.Points, x.ExpiryDate
        FROM PointsExpiry x JOIN Panelist p ON p.ID = x.PanelistId
        WHERE x.MarketId = vMarketId AND x.IsEmailSent = 0
        ORDER BY x.ID LIMIT vBatch;
    ELSE
        SELECT NULL AS ID, NULL AS PanelistId, NULL AS Email, NULL AS FirstName, NULL AS LastName, NULL AS ToName
        FROM DUAL WHERE FALSE;
    END IF;
END $$

DROP PROCEDURE IF EXISTS PlaceHolderDataGet $$
CREATE PROCEDURE PlaceHolderDataGet(IN ID INT, IN SenderType INT)
BEGIN CALL EmailRecipientsGet(0, ID, SenderType); END $$

DROP PROCEDURE IF EXISTS PlaceHolderDataGet_SYMELOR $$
CREATE PROCEDURE PlaceHolderDataGet_SYMELOR(IN ID INT, IN SenderType INT)
BEGIN CALL EmailRecipientsGet(1, ID, SenderType); END $$

-- Client: the integration client the caller reads for; the recipient rows carry none, so every
-- recipient of the e-mail comes back.
DROP PROCEDURE IF EXISTS PlaceHolderDataGetOBRELIN $$
CREATE PROCEDURE PlaceHolderDataGetOBRELIN(IN ID INT, IN SenderType INT, IN Client INT)
BEGIN CALL EmailRecipientsGet(0, ID, SenderType); END $$

-- The recipients named in IDTable (their recipient row IDs, first column) have been sent the
-- e-mail of the schedule (EmailRowID, when not given, is the schedule's e-mail row).
DROP PROCEDURE IF EXISTS EmailRecipientsSent $$
CREATE PROCEDURE EmailRecipientsSent(IN symelor TINYINT(1), IN IDTable LONGTEXT, IN SenderType INT,
    IN EmailScheduleID INT, IN EmailRowID INT)
BEGIN
    IF EmailRowID IS NULL OR EmailRowID = 0 THEN
        SELECT es.EmailRowId INTO EmailRowID FROM EmailScheduleRows es
        WHERE es.IsSymelor = symelor AND es.ID = EmailScheduleID;
    END IF;
    INSERT IGNORE INTO EmailRecipientStatus (IsSymelor, EmailScheduleID, EmailRowID, SenderType, RecipientID, SentDate)
    SELECT symelor, IFNULL(EmailScheduleID, 0), EmailRowID, IFNULL(SenderType, 0), t.RecipientID, NOW()
    FROM JSON_TABLE(IDTable, '$[*]' COLUMNS(RecipientID INT PATH '$[0]')) AS t
    WHERE t.RecipientID IS NOT NULL AND EmailRowID IS NOT NULL;
    IF SenderType = 2 THEN
        UPDATE SendOutPECampaignPanelist so
        JOIN JSON_TABLE(IDTable, '$[*]' COLUMNS(RecipientID INT PATH '$[0]')) AS t ON t.RecipientID = so.ID
        SET so.IsEmailSent = 1, so.EmailSentDate = NOW(), so.EmailScheduleID = EmailScheduleID;
    ELSEIF SenderType = 3 THEN
        UPDATE EmailCommuniquePanelist cp
        JOIN JSON_TABLE(IDTable, '$[*]' COLUMNS(RecipientID INT PATH '$[0]')) AS t ON t.RecipientID = cp.ID
        SET cp.IsEmailSent = 1, cp.SentDate = NOW(), cp.EmailScheduleID = EmailScheduleID;
    ELSEIF SenderType = 5 THEN
        UPDATE PointsExpiry x
        JOIN JSON_TABLE(IDTable, '$[*]' COLUMNS(RecipientID INT PATH '$[0]')) AS t ON t.RecipientID = x.ID
        SET x.IsEmailSent = 1;
    END IF;
END $$

DROP PROCEDURE IF EXISTS PlaceHolderDataStatusUpdate $$
CREATE PROCEDURE PlaceHolderDataStatusUpdate(IN IDTable LONGTEXT, IN SenderType INT, IN EmailScheduleID INT,
    IN EmailRowID INT)
BEGIN CALL EmailRecipientsSent(0, IDTable, SenderType, EmailScheduleID, EmailRowID); END $$

DROP PROCEDURE IF EXISTS PlaceHolderDataStatusUpdate_SYMELOR $$
CREATE PROCEDURE PlaceHolderDataStatusUpdate_SYMELOR(IN IDTable LONGTEXT, IN SenderType INT, IN EmailScheduleID INT,
    IN EmailRowID INT)
BEGIN CALL EmailRecipientsSent(1, IDTable, SenderType, EmailScheduleID, EmailRowID); END $$

-- After a batch went out: a schedule with nobody left to send to is done (IsEmailScheduled 0);
-- otherwise its next batch starts FrequencyInMinutes later.
DROP PROCEDURE IF EXISTS EmailScheduleBatchSent $$
CREATE PROCEDURE EmailScheduleBatchSent(IN symelor TINYINT(1), IN EmailScheduleID INT)
BEGIN
    DECLARE vRow INT DEFAULT NULL;
    DECLARE vType INT DEFAULT 0;
    DECLARE vPending TINYINT(1);
    SELECT es.EmailRowId, EmailRowType(e.SampleId, e.SendOutPEId, e.EmailCommuniqueID, e.IncentiveBatchID, e.Category)
    INTO vRow, vType
    FROM EmailScheduleRows es JOIN EmailRows e ON e.IsSymelor = es.IsSymelor AND e.ID = es.EmailRowId
    WHERE es.IsSymelor = symelor AND es.ID = EmailScheduleID;
    SET vPending = EmailPendingCount(symelor, vRow, vType) > 0;
    IF symelor = 1 THEN
        UPDATE EmailSchedule_SYMELOR es
        SET es.IsEmailScheduled = IF(vPending, es.IsEmailScheduled, 0),
            es.BatchStartTime = IF(vPending, es.BatchStartTime + INTERVAL ROUND(IFNULL(es.FrequencyInMinutes, 0) * 60) SECOND,
                es.BatchStartTime),
            es.ModifiedDate = NOW()
        WHERE es.ID = EmailScheduleID;
    ELSE
        UPDATE EmailSchedule es
        SET es.IsEmailScheduled = IF(vPending, es.IsEmailScheduled, 0),
            es.BatchStartTime = IF(vPending, es.BatchStartTime + INTERVAL ROUND(IFNULL(es.FrequencyInMinutes, 0) * 60) SECOND,
                es.BatchStartTime),
            es.ModifiedDate = NOW()
        WHERE es.ID = EmailScheduleID;
    END IF;
END $$

DROP PROCEDURE IF EXISTS EmailSchedulerStatusUpdate $$
CREATE PROCEDURE EmailSchedulerStatusUpdate(IN EmailScheduleID INT)
BEGIN CALL EmailScheduleBatchSent(0, EmailScheduleID); END $$

DROP PROCEDURE IF EXISTS EmailSchedulerStatusUpdate_SYMELOR $$
CREATE PROCEDURE EmailSchedulerStatusUpdate_SYMELOR(IN EmailScheduleID INT)
BEGIN CALL EmailScheduleBatchSent(1, EmailScheduleID); END $$

-- The e-mail row stays marked as scheduled (IsScheduled) while recipients of its kind wait.
DROP PROCEDURE IF EXISTS SampleStatusUpdate $$
CREATE PROCEDURE SampleStatusUpdate(IN SenderType INT, IN EmailRowId INT)
BEGIN
    UPDATE Emails e SET e.IsScheduled = (EmailPendingCount(0, e.ID, SenderType) > 0), e.ModifiedDate = NOW()
    WHERE e.ID = EmailRowId;
END $$

DROP PROCEDURE IF EXISTS EmailScheduleGet $$
CREATE PROCEDURE EmailScheduleGet(IN ID INT, IN EmailRowId INT, IN ProjectID INT, IN IsEmailScheduled TINYINT(1),
    IN IsActive TINYINT(1))
BEGIN
    SELECT es.ID, es.EmailRowId, es.EmailPerBatch, es.FrequencyInMinutes, es.SendOnMonday, es.SendOnTuesday,
           es.SendOnWednesday, es.SendOnThursday, es.SendOnFriday, es.SendOnSaturday, es.SendOnSunday, es.TimeFrame,
           es.FromTime, es.ToTime, es.BatchStartTime, es.IsEmailScheduled, es.ReminderDate, es.ReminderCount,
           es.SamplePageType, es.CombinedFinalExpression, es.ProjectID, es.IsActive, es.CreatedBy, es.CreatedDate,
           es.ModifiedBy, es.ModifiedDate
    FROM EmailSchedule es
    WHERE (ID IS NULL OR es.ID = ID) AND (EmailRowId IS NULL OR es.EmailRowId = EmailRowId)
      AND (ProjectID IS NULL OR es.ProjectID = ProjectID)
      AND (IsEmailScheduled IS NULL OR es.IsEmailScheduled = IsEmailScheduled)
      AND (IsActive IS NULL OR es.IsActive = IsActive)
    ORDER BY es.ID;
END $$

-- The PE save leaves the batch plan out (NULL): an update keeps what the schedule had.
DROP PROCEDURE IF EXISTS EmailScheduleSave $$
CREATE PROCEDURE EmailScheduleSave(IN ID INT, IN EmailRowId INT, IN EmailPerBatch SMALLINT,
    IN FrequencyInMinutes DECIMAL(18,4), IN SendOnMonday TINYINT(1), IN SendOnTuesday TINYINT(1),
    IN SendOnWednesday TINYINT(1), IN SendOnThursday TINYINT(1), IN SendOnFriday TINYINT(1),
    IN SendOnSaturday TINYINT(1), IN SendOnSunday TINYINT(1), IN TimeFrame VARCHAR(100), IN FromTime DATETIME,
    IN ToTime DATETIME, IN BatchStartTime DATETIME, IN IsEmailScheduled TINYINT(1), IN ReminderDate DATETIME,
    IN ReminderCount INT, IN SamplePageType VARCHAR(100), IN CombinedFinalExpression TEXT, IN ProjectID INT,
    IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO EmailSchedule (EmailRowId, EmailPerBatch, FrequencyInMinutes, SendOnMonday, SendOnTuesday,
            SendOnWednesday, SendOnThursday, SendOnFriday, SendOnSaturday, SendOnSunday, TimeFrame, FromTime, ToTime,
            BatchStartTime, IsEmailScheduled, ReminderDate, ReminderCount, SamplePageType, CombinedFinalExpression,
            ProjectID, IsActive, CreatedBy, CreatedDate)
        VALUES (EmailRowId, EmailPerBatch, FrequencyInMinutes, SendOnMonday, SendOnTuesday, SendOnWednesday,
            SendOnThursday, SendOnFriday, SendOnSaturday, SendOnSunday, TimeFrame, FromTime, ToTime, BatchStartTime,
            IFNULL(IsEmailScheduled, 0), ReminderDate, ReminderCount, SamplePageType, CombinedFinalExpression,
            IFNULL(ProjectID, 0), 1, IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE EmailSchedule es
        SET es.EmailRowId = IFNULL(EmailRowId, es.EmailRowId), es.EmailPerBatch = IFNULL(EmailPerBatch, es.EmailPerBatch),
            es.FrequencyInMinutes = IFNULL(FrequencyInMinutes, es.FrequencyInMinutes),
            es.SendOnMonday = IFNULL(SendOnMonday, es.SendOnMonday), es.SendOnTuesday = IFNULL(SendOnTuesday, es.SendOnTuesday),
            es.SendOnWednesday = IFNULL(SendOnWednesday, es.SendOnWednesday),
            es.SendOnThursday = IFNULL(SendOnThursday, es.SendOnThursday), es.SendOnFriday = IFNULL(SendOnFriday, es.SendOnFriday),
            es.SendOnSaturday = IFNULL(SendOnSaturday, es.SendOnSaturday), es.SendOnSunday = IFNULL(SendOnSunday, es.SendOnSunday),
            es.TimeFrame = IFNULL(TimeFrame, es.TimeFrame), es.FromTime = IFNULL(FromTime, es.FromTime),
            es.ToTime = IFNULL(ToTime, es.ToTime), es.BatchStartTime = IFNULL(BatchStartTime, es.BatchStartTime),
            es.IsEmailScheduled = IFNULL(IsEmailScheduled, es.IsEmailScheduled), es.ReminderDate = ReminderDate,
            es.ReminderCount = ReminderCount, es.SamplePageType = SamplePageType,
            es.CombinedFinalExpression = CombinedFinalExpression, es.ProjectID = IFNULL(ProjectID, es.ProjectID),
            es.IsActive = IFNULL(IsActive, es.IsActive), es.ModifiedBy = IFNULL(ModifiedBy, 0),
            es.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE es.ID = ID;
    END IF;
    CALL EmailScheduleGet(savedId, NULL, NULL, NULL, NULL);
END $$

-- What EmailScheduleForIntegrationSave names for an integration's schedule: one schedule per
-- e-mail row, scheduled from BatchStartTime; returns it.
DROP PROCEDURE IF EXISTS EmailScheduleIntegrationSave $$
CREATE PROCEDURE EmailScheduleIntegrationSave(IN EmailRowId INT, IN BatchStartTime DATETIME, IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ReminderDate DATETIME, IN ReminderCount INT, IN SamplePageType VARCHAR(100),
    IN ProjectID INT)
BEGIN
    DECLARE savedId INT DEFAULT NULL;
    SELECT es.ID INTO savedId FROM EmailSchedule es WHERE es.EmailRowId = EmailRowId ORDER BY es.ID DESC LIMIT 1;
    IF savedId IS NULL THEN
        INSERT INTO EmailSchedule (EmailRowId, BatchStartTime, IsEmailScheduled, ReminderDate, ReminderCount,
            SamplePageType, ProjectID, CreatedBy, CreatedDate)
        VALUES (EmailRowId, IFNULL(BatchStartTime, NOW()), 1, ReminderDate, ReminderCount, SamplePageType,
            IFNULL(ProjectID, 0), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE EmailSchedule es
        SET es.BatchStartTime = IFNULL(BatchStartTime, NOW()), es.IsEmailScheduled = 1, es.IsActive = 1,
            es.ReminderDate = ReminderDate, es.ReminderCount = ReminderCount, es.SamplePageType = SamplePageType,
            es.ProjectID = IFNULL(ProjectID, es.ProjectID), es.ModifiedDate = NOW()
        WHERE es.ID = savedId;
    END IF;
    CALL EmailScheduleGet(savedId, NULL, NULL, NULL, NULL);
END $$

-- A schedule as it was saved (ID: the schedule); returns the log row.
DROP PROCEDURE IF EXISTS EmailSchedulelogSave $$
CREATE PROCEDURE EmailSchedulelogSave(IN ID INT, IN EmailRowId INT, IN EmailPerBatch SMALLINT,
    IN FrequencyInMinutes DECIMAL(18,4), IN SendOnMonday TINYINT(1), IN SendOnTuesday TINYINT(1),
    IN SendOnWednesday TINYINT(1), IN SendOnThursday TINYINT(1), IN SendOnFriday TINYINT(1),
    IN SendOnSaturday TINYINT(1), IN SendOnSunday TINYINT(1), IN TimeFrame VARCHAR(100), IN FromTime DATETIME,
    IN ToTime DATETIME, IN BatchStartTime DATETIME, IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT,
    IN ModifiedDate DATETIME, IN IsEmailScheduled TINYINT(1), IN ReminderDate DATETIME, IN ReminderCount INT,
    IN SamplePageType VARCHAR(100), IN CombinedFinalExpression TEXT, IN ProjectID INT)
BEGIN
    DECLARE logId INT;
    INSERT INTO EmailScheduleLog (EmailScheduleID, EmailRowId, EmailPerBatch, FrequencyInMinutes, SendOnMonday,
        SendOnTuesday, SendOnWednesday, SendOnThursday, SendOnFriday, SendOnSaturday, SendOnSunday, TimeFrame, FromTime,
        ToTime, BatchStartTime, IsEmailScheduled, ReminderDate, ReminderCount, SamplePageType, CombinedFinalExpression,
        ProjectID, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate, LoggedDate)
    VALUES (IFNULL(ID, 0), IFNULL(EmailRowId, 0), EmailPerBatch, FrequencyInMinutes, SendOnMonday, SendOnTuesday,
        SendOnWednesday, SendOnThursday, SendOnFriday, SendOnSaturday, SendOnSunday, TimeFrame, FromTime, ToTime,
        BatchStartTime, IFNULL(IsEmailScheduled, 0), ReminderDate, ReminderCount, SamplePageType,
        CombinedFinalExpression, IFNULL(ProjectID, 0), IFNULL(CreatedBy, 0), CreatedDate, IFNULL(ModifiedBy, 0),
        ModifiedDate, NOW());
    SET logId = LAST_INSERT_ID();
    SELECT l.ID, l.EmailScheduleID, l.EmailRowId, l.EmailPerBatch, l.FrequencyInMinutes, l.SendOnMonday, l.SendOnTuesday,
           l.SendOnWednesday, l.SendOnThursday, l.SendOnFriday, l.SendOnSaturday, l.SendOnSunday, l.TimeFrame, l.FromTime,
           l.ToTime, l.BatchStartTime, l.IsEmailScheduled, l.ReminderDate, l.ReminderCount, l.SamplePageType,
           l.CombinedFinalExpression, l.ProjectID, l.CreatedBy, l.CreatedDate, l.ModifiedBy, l.ModifiedDate, l.LoggedDate
    FROM EmailScheduleLog l WHERE l.ID = logId;
END $$

-- The panelists of a sample with their addresses, and whether the sample's e-mails reached them.
DROP PROCEDURE IF EXISTS PanelistForScheduleGet $$
CREATE PROCEDURE PanelistForScheduleGet(IN SampleID INT)
BEGIN
    SELECT ps.ID AS PanelistSurveyID, ps.PanelistID AS PanelistId, p.Email, p.FirstName, p.LastName,
           ps.ProjectID AS ProjectId, ps.SampleID AS SampleId, ps.UniqueID, ps.SurveyUrl,
           EXISTS (SELECT 1 FROM EmailRecipientStatus r JOIN Emails e ON e.ID = r.EmailRowID
                   WHERE r.IsSymelor = 0 AND r.SenderType = 1 AND r.RecipientID = ps.ID AND e.SampleId = ps.SampleID) AS IsEmailSent
    FROM PanelistSurvey ps JOIN Panelist p ON p.ID = ps.PanelistID
    WHERE ps.SampleID = SampleID AND ps.IsActive = 1
    ORDER BY ps.ID;
END $$

DROP PROCEDURE IF EXISTS PanelistGetBySampleID $$
CREATE PROCEDURE PanelistGetBySampleID(IN SampleID INT)
BEGIN
    SELECT p.ID, p.FirstName, p.LastName, p.Email, p.MarketId, p.IsActive, p.CreatedBy, p.CreatedDate, p.ModifiedBy,
           p.ModifiedDate
    FROM Panelist p
    WHERE p.ID IN (SELECT ps.PanelistID FROM PanelistSurvey ps WHERE ps.SampleID = SampleID AND ps.IsActive = 1)
    ORDER BY p.ID;
END $$

-- The communique e-mail's recipients not sent to yet (one batch).
DROP PROCEDURE IF EXISTS EmailCommuniqueMailPlaceholdersGet $$
CREATE PROCEDURE EmailCommuniqueMailPlaceholdersGet(IN EmailId INT)
BEGIN CALL EmailRecipientsGet(0, EmailId, 3); END $$

-- PanelistCommuniqueIDs: the recipient rows (first column) the schedule's batch went to; Result
-- tells whether it reached them. A failed recipient is not tried again.
DROP PROCEDURE IF EXISTS EmailCommuniqueEmailSentResultSave $$
CREATE PROCEDURE EmailCommuniqueEmailSentResultSave(IN EmailScheduleID INT, IN Result TINYINT(1),
    IN PanelistCommuniqueIDs LONGTEXT)
BEGIN
    IF Result = 1 THEN
        CALL EmailRecipientsSent(0, PanelistCommuniqueIDs, 3, EmailScheduleID, NULL);
    ELSE
        UPDATE EmailCommuniquePanelist cp
        JOIN JSON_TABLE(PanelistCommuniqueIDs, '$[*]' COLUMNS(RecipientID INT PATH '$[0]')) AS t ON t.RecipientID = cp.ID
        SET cp.IsFailed = 1, cp.EmailScheduleID = EmailScheduleID;
    END IF;
END $$

-- Points expire after twelve months without a points transaction: each panelist of the market with
-- a positive balance whose last transaction is older gets a notice (once), the points expiring a
-- month later.
DROP PROCEDURE IF EXISTS PointsExpiration $$
CREATE PROCEDURE PointsExpiration(IN Marketid INT)
BEGIN
    INSERT INTO PointsExpiry (PanelistId, MarketId, Points, ExpiryDate, CreatedDate)
    SELECT p.ID, p.MarketId, SUM(IF(i.IsRedemption = 1, -i.Points, i.Points)), CURDATE() + INTERVAL 1 MONTH, NOW()
    FROM Panelist p JOIN PanelistIncentive i ON i.PanelistId = p.ID
    WHERE p.MarketId = Marketid AND p.IsActive = 1
      AND NOT EXISTS (SELECT 1 FROM PointsExpiry x WHERE x.PanelistId = p.ID AND x.ExpiryDate >= CURDATE())
    GROUP BY p.ID, p.MarketId
    HAVING SUM(IF(i.IsRedemption = 1, -i.Points, i.Points)) > 0 AND MAX(IFNULL(i.TransactionDate, i.CreatedDate)) < NOW() - INTERVAL 12 MONTH;
END $$

-- The market's notices still to come, by expiry date: how many panelists and points.
DROP PROCEDURE IF EXISTS PointsExpiry_split $$
CREATE PROCEDURE PointsExpiry_split(IN MarketID INT)
BEGIN
    SELECT DATE(x.ExpiryDate) AS ExpiryDate, COUNT(*) AS Panelists, SUM(x.Points) AS Points,
           SUM(x.IsEmailSent = 0) AS NotMailed
    FROM PointsExpiry x
    WHERE x.MarketId = MarketID AND x.ExpiryDate >= CURDATE()
    GROUP BY DATE(x.ExpiryDate)
    ORDER BY DATE(x.ExpiryDate);
END $$

-- The market's panelists with a notice not mailed yet.
DROP PROCEDURE IF EXISTS PointsExpirypanelist $$
CREATE PROCEDURE PointsExpirypanelist(IN MarketID INT)
BEGIN
    SELECT x.ID, x.PanelistId, p.Email, p.FirstName, p.LastName, x.Points, x.ExpiryDate
    FROM PointsExpiry x JOIN Panelist p ON p.ID = x.PanelistId
    WHERE x.MarketId = MarketID AND x.IsEmailSent = 0 AND x.ExpiryDate >= CURDATE()
    ORDER BY x.ID;
END $$

-- Templates whose mails of the last seven days were opened by fewer than the share (in percent)
-- that the setting PBResponseRateAlert names (10 without it).
DROP PROCEDURE IF EXISTS PBResponseRateAlert $$
CREATE PROCEDURE PBResponseRateAlert()
BEGIN
    DECLARE threshold DECIMAL(18,4) DEFAULT 10;
    SELECT CAST(s.`Value` AS DECIMAL(18,4)) INTO threshold FROM Settings s WHERE s.`Key` = 'PBResponseRateAlert';
    SELECT l.TemplateId, t.TemplateName, COUNT(*) AS Sent, SUM(st.OpenedTime IS NOT NULL) AS Opened,
           ROUND(SUM(st.OpenedTime IS NOT NULL) * 100 / COUNT(*), 2) AS ResponseRate
    FROM Emailstatus st JOIN Emailslog l ON l.ID = st.SourceId LEFT JOIN EmailTemplate t ON t.ID = l.TemplateId
    WHERE st.UpdatedTime >= NOW() - INTERVAL 7 DAY OR st.OpenedTime >= NOW() - INTERVAL 7 DAY
    GROUP BY l.TemplateId, t.TemplateName
    HAVING SUM(st.OpenedTime IS NOT NULL) * 100 / COUNT(*) < threshold
    ORDER BY l.TemplateId;
END $$

DELIMITER ;
