-- Procedures of EmailManager: e-mail records and their log, communiques, the recruitment-mail log,
-- the failed-mail queue, and the send log with its sent and opened status records.
DELIMITER $$

DROP PROCEDURE IF EXISTS EmailsGet $$
CREATE PROCEDURE EmailsGet(IN ID INT, IN Name VARCHAR(200), IN TemplateId INT, IN ProjectID INT, IN SampleId INT,
    IN CampaignId INT, IN SendOutPEId INT, IN EmailCommuniqueID INT, IN Category VARCHAR(100), IN IsActive TINYINT(1))
BEGIN
    SELECT e.ID, e.Name, e.Subject, e.Sender, e.Content, e.TextContent, e.Category, e.TemplateId, e.ProjectID,
           e.SampleId, e.CampaignId, e.SendOutPEId, e.EmailCommuniqueID, e.IncentiveBatchID, e.SampleReminderID,
           e.SendOutReminderID, e.IsScheduled, e.IsActive, e.CreatedBy, e.CreatedDate, e.ModifiedBy, e.ModifiedDate
    FROM Emails e
    WHERE (ID IS NULL OR e.ID = ID) AND (Name IS NULL OR e.Name = Name)
      AND (TemplateId IS NULL OR e.TemplateId = TemplateId) AND (ProjectID IS NULL OR e.ProjectID = ProjectID)
      AND (SampleId IS NULL OR e.SampleId = SampleId) AND (CampaignId IS NULL OR e.CampaignId = CampaignId)
      AND (SendOutPEId IS NULL OR e.SendOutPEId = SendOutPEId)
      AND (EmailCommuniqueID IS NULL OR e.EmailCommuniqueID = EmailCommuniqueID)
      AND (Category IS NULL OR e.Category = Category) AND (IsActive IS NULL OR e.IsActive = IsActive)
    ORDER BY e.ID;
END $$

DROP PROCEDURE IF EXISTS EmailsSave $$
CREATE PROCEDURE EmailsSave(IN ID INT, IN Name VARCHAR(200), IN Subject VARCHAR(500), IN Sender VARCHAR(200),
    IN Content LONGTEXT, IN TextContent LONGTEXT, IN Category VARCHAR(100), IN TemplateId INT, IN ProjectID INT,
    IN SampleId INT, IN CampaignId INT, IN SendOutPEId INT, IN EmailCommuniqueID INT, IN IncentiveBatchID INT,
    IN SampleReminderID INT, IN SendOutReminderID INT, IN IsScheduled TINYINT(1), IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Emails (Name, Subject, Sender, Content, TextContent, Category, TemplateId, ProjectID, SampleId,
            CampaignId, SendOutPEId, EmailCommuniqueID, IncentiveBatchID, SampleReminderID, SendOutReminderID,
            IsScheduled, IsActive, CreatedBy, CreatedDate)
        VALUES (Name, IFNULL(Subject, ''), IFNULL(Sender, ''), Content, TextContent, Category, IFNULL(TemplateId, 0),
            IFNULL(ProjectID, 0), IFNULL(SampleId, 0), IFNULL(CampaignId, 0), IFNULL(SendOutPEId, 0),
            IFNULL(EmailCommuniqueID, 0), IncentiveBatchID, IFNULL(SampleReminderID, 0), SendOutReminderID,
            IFNULL(IsScheduled, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Emails e
        SET e.Name = Name, e.Subject = IFNULL(Subject, ''), e.Sender = IFNULL(Sender, ''), e.Content = Content,
            e.TextContent = TextContent, e.Category = Category, e.TemplateId = IFNULL(TemplateId, 0),
            e.ProjectID = IFNULL(ProjectID, 0), e.SampleId = IFNULL(SampleId, 0), e.CampaignId = IFNULL(CampaignId, 0),
            e.SendOutPEId = IFNULL(SendOutPEId, 0), e.EmailCommuniqueID = IFNULL(EmailCommuniqueID, 0),
            e.IncentiveBatchID = IncentiveBatchID, e.SampleReminderID = IFNULL(SampleReminderID, 0),
            e.SendOutReminderID = SendOutReminderID, e.IsScheduled = IFNULL(IsScheduled, e.IsScheduled),
            e.IsActive = IFNULL(IsActive, e.IsActive), e.ModifiedBy = IFNULL(ModifiedBy, 0),
            e.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE e.ID = ID;
    END IF;
    CALL EmailsGet(savedId, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
END $$

-- A copy of an e-mail record as it was (ID: the e-mail row it copies); returns the log row.
DROP PROCEDURE IF EXISTS EmailslogSave $$
CREATE PROCEDURE EmailslogSave(IN ID INT, IN Subject VARCHAR(500), IN Sender VARCHAR(200), IN Content LONGTEXT,
    IN SampleId INT, IN SendOutPEId INT, IN CampaignId INT, IN IsScheduled TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME, IN TemplateId INT, IN Name VARCHAR(200),
    IN IsActive TINYINT(1), IN TextContent LONGTEXT, IN Category VARCHAR(100), IN SampleReminderID INT,
    IN EmailCommuniqueID INT, IN IncentiveBatchID INT, IN Projectid INT, IN SendOutReminderID INT)
BEGIN
    DECLARE logId INT;
    INSERT INTO EmailsHistory (EmailId, Name, Subject, Sender, Content, TextContent, Category, TemplateId, ProjectID,
        SampleId, CampaignId, SendOutPEId, EmailCommuniqueID, IncentiveBatchID, SampleReminderID, SendOutReminderID,
        IsScheduled, IsActive, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate, LoggedDate)
    VALUES (IFNULL(ID, 0), Name, IFNULL(Subject, ''), IFNULL(Sender, ''), Content, TextContent, Category,
        IFNULL(TemplateId, 0), IFNULL(Projectid, 0), IFNULL(SampleId, 0), IFNULL(CampaignId, 0), IFNULL(SendOutPEId, 0),
        IFNULL(EmailCommuniqueID, 0), IncentiveBatchID, IFNULL(SampleReminderID, 0), SendOutReminderID,
        IFNULL(IsScheduled, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), CreatedDate, IFNULL(ModifiedBy, 0),
        ModifiedDate, NOW());
    SET logId = LAST_INSERT_ID();
    SELECT h.ID, h.EmailId, h.Name, h.Subject, h.Sender, h.Content, h.TextContent, h.Category, h.TemplateId,
           h.ProjectID, h.SampleId, h.CampaignId, h.SendOutPEId, h.EmailCommuniqueID, h.IncentiveBatchID,
           h.SampleReminderID, h.SendOutReminderID, h.IsScheduled, h.IsActive, h.CreatedBy, h.CreatedDate,
           h.ModifiedBy, h.ModifiedDate, h.LoggedDate
    FROM EmailsHistory h WHERE h.ID = logId;
END $$

DROP PROCEDURE IF EXISTS EmailCommuniqueSave $$
CREATE PROCEDURE EmailCommuniqueSave(IN ID INT, IN MarketId INT, IN CreatedBy INT, IN CreatedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO EmailCommunique (MarketId, CreatedBy, CreatedDate)
        VALUES (IFNULL(MarketId, 0), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE EmailCommunique c SET c.MarketId = IFNULL(MarketId, c.MarketId), c.ModifiedDate = NOW() WHERE c.ID = ID;
    END IF;
    SELECT c.ID, c.MarketId, c.CreatedBy, c.CreatedDate FROM EmailCommunique c WHERE c.ID = savedId;
END $$

-- dtPanelistIDs: one row per panelist, the panelist id first. Links the panelists not linked yet and
-- returns how many panelists the communique now goes to.
DROP PROCEDURE IF EXISTS EmailCommuniquePanelistSave $$
CREATE PROCEDURE EmailCommuniquePanelistSave(IN EmailCommuniqueID INT, IN dtPanelistIDs LONGTEXT)
BEGIN
    INSERT IGNORE INTO EmailCommuniquePanelist (EmailCommuniqueID, PanelistID, CreatedDate)
    SELECT DISTINCT EmailCommuniqueID, t.PanelistID, NOW()
    FROM JSON_TABLE(dtPanelistIDs, '$[*]' COLUMNS(PanelistID INT PATH '$[0]')) AS t
    WHERE t.PanelistID IS NOT NULL;
    SELECT COUNT(*) AS Recipients FROM EmailCommuniquePanelist cp WHERE cp.EmailCommuniqueID = EmailCommuniqueID;
END $$

-- The market's communiques made between SentFrom and SentTo (dates as text, either may be NULL), with the
-- subject of their e-mail, how many panelists each goes to and how many it has reached.
DROP PROCEDURE IF EXISTS EmailCommuniqueGet $$
CREATE PROCEDURE EmailCommuniqueGet(IN MarketID INT, IN SentFrom VARCHAR(30), IN SentTo VARCHAR(30))
BEGIN
    SELECT c.ID, c.MarketId, c.CreatedBy, c.CreatedDate,
           (SELECT e.Subject FROM Emails e WHERE e.EmailCommuniqueID = c.ID ORDER BY e.ID DESC LIMIT 1) AS Subject,
           (SELECT COUNT(*) FROM EmailCommuniquePanelist cp WHERE cp.EmailCommuniqueID = c.ID) AS Recipients,
           (SELECT COUNT(*) FROM EmailCommuniquePanelist cp WHERE cp.EmailCommuniqueID = c.ID AND cp.IsEmailSent = 1) AS Sent
    FROM EmailCommunique c
    WHERE c.MarketId = MarketID
      AND (SentFrom IS NULL OR c.CreatedDate >= EmailScheduleParseTime(SentFrom))
      AND (SentTo IS NULL OR c.CreatedDate < DATE(EmailScheduleParseTime(SentTo)) + INTERVAL 1 DAY)
    ORDER BY c.ID DESC;
END $$

DROP PROCEDURE IF EXISTS Recruitmentemailsave $$
CREATE PROCEDURE Recruitmentemailsave(IN Email VARCHAR(200), IN PanelistCampaignID INT, IN Issent TINYINT(1),
    IN Errormessage TEXT)
BEGIN
    INSERT INTO RecruitmentEmail (Email, PanelistCampaignID, IsSent, ErrorMessage, CreatedDate)
    VALUES (Email, IFNULL(PanelistCampaignID, 0), IFNULL(Issent, 0), NULLIF(Errormessage, ''), NOW());
    SELECT LAST_INSERT_ID() AS ID;
END $$

DROP PROCEDURE IF EXISTS UpdateRecruitmentEmailstatus $$
CREATE PROCEDURE UpdateRecruitmentEmailstatus(IN PanelistCampaignID INT, IN Issent TINYINT(1), IN Errormessage TEXT)
BEGIN
    UPDATE RecruitmentEmail r
    SET r.IsSent = IFNULL(Issent, 0), r.ErrorMessage = NULLIF(Errormessage, ''), r.ModifiedDate = NOW()
    WHERE r.PanelistCampaignID = PanelistCampaignID;
END $$

-- TypeEmailFailed rows: ID, ReferenceID, MailSubject, Content, TextContent, ToMail, Sender,
-- EmailTypeId, SendOccurrence, StatusId. ID 0 queues a new failed mail; another ID updates how
-- often it was sent and its status.
DROP PROCEDURE IF EXISTS EmailFailedSave $$
CREATE PROCEDURE EmailFailedSave(IN TypeEmailFailed LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpEmailFailed;
    CREATE TEMPORARY TABLE tmpEmailFailed AS
    SELECT t.* FROM JSON_TABLE(TypeEmailFailed, '$[*]' COLUMNS(
        ID INT PATH '$[0]', ReferenceID INT PATH '$[1]', MailSubject VARCHAR(500) PATH '$[2]',
        Content LONGTEXT PATH '$[3]', TextContent LONGTEXT PATH '$[4]', ToMail VARCHAR(500) PATH '$[5]',
        Sender VARCHAR(200) PATH '$[6]', EmailTypeId INT PATH '$[7]', SendOccurrence INT PATH '$[8]',
        StatusId INT PATH '$[9]')) AS t;
    INSERT INTO EmailFailed (ReferenceID, MailSubject, Content, TextContent, ToMail, Sender, EmailTypeId,
        SendOccurrence, StatusId, CreatedDate)
    SELECT IFNULL(t.ReferenceID, 0), t.MailSubject, t.Content, t.TextContent, t.ToMail, t.Sender,
        IFNULL(t.EmailTypeId, 0), t.SendOccurrence, t.StatusId, NOW()
    FROM tmpEmailFailed t WHERE IFNULL(t.ID, 0) = 0;
    UPDATE EmailFailed f JOIN tmpEmailFailed t ON t.ID = f.ID
    SET f.SendOccurrence = t.SendOccurrence, f.StatusId = t.StatusId, f.ModifiedDate = NOW();
    DROP TEMPORARY TABLE tmpEmailFailed;
END $$

-- The failed mails in a status, then the sender accounts they were sent from.
DROP PROCEDURE IF EXISTS EmailFailedGetWithSender $$
CREATE PROCEDURE EmailFailedGetWithSender(IN StatusId INT)
BEGIN
    SELECT f.ID, f.ReferenceID, f.MailSubject, f.Content, f.TextContent, f.ToMail, f.Sender, f.EmailTypeId,
           f.SendOccurrence, f.StatusId
    FROM EmailFailed f WHERE f.StatusId = StatusId ORDER BY f.ID;
    SELECT s.ID, s.UserName, s.SenderName, s.SenderEmail, s.Password, s.Host, s.Port, s.EnableSSL,
           s.UseDefaultCredentials, s.IsActive
    FROM EmailSender s
    WHERE s.IsActive = 1 AND s.SenderEmail IN (SELECT f.Sender FROM EmailFailed f WHERE f.StatusId = StatusId)
    ORDER BY s.ID;
END $$

-- TypeEmailFailedStatus rows: ID, StatusId. Each status change counts one more send.
DROP PROCEDURE IF EXISTS EmailFailedStatusSave $$
CREATE PROCEDURE EmailFailedStatusSave(IN TypeEmailFailedStatus LONGTEXT)
BEGIN
    UPDATE EmailFailed f
    JOIN JSON_TABLE(TypeEmailFailedStatus, '$[*]' COLUMNS(ID INT PATH '$[0]', StatusId INT PATH '$[1]')) AS t
      ON t.ID = f.ID
    SET f.StatusId = t.StatusId, f.SendOccurrence = IFNULL(f.SendOccurrence, 0) + 1, f.ModifiedDate = NOW();
END $$

-- Emailslog rows: Id, Panelistid, Templateid, Templatetype, Createddate. Id 0 adds a send-log row,
-- another Id updates that row. SourceId returns the id of the last row written.
DROP PROCEDURE IF EXISTS DMLEmailLog $$
CREATE PROCEDURE DMLEmailLog(IN Emailslog LONGTEXT, OUT SourceId INT)
BEGIN
    DECLARE lastId INT DEFAULT NULL;
    DECLARE added INT DEFAULT 0;
    INSERT INTO Emailslog (PanelistId, TemplateId, TemplateType, CreatedDate)
    SELECT IFNULL(t.Panelistid, 0), IFNULL(t.Templateid, 0), IFNULL(t.Templatetype, 0), IFNULL(t.Createddate, NOW())
    FROM JSON_TABLE(Emailslog, '$[*]' COLUMNS(Id INT PATH '$[0]', Panelistid INT PATH '$[1]', Templateid INT PATH '$[2]',
        Templatetype INT PATH '$[3]', Createddate DATETIME PATH '$[4]')) AS t
    WHERE IFNULL(t.Id, 0) = 0;
    SET added = ROW_COUNT();
    IF added > 0 THEN
        SET lastId = LAST_INSERT_ID() + added - 1;
    END IF;
    UPDATE Emailslog l
    JOIN JSON_TABLE(Emailslog, '$[*]' COLUMNS(Id INT PATH '$[0]', Panelistid INT PATH '$[1]', Templateid INT PATH '$[2]',
        Templatetype INT PATH '$[3]')) AS t ON t.Id = l.ID
    SET l.PanelistId = IFNULL(t.Panelistid, l.PanelistId), l.TemplateId = IFNULL(t.Templateid, l.TemplateId),
        l.TemplateType = IFNULL(t.Templatetype, l.TemplateType);
    IF lastId IS NULL THEN
        SELECT MAX(t.Id) INTO lastId
        FROM JSON_TABLE(Emailslog, '$[*]' COLUMNS(Id INT PATH '$[0]')) AS t;
    END IF;
    SET SourceId = lastId;
END $$

-- Emailstatus rows: Id, Sourceid, Uniqueid, Status, Updatedtime. A row's Sourceid, or else the
-- SourceId parameter, names the send-log row the status belongs to. Id 0 records a new status;
-- a known UniqueId has its status updated.
DROP PROCEDURE IF EXISTS IsEmailSent $$
CREATE PROCEDURE IsEmailSent(IN Emailstatus LONGTEXT, IN SourceId INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpEmailstatus;
    CREATE TEMPORARY TABLE tmpEmailstatus AS
    SELECT t.* FROM JSON_TABLE(Emailstatus, '$[*]' COLUMNS(Id INT PATH '$[0]', Sourceid INT PATH '$[1]',
        Uniqueid VARCHAR(200) PATH '$[2]', Status INT PATH '$[3]', Updatedtime DATETIME PATH '$[4]')) AS t;
    UPDATE Emailstatus s JOIN tmpEmailstatus t ON t.Uniqueid = s.UniqueId OR (IFNULL(t.Id, 0) <> 0 AND t.Id = s.ID)
    SET s.Status = IFNULL(t.Status, s.Status), s.UpdatedTime = IFNULL(t.Updatedtime, NOW()),
        s.SourceId = IF(IFNULL(t.Sourceid, 0) <> 0, t.Sourceid, IF(IFNULL(SourceId, 0) <> 0, SourceId, s.SourceId));
    INSERT INTO Emailstatus (SourceId, UniqueId, Status, UpdatedTime)
    SELECT IF(IFNULL(t.Sourceid, 0) <> 0, t.Sourceid, IFNULL(SourceId, 0)), t.Uniqueid, IFNULL(t.Status, 0),
        IFNULL(t.Updatedtime, NOW())
    FROM tmpEmailstatus t
    WHERE IFNULL(t.Id, 0) = 0 AND t.Uniqueid IS NOT NULL
      AND NOT EXISTS (SELECT 1 FROM Emailstatus s WHERE s.UniqueId = t.Uniqueid);
    DROP TEMPORARY TABLE tmpEmailstatus;
END $$

-- An opened mail: its status record (by UniqueId) takes the new status and the time it was opened.
DROP PROCEDURE IF EXISTS IsEmailOpened $$
CREATE PROCEDURE IsEmailOpened(IN Status INT, IN UniqueId VARCHAR(200))
BEGIN
    UPDATE Emailstatus s SET s.Status = Status, s.OpenedTime = NOW(), s.UpdatedTime = NOW()
    WHERE s.UniqueId = UniqueId;
END $$

DELIMITER ;
