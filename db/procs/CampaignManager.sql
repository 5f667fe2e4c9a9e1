-- Procedures of CampaignManager: recruitment campaigns (derived CampaignGet/CampaignSave and the
-- questionnaire child CampaignQuestionnaireGet/CampaignQuestionnaireSave), their single-column saves,
-- pick lists, metrics, the panelist-portal lists and the survey landing page.
-- Campaign types come from CampaignType (Module PB = panel builder, PE = profile enrichment),
-- statuses from CampaignStatus (1 In Progress, 2 Live, 3 Paused, 4 Closed). A lead is a panelist
-- campaign that reached double opt-in (IsDOI); PanelistCampaign.SurveyStatusId records the survey
-- outcome (1 started, 2 completed, 3 terminated, 4 quota full, 5 screened out).
DELIMITER $$

DROP PROCEDURE IF EXISTS CampaignGet $$
CREATE PROCEDURE CampaignGet(IN ID INT, IN CampaignName VARCHAR(200), IN MarketId INT, IN VendorId INT,
    IN CampaignTypeId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT c.ID, c.CampaignName, IFNULL(c.CampaignDescription, '') AS CampaignDescription, c.MarketId,
        IFNULL(m.MarketName, '') AS MarketName, c.VendorId, IFNULL(v.VendorName, '') AS VendorName,
        c.CampaignTypeId, IFNULL(ct.CampaignType, '') AS CampaignType, c.LeadsRequired, c.Cpa, c.Loi,
        c.CampaignStartDate, c.CampaignEndDate, IFNULL(c.RecruitmentType, '') AS RecruitmentType,
        c.QualityFollowUp, c.PreScreener, IFNULL(c.PreScreenerUrl, '') AS PreScreenerUrl,
        IFNULL(c.SurveyLinkUrl, '') AS SurveyLinkUrl, IFNULL(c.ClientLink, '') AS ClientLink,
        IFNULL(c.CampaignUrl, '') AS CampaignUrl, IFNULL(cs.Status, '') AS Status,
        IFNULL(c.PixelCode, '') AS PixelCode, c.Points, IFNULL(c.CampaignXML, '') AS CampaignXML,
        IFNULL(c.Creator, '') AS Creator,
        IFNULL((SELECT MIN(tm.ThemeId) FROM CampaignThemeMapping tm WHERE tm.CampaignId = c.ID), 0) AS CampaignThemeId,
        CAST(CASE WHEN c.LeadsRequired > 0 THEN
            (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID AND pc.IsDOI = 1) * 100 / c.LeadsRequired
            ELSE 0 END AS DECIMAL(18,4)) AS BudgetUtilisationInPercent,
        IFNULL(c.UtmSource, '') AS UtmSource, IFNULL(c.UtmMedium, '') AS UtmMedium,
        c.IsActive, c.CreatedBy, c.CreatedDate, c.ModifiedBy, c.ModifiedDate
    FROM Campaign c
    LEFT JOIN Market m ON m.ID = c.MarketId
    LEFT JOIN Vendor v ON v.ID = c.VendorId
    LEFT JOIN CampaignType ct ON ct.ID = c.CampaignTypeId
    LEFT JOIN CampaignStatus cs ON cs.ID = c.StatusId
    WHERE (ID IS NULL OR c.ID = ID) AND (CampaignName IS NULL OR c.CampaignName = CampaignName)
      AND (MarketId IS NULL OR c.MarketId = MarketId) AND (VendorId IS NULL OR c.VendorId = VendorId)
      AND (CampaignTypeId IS NULL OR c.CampaignTypeId = CampaignTypeId)
      AND (IsActive IS NULL OR c.IsActive = IsActive)
    ORDER BY c.ID;
END $$

-- Insert when ID is 0/NULL, else update. A column whose parameter the caller left out (NULL: the
-- managers exclude links, status, pixel code and XML from the basic save) keeps its value.
DROP PROCEDURE IF EXISTS CampaignSave $$
CREATE PROCEDURE CampaignSave(IN ID INT, IN CampaignName VARCHAR(200), IN CampaignDescription TEXT,
    IN MarketId INT, IN VendorId INT, IN CampaignTypeId INT, IN LeadsRequired INT, IN Cpa DECIMAL(18,4),
    IN Loi INT, IN CampaignStartDate DATETIME, IN CampaignEndDate DATETIME, IN RecruitmentType VARCHAR(50),
    IN QualityFollowUp TINYINT(1), IN PreScreener TINYINT(1), IN PreScreenerUrl VARCHAR(1000),
    IN SurveyLinkUrl VARCHAR(1000), IN ClientLink VARCHAR(1000), IN CampaignUrl VARCHAR(1000),
    IN PixelCode TEXT, IN Points INT, IN CampaignXML LONGTEXT, IN Creator VARCHAR(200),
    IN UtmSource VARCHAR(200), IN UtmMedium VARCHAR(200), IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Campaign (CampaignName, CampaignDescription, MarketId, VendorId, CampaignTypeId,
            LeadsRequired, Cpa, Loi, CampaignStartDate, CampaignEndDate, RecruitmentType, QualityFollowUp,
            PreScreener, PreScreenerUrl, SurveyLinkUrl, ClientLink, CampaignUrl, StatusId, PixelCode, Points,
            CampaignXML, Creator, UtmSource, UtmMedium, IsActive, CreatedBy, CreatedDate)
        VALUES (IFNULL(CampaignName, ''), CampaignDescription, IFNULL(MarketId, 0), IFNULL(VendorId, 0),
            IFNULL(CampaignTypeId, 0), IFNULL(LeadsRequired, 0), IFNULL(Cpa, 0), IFNULL(Loi, 0),
            CampaignStartDate, CampaignEndDate, RecruitmentType, IFNULL(QualityFollowUp, 0),
            IFNULL(PreScreener, 0), PreScreenerUrl, SurveyLinkUrl, ClientLink, CampaignUrl, 1, PixelCode,
            IFNULL(Points, 0), CampaignXML, Creator, UtmSource, UtmMedium, IFNULL(IsActive, 1),
            IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Campaign c SET
            c.CampaignName = IFNULL(CampaignName, c.CampaignName),
            c.CampaignDescription = IFNULL(CampaignDescription, c.CampaignDescription),
            c.MarketId = IFNULL(MarketId, c.MarketId), c.VendorId = IFNULL(VendorId, c.VendorId),
            c.CampaignTypeId = IFNULL(CampaignTypeId, c.CampaignTypeId),
            c.LeadsRequired = IFNULL(LeadsRequired, c.LeadsRequired), c.Cpa = IFNULL(Cpa, c.Cpa),
            c.Loi = IFNULL(Loi, c.Loi), c.CampaignStartDate = IFNULL(CampaignStartDate, c.CampaignStartDate),
            c.CampaignEndDate = IFNULL(CampaignEndDate, c.CampaignEndDate),
            c.RecruitmentType = IFNULL(RecruitmentType, c.RecruitmentType),
            c.QualityFollowUp = IFNULL(QualityFollowUp, c.QualityFollowUp),
            c.PreScreener = IFNULL(PreScreener, c.PreScreener),
            c.PreScreenerUrl = IFNULL(PreScreenerUrl, c.PreScreenerUrl),
            c.SurveyLinkUrl = IFNULL(SurveyLinkUrl, c.SurveyLinkUrl),
            c.ClientLink = IFNULL(ClientLink, c.ClientLink), c.CampaignUrl = IFNULL(CampaignUrl, c.CampaignUrl),
            c.PixelCode = IFNULL(PixelCode, c.PixelCode), c.Points = IFNULL(Points, c.Points),
            c.CampaignXML = IFNULL(CampaignXML, c.CampaignXML), c.Creator = IFNULL(Creator, c.Creator),
            c.UtmSource = IFNULL(UtmSource, c.UtmSource), c.UtmMedium = IFNULL(UtmMedium, c.UtmMedium),
            c.IsActive = IFNULL(IsActive, c.IsActive), c.ModifiedBy = IFNULL(ModifiedBy, c.ModifiedBy),
            c.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE c.ID = ID;
    END IF;
    CALL CampaignGet(savedId, NULL, NULL, NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS CampaignQuestionnaireGet $$
CREATE PROCEDURE CampaignQuestionnaireGet(IN ID INT, IN CampaignId INT, IN QuestionId INT)
BEGIN
    SELECT q.ID, q.CampaignId, q.QuestionId, q.DisplayOrder, q.IsActive, q.CreatedBy, q.CreatedDate,
        q.ModifiedBy, q.ModifiedDate
    FROM CampaignQuestionnaire q
    WHERE (ID IS NULL OR q.ID = ID) AND (CampaignId IS NULL OR q.CampaignId = CampaignId)
      AND (QuestionId IS NULL OR q.QuestionId = QuestionId)
    ORDER BY q.DisplayOrder, q.ID;
END $$

-- A question appears once in a campaign's questionnaire: a new row for a question already there
-- updates that row.
DROP PROCEDURE IF EXISTS CampaignQuestionnaireSave $$
CREATE PROCEDURE CampaignQuestionnaireSave(IN ID INT, IN QuestionId INT, IN DisplayOrder INT,
    IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT,
    IN ModifiedDate DATETIME, IN CampaignId INT)
BEGIN
    DECLARE savedId INT DEFAULT IFNULL(ID, 0);
    IF savedId = 0 THEN
        SELECT IFNULL(MAX(q.ID), 0) INTO savedId FROM CampaignQuestionnaire q
        WHERE q.CampaignId = CampaignId AND q.QuestionId = QuestionId;
    END IF;
    IF savedId = 0 THEN
        INSERT INTO CampaignQuestionnaire (CampaignId, QuestionId, DisplayOrder, IsActive, CreatedBy, CreatedDate)
        VALUES (CampaignId, QuestionId, IFNULL(DisplayOrder, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0),
            IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE CampaignQuestionnaire q SET q.CampaignId = IFNULL(CampaignId, q.CampaignId),
            q.QuestionId = IFNULL(QuestionId, q.QuestionId), q.DisplayOrder = IFNULL(DisplayOrder, q.DisplayOrder),
            q.IsActive = IFNULL(IsActive, q.IsActive), q.ModifiedBy = IFNULL(ModifiedBy, q.ModifiedBy),
            q.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE q.ID = savedId;
    END IF;
    CALL CampaignQuestionnaireGet(savedId, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS CampaignUrlSave $$
CREATE PROCEDURE CampaignUrlSave(IN ID INT, IN CampaignUrl VARCHAR(1000))
BEGIN
    UPDATE Campaign c SET c.CampaignUrl = CampaignUrl, c.ModifiedDate = NOW() WHERE c.ID = ID;
END $$

DROP PROCEDURE IF EXISTS CampaignClientLinkSave $$
CREATE PROCEDURE CampaignClientLinkSave(IN ID INT, IN ClientLink VARCHAR(1000))
BEGIN
    UPDATE Campaign c SET c.ClientLink = ClientLink, c.ModifiedDate = NOW() WHERE c.ID = ID;
END $$

DROP PROCEDURE IF EXISTS CampaignPreScreenerUrlSave $$
CREATE PROCEDURE CampaignPreScreenerUrlSave(IN ID INT, IN PreScreenerUrl VARCHAR(1000))
BEGIN
    UPDATE Campaign c SET c.PreScreenerUrl = PreScreenerUrl, c.ModifiedDate = NOW() WHERE c.ID = ID;
END $$

DROP PROCEDURE IF EXISTS CampaignPixelCodeSave $$
CREATE PROCEDURE CampaignPixelCodeSave(IN ID INT, IN PixelCode TEXT)
BEGIN
    UPDATE Campaign c SET c.PixelCode = PixelCode, c.ModifiedDate = NOW() WHERE c.ID = ID;
END $$

-- IsPopProfilerEnable left out (NULL) keeps the campaign's flag.
DROP PROCEDURE IF EXISTS CampaignStatusSave $$
CREATE PROCEDURE CampaignStatusSave(IN ID INT, IN StatusId INT, IN ModifiedBy INT, IN ModifiedDate DATETIME,
    IN IsPopProfilerEnable TINYINT(1))
BEGIN
    UPDATE Campaign c SET c.StatusId = StatusId,
        c.IsPopProfilerEnable = IFNULL(IsPopProfilerEnable, c.IsPopProfilerEnable),
        c.ModifiedBy = IFNULL(ModifiedBy, c.ModifiedBy), c.ModifiedDate = IFNULL(ModifiedDate, NOW())
    WHERE c.ID = ID;
END $$

-- Stores the campaign's XML; a StatusId (left out when 0) moves the status too. @Result tells which.
DROP PROCEDURE IF EXISTS CampaignXMLSave $$
CREATE PROCEDURE CampaignXMLSave(IN ID INT, IN CampaignXML LONGTEXT, IN StatusId INT, OUT Result VARCHAR(8000))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Campaign c WHERE c.ID = ID) THEN
        SET Result = CONCAT('Campaign ', IFNULL(ID, 0), ' not found');
    ELSE
        UPDATE Campaign c SET c.CampaignXML = CampaignXML, c.StatusId = IFNULL(StatusId, c.StatusId),
            c.ModifiedDate = NOW()
        WHERE c.ID = ID;
        IF StatusId IS NULL THEN
            SET Result = 'Campaign XML saved';
        ELSE
            SET Result = CONCAT('Campaign XML saved and status set to ',
                IFNULL((SELECT s.Status FROM CampaignStatus s WHERE s.ID = StatusId), StatusId));
        END IF;
    END IF;
END $$

-- A copy named "<name> - Copy", In Progress, with the questionnaire and themes; its own URL is left
-- to be made.
DROP PROCEDURE IF EXISTS CloneCampaign $$
CREATE PROCEDURE CloneCampaign(IN ID INT, IN UserId INT)
BEGIN
    DECLARE newId INT;
    INSERT INTO Campaign (CampaignName, CampaignDescription, MarketId, VendorId, CampaignTypeId, LeadsRequired,
        Cpa, Loi, CampaignStartDate, CampaignEndDate, RecruitmentType, QualityFollowUp, PreScreener,
        PreScreenerUrl, SurveyLinkUrl, ClientLink, CampaignUrl, StatusId, IsPopProfilerEnable, PixelCode, Points,
        CampaignXML, Creator, UtmSource, UtmMedium, IsActive, CreatedBy, CreatedDate)
    SELECT CONCAT(c.CampaignName, ' - Copy'), c.CampaignDescription, c.MarketId, c.VendorId, c.CampaignTypeId,
        c.LeadsRequired, c.Cpa, c.Loi, c.CampaignStartDate, c.CampaignEndDate, c.RecruitmentType,
        c.QualityFollowUp, c.PreScreener, c.PreScreenerUrl, c.SurveyLinkUrl, c.ClientLink, NULL, 1,
        c.IsPopProfilerEnable, c.PixelCode, c.Points, c.CampaignXML, c.Creator, c.UtmSource, c.UtmMedium, 1,
        IFNULL(UserId, 0), NOW()
    FROM Campaign c WHERE c.ID = ID;
    IF ROW_COUNT() > 0 THEN
        SET newId = LAST_INSERT_ID();
        INSERT INTO CampaignQuestionnaire (CampaignId, QuestionId, DisplayOrder, IsActive, CreatedBy, CreatedDate)
        SELECT newId, q.QuestionId, q.DisplayOrder, q.IsActive, IFNULL(UserId, 0), NOW()
        FROM CampaignQuestionnaire q WHERE q.CampaignId = ID;
        INSERT INTO CampaignThemeMapping (CampaignId, ThemeId, CreatedBy, CreatedDate)
        SELECT newId, tm.ThemeId, IFNULL(UserId, 0), NOW() FROM CampaignThemeMapping tm WHERE tm.CampaignId = ID;
    END IF;
END $$

-- @CampaignType: a module (PB, PE), a type name or a comma-separated list of type ids.
DROP PROCEDURE IF EXISTS PECampaignIDNameGet $$
CREATE PROCEDURE PECampaignIDNameGet(IN CampaignType VARCHAR(200), IN SearchCampaignTerm VARCHAR(200), IN MarketId INT)
BEGIN
    SELECT c.ID, c.CampaignName
    FROM Campaign c JOIN CampaignType ct ON ct.ID = c.CampaignTypeId
    WHERE c.IsActive = 1
      AND (CampaignType IS NULL OR ct.Module = CampaignType OR ct.CampaignType = CampaignType
           OR FIND_IN_SET(c.CampaignTypeId, REPLACE(CampaignType, ' ', '')) > 0)
      AND (IFNULL(SearchCampaignTerm, '') = '' OR c.CampaignName LIKE CONCAT('%', SearchCampaignTerm, '%'))
      AND (IFNULL(MarketId, 0) = 0 OR c.MarketId = MarketId)
    ORDER BY c.CampaignName, c.ID;
END $$

-- The panel builder's campaigns.
DROP PROCEDURE IF EXISTS CampaignNameIdget $$
CREATE PROCEDURE CampaignNameIdget()
BEGIN
    SELECT c.ID, c.CampaignName
    FROM Campaign c JOIN CampaignType ct ON ct.ID = c.CampaignTypeId
    WHERE c.IsActive = 1 AND ct.Module = 'PB'
    ORDER BY c.CampaignName, c.ID;
END $$

DROP PROCEDURE IF EXISTS CampaignGetByMarketID $$
CREATE PROCEDURE CampaignGetByMarketID(IN MarketID INT)
BEGIN
    SELECT c.ID, c.CampaignName, c.CampaignTypeId, c.StatusId
    FROM Campaign c WHERE c.MarketId = MarketID AND c.IsActive = 1
    ORDER BY c.ID;
END $$

DROP PROCEDURE IF EXISTS PBEmailIDsGet $$
CREATE PROCEDURE PBEmailIDsGet()
BEGIN
    SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'PBEmailIDs' AND s.IsActive = 1;
END $$

DROP PROCEDURE IF EXISTS PEEmailIDsGet $$
CREATE PROCEDURE PEEmailIDsGet()
BEGIN
    SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'PEEmailIDs' AND s.IsActive = 1;
END $$

-- One row: the campaign's market panelists who joined (DateOfJoining) within the range, how
-- many were sent the campaign, opened it, started it (answered part of its questionnaire) and filled it.
DROP PROCEDURE IF EXISTS CampaignDashboardPEGet $$
CREATE PROCEDURE CampaignDashboardPEGet(IN CampaignId INT, IN StartDate DATETIME, IN EndDate DATETIME)
BEGIN
    DECLARE total INT DEFAULT 0;
    SELECT COUNT(*) INTO total FROM CampaignQuestionnaire q WHERE q.CampaignId = CampaignId AND q.IsActive = 1;
    SELECT c.ID AS CampaignId, c.CampaignName, COUNT(p.ID) AS TotalPanelists,
        COUNT(pc.ID) AS Invited,
        IFNULL(SUM(pc.IsEmailOpened), 0) AS Opened,
        IFNULL(SUM(CASE WHEN f.Filled > 0 AND f.Filled < total THEN 1 ELSE 0 END), 0) AS Started,
        IFNULL(SUM(CASE WHEN total > 0 AND f.Filled >= total THEN 1 ELSE 0 END), 0) AS Completed,
        total AS TotalFeatures
    FROM Campaign c
    LEFT JOIN Panelist p ON p.MarketId = c.MarketId AND p.IsActive = 1
        AND (StartDate IS NULL OR IFNULL(p.DateOfJoining, p.CreatedDate) >= StartDate) AND (EndDate IS NULL OR IFNULL(p.DateOfJoining, p.CreatedDate) < EndDate + INTERVAL 1 DAY)
    LEFT JOIN PanelistCampaign pc ON pc.PanelistId = p.ID AND pc.CampaignId = c.ID
    LEFT JOIN (SELECT d.PanelistId, COUNT(DISTINCT d.QuestionId) AS Filled
               FROM PanelistProfilingData d JOIN CampaignQuestionnaire q ON q.QuestionId = d.QuestionId
               WHERE q.CampaignId = CampaignId AND q.IsActive = 1 GROUP BY d.PanelistId) f ON f.PanelistId = p.ID
    WHERE c.ID = CampaignId
    GROUP BY c.ID, c.CampaignName;
END $$

-- Pop-up profiler: the campaign's panelists (joined within the range) who were shown the profiler
-- (a panelist campaign), who opened it on a mobile browser, and who filled it.
DROP PROCEDURE IF EXISTS CampaignDashboardPEPopupProfilerGet $$
CREATE PROCEDURE CampaignDashboardPEPopupProfilerGet(IN CampaignId INT, IN StartDate DATETIME, IN EndDate DATETIME)
BEGIN
    DECLARE total INT DEFAULT 0;
    SELECT COUNT(*) INTO total FROM CampaignQuestionnaire q WHERE q.CampaignId = CampaignId AND q.IsActive = 1;
    SELECT c.ID AS CampaignId, c.CampaignName, COUNT(pc.ID) AS Shown,
        COUNT(DISTINCT b.PanelistCampaignId) AS MobileBrowserClicks,
        IFNULL(SUM(CASE WHEN total > 0 AND f.Filled >= total THEN 1 ELSE 0 END), 0) AS Completed,
        total AS TotalFeatures
    FROM Campaign c
    LEFT JOIN PanelistCampaign pc ON pc.CampaignId = c.ID
        AND EXISTS (SELECT 1 FROM Panelist p WHERE p.ID = pc.PanelistId
            AND (StartDate IS NULL OR IFNULL(p.DateOfJoining, p.CreatedDate) >= StartDate) AND (EndDate IS NULL OR IFNULL(p.DateOfJoining, p.CreatedDate) < EndDate + INTERVAL 1 DAY))
    LEFT JOIN (SELECT DISTINCT bi.PanelistCampaignId FROM ProfilerBrowserInfo bi) b ON b.PanelistCampaignId = pc.ID
    LEFT JOIN (SELECT d.PanelistId, COUNT(DISTINCT d.QuestionId) AS Filled
               FROM PanelistProfilingData d JOIN CampaignQuestionnaire q ON q.QuestionId = d.QuestionId
               WHERE q.CampaignId = CampaignId AND q.IsActive = 1 GROUP BY d.PanelistId) f ON f.PanelistId = pc.PanelistId
    WHERE c.ID = CampaignId
    GROUP BY c.ID, c.CampaignName;
END $$

-- Home page: the campaigns of the listed types (comma-separated ids) in a status, with their clicks,
-- sign-ups and leads since @StartDate.
DROP PROCEDURE IF EXISTS PBHomeDetailsGet $$
CREATE PROCEDURE PBHomeDetailsGet(IN CampaignTypeId VARCHAR(500), IN StatusId INT, IN StartDate DATETIME)
BEGIN
    SELECT c.ID AS CampaignId, c.CampaignName, IFNULL(ct.CampaignType, '') AS CampaignType,
        IFNULL(m.MarketName, '') AS MarketName, c.LeadsRequired, c.Cpa,
        (SELECT COUNT(*) FROM CampaignClickHistory h WHERE h.CampaignId = c.ID
            AND (StartDate IS NULL OR h.CreatedDate >= StartDate)) AS NoOfClicks,
        (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID
            AND (StartDate IS NULL OR pc.CreatedDate >= StartDate)) AS SOI,
        (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID AND pc.IsDOI = 1
            AND (StartDate IS NULL OR pc.CreatedDate >= StartDate)) AS DOI
    FROM Campaign c
    LEFT JOIN CampaignType ct ON ct.ID = c.CampaignTypeId
    LEFT JOIN Market m ON m.ID = c.MarketId
    WHERE c.IsActive = 1
      AND (IFNULL(CampaignTypeId, '') = '' OR FIND_IN_SET(c.CampaignTypeId, REPLACE(CampaignTypeId, ' ', '')) > 0)
      AND (IFNULL(StatusId, 0) = 0 OR c.StatusId = StatusId)
    ORDER BY c.ID DESC;
END $$

-- Budget: leads required x CPA; used: leads (double opt-in) x CPA.
DROP PROCEDURE IF EXISTS getCampaignBudgetUtilisation $$
CREATE PROCEDURE getCampaignBudgetUtilisation(IN campaignid INT)
BEGIN
    SELECT c.ID AS CampaignId, c.LeadsRequired, c.Cpa, l.Leads,
        CAST(c.LeadsRequired * c.Cpa AS DECIMAL(18,4)) AS TotalBudget,
        CAST(l.Leads * c.Cpa AS DECIMAL(18,4)) AS BudgetUtilisationInMoney,
        CAST(CASE WHEN c.LeadsRequired > 0 THEN l.Leads * 100 / c.LeadsRequired ELSE 0 END AS DECIMAL(18,4)) AS BudgetUtilisationInPercent
    FROM Campaign c
    JOIN (SELECT COUNT(pc.ID) AS Leads FROM PanelistCampaign pc WHERE pc.CampaignId = campaignid AND pc.IsDOI = 1) l
    WHERE c.ID = campaignid;
END $$

-- By UTM campaign name, medium and source, or by id.
DROP PROCEDURE IF EXISTS GetCampaignDetails $$
CREATE PROCEDURE GetCampaignDetails(IN CampaignName VARCHAR(200), IN UtmMedium VARCHAR(200),
    IN UtmSource VARCHAR(200), IN CampaignId INT)
BEGIN
    SELECT c.ID, c.CampaignName, c.MarketId, c.CampaignTypeId, c.StatusId, IFNULL(cs.Status, '') AS Status,
        IFNULL(c.CampaignUrl, '') AS CampaignUrl, IFNULL(c.SurveyLinkUrl, '') AS SurveyLinkUrl,
        c.PreScreener, IFNULL(c.PreScreenerUrl, '') AS PreScreenerUrl, c.QualityFollowUp, c.Points,
        IFNULL(c.PixelCode, '') AS PixelCode, IFNULL(c.UtmSource, '') AS UtmSource,
        IFNULL(c.UtmMedium, '') AS UtmMedium,
        IFNULL((SELECT ml.LanguageId FROM MarketLanguage ml WHERE ml.MarketId = c.MarketId
                ORDER BY ml.IsDefault DESC, ml.ID LIMIT 1), 0) AS LanguageId
    FROM Campaign c LEFT JOIN CampaignStatus cs ON cs.ID = c.StatusId
    WHERE c.IsActive = 1
      AND ((IFNULL(CampaignId, 0) <> 0 AND c.ID = CampaignId)
        OR (IFNULL(CampaignId, 0) = 0 AND c.CampaignName = CampaignName
            AND IFNULL(c.UtmMedium, '') = IFNULL(UtmMedium, '') AND IFNULL(c.UtmSource, '') = IFNULL(UtmSource, '')));
END $$

-- How far a panelist has got in each campaign's questionnaire: its active questions (TotalFeatures) and
-- those the panelist has answered (FeaturesFilled), one row a campaign, as tmpCampaignProgress.
DROP PROCEDURE IF EXISTS CampaignProgressForPanelist $$
CREATE PROCEDURE CampaignProgressForPanelist(IN PanelistID INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpCampaignProgress;
    CREATE TEMPORARY TABLE tmpCampaignProgress AS
    SELECT q.CampaignId, COUNT(*) AS TotalFeatures,
        SUM(EXISTS (SELECT 1 FROM PanelistProfilingData d WHERE d.PanelistId = PanelistID AND d.QuestionId = q.QuestionId)) AS FeaturesFilled
    FROM CampaignQuestionnaire q WHERE q.IsActive = 1 GROUP BY q.CampaignId;
END $$

-- The live PE campaigns of the panelist's market whose questionnaire the panelist has not finished, with
-- the progress.
DROP PROCEDURE IF EXISTS PECampaignIDNameGetForPanelist $$
CREATE PROCEDURE PECampaignIDNameGetForPanelist(IN PanelistID INT)
BEGIN
    CALL CampaignProgressForPanelist(PanelistID);
    SELECT c.ID, c.ID AS CampaignId, c.CampaignName, IFNULL(pc.ID, 0) AS PanelistCampaignId,
        IFNULL(c.CampaignUrl, '') AS CampaignURL, t.TotalFeatures, t.FeaturesFilled,
        CASE WHEN t.TotalFeatures = 0 THEN 0 ELSE t.FeaturesFilled * 100 DIV t.TotalFeatures END AS PercentageOfComplete
    FROM Panelist p
    JOIN Campaign c ON c.MarketId = p.MarketId AND c.IsActive = 1 AND c.StatusId = 2
    JOIN CampaignType ct ON ct.ID = c.CampaignTypeId AND ct.Module = 'PE'
    JOIN tmpCampaignProgress t ON t.CampaignId = c.ID
    LEFT JOIN PanelistCampaign pc ON pc.ID = (SELECT MAX(x.ID) FROM PanelistCampaign x WHERE x.PanelistId = p.ID AND x.CampaignId = c.ID)
    WHERE p.ID = PanelistID AND t.FeaturesFilled < t.TotalFeatures
    ORDER BY c.ID;
END $$

-- How many campaigns the list above holds.
DROP PROCEDURE IF EXISTS PECampaignCountGetForPanelist $$
CREATE PROCEDURE PECampaignCountGetForPanelist(IN PanelistID INT)
BEGIN
    CALL CampaignProgressForPanelist(PanelistID);
    SELECT COUNT(*) AS CampaignCount
    FROM Panelist p
    JOIN Campaign c ON c.MarketId = p.MarketId AND c.IsActive = 1 AND c.StatusId = 2
    JOIN CampaignType ct ON ct.ID = c.CampaignTypeId AND ct.Module = 'PE'
    JOIN tmpCampaignProgress t ON t.CampaignId = c.ID
    WHERE p.ID = PanelistID AND t.FeaturesFilled < t.TotalFeatures;
END $$

-- The campaigns the panelist joined, with progress; @LanguageId: the panelist's language.
DROP PROCEDURE IF EXISTS GetCampaignListByPanelist $$
CREATE PROCEDURE GetCampaignListByPanelist(IN PanelistID INT, OUT LanguageId INT)
BEGIN
    SELECT IFNULL(MAX(p.LanguageId), 0) INTO LanguageId FROM Panelist p WHERE p.ID = PanelistID;
    CALL CampaignProgressForPanelist(PanelistID);
    SELECT c.ID, c.ID AS CampaignId, c.CampaignName, pc.ID AS PanelistCampaignId,
        IFNULL(c.CampaignUrl, '') AS CampaignURL, IFNULL(t.TotalFeatures, 0) AS TotalFeatures,
        IFNULL(t.FeaturesFilled, 0) AS FeaturesFilled,
        CASE WHEN IFNULL(t.TotalFeatures, 0) = 0 THEN 0 ELSE t.FeaturesFilled * 100 DIV t.TotalFeatures END AS PercentageOfComplete
    FROM PanelistCampaign pc
    JOIN Campaign c ON c.ID = pc.CampaignId AND c.IsActive = 1
    LEFT JOIN tmpCampaignProgress t ON t.CampaignId = c.ID
    WHERE pc.PanelistId = PanelistID AND pc.IsActive = 1
    ORDER BY pc.ID;
END $$

-- The panelist's overall profile progress over the questions of the live PE campaigns of the market.
DROP PROCEDURE IF EXISTS GetPanelistDashboardProgressBarData $$
CREATE PROCEDURE GetPanelistDashboardProgressBarData(IN PanelistID INT)
BEGIN
    SELECT p.ID, COUNT(DISTINCT q.QuestionId) AS TotalFeatures, COUNT(DISTINCT d.QuestionId) AS FeaturesFilled,
        CASE WHEN COUNT(DISTINCT q.QuestionId) = 0 THEN 0
             ELSE COUNT(DISTINCT d.QuestionId) * 100 DIV COUNT(DISTINCT q.QuestionId) END AS PercentageOfComplete
    FROM Panelist p
    LEFT JOIN Campaign c ON c.MarketId = p.MarketId AND c.IsActive = 1 AND c.StatusId = 2
        AND c.CampaignTypeId IN (SELECT ct.ID FROM CampaignType ct WHERE ct.Module = 'PE')
    LEFT JOIN CampaignQuestionnaire q ON q.CampaignId = c.ID AND q.IsActive = 1
    LEFT JOIN PanelistProfilingData d ON d.PanelistId = p.ID AND d.QuestionId = q.QuestionId
    WHERE p.ID = PanelistID
    GROUP BY p.ID;
END $$

DROP PROCEDURE IF EXISTS PECampaignGetForPanelistCampaignId $$
CREATE PROCEDURE PECampaignGetForPanelistCampaignId(IN PanelistCampaignId INT)
BEGIN
    SELECT c.ID, c.CampaignName, pc.PanelistId
    FROM PanelistCampaign pc JOIN Campaign c ON c.ID = pc.CampaignId
    WHERE pc.ID = PanelistCampaignId;
END $$

-- Landing page, mode 0 (filter, recorded as ModeType 0) and mode 2 (new user, ModeType 1): a click on
-- the campaign link; its id is the history id that registration later ties to the panelist.
DROP PROCEDURE IF EXISTS SurveyPageLoadClick $$
CREATE PROCEDURE SurveyPageLoadClick(IN ModeType INT, IN CampaignId INT, IN IPAddress VARCHAR(50),
    IN BrowserInfo VARCHAR(1000), IN Referrer VARCHAR(1000), IN UtmSource VARCHAR(200), IN UtmMedium VARCHAR(200),
    OUT HistoryId INT)
BEGIN
    INSERT INTO CampaignClickHistory (CampaignId, ModeType, IPAddress, BrowserInfo, Referrer, UtmSource, UtmMedium, CreatedDate)
    VALUES (IFNULL(CampaignId, 0), ModeType, IPAddress, BrowserInfo, Referrer, UtmSource, UtmMedium, NOW());
    SET HistoryId = LAST_INSERT_ID();
END $$

DROP PROCEDURE IF EXISTS SurveyPageLoadMode0 $$
CREATE PROCEDURE SurveyPageLoadMode0(IN CampaignId INT, IN IPAddress VARCHAR(50), IN BrowserInfo VARCHAR(1000),
    IN Referrer VARCHAR(1000), IN UtmSource VARCHAR(200), IN UtmMedium VARCHAR(200), OUT HistoryId INT)
BEGIN
    CALL SurveyPageLoadClick(0, CampaignId, IPAddress, BrowserInfo, Referrer, UtmSource, UtmMedium, HistoryId);
END $$

DROP PROCEDURE IF EXISTS SurveyPageLoadMode2 $$
CREATE PROCEDURE SurveyPageLoadMode2(IN CampaignId INT, IN IPAddress VARCHAR(50), IN BrowserInfo VARCHAR(1000),
    IN Referrer VARCHAR(1000), IN UtmSource VARCHAR(200), IN UtmMedium VARCHAR(200), OUT HistoryId INT)
BEGIN
    CALL SurveyPageLoadClick(1, CampaignId, IPAddress, BrowserInfo, Referrer, UtmSource, UtmMedium, HistoryId);
END $$

-- Mode 1 (outbound: the link of a send-out mail) and mode 3 (other links to a panelist campaign):
-- the panelist campaign's panelist, campaign, language and the market's mobile id; the visit is
-- recorded, and an outbound click marks the panelist's latest send-out as clicked.
DROP PROCEDURE IF EXISTS SurveyPageLoadPanelistCampaign $$
CREATE PROCEDURE SurveyPageLoadPanelistCampaign(IN Mode INT, IN PanelistCampaignId INT, IN IPAddress VARCHAR(50),
    IN BrowserInfo VARCHAR(1000), OUT PanelistId INT, OUT CampaignId INT, OUT LanguageId INT, OUT IdForMobile INT)
BEGIN
    SELECT IFNULL(MAX(pc.PanelistId), 0), IFNULL(MAX(pc.CampaignId), 0), IFNULL(MAX(p.LanguageId), 0),
        IFNULL(MAX(m.IdForMobile), 0)
    INTO PanelistId, CampaignId, LanguageId, IdForMobile
    FROM PanelistCampaign pc
    LEFT JOIN Panelist p ON p.ID = pc.PanelistId
    LEFT JOIN Market m ON m.ID = p.MarketId
    WHERE pc.ID = PanelistCampaignId;
    IF PanelistId <> 0 THEN
        INSERT INTO CampaignClickHistory (CampaignId, PanelistCampaignId, PanelistId, ModeType, IPAddress, BrowserInfo, CreatedDate)
        VALUES (CampaignId, PanelistCampaignId, PanelistId, Mode, IPAddress, BrowserInfo, NOW());
        IF Mode = 4 THEN
            UPDATE SendOutPECampaignPanelist s SET s.IsClicked = 1, s.ClickedDate = IFNULL(s.ClickedDate, NOW())
            WHERE s.ID = (SELECT MAX(x.ID) FROM SendOutPECampaignPanelist x WHERE x.PanelistCampaignID = PanelistCampaignId);
        END IF;
    END IF;
END $$

DROP PROCEDURE IF EXISTS SurveyPageLoadMode1 $$
CREATE PROCEDURE SurveyPageLoadMode1(IN PanelistCampaignId INT, IN IPAddress VARCHAR(50), IN BrowserInfo VARCHAR(1000),
    OUT PanelistId INT, OUT CampaignId INT, OUT LanguageId INT, OUT IdForMobile INT)
BEGIN
    CALL SurveyPageLoadPanelistCampaign(4, PanelistCampaignId, IPAddress, BrowserInfo, PanelistId, CampaignId, LanguageId, IdForMobile);
END $$

DROP PROCEDURE IF EXISTS SurveyPageLoadMode3 $$
CREATE PROCEDURE SurveyPageLoadMode3(IN PanelistCampaignId INT, IN IPAddress VARCHAR(50), IN BrowserInfo VARCHAR(1000),
    OUT PanelistId INT, OUT CampaignId INT, OUT LanguageId INT, OUT IdForMobile INT)
BEGIN
    CALL SurveyPageLoadPanelistCampaign(3, PanelistCampaignId, IPAddress, BrowserInfo, PanelistId, CampaignId, LanguageId, IdForMobile);
END $$

-- The live pop-up profiler campaigns of a market that are switched on and within their dates.
DROP PROCEDURE IF EXISTS ActivePopupProfilerGet $$
CREATE PROCEDURE ActivePopupProfilerGet(IN MarketId INT)
BEGIN
    SELECT c.ID, c.CampaignName, IFNULL(c.CampaignUrl, '') AS CampaignUrl, c.MarketId, c.Points,
        c.CampaignStartDate, c.CampaignEndDate
    FROM Campaign c
    WHERE c.MarketId = MarketId AND c.CampaignTypeId = 6 AND c.IsActive = 1 AND c.StatusId = 2
      AND c.IsPopProfilerEnable = 1
      AND (c.CampaignStartDate IS NULL OR c.CampaignStartDate <= NOW())
      AND (c.CampaignEndDate IS NULL OR c.CampaignEndDate >= NOW())
    ORDER BY c.ID;
END $$

DROP PROCEDURE IF EXISTS ProfilerClickMobileBrowserInfo $$
CREATE PROCEDURE ProfilerClickMobileBrowserInfo(IN PanelistCampaignId INT, IN BrowserNameVersion VARCHAR(500),
    IN BrowserExtraInfo TEXT)
BEGIN
    INSERT INTO ProfilerBrowserInfo (PanelistCampaignId, BrowserNameVersion, BrowserExtraInfo, CreatedDate)
    VALUES (PanelistCampaignId, BrowserNameVersion, BrowserExtraInfo, NOW());
END $$

-- Scheduled job: closes the live pop-up profiler campaigns whose end date has passed or whose
-- required leads have been reached.
DROP PROCEDURE IF EXISTS ProfilerAutomation $$
CREATE PROCEDURE ProfilerAutomation()
BEGIN
    UPDATE Campaign c SET c.StatusId = 4, c.IsPopProfilerEnable = 0, c.ModifiedDate = NOW()
    WHERE c.CampaignTypeId = 6 AND c.StatusId = 2
      AND ((c.CampaignEndDate IS NOT NULL AND c.CampaignEndDate < NOW())
        OR (c.LeadsRequired > 0 AND (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID AND pc.IsDOI = 1) >= c.LeadsRequired));
END $$

DELIMITER ;
