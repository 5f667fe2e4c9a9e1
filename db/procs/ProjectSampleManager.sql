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

DELIMITER ;
