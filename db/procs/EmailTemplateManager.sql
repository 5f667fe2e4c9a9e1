-- Procedures of EmailTemplateManager: template CRUD, look-ups by sample, campaign, market and
-- category, the points-expiry and redemption templates per market, categories and sample links.
DELIMITER $$

DROP PROCEDURE IF EXISTS EmailTemplateGet $$
CREATE PROCEDURE EmailTemplateGet(IN ID INT, IN TemplateName VARCHAR(200), IN Category VARCHAR(100),
    IN Market INT, IN MarketId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT t.ID, t.TemplateName, t.Sender, t.Subject, t.Content, t.TextContent, t.Category, t.MarketId,
           t.IsActive, t.CreatedBy, t.CreatedDate, t.ModifiedBy, t.ModifiedDate
    FROM EmailTemplate t
    WHERE (ID IS NULL OR t.ID = ID)
      AND (TemplateName IS NULL OR t.TemplateName = TemplateName)
      AND (Category IS NULL OR t.Category = Category)
      AND (Market IS NULL OR t.MarketId = Market)
      AND (MarketId IS NULL OR t.MarketId = MarketId)
      AND (IsActive IS NULL OR t.IsActive = IsActive)
    ORDER BY t.ID;
END $$

DROP PROCEDURE IF EXISTS EmailTemplateSave $$
CREATE PROCEDURE EmailTemplateSave(IN ID INT, IN TemplateName VARCHAR(200), IN Sender VARCHAR(200),
    IN Subject VARCHAR(500), IN Content LONGTEXT, IN TextContent LONGTEXT, IN Category VARCHAR(100),
    IN MarketId INT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME,
    IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO EmailTemplate (TemplateName, Sender, Subject, Content, TextContent, Category, MarketId,
            IsActive, CreatedBy, CreatedDate)
        VALUES (TemplateName, IFNULL(Sender, ''), IFNULL(Subject, ''), Content, TextContent, Category, MarketId,
            IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE EmailTemplate t
        SET t.TemplateName = TemplateName, t.Sender = IFNULL(Sender, ''), t.Subject = IFNULL(Subject, ''),
            t.Content = Content, t.TextContent = TextContent, t.Category = Category, t.MarketId = MarketId,
            t.IsActive = IFNULL(IsActive, t.IsActive), t.ModifiedBy = IFNULL(ModifiedBy, 0),
            t.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE t.ID = ID;
    END IF;
    CALL EmailTemplateGet(savedId, NULL, NULL, NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS EmailTemplateDelete $$
CREATE PROCEDURE EmailTemplateDelete(IN ID INT)
BEGIN
    DELETE s FROM SampleEmailTemplate s WHERE s.TemplateId = ID;
    DELETE t FROM EmailTemplate t WHERE t.ID = ID;
END $$

-- Templates of a sample: those linked to it (SampleEmailTemplateSave) and those its e-mails use.
-- 0 for either id means any.
DROP PROCEDURE IF EXISTS EmailtemplateBySampleget $$
CREATE PROCEDURE EmailtemplateBySampleget(IN ProjectId INT, IN SampleId INT)
BEGIN
    SELECT t.ID, t.TemplateName, t.Sender, t.Subject, t.Content, t.TextContent, t.Category, t.MarketId,
           t.IsActive, t.CreatedBy, t.CreatedDate, t.ModifiedBy, t.ModifiedDate
    FROM EmailTemplate t
    WHERE t.ID IN (SELECT e.TemplateId FROM Emails e
                   WHERE (IFNULL(ProjectId, 0) = 0 OR e.ProjectID = ProjectId)
                     AND (IFNULL(SampleId, 0) = 0 OR e.SampleId = SampleId)
                     AND (IFNULL(ProjectId, 0) <> 0 OR e.SampleId <> 0))
       OR t.ID IN (SELECT s.TemplateId FROM SampleEmailTemplate s
                   WHERE (IFNULL(SampleId, 0) = 0 OR s.SampleId = SampleId)
                     AND (IFNULL(ProjectId, 0) = 0
                          OR s.SampleId IN (SELECT e.SampleId FROM Emails e WHERE e.ProjectID = ProjectId)))
    ORDER BY t.ID;
END $$

-- Templates the campaign's e-mails use.
DROP PROCEDURE IF EXISTS EmailtemplateByCampaignget $$
CREATE PROCEDURE EmailtemplateByCampaignget(IN CampaignId INT)
BEGIN
    SELECT t.ID, t.TemplateName, t.Sender, t.Subject, t.Content, t.TextContent, t.Category, t.MarketId,
           t.IsActive, t.CreatedBy, t.CreatedDate, t.ModifiedBy, t.ModifiedDate
    FROM EmailTemplate t
    WHERE t.ID IN (SELECT e.TemplateId FROM Emails e WHERE e.CampaignId = CampaignId AND e.CampaignId <> 0)
    ORDER BY t.ID;
END $$

-- Templates of a category in a market (0 = every market).
DROP PROCEDURE IF EXISTS EmailTemplateGetMarketwise $$
CREATE PROCEDURE EmailTemplateGetMarketwise(IN Category VARCHAR(100), IN Marketid INT)
BEGIN
    SELECT t.ID, t.TemplateName, t.Sender, t.Subject, t.Content, t.TextContent, t.Category, t.MarketId,
           t.IsActive, t.CreatedBy, t.CreatedDate, t.ModifiedBy, t.ModifiedDate
    FROM EmailTemplate t
    WHERE t.Category = Category AND (IFNULL(Marketid, 0) = 0 OR t.MarketId = Marketid)
    ORDER BY t.ID;
END $$

-- Redemption templates (category 'Redemption' unless the caller names another) of a market,
-- the market's own first, then those for every market (MarketId NULL).
DROP PROCEDURE IF EXISTS GetEmailTemplateForRedemption $$
CREATE PROCEDURE GetEmailTemplateForRedemption(IN MarketId INT, IN Category VARCHAR(100),
    IN TemplateName VARCHAR(200))
BEGIN
    SELECT t.ID, t.TemplateName, t.Sender, t.Subject, t.Content, t.TextContent, t.Category, t.MarketId,
           t.IsActive, t.CreatedBy, t.CreatedDate, t.ModifiedBy, t.ModifiedDate
    FROM EmailTemplate t
    WHERE t.Category = IFNULL(Category, 'Redemption')
      AND (MarketId IS NULL OR t.MarketId = MarketId OR t.MarketId IS NULL)
      AND (TemplateName IS NULL OR t.TemplateName = TemplateName)
    ORDER BY (t.MarketId IS NULL), t.ID;
END $$

-- Points-expiry templates: category 'Points Expiry'; Key is the template's name. A market may be
-- given by id or by name (the country readers below).
DROP PROCEDURE IF EXISTS EmailTemplatePointsExpiryGet $$
CREATE PROCEDURE EmailTemplatePointsExpiryGet(IN `Key` VARCHAR(200), IN MarketId INT, IN MarketName VARCHAR(100))
BEGIN
    SELECT t.ID, t.TemplateName, t.Sender, t.Subject, t.Content, t.TextContent, t.MarketId
    FROM EmailTemplate t
    WHERE t.Category = 'Points Expiry' AND t.IsActive = 1
      AND (`Key` IS NULL OR t.TemplateName = `Key`)
      AND (MarketId IS NULL OR t.MarketId = MarketId)
      AND (MarketName IS NULL OR t.MarketId IN (SELECT m.ID FROM Market m WHERE m.MarketName = MarketName))
    ORDER BY t.ID;
END $$

DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_Expiry $$
CREATE PROCEDURE GetEmailTemplateForPoints_Expiry(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, NULL); END $$

DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_Expirynew $$
CREATE PROCEDURE GetEmailTemplateForPoints_Expirynew(IN MarketId INT)
BEGIN CALL EmailTemplatePointsExpiryGet(NULL, MarketId, NULL); END $$

DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryIndia $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryIndia(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'India'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryArgentina $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryArgentina(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Argentina'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryBrazil $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryBrazil(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Brazil'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryChina $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryChina(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'China'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryIndonesia $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryIndonesia(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Indonesia'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryMexico $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryMexico(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Mexico'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryPH $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryPH(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Philippines'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryPL $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryPL(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Poland'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryRussia $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryRussia(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Russia'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpirySK $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpirySK(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'South Korea'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpirySA $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpirySA(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'South Africa'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryTA $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryTA(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Taiwan'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryTR $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryTR(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Turkey'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryCO $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryCO(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Colombia'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryCL $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryCL(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Chile'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryTH $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryTH(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Thailand'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryNG $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryNG(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Nigeria'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpirySG $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpirySG(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Singapore'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryAU $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryAU(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'Australia'); END $$
DROP PROCEDURE IF EXISTS GetEmailTemplateForPoints_ExpiryNZ $$
CREATE PROCEDURE GetEmailTemplateForPoints_ExpiryNZ(IN `Key` VARCHAR(200))
BEGIN CALL EmailTemplatePointsExpiryGet(`Key`, NULL, 'New Zealand'); END $$

DROP PROCEDURE IF EXISTS EmailTemplateCategoryGet $$
CREATE PROCEDURE EmailTemplateCategoryGet()
BEGIN
    SELECT c.ID, c.Category FROM EmailTemplateCategory c ORDER BY c.Category;
END $$

-- Returns the category's id, or 0 when nothing was saved (a name another category has, or no
-- category with that id).
DROP PROCEDURE IF EXISTS EmailTemplateCategorySave $$
CREATE PROCEDURE EmailTemplateCategorySave(IN ID INT, IN Category VARCHAR(100))
BEGIN
    DECLARE savedId INT DEFAULT 0;
    IF IFNULL(TRIM(Category), '') = ''
       OR EXISTS (SELECT 1 FROM EmailTemplateCategory c WHERE c.Category = Category AND c.ID <> IFNULL(ID, 0)) THEN
        SET savedId = 0;
    ELSEIF IFNULL(ID, 0) = 0 THEN
        INSERT INTO EmailTemplateCategory (Category, CreatedDate) VALUES (Category, NOW());
        SET savedId = LAST_INSERT_ID();
    ELSEIF EXISTS (SELECT 1 FROM EmailTemplateCategory c WHERE c.ID = ID) THEN
        UPDATE EmailTemplateCategory c SET c.Category = Category WHERE c.ID = ID;
        SET savedId = ID;
    END IF;
    SELECT savedId AS ID;
END $$

DROP PROCEDURE IF EXISTS EmailTemplateCategoryDelete $$
CREATE PROCEDURE EmailTemplateCategoryDelete(IN ID INT)
BEGIN
    DELETE c FROM EmailTemplateCategory c WHERE c.ID = ID;
END $$

DROP PROCEDURE IF EXISTS GetPortalName $$
CREATE PROCEDURE GetPortalName()
BEGIN
    SELECT p.ID, p.PortalName FROM Portal p ORDER BY p.ID;
END $$

DROP PROCEDURE IF EXISTS SampleEmailTemplateSave $$
CREATE PROCEDURE SampleEmailTemplateSave(IN SampleId INT, IN TemplateId INT)
BEGIN
    INSERT INTO SampleEmailTemplate (SampleId, TemplateId, CreatedDate) VALUES (SampleId, TemplateId, NOW())
    ON DUPLICATE KEY UPDATE CreatedDate = CreatedDate;
    SELECT s.ID FROM SampleEmailTemplate s WHERE s.SampleId = SampleId AND s.TemplateId = TemplateId;
END $$

DROP PROCEDURE IF EXISTS EmailTemplateSampleGet $$
CREATE PROCEDURE EmailTemplateSampleGet(IN Sampleid INT)
BEGIN
    SELECT s.ID, s.SampleId, s.TemplateId, t.TemplateName, t.Subject, t.Category, s.CreatedDate
    FROM SampleEmailTemplate s JOIN EmailTemplate t ON t.ID = s.TemplateId
    WHERE s.SampleId = Sampleid
    ORDER BY s.ID;
END $$

-- The sample's e-mails that have gone out, with how many recipients each reached.
DROP PROCEDURE IF EXISTS Sp_SentMailsForSampleGet $$
CREATE PROCEDURE Sp_SentMailsForSampleGet(IN sampleid INT)
BEGIN
    SELECT e.ID, e.Name, e.Subject, e.TemplateId, e.SampleId, COUNT(r.ID) AS SentCount, MAX(r.SentDate) AS LastSentDate
    FROM Emails e JOIN EmailRecipientStatus r ON r.EmailRowID = e.ID
    WHERE e.SampleId = sampleid
    GROUP BY e.ID, e.Name, e.Subject, e.TemplateId, e.SampleId
    ORDER BY e.ID;
END $$

-- The campaign's e-mails that have gone out, with how many recipients each reached: for a send-out
-- mail its send-out's panelists sent to, for another the recipients the schedulers marked.
DROP PROCEDURE IF EXISTS Sp_SentMailsForCampaignGet $$
CREATE PROCEDURE Sp_SentMailsForCampaignGet(IN CampaignID INT)
BEGIN
    SELECT x.ID, x.Name, x.Subject, x.TemplateId, x.CampaignId, x.SendOutPEId, x.SentCount
    FROM (SELECT e.ID, e.Name, e.Subject, e.TemplateId, e.CampaignId, e.SendOutPEId,
                 IF(e.SendOutPEId <> 0,
                    (SELECT COUNT(*) FROM SendOutPECampaignPanelist so
                     WHERE so.SendOutPECampaignID = e.SendOutPEId AND so.IsEmailSent = 1),
                    (SELECT COUNT(*) FROM EmailRecipientStatus r WHERE r.IsSymelor = 0 AND r.EmailRowID = e.ID)) AS SentCount
          FROM Emails e
          WHERE e.CampaignId = CampaignID
             OR e.SendOutPEId IN (SELECT so.SendOutPECampaignID FROM SendOutPECampaignPanelist so WHERE so.CampaignID = CampaignID)) AS x
    WHERE x.SentCount > 0
    ORDER BY x.ID;
END $$

DELIMITER ;
