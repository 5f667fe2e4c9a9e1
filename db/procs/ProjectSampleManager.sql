-- Procedures of ProjectSampleManager: samples, drawing panelists into a sample (PanelistSurvey rows
-- with unique ids and survey links), routing, reminders, e-mail opens and push notifications.
DELIMITER $$

-- Derived Get (also ProjectManager's child list, called with ProjectId): filters on each parameter given.
DROP PROCEDURE IF EXISTS ProjectSampleGet $$
CREATE PROCEDURE ProjectSampleGet(IN ID INT, IN ProjectId INT, IN MarketId INT, IN IsActive TINYINT(1),
    IN IsExternalSample TINYINT(1), IN SampleStatus SMALLINT)
BEGIN
    SELECT s.ID, s.ProjectId, s.SampleName, IFNULL(s.Description, '') AS Description, s.SampleSize, s.NumberNeeded,
           s.MarketId, IFNULL(s.CreatedByName, '') AS CreatedByName, s.SampleStatus, s.StatusID, st.StatusName,
           IFNULL(p.ProjectName, '') AS ProjectName, IF(s.IsExternalSample = 1, 'Yes', 'No') AS IsExternal,
           s.IsExternalSample, s.IsExclusive, s.IsIdsProvidedByClient, s.IsLinkTypeDynamic, s.IsOldSampleInclude,
           s.IncludedSamples, s.PreScreenerId, s.IsQuotaNested, s.CompletesPointsSample,
           (SELECT COUNT(*) FROM ProjectDynamicLink l WHERE l.ProjectId = s.ProjectId AND l.IsUsed = 0) AS CountOfIdsNotIsUsed,
           s.IsActive, s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM ProjectSample s
    LEFT JOIN Project p ON p.ID = s.ProjectId
    LEFT JOIN ProjectStatus st ON st.ID = s.StatusID
    WHERE (ID IS NULL OR s.ID = ID)
      AND (ProjectId IS NULL OR s.ProjectId = ProjectId)
      AND (MarketId IS NULL OR s.MarketId = MarketId)
      AND (IsActive IS NULL OR s.IsActive = IsActive)
      AND (IsExternalSample IS NULL OR s.IsExternalSample = IsExternalSample)
      AND (SampleStatus IS NULL OR s.SampleStatus = SampleStatus)
    ORDER BY s.ID;
END $$

-- Derived Save (ProjectSampleManager.ProjectSampleSave, and each sample of ProjectManager.ProjectsAdd).
-- Fields a caller leaves out (NULL) keep their stored value on an update.
DROP PROCEDURE IF EXISTS ProjectSampleSave $$
CREATE PROCEDURE ProjectSampleSave(IN ID INT, IN ProjectId INT, IN SampleName VARCHAR(250), IN Description TEXT,
    IN SampleSize INT, IN NumberNeeded INT, IN MarketId INT, IN CreatedByName VARCHAR(250), IN SampleStatus SMALLINT,
    IN StatusID INT, IN IsExternalSample TINYINT(1), IN IsExclusive TINYINT(1), IN IsIdsProvidedByClient TINYINT(1),
    IN IsLinkTypeDynamic TINYINT(1), IN IsOldSampleInclude TINYINT(1), IN IncludedSamples VARCHAR(1000),
    IN PreScreenerId INT, IN IsQuotaNested TINYINT(1), IN CompletesPointsSample INT, IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO ProjectSample (ProjectId, SampleName, Description, SampleSize, NumberNeeded, MarketId, CreatedByName,
            SampleStatus, StatusID, IsExternalSample, IsExclusive, IsIdsProvidedByClient, IsLinkTypeDynamic,
            IsOldSampleInclude, IncludedSamples, PreScreenerId, IsQuotaNested, CompletesPointsSample, IsActive,
            CreatedBy, CreatedDate)
        VALUES (IFNULL(ProjectId, 0), SampleName, Description, IFNULL(SampleSize, 0), IFNULL(NumberNeeded, 0),
            IFNULL(MarketId, 0), CreatedByName, IFNULL(SampleStatus, 0), IFNULL(StatusID, 0), IFNULL(IsExternalSample, 0),
            IFNULL(IsExclusive, 0), IFNULL(IsIdsProvidedByClient, 0), IFNULL(IsLinkTypeDynamic, 0),
            IFNULL(IsOldSampleInclude, 0), IncludedSamples, PreScreenerId, IsQuotaNested, CompletesPointsSample,
            IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE ProjectSample s
        SET s.ProjectId = IFNULL(ProjectId, s.ProjectId), s.SampleName = IFNULL(SampleName, s.SampleName),
            s.Description = IFNULL(Description, s.Description), s.SampleSize = IFNULL(SampleSize, s.SampleSize),
            s.NumberNeeded = IFNULL(NumberNeeded, s.NumberNeeded), s.MarketId = IFNULL(MarketId, s.MarketId),
            s.CreatedByName = IFNULL(CreatedByName, s.CreatedByName), s.SampleStatus = IFNULL(SampleStatus, s.SampleStatus),
            s.StatusID = IFNULL(StatusID, s.StatusID), s.IsExternalSample = IFNULL(IsExternalSample, s.IsExternalSample),
            s.IsExclusive = IFNULL(IsExclusive, s.IsExclusive), s.IsIdsProvidedByClient = IFNULL(IsIdsProvidedByClient, s.IsIdsProvidedByClient),
            s.IsLinkTypeDynamic = IFNULL(IsLinkTypeDynamic, s.IsLinkTypeDynamic),
            s.IsOldSampleInclude = IFNULL(IsOldSampleInclude, s.IsOldSampleInclude),
            s.IncludedSamples = IFNULL(IncludedSamples, s.IncludedSamples), s.PreScreenerId = IFNULL(PreScreenerId, s.PreScreenerId),
            s.IsQuotaNested = IFNULL(IsQuotaNested, s.IsQuotaNested),
            s.CompletesPointsSample = IFNULL(CompletesPointsSample, s.CompletesPointsSample),
            s.IsActive = IFNULL(IsActive, s.IsActive), s.ModifiedBy = IFNULL(ModifiedBy, 0), s.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE s.ID = ID;
    END IF;
    CALL ProjectSampleGet(savedId, NULL, NULL, NULL, NULL, NULL);
END $$


DROP PROCEDURE IF EXISTS SurveyStatusIDNameGet $$
CREATE PROCEDURE SurveyStatusIDNameGet()
BEGIN
    SELECT st.ID, st.StatusName FROM SurveyStatus st ORDER BY st.ID;
END $$

-- The samples of a project but the custom ones (whose panelists were given, not drawn).
DROP PROCEDURE IF EXISTS ProjectSampleGetAll_WithoutCustomSample $$
CREATE PROCEDURE ProjectSampleGetAll_WithoutCustomSample(IN ProjectId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT s.ID, s.ProjectId, s.SampleName, IFNULL(s.Description, '') AS Description, s.SampleSize, s.NumberNeeded, s.MarketId,
           s.SampleStatus, s.StatusID, s.IsExternalSample, s.IsExclusive, s.PreScreenerId, s.CompletesPointsSample, s.IsActive,
           IFNULL(p.ProjectName, '') AS ProjectName
    FROM ProjectSample s LEFT JOIN Project p ON p.ID = s.ProjectId
    WHERE s.IsCustomSample = 0 AND (IFNULL(ProjectId, 0) = 0 OR s.ProjectId = ProjectId) AND (IsActive IS NULL OR s.IsActive = IsActive)
    ORDER BY s.ID;
END $$

-- Deletes a sample with its panelists' survey entries.
DROP PROCEDURE IF EXISTS ProjectSampleDelete $$
CREATE PROCEDURE ProjectSampleDelete(IN ID INT)
BEGIN
    DELETE x FROM PanelistSurvey x WHERE x.SampleID = ID;
    DELETE s FROM ProjectSample s WHERE s.ID = ID;
END $$

-- The samples of a comma-separated id list: their project and sample names (by project), then how
-- many distinct panelists they hold.
DROP PROCEDURE IF EXISTS ProjectSampleByIdsGet $$
CREATE PROCEDURE ProjectSampleByIdsGet(IN SampleIds TEXT)
BEGIN
    DECLARE ids TEXT DEFAULT REPLACE(IFNULL(SampleIds, ''), ' ', '');
    SELECT p.ProjectName, s.SampleName, s.ID AS SampleID, s.ProjectId
    FROM ProjectSample s JOIN Project p ON p.ID = s.ProjectId
    WHERE FIND_IN_SET(s.ID, ids) > 0
    ORDER BY p.ProjectName, p.ID, s.ID;
    SELECT COUNT(DISTINCT x.PanelistID) AS `Count` FROM PanelistSurvey x WHERE FIND_IN_SET(x.SampleID, ids) > 0 AND x.IsTest = 0;
END $$

DROP PROCEDURE IF EXISTS GetProjectIDbySampleID $$
CREATE PROCEDURE GetProjectIDbySampleID(IN SampleID INT)
BEGIN
    SELECT s.ProjectId FROM ProjectSample s WHERE s.ID = SampleID;
END $$

-- The project's market (id).
DROP PROCEDURE IF EXISTS GetMarketFromProject $$
CREATE PROCEDURE GetMarketFromProject(IN ProjectID INT)
BEGIN
    SELECT p.MarketId FROM Project p WHERE p.ID = ProjectID;
END $$

-- The points a complete of the sample earns.
DROP PROCEDURE IF EXISTS GetSamplePointsfromID $$
CREATE PROCEDURE GetSamplePointsfromID(IN SampleID INT, IN ProjectID INT)
BEGIN
    SELECT IFNULL(s.CompletesPointsSample, 0) AS Points FROM ProjectSample s
    WHERE s.ID = SampleID AND (IFNULL(ProjectID, 0) = 0 OR s.ProjectId = ProjectID);
END $$

-- How many panelists have been drawn into the sample.
DROP PROCEDURE IF EXISTS Sampledrawn $$
CREATE PROCEDURE Sampledrawn(IN Sampleid INT)
BEGIN
    SELECT COUNT(*) AS Drawn FROM PanelistSurvey x WHERE x.SampleID = Sampleid AND x.IsTest = 0;
END $$

-- 1 when a project with this id exists, else 0 (always one row).
DROP PROCEDURE IF EXISTS usp_projectexist $$
CREATE PROCEDURE usp_projectexist(IN pid INT)
BEGIN
    SELECT IF(EXISTS(SELECT 1 FROM Project p WHERE p.ID = pid), 1, 0) AS ProjectExists;
END $$

-- The e-mail schedules of the sample's mails.
DROP PROCEDURE IF EXISTS IsSampleEmailSchedule $$
CREATE PROCEDURE IsSampleEmailSchedule(IN SampleID INT)
BEGIN
    SELECT es.ID, es.EmailRowId, es.ProjectID, es.IsEmailScheduled, es.BatchStartTime
    FROM EmailSchedule es JOIN Emails e ON e.ID = es.EmailRowId
    WHERE e.SampleId = SampleID ORDER BY es.ID;
END $$

DROP PROCEDURE IF EXISTS UpdatePreScreenerInProjectSample $$
CREATE PROCEDURE UpdatePreScreenerInProjectSample(IN PreScreenerId INT, IN ProjectId INT, IN SampleId INT, IN ModifiedBy INT, OUT ReturnId INT)
BEGIN
    UPDATE ProjectSample s SET s.PreScreenerId = PreScreenerId, s.ModifiedBy = IFNULL(ModifiedBy, 0), s.ModifiedDate = NOW()
    WHERE s.ID = SampleId AND s.ProjectId = ProjectId;
    SET ReturnId = IF(ROW_COUNT() > 0, SampleId, 0);
END $$

-- Every sample of the project; Result is how many samples were updated.
DROP PROCEDURE IF EXISTS UpdatePreScreenerInMultipalProjectSample $$
CREATE PROCEDURE UpdatePreScreenerInMultipalProjectSample(IN PreScreenerId INT, IN ProjectId INT, IN ModifiedBy INT, OUT Result INT)
BEGIN
    UPDATE ProjectSample s SET s.PreScreenerId = PreScreenerId, s.ModifiedBy = IFNULL(ModifiedBy, 0), s.ModifiedDate = NOW()
    WHERE s.ProjectId = ProjectId;
    SET Result = ROW_COUNT();
END $$

-- Draws panelists into a sample (not called by the code itself): rows of the table type
-- (PanelistID, ProjectID, SampleID, UniqueID, SurveyUrl, PanelStationUrl) become PanelistSurvey
-- rows with status 1 (invited). A panelist already in the sample is skipped, and so, for an exclusive
-- sample, is one whose survey in another sample is still open; SampleSize (when above 0) caps the
-- sample. The client's ids and links handed out are marked used.
DROP PROCEDURE IF EXISTS PanelistSurveyDraw $$
CREATE PROCEDURE PanelistSurveyDraw(IN DrawRows LONGTEXT, IN ProjectId INT, IN SampleId INT, IN IsExclusive TINYINT(1), IN SampleSize INT, IN Mode VARCHAR(50))
BEGIN
    DECLARE room INT DEFAULT 2147483647;
    IF IFNULL(SampleSize, 0) > 0 THEN
        SELECT GREATEST(SampleSize - COUNT(*), 0) INTO room FROM PanelistSurvey x WHERE x.SampleID = SampleId AND x.IsTest = 0;
    END IF;
    DROP TEMPORARY TABLE IF EXISTS tmpDraw;
    CREATE TEMPORARY TABLE tmpDraw AS
        SELECT t.n, t.PanelistID, IF(IFNULL(ProjectId, 0) = 0, t.ProjectID, ProjectId) AS ProjectID,
               IF(IFNULL(SampleId, 0) = 0, t.SampleID, SampleId) AS SampleID, t.UniqueID, t.SurveyUrl, t.PanelStationUrl
        FROM JSON_TABLE(IFNULL(DrawRows, '[]'), '$[*]' COLUMNS(n FOR ORDINALITY, PanelistID INT PATH '$[0]', ProjectID INT PATH '$[1]',
            SampleID INT PATH '$[2]', UniqueID VARCHAR(100) PATH '$[3]', SurveyUrl TEXT PATH '$[4]', PanelStationUrl TEXT PATH '$[5]')) AS t;
    INSERT IGNORE INTO PanelistSurvey (PanelistID, ProjectID, SampleID, UniqueID, SurveyUrl, PanelStationUrl, PanelistSurveyStatus, Mode, CreatedDate)
    SELECT d.PanelistID, d.ProjectID, d.SampleID, d.UniqueID, d.SurveyUrl, d.PanelStationUrl, 1, Mode, NOW()
    FROM tmpDraw d
    WHERE IFNULL(d.UniqueID, '') <> ''
      AND d.n = (SELECT MIN(d2.n) FROM tmpDraw d2 WHERE d2.PanelistID = d.PanelistID)
      AND NOT EXISTS(SELECT 1 FROM PanelistSurvey x WHERE x.SampleID = d.SampleID AND x.PanelistID = d.PanelistID AND d.PanelistID <> 0)
      AND (IFNULL(IsExclusive, 0) = 0 OR NOT EXISTS(SELECT 1 FROM PanelistSurvey x WHERE x.PanelistID = d.PanelistID
            AND x.SampleID <> d.SampleID AND x.PanelistSurveyStatus < 3 AND x.IsTest = 0))
    ORDER BY d.n
    LIMIT room;
    UPDATE ProjectDynamicLink l
    JOIN tmpDraw d ON d.ProjectID = l.ProjectId AND (d.UniqueID = l.IDsLinkByClient OR d.SurveyUrl = l.DynamicLink
        OR d.SurveyUrl = CONCAT(l.DynamicLink, '/ID=', d.UniqueID) OR d.SurveyUrl = REPLACE(l.DynamicLink, '<#uniqueid#>', d.UniqueID))
    JOIN PanelistSurvey x ON x.UniqueID = d.UniqueID
    SET l.IsUsed = 1, l.UsedByUniqueID = d.UniqueID
    WHERE l.IsUsed = 0;
END $$

-- Draws a sample: the panelists with their unique ids and links (PanelistSurveyDraw), and records the
-- sample's exclusivity and the earlier samples it includes.
DROP PROCEDURE IF EXISTS PanelistSurveyPanelistSave $$
CREATE PROCEDURE PanelistSurveyPanelistSave(IN PanelistSurveyType LONGTEXT, IN ProjectId INT, IN SampleId INT, IN IncludeSampleIds TEXT,
    IN IsIncludSample TINYINT(1), IN IsExclusive TINYINT(1), IN SampleSize INT)
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN DROP TEMPORARY TABLE IF EXISTS tmpDraw; RESIGNAL; END;
    CALL PanelistSurveyDraw(PanelistSurveyType, ProjectId, SampleId, IsExclusive, SampleSize, NULL);
    DROP TEMPORARY TABLE tmpDraw;
    UPDATE ProjectSample s
    SET s.IsExclusive = IFNULL(IsExclusive, s.IsExclusive),
        s.IncludedSamples = IF(IFNULL(IsIncludSample, 0) = 1, IncludeSampleIds, s.IncludedSamples),
        s.IsOldSampleInclude = IF(IFNULL(IsIncludSample, 0) = 1, 1, s.IsOldSampleInclude)
    WHERE s.ID = SampleId;
END $$

-- A custom sample: the panelists given (with their links) are drawn in the same way; returns the rows
-- now in the sample for those panelists, to be mailed.
DROP PROCEDURE IF EXISTS PanelistSurveyCustomSamplePanelistSave $$
CREATE PROCEDURE PanelistSurveyCustomSamplePanelistSave(IN PanelistSurveyType LONGTEXT, IN ProjectId INT, IN SampleId INT,
    IN IncludeSampleIds TEXT, IN IsIncludSample TINYINT(1), IN IsExclusive TINYINT(1), IN SampleSize INT, IN IsApiIntegrationPanelists TINYINT(1))
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN DROP TEMPORARY TABLE IF EXISTS tmpDraw; RESIGNAL; END;
    CALL PanelistSurveyDraw(PanelistSurveyType, ProjectId, SampleId, IsExclusive, SampleSize, IF(IFNULL(IsApiIntegrationPanelists, 0) = 1, 'API', NULL));
    UPDATE ProjectSample s
    SET s.IsCustomSample = 1, s.IsExclusive = IFNULL(IsExclusive, s.IsExclusive),
        s.IncludedSamples = IF(IFNULL(IsIncludSample, 0) = 1, IncludeSampleIds, s.IncludedSamples),
        s.IsOldSampleInclude = IF(IFNULL(IsIncludSample, 0) = 1, 1, s.IsOldSampleInclude)
    WHERE s.ID = SampleId;
    SELECT x.ID, x.PanelistID, x.ProjectID, x.SampleID, x.UniqueID, x.SurveyUrl, x.PanelStationUrl
    FROM PanelistSurvey x JOIN tmpDraw d ON d.PanelistID = x.PanelistID AND d.SampleID = x.SampleID
    WHERE d.n = (SELECT MIN(d2.n) FROM tmpDraw d2 WHERE d2.PanelistID = d.PanelistID)
    ORDER BY x.ID;
    DROP TEMPORARY TABLE tmpDraw;
END $$

-- Records the earlier samples (comma-separated ids) a sample includes. Two callers share it:
-- ProjectSampleManager (SampleIds, ProjectID, SampleId), which gets back those samples' panelists, who
-- are not mailed again, and SelectionCriteriaQuotaDistributionManager (ID = the sample, SampleIDs).
DROP PROCEDURE IF EXISTS IncludeSampleSave $$
CREATE PROCEDURE IncludeSampleSave(IN ID INT, IN SampleIds TEXT, IN ProjectID INT, IN SampleId INT)
BEGIN
    DECLARE target INT DEFAULT IFNULL(SampleId, ID);
    DECLARE ids TEXT DEFAULT REPLACE(IFNULL(SampleIds, ''), ' ', '');
    UPDATE ProjectSample s SET s.IncludedSamples = NULLIF(ids, ''), s.IsOldSampleInclude = IF(ids = '', 0, 1), s.ModifiedDate = NOW()
    WHERE s.ID = target;
    SELECT DISTINCT x.PanelistID FROM PanelistSurvey x
    WHERE FIND_IN_SET(x.SampleID, ids) > 0 AND x.SampleID <> target AND x.IsTest = 0 AND x.PanelistID <> 0
    ORDER BY x.PanelistID;
END $$

-- The client's ids or links not handed out yet, at most SampleSize of them (all when 0).
DROP PROCEDURE IF EXISTS IdsAndLinkbyCientGet $$
CREATE PROCEDURE IdsAndLinkbyCientGet(IN ProjectID INT, IN SampleID INT, IN SampleSize INT)
BEGIN
    DECLARE n INT DEFAULT IF(IFNULL(SampleSize, 0) > 0, SampleSize, 2147483647);
    SELECT l.ID, l.ProjectId, l.DynamicLink, l.IDsLinkByClient
    FROM ProjectDynamicLink l WHERE l.ProjectId = ProjectID AND l.IsUsed = 0
    ORDER BY l.ID LIMIT n;
END $$

-- Reinvites panelists who keep their unique ids: rows (PanelistID, UniqueID, SurveyUrl,
-- PanelStationUrl) get their new links and, unless their survey is over, the invited status again; a
-- unique id not in the sample yet is added. Returns the reinvited rows.
DROP PROCEDURE IF EXISTS PanelistSurvey_Reinvite $$
CREATE PROCEDURE PanelistSurvey_Reinvite(IN PanelistUniqueId LONGTEXT, IN ProjectId INT, IN SampleId INT, IN IncludeSampleIds TEXT,
    IN IsIncludSample TINYINT(1), IN IsExclusive TINYINT(1), IN SampleSize INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpReinvite;
    CREATE TEMPORARY TABLE tmpReinvite AS
        SELECT t.PanelistID, t.UniqueID, t.SurveyUrl, t.PanelStationUrl
        FROM JSON_TABLE(IFNULL(PanelistUniqueId, '[]'), '$[*]' COLUMNS(PanelistID INT PATH '$[0]', UniqueID VARCHAR(100) PATH '$[1]',
            SurveyUrl TEXT PATH '$[2]', PanelStationUrl TEXT PATH '$[3]')) AS t
        WHERE IFNULL(t.UniqueID, '') <> '';
    UPDATE PanelistSurvey x JOIN tmpReinvite r ON r.UniqueID = x.UniqueID
    SET x.SurveyUrl = r.SurveyUrl, x.PanelStationUrl = r.PanelStationUrl,
        x.PanelistSurveyStatus = IF(x.PanelistSurveyStatus < 3, 1, x.PanelistSurveyStatus), x.ModifiedDate = NOW();
    INSERT INTO PanelistSurvey (PanelistID, ProjectID, SampleID, UniqueID, SurveyUrl, PanelStationUrl, PanelistSurveyStatus, CreatedDate)
    SELECT r.PanelistID, IFNULL(ProjectId, 0), IFNULL(SampleId, 0), r.UniqueID, r.SurveyUrl, r.PanelStationUrl, 1, NOW()
    FROM tmpReinvite r WHERE NOT EXISTS(SELECT 1 FROM PanelistSurvey x WHERE x.UniqueID = r.UniqueID);
    SELECT x.PanelistID, x.UniqueID, x.SurveyUrl, x.PanelStationUrl, x.PanelistSurveyStatus
    FROM PanelistSurvey x JOIN tmpReinvite r ON r.UniqueID = x.UniqueID ORDER BY x.ID;
    DROP TEMPORARY TABLE tmpReinvite;
END $$

-- Releases the sample's panelists who have not started their survey.
DROP PROCEDURE IF EXISTS DeletePanelistSurveyForReleasePanelist $$
CREATE PROCEDURE DeletePanelistSurveyForReleasePanelist(IN SampleID INT)
BEGIN
    DELETE x FROM PanelistSurvey x WHERE x.SampleID = SampleID AND x.PanelistSurveyStatus = 1;
END $$

-- Routing: the panelists (table type PanelistID) a sample may take in by routing.
DROP PROCEDURE IF EXISTS SavePanelistIdsForRouting $$
CREATE PROCEDURE SavePanelistIdsForRouting(IN PanelistIds LONGTEXT, IN SampleID INT)
BEGIN
    INSERT IGNORE INTO SampleRoutingPanelist (SampleID, PanelistID, CreatedDate)
    SELECT SampleID, t.PanelistID, NOW()
    FROM JSON_TABLE(IFNULL(PanelistIds, '[]'), '$[*]' COLUMNS(PanelistID INT PATH '$[0]')) AS t WHERE t.PanelistID IS NOT NULL;
END $$

-- A panelist routed from one survey into another sample: a new entry with its own unique id and links.
DROP PROCEDURE IF EXISTS PanelistSurveySaveRouting $$
CREATE PROCEDURE PanelistSurveySaveRouting(IN PanelistID INT, IN UniqueID VARCHAR(100), IN SampleID INT, IN SurveyUrl TEXT,
    IN PanelistStationUrl TEXT, IN RoutedFromUniqueID VARCHAR(100))
BEGIN
    INSERT INTO PanelistSurvey (PanelistID, ProjectID, SampleID, UniqueID, SurveyUrl, PanelStationUrl, PanelistSurveyStatus,
        RoutedFromUniqueID, CreatedDate)
    SELECT PanelistID, s.ProjectId, SampleID, UniqueID, SurveyUrl, PanelistStationUrl, 1, RoutedFromUniqueID, NOW()
    FROM ProjectSample s WHERE s.ID = SampleID;
END $$

-- The live samples a panelist (of this unique id) is not in yet, then the panelist's id.
DROP PROCEDURE IF EXISTS GetliveProjectsandSamples $$
CREATE PROCEDURE GetliveProjectsandSamples(IN UniqueID VARCHAR(100))
BEGIN
    DECLARE pan INT DEFAULT (SELECT x.PanelistID FROM PanelistSurvey x WHERE x.UniqueID = UniqueID);
    SELECT s.ProjectId AS ProjectID, s.ID AS SampleID
    FROM ProjectSample s JOIN Project p ON p.ID = s.ProjectId AND p.StatusID = 2 AND p.IsActive = 1
    WHERE pan IS NOT NULL AND s.IsActive = 1 AND s.IsExternalSample = 0
      AND NOT EXISTS(SELECT 1 FROM PanelistSurvey o WHERE o.PanelistID = pan AND o.SampleID = s.ID)
    ORDER BY p.ID, s.ID;
    SELECT pan AS PanelistID FROM (SELECT 1 AS one) o WHERE pan IS NOT NULL;
END $$

-- Reminders of a sample (or, ...ForAllSamples, of a whole project). Panelists whose survey is still
-- open (invited or started) can be reminded.
DROP PROCEDURE IF EXISTS SampleReminderCounts $$
CREATE PROCEDURE SampleReminderCounts(IN ProjectID INT, IN SampleID INT)
BEGIN
    SELECT COUNT(x.ID) AS Total, IFNULL(SUM(x.PanelistSurveyStatus = 1), 0) AS NotStarted,
           IFNULL(SUM(x.PanelistSurveyStatus = 2), 0) AS Started, IFNULL(SUM(x.PanelistSurveyStatus = 3), 0) AS Completed,
           IFNULL(SUM(x.PanelistSurveyStatus >= 3), 0) AS Ended, IFNULL(SUM(x.PanelistSurveyStatus < 3), 0) AS ReminderEligible,
           IFNULL(SUM(x.IsEmailOpened), 0) AS EmailOpened,
           (SELECT COUNT(*) FROM SampleReminder r WHERE (IFNULL(SampleID, 0) = 0 OR r.SampleID = SampleID)
               AND (IFNULL(ProjectID, 0) = 0 OR r.ProjectID = ProjectID)) AS RemindersSent
    FROM PanelistSurvey x
    WHERE x.IsTest = 0 AND (IFNULL(SampleID, 0) = 0 OR x.SampleID = SampleID) AND (IFNULL(ProjectID, 0) = 0 OR x.ProjectID = ProjectID);
END $$

DROP PROCEDURE IF EXISTS SampleReminderCountGet $$
CREATE PROCEDURE SampleReminderCountGet(IN SampleID INT)
BEGIN
    CALL SampleReminderCounts(NULL, IFNULL(SampleID, -1));
END $$

DROP PROCEDURE IF EXISTS SampleReminderCountGetForAllSamples $$
CREATE PROCEDURE SampleReminderCountGetForAllSamples(IN ProjectID INT)
BEGIN
    CALL SampleReminderCounts(IFNULL(ProjectID, -1), NULL);
END $$

DROP PROCEDURE IF EXISTS SampleReminderPanelistGet $$
CREATE PROCEDURE SampleReminderPanelistGet(IN SampleID INT)
BEGIN
    SELECT x.PanelistID AS ID, x.PanelistID, x.UniqueID, x.SurveyUrl, x.PanelStationUrl, x.PanelistSurveyStatus, x.ReminderCount
    FROM PanelistSurvey x WHERE x.SampleID = SampleID AND x.IsTest = 0 AND x.PanelistSurveyStatus < 3 ORDER BY x.ID;
END $$

DROP PROCEDURE IF EXISTS SampleReminderPanelistGetForAllSamples $$
CREATE PROCEDURE SampleReminderPanelistGetForAllSamples(IN ProjectID INT)
BEGIN
    SELECT x.PanelistID AS ID, x.PanelistID, x.SampleID, x.UniqueID, x.SurveyUrl, x.PanelStationUrl, x.PanelistSurveyStatus, x.ReminderCount
    FROM PanelistSurvey x WHERE x.ProjectID = ProjectID AND x.IsTest = 0 AND x.PanelistSurveyStatus < 3 ORDER BY x.ID;
END $$

-- The reminders sent for a sample (or a project), newest first.
DROP PROCEDURE IF EXISTS SampleReminderGet $$
CREATE PROCEDURE SampleReminderGet(IN SampleID INT)
BEGIN
    SELECT r.ID, r.ProjectID, r.SampleID, r.PanelistCount, r.CreatedDate FROM SampleReminder r WHERE r.SampleID = SampleID ORDER BY r.ID DESC;
END $$

DROP PROCEDURE IF EXISTS SampleReminderGetForAllSamples $$
CREATE PROCEDURE SampleReminderGetForAllSamples(IN ProjectID INT)
BEGIN
    SELECT r.ID, r.ProjectID, r.SampleID, r.PanelistCount, r.CreatedDate FROM SampleReminder r WHERE r.ProjectID = ProjectID ORDER BY r.ID DESC;
END $$

-- The open panelists of the sample (or of the project when SampleID is 0) whom the filter query
-- mainqry (a SELECT of panelist ids, run as given; empty for no filter) selects, as ID.
DROP PROCEDURE IF EXISTS GetReminderPanelistForCombinedExpression $$
CREATE PROCEDURE GetReminderPanelistForCombinedExpression(IN mainqry LONGTEXT, IN SampleID INT, IN ProjectID INT)
BEGIN
    SET @pmsReminderSql = CONCAT('SELECT DISTINCT x.PanelistID AS ID FROM PanelistSurvey x WHERE x.IsTest = 0 AND x.PanelistSurveyStatus < 3',
        ' AND (? = 0 OR x.SampleID = ?) AND (? = 0 OR x.ProjectID = ?)',
        IF(TRIM(IFNULL(mainqry, '')) = '', '', CONCAT(' AND x.PanelistID IN (', mainqry, ')')), ' ORDER BY x.PanelistID');
    SET @pmsS = IFNULL(SampleID, 0), @pmsP = IFNULL(ProjectID, 0);
    PREPARE stmt FROM @pmsReminderSql;
    EXECUTE stmt USING @pmsS, @pmsS, @pmsP, @pmsP;
    DEALLOCATE PREPARE stmt;
END $$

-- The panelists a reminder goes to: the distinct ids of the first column of the table type, as tmpReminder.
DROP PROCEDURE IF EXISTS ReminderPanelistsRead $$
CREATE PROCEDURE ReminderPanelistsRead(IN PanelistSurveyType LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpReminder;
    CREATE TEMPORARY TABLE tmpReminder AS
        SELECT DISTINCT t.PanelistID FROM JSON_TABLE(IFNULL(PanelistSurveyType, '[]'), '$[*]' COLUMNS(PanelistID INT PATH '$[0]')) AS t
        WHERE t.PanelistID IS NOT NULL;
END $$

-- A reminder sent: the panelists (table type, PanelistID first) of the sample, or of the project's
-- samples when SampleId is 0, are recorded against a new reminder and their reminder count goes up.
DROP PROCEDURE IF EXISTS ReminderPanelistSave $$
CREATE PROCEDURE ReminderPanelistSave(IN PanelistSurveyType LONGTEXT, IN ProjectId INT, IN SampleId INT)
BEGIN
    DECLARE rid INT;
    CALL ReminderPanelistsRead(PanelistSurveyType);
    INSERT INTO SampleReminder (ProjectID, SampleID, PanelistCount, CreatedDate)
    SELECT IFNULL(ProjectId, 0), IFNULL(SampleId, 0), COUNT(*), NOW() FROM tmpReminder;
    SET rid = LAST_INSERT_ID();
    INSERT INTO SampleReminderPanelist (SampleReminderID, PanelistID) SELECT rid, r.PanelistID FROM tmpReminder r;
    UPDATE PanelistSurvey x JOIN tmpReminder r ON r.PanelistID = x.PanelistID
    SET x.ReminderCount = x.ReminderCount + 1, x.LastReminderDate = NOW()
    WHERE x.IsTest = 0 AND x.PanelistSurveyStatus < 3
      AND (IFNULL(SampleId, 0) <> 0 AND x.SampleID = SampleId OR IFNULL(SampleId, 0) = 0 AND x.ProjectID = ProjectId);
    DROP TEMPORARY TABLE tmpReminder;
END $$

-- Campaign send-out reminders. The send-out's panelists are its SendOutPECampaignPanelist rows; those
-- who have not opened the send-out's mail can be reminded. First the counts, then the reminders sent.
DROP PROCEDURE IF EXISTS SendOutReminderCountGet $$
CREATE PROCEDURE SendOutReminderCountGet(IN SendOutID INT)
BEGIN
    SELECT COUNT(r.ID) AS Total, IFNULL(SUM(r.IsEmailOpened = 0), 0) AS ReminderEligible, IFNULL(SUM(r.IsEmailOpened), 0) AS EmailOpened
    FROM SendOutPECampaignPanelist r WHERE r.SendOutPECampaignID = SendOutID;
    SELECT COUNT(*) AS RemindersSent, IFNULL(SUM(m.PanelistCount), 0) AS PanelistsReminded FROM SendOutReminder m WHERE m.SendOutID = SendOutID;
END $$

DROP PROCEDURE IF EXISTS SendOutReminderGet $$
CREATE PROCEDURE SendOutReminderGet(IN SendOutID INT)
BEGIN
    SELECT m.ID, m.CampaignID, m.SendOutID, m.PanelistCount, m.CreatedDate FROM SendOutReminder m WHERE m.SendOutID = SendOutID ORDER BY m.ID DESC;
END $$

-- The send-out's panelists who have not opened its mail and whom mainqry selects, as ID.
DROP PROCEDURE IF EXISTS GetSendOutReminderPanelistForCombinedExpression $$
CREATE PROCEDURE GetSendOutReminderPanelistForCombinedExpression(IN mainqry LONGTEXT, IN SendOutID INT, IN CampaignID INT)
BEGIN
    SET @pmsReminderSql = CONCAT('SELECT DISTINCT r.PanelistID AS ID FROM SendOutPECampaignPanelist r WHERE r.IsEmailOpened = 0',
        ' AND r.SendOutPECampaignID = ? AND (? = 0 OR r.CampaignID = ?)',
        IF(TRIM(IFNULL(mainqry, '')) = '', '', CONCAT(' AND r.PanelistID IN (', mainqry, ')')), ' ORDER BY r.PanelistID');
    SET @pmsS = IFNULL(SendOutID, 0), @pmsC = IFNULL(CampaignID, 0);
    PREPARE stmt FROM @pmsReminderSql;
    EXECUTE stmt USING @pmsS, @pmsC, @pmsC;
    DEALLOCATE PREPARE stmt;
END $$

-- A send-out reminder sent to these panelists (table type, PanelistID first).
DROP PROCEDURE IF EXISTS SendOutReminderPanelistSave $$
CREATE PROCEDURE SendOutReminderPanelistSave(IN PanelistSurveyType LONGTEXT, IN CampaignID INT, IN SendOutID INT)
BEGIN
    DECLARE rid INT;
    CALL ReminderPanelistsRead(PanelistSurveyType);
    INSERT INTO SendOutReminder (CampaignID, SendOutID, PanelistCount, CreatedDate)
    SELECT IFNULL(CampaignID, 0), IFNULL(SendOutID, 0), COUNT(*), NOW() FROM tmpReminder;
    SET rid = LAST_INSERT_ID();
    INSERT INTO SendOutReminderPanelist (SendOutReminderID, PanelistID) SELECT rid, r.PanelistID FROM tmpReminder r;
    DROP TEMPORARY TABLE tmpReminder;
END $$

-- Ties a reminder's other criteria (SelectionCriteriaOthers) to the reminder's e-mail row.
DROP PROCEDURE IF EXISTS UpdateCriteriaOthers $$
CREATE PROCEDURE UpdateCriteriaOthers(IN EmailrowID INT, IN CriteriaOthersID INT, IN ReminderType VARCHAR(50))
BEGIN
    UPDATE SelectionCriteriaOthers o SET o.ReminderID = EmailrowID, o.ReminderType = ReminderType WHERE o.ID = CriteriaOthersID;
END $$

-- A survey mail opened (TrackRequest, /Survey/ID=<encrypted unique id>.aspx).
DROP PROCEDURE IF EXISTS IsEmailOpenedUpdateSurvey $$
CREATE PROCEDURE IsEmailOpenedUpdateSurvey(IN UniqueID VARCHAR(100))
BEGIN
    UPDATE PanelistSurvey x SET x.IsEmailOpened = 1, x.EmailOpenedDate = IFNULL(x.EmailOpenedDate, NOW()) WHERE x.UniqueID = UniqueID;
END $$

-- Push notifications to send: one per device token of the table (DeviceToken, or PanelistID and
-- DeviceToken), with the message, for the sample.
DROP PROCEDURE IF EXISTS PanelistNotificationsInsert $$
CREATE PROCEDURE PanelistNotificationsInsert(IN PanelistNotifications LONGTEXT, IN Message TEXT, IN SampleID INT)
BEGIN
    INSERT INTO PanelistNotifications (PanelistID, DeviceToken, Message, SampleID, CreatedDate)
    SELECT IF(t.c1 IS NULL, NULL, CAST(t.c0 AS INT)), IFNULL(t.c1, t.c0), Message, IFNULL(SampleID, 0), NOW()
    FROM JSON_TABLE(IFNULL(PanelistNotifications, '[]'), '$[*]' COLUMNS(c0 VARCHAR(500) PATH '$[0]', c1 VARCHAR(500) PATH '$[1]')) AS t
    WHERE IFNULL(t.c1, t.c0) IS NOT NULL;
END $$

DELIMITER ;
