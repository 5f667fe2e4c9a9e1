-- criteria (borrowed until main has the projects area's ProjectSampleManager procedures): the ones the criteria tests use.
DELIMITER $$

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

DROP PROCEDURE IF EXISTS SampleReminderPanelistGet $$
CREATE PROCEDURE SampleReminderPanelistGet(IN SampleID INT)
BEGIN
    SELECT x.PanelistID AS ID, x.PanelistID, x.UniqueID, x.SurveyUrl, x.PanelStationUrl, x.PanelistSurveyStatus, x.ReminderCount
    FROM PanelistSurvey x WHERE x.SampleID = SampleID AND x.IsTest = 0 AND x.PanelistSurveyStatus < 3 ORDER BY x.ID;
END $$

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

DROP PROCEDURE IF EXISTS SavePanelistIdsForRouting $$
CREATE PROCEDURE SavePanelistIdsForRouting(IN PanelistIds LONGTEXT, IN SampleID INT)
BEGIN
    INSERT IGNORE INTO SampleRoutingPanelist (SampleID, PanelistID, CreatedDate)
    SELECT SampleID, t.PanelistID, NOW()
    FROM JSON_TABLE(IFNULL(PanelistIds, '[]'), '$[*]' COLUMNS(PanelistID INT PATH '$[0]')) AS t WHERE t.PanelistID IS NOT NULL;
END $$

DELIMITER ;
