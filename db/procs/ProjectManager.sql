-- Procedures of ProjectManager: projects, their field progress and quota monitor, the vendor portal,
-- project set-up, and a panelist entering and leaving a survey.
-- Project statuses (ProjectStatus): 1 New, 2 Live, 3 Completed, 4 Closed, 5 On Hold.
-- Survey statuses (SurveyStatus): 1 Invited, 2 Started, 3 Completed, 4 Terminated, 5 Quota Full,
-- 6 Quality Fail, 7 Panel Duplicate, 8 Validation Terminate, 9 Quality Fail Pending, 10 Quality Fail
-- Rejected, 11 Prescreener Terminate (3 and above are final).
DELIMITER $$

-- Derived Get of ProjectManager: filters on each parameter given.
DROP PROCEDURE IF EXISTS ProjectGet $$
CREATE PROCEDURE ProjectGet(IN ID INT, IN ProjectName VARCHAR(250), IN StatusID INT, IN MarketId INT,
    IN ProjectGroupID INT, IN IsActive TINYINT(1), IN CreatedBy INT)
BEGIN
    SELECT p.ID, p.ProjectName, p.StepID, p.StatusID, ps.StatusName, p.MarketId, p.ProjectGroupID,
           IFNULL(p.UsersAllowAccess, '') AS UsersAllowAccess, p.ClientSurveyURL, p.IsActive,
           p.CreatedBy, p.CreatedDate, p.ModifiedBy, p.ModifiedDate
    FROM Project p
    LEFT JOIN ProjectStatus ps ON ps.ID = p.StatusID
    WHERE (ID IS NULL OR p.ID = ID)
      AND (ProjectName IS NULL OR p.ProjectName = ProjectName)
      AND (StatusID IS NULL OR p.StatusID = StatusID)
      AND (MarketId IS NULL OR p.MarketId = MarketId)
      AND (ProjectGroupID IS NULL OR p.ProjectGroupID = ProjectGroupID)
      AND (IsActive IS NULL OR p.IsActive = IsActive)
      AND (CreatedBy IS NULL OR p.CreatedBy = CreatedBy)
    ORDER BY p.ID DESC;
END $$

-- Derived Save: inserts when ID is 0 or NULL (with the portal's default redirect links), else
-- updates; returns the saved row, whose ID the samples are saved under.
DROP PROCEDURE IF EXISTS ProjectSave $$
CREATE PROCEDURE ProjectSave(IN ID INT, IN ProjectName VARCHAR(250), IN StepID INT, IN UsersAllowAccess VARCHAR(1000),
    IN MarketId INT, IN StatusID INT, IN ProjectGroupID INT, IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    DECLARE portal TEXT DEFAULT (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'PortalURL');
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Project (ProjectName, StepID, StatusID, MarketId, ProjectGroupID, UsersAllowAccess,
            CompleteLink, TerminateLink, QuotaFullLink, QualityFailLink, IsActive, CreatedBy, CreatedDate)
        VALUES (ProjectName, IFNULL(StepID, 0), IF(IFNULL(StatusID, 0) = 0, 1, StatusID), IFNULL(MarketId, 0),
            IFNULL(ProjectGroupID, 0), UsersAllowAccess,
            CONCAT(IFNULL(portal, ''), 'Complete.aspx?ID=<#uniqueid#>'), CONCAT(IFNULL(portal, ''), 'Terminate.aspx?ID=<#uniqueid#>'),
            CONCAT(IFNULL(portal, ''), 'QuotaFull.aspx?ID=<#uniqueid#>'), CONCAT(IFNULL(portal, ''), 'QualityFail.aspx?ID=<#uniqueid#>'),
            IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Project p
        SET p.ProjectName = IFNULL(ProjectName, p.ProjectName), p.StepID = IFNULL(StepID, p.StepID),
            p.StatusID = IF(IFNULL(StatusID, 0) = 0, p.StatusID, StatusID), p.MarketId = IFNULL(MarketId, p.MarketId),
            p.ProjectGroupID = IFNULL(ProjectGroupID, p.ProjectGroupID), p.UsersAllowAccess = IFNULL(UsersAllowAccess, p.UsersAllowAccess),
            p.IsActive = IFNULL(IsActive, p.IsActive), p.ModifiedBy = IFNULL(ModifiedBy, 0), p.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE p.ID = ID;
    END IF;
    CALL ProjectGet(savedId, NULL, NULL, NULL, NULL, NULL, NULL);
END $$


-- The project list: caller's filters (name part, status, market, group, creator, creation dates).
DROP PROCEDURE IF EXISTS ProjectGetFilter $$
CREATE PROCEDURE ProjectGetFilter(IN ProjectName VARCHAR(250), IN StatusID INT, IN MarketId INT, IN ProjectGroupID INT,
    IN CreatedBy INT, IN FromDate DATETIME, IN ToDate DATETIME, IN IsActive TINYINT(1))
BEGIN
    SELECT p.ID, p.ProjectName, p.StepID, p.StatusID, ps.StatusName, p.MarketId, p.ProjectGroupID,
           IFNULL(p.UsersAllowAccess, '') AS UsersAllowAccess, p.IsActive, p.CreatedBy, p.CreatedDate, p.ModifiedBy, p.ModifiedDate
    FROM Project p
    LEFT JOIN ProjectStatus ps ON ps.ID = p.StatusID
    WHERE (IFNULL(ProjectName, '') = '' OR p.ProjectName LIKE CONCAT('%', ProjectName, '%'))
      AND (IFNULL(StatusID, 0) = 0 OR p.StatusID = StatusID)
      AND (IFNULL(MarketId, 0) = 0 OR p.MarketId = MarketId)
      AND (IFNULL(ProjectGroupID, 0) = 0 OR p.ProjectGroupID = ProjectGroupID)
      AND (IFNULL(CreatedBy, 0) = 0 OR p.CreatedBy = CreatedBy)
      AND (FromDate IS NULL OR p.CreatedDate >= FromDate)
      AND (ToDate IS NULL OR p.CreatedDate < DATE_ADD(DATE(ToDate), INTERVAL 1 DAY))
      AND (IsActive IS NULL OR p.IsActive = IsActive)
    ORDER BY p.ID DESC;
END $$

-- ProjectStatusCountOnList, which PanelistManager calls too, is in PanelistManager.sql.

-- Project id and name pairs for drop-downs.
DROP PROCEDURE IF EXISTS ProjectIDNameGet $$
CREATE PROCEDURE ProjectIDNameGet(IN StatusID INT)
BEGIN
    SELECT p.ID, p.ProjectName FROM Project p
    WHERE p.IsActive = 1 AND (IFNULL(StatusID, 0) = 0 OR p.StatusID = StatusID)
    ORDER BY p.ID DESC;
END $$

DROP PROCEDURE IF EXISTS ProjectIDNameOnDashboardGet $$
CREATE PROCEDURE ProjectIDNameOnDashboardGet()
BEGIN
    SELECT p.ID, p.ProjectName, p.StatusID, p.MarketId, IFNULL(p.UsersAllowAccess, '') AS UsersAllowAccess, p.CreatedBy, p.IsActive
    FROM Project p WHERE p.IsActive = 1 ORDER BY p.ID DESC;
END $$

-- The dashboard's project search: the term is part of a name or a project id.
DROP PROCEDURE IF EXISTS ProjectIDNameOnDashboardGetTest $$
CREATE PROCEDURE ProjectIDNameOnDashboardGetTest(IN chvSearchTerm VARCHAR(100))
BEGIN
    SELECT p.ID, p.ProjectName, p.StatusID, p.MarketId, IFNULL(p.UsersAllowAccess, '') AS UsersAllowAccess, p.CreatedBy, p.IsActive
    FROM Project p
    WHERE p.IsActive = 1
      AND (IFNULL(chvSearchTerm, '') = '' OR p.ProjectName LIKE CONCAT('%', chvSearchTerm, '%') OR CAST(p.ID AS CHAR) = chvSearchTerm)
    ORDER BY p.ID DESC;
END $$

-- One project with its status, links and field figures.
DROP PROCEDURE IF EXISTS GetProjectInformation $$
CREATE PROCEDURE GetProjectInformation(IN ProjectID INT)
BEGIN
    SELECT p.ID AS ProjectID, p.ProjectName, p.StatusID, ps.StatusName, p.MarketId, m.MarketName, p.ProjectGroupID,
           p.ClientSurveyURL, p.CreatedBy, p.CreatedDate,
           (SELECT COUNT(*) FROM ProjectSample s WHERE s.ProjectId = p.ID AND s.IsActive = 1) AS SampleCount,
           (SELECT IFNULL(SUM(s.NumberNeeded), 0) FROM ProjectSample s WHERE s.ProjectId = p.ID AND s.IsActive = 1) AS CompletesRequired,
           (SELECT COUNT(*) FROM PanelistSurvey x WHERE x.ProjectID = p.ID AND x.IsTest = 0) AS Invited,
           (SELECT COUNT(*) FROM PanelistSurvey x WHERE x.ProjectID = p.ID AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3) AS Completes
    FROM Project p
    LEFT JOIN ProjectStatus ps ON ps.ID = p.StatusID
    LEFT JOIN Market m ON m.ID = p.MarketId
    WHERE p.ID = ProjectID;
END $$

DROP PROCEDURE IF EXISTS SurveyTopicDetails $$
CREATE PROCEDURE SurveyTopicDetails()
BEGIN
    SELECT t.ID, t.TopicName FROM SurveyTopic t ORDER BY t.TopicName;
END $$

-- Every project's status and completes, for the partner API.
DROP PROCEDURE IF EXISTS API_GetProjectStatus $$
CREATE PROCEDURE API_GetProjectStatus()
BEGIN
    SELECT p.ID AS ProjectID, p.ProjectName, p.StatusID, ps.StatusName,
           (SELECT IFNULL(SUM(s.NumberNeeded), 0) FROM ProjectSample s WHERE s.ProjectId = p.ID AND s.IsActive = 1) AS CompletesRequired,
           (SELECT COUNT(*) FROM PanelistSurvey x WHERE x.ProjectID = p.ID AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3) AS Completes
    FROM Project p
    LEFT JOIN ProjectStatus ps ON ps.ID = p.StatusID
    WHERE p.IsActive = 1
    ORDER BY p.ID;
END $$

DROP PROCEDURE IF EXISTS GetProjectStatus $$
CREATE PROCEDURE GetProjectStatus(IN ProjectID INT)
BEGIN
    SELECT p.StatusID FROM Project p WHERE p.ID = ProjectID;
END $$

-- Field progress: how many of the chosen PanelistSurvey rows stand at each survey status, as one row
-- in tmpSurveyStatusCount. The rows: those of the project (bySample 0) or of the sample (bySample 1)
-- with this id, test entries (isTest 1) or not; isExternal 0 or 1 keeps those of the panel's own or the
-- external (vendor) samples only.
DROP PROCEDURE IF EXISTS SurveyStatusCount $$
CREATE PROCEDURE SurveyStatusCount(IN bySample TINYINT(1), IN keyId INT, IN isTest TINYINT(1), IN isExternal TINYINT(1))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpSurveyStatusCount;
    CREATE TEMPORARY TABLE tmpSurveyStatusCount AS
    SELECT COUNT(x.ID) AS Total, IFNULL(SUM(x.PanelistSurveyStatus = 1), 0) AS Invited,
           IFNULL(SUM(x.PanelistSurveyStatus = 2), 0) AS Started, IFNULL(SUM(x.PanelistSurveyStatus = 3), 0) AS Completed,
           IFNULL(SUM(x.PanelistSurveyStatus = 4), 0) AS `Terminated`, IFNULL(SUM(x.PanelistSurveyStatus = 5), 0) AS QuotaFull,
           IFNULL(SUM(x.PanelistSurveyStatus = 6), 0) AS QualityFail, IFNULL(SUM(x.PanelistSurveyStatus = 7), 0) AS PanelDuplicate,
           IFNULL(SUM(x.PanelistSurveyStatus = 8), 0) AS ValidationTerminate, IFNULL(SUM(x.IsEmailOpened), 0) AS EmailOpened
    FROM PanelistSurvey x LEFT JOIN ProjectSample s ON s.ID = x.SampleID
    WHERE IF(bySample = 1, x.SampleID, x.ProjectID) = keyId AND x.IsTest = isTest
      AND (isExternal IS NULL OR s.IsExternalSample = isExternal);
END $$

-- The survey statuses of a project's panelists (test entries left out).
DROP PROCEDURE IF EXISTS ProjectStatusCountByProjectID $$
CREATE PROCEDURE ProjectStatusCountByProjectID(IN ProjectId INT)
BEGIN
    CALL SurveyStatusCount(0, ProjectId, 0, NULL);
    SELECT ProjectId AS ProjectID, t.* FROM tmpSurveyStatusCount t;
END $$

-- The same, first for the panel's own samples, then for the external (vendor) samples.
DROP PROCEDURE IF EXISTS ProjectStatusCount_External_Internal_ByProjectID $$
CREATE PROCEDURE ProjectStatusCount_External_Internal_ByProjectID(IN ProjectId INT)
BEGIN
    CALL SurveyStatusCount(0, ProjectId, 0, 0);
    SELECT ProjectId AS ProjectID, 'Internal' AS SampleType, t.* FROM tmpSurveyStatusCount t;
    CALL SurveyStatusCount(0, ProjectId, 0, 1);
    SELECT ProjectId AS ProjectID, 'External' AS SampleType, t.* FROM tmpSurveyStatusCount t;
END $$

-- The same for one sample.
DROP PROCEDURE IF EXISTS ProjectStatusCountBySampleID $$
CREATE PROCEDURE ProjectStatusCountBySampleID(IN SampleID INT)
BEGIN
    CALL SurveyStatusCount(1, SampleID, 0, NULL);
    SELECT SampleID AS SampleID, t.* FROM tmpSurveyStatusCount t;
END $$

-- The statuses of the project's test entries (links opened in test mode).
DROP PROCEDURE IF EXISTS PanelistSurveyTestingCount $$
CREATE PROCEDURE PanelistSurveyTestingCount(IN ProjectID INT)
BEGIN
    CALL SurveyStatusCount(0, ProjectID, 1, NULL);
    SELECT ProjectID AS ProjectID, t.* FROM tmpSurveyStatusCount t;
END $$

-- Panelist export: one row per panelist survey of the project (one sample when SampleId is given),
-- then one column Q<id> per profiling question asked for (QuestionIds, a comma-separated list) or,
-- with CategoryID, per question of that category. Not called by the code itself.
DROP PROCEDURE IF EXISTS PanelistExport $$
CREATE PROCEDURE PanelistExport(IN ProjectId INT, IN SampleId INT, IN QuestionIds TEXT, IN CategoryID INT, IN ExternalOnly TINYINT(1))
BEGIN
    DECLARE ids TEXT DEFAULT TRIM(BOTH ',' FROM REPLACE(IFNULL(QuestionIds, ''), ' ', ''));
    DECLARE cols TEXT DEFAULT '';
    IF IFNULL(CategoryID, 0) <> 0 THEN
        SELECT IFNULL(GROUP_CONCAT(q.ID ORDER BY q.ID), '') INTO ids
        FROM Question q WHERE q.QuestionCategoryId = CategoryID AND (ids = '' OR FIND_IN_SET(q.ID, ids) > 0);
    END IF;
    IF ids <> '' THEN
        SELECT GROUP_CONCAT(CONCAT(', (SELECT GROUP_CONCAT(d.Answer ORDER BY d.ID SEPARATOR '','') FROM PanelistProfilingData d ',
                   'WHERE d.PanelistId = x.PanelistID AND d.QuestionId = ', t.qid, ') AS `Q', t.qid, '`') ORDER BY t.n SEPARATOR '') INTO cols
        FROM JSON_TABLE(CONCAT('[', ids, ']'), '$[*]' COLUMNS(n FOR ORDINALITY, qid INT PATH '$')) AS t;
    END IF;
    SET @pmsExport = CONCAT('SELECT x.PanelistID, x.UniqueID, x.ProjectID, x.SampleID, s.SampleName, x.PanelistSurveyStatus AS StatusID, ',
        'st.StatusName, x.IsEmailOpened, x.StartDate, x.EndDate, x.IPAddress', IFNULL(cols, ''),
        ' FROM PanelistSurvey x LEFT JOIN ProjectSample s ON s.ID = x.SampleID LEFT JOIN SurveyStatus st ON st.ID = x.PanelistSurveyStatus',
        ' WHERE x.IsTest = 0 AND (? = 0 OR x.ProjectID = ?) AND (? = 0 OR x.SampleID = ?) AND (? = 0 OR s.IsExternalSample = 1)',
        ' ORDER BY x.SampleID, x.ID');
    SET @pmsP = IFNULL(ProjectId, 0), @pmsS = IFNULL(SampleId, 0), @pmsE = IFNULL(ExternalOnly, 0);
    PREPARE stmt FROM @pmsExport;
    EXECUTE stmt USING @pmsP, @pmsP, @pmsS, @pmsS, @pmsE;
    DEALLOCATE PREPARE stmt;
END $$

DROP PROCEDURE IF EXISTS PanelistToExcelGet $$
CREATE PROCEDURE PanelistToExcelGet(IN ProjectId INT, IN SampleId INT, IN QuestionIds TEXT)
BEGIN
    CALL PanelistExport(ProjectId, SampleId, QuestionIds, NULL, 0);
END $$

DROP PROCEDURE IF EXISTS Panelisttoexcelget_internalfields3 $$
CREATE PROCEDURE Panelisttoexcelget_internalfields3(IN ProjectId INT, IN SampleId INT, IN QuestionIds TEXT, IN CategoryID INT)
BEGIN
    CALL PanelistExport(ProjectId, SampleId, QuestionIds, CategoryID, 0);
END $$

DROP PROCEDURE IF EXISTS PanelistToExcelGetBySampleID $$
CREATE PROCEDURE PanelistToExcelGetBySampleID(IN SampleID INT)
BEGIN
    CALL PanelistExport(0, IFNULL(SampleID, -1), NULL, NULL, 0);
END $$

-- The respondents of an external (vendor) sample.
DROP PROCEDURE IF EXISTS PanelistToExcelExternalGetBySampleID $$
CREATE PROCEDURE PanelistToExcelExternalGetBySampleID(IN SampleID INT)
BEGIN
    CALL PanelistExport(0, IFNULL(SampleID, -1), NULL, NULL, 1);
END $$

-- Each sample of a project with its size, target and field figures.
DROP PROCEDURE IF EXISTS ProjectSampleOverviewGetByProjectID $$
CREATE PROCEDURE ProjectSampleOverviewGetByProjectID(IN ProjectId INT)
BEGIN
    SELECT s.ID AS SampleID, s.SampleName, s.SampleSize, s.NumberNeeded, s.IsExternalSample, s.IsActive,
           COUNT(x.ID) AS Invited, IFNULL(SUM(x.PanelistSurveyStatus >= 2), 0) AS Started,
           IFNULL(SUM(x.PanelistSurveyStatus = 3), 0) AS Completed, IFNULL(SUM(x.PanelistSurveyStatus = 4), 0) AS `Terminated`,
           IFNULL(SUM(x.PanelistSurveyStatus = 5), 0) AS QuotaFull
    FROM ProjectSample s
    LEFT JOIN PanelistSurvey x ON x.SampleID = s.ID AND x.IsTest = 0
    WHERE s.ProjectId = ProjectId
    GROUP BY s.ID, s.SampleName, s.SampleSize, s.NumberNeeded, s.IsExternalSample, s.IsActive
    ORDER BY s.ID;
END $$

-- Each sample's completes target (NumberNeeded) against its completes.
DROP PROCEDURE IF EXISTS GetSamplesQuotaByProjectID $$
CREATE PROCEDURE GetSamplesQuotaByProjectID(IN ProjectId INT)
BEGIN
    SELECT s.ID AS SampleID, s.SampleName, s.NumberNeeded AS Quota,
           (SELECT COUNT(*) FROM PanelistSurvey x WHERE x.SampleID = s.ID AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3) AS Achieved,
           GREATEST(s.NumberNeeded - (SELECT COUNT(*) FROM PanelistSurvey x WHERE x.SampleID = s.ID AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3), 0) AS Remaining
    FROM ProjectSample s WHERE s.ProjectId = ProjectId AND s.IsActive = 1 ORDER BY s.ID;
END $$

-- The same for the API (the code spells the name with a trailing space, which the stand-in trims).
DROP PROCEDURE IF EXISTS Getsamplequota $$
CREATE PROCEDURE Getsamplequota(IN ProjectId INT)
BEGIN
    CALL GetSamplesQuotaByProjectID(ProjectId);
END $$

-- The project's completes target (the samples' NumberNeeded) against its completes.
DROP PROCEDURE IF EXISTS GetProjectQuotaByProjectID $$
CREATE PROCEDURE GetProjectQuotaByProjectID(IN ProjectId INT)
BEGIN
    SELECT p.ID AS ProjectID, p.ProjectName,
           (SELECT IFNULL(SUM(s.NumberNeeded), 0) FROM ProjectSample s WHERE s.ProjectId = p.ID AND s.IsActive = 1) AS Quota,
           (SELECT COUNT(*) FROM PanelistSurvey x WHERE x.ProjectID = p.ID AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3) AS Achieved
    FROM Project p WHERE p.ID = ProjectId;
END $$

-- Quota monitor: the sample's selection criteria (question and answer per element) with how many
-- drawn panelists and how many completes hold that answer.
DROP PROCEDURE IF EXISTS GetSampleCriteriaByProjectIDSampleID $$
CREATE PROCEDURE GetSampleCriteriaByProjectIDSampleID(IN ProjectId INT, IN SampleId INT)
BEGIN
    SELECT e.ID, c.SampleId, CAST(e.AnswerChoiceId AS CHAR) AS AnswerChoiceId, CAST(e.QuestionId AS CHAR) AS QuestionID,
           IFNULL(e.QuestionText, q.QuestionText) AS Criteria, e.AnswerText AS Options, e.OperatorText,
           (SELECT COUNT(DISTINCT x.PanelistID) FROM PanelistSurvey x JOIN PanelistProfilingData d ON d.PanelistId = x.PanelistID
             WHERE x.SampleID = c.SampleId AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3 AND d.QuestionId = e.QuestionId
               AND (d.Answer = CAST(e.AnswerChoiceId AS CHAR) OR d.Answer = e.AnswerText)) AS AchievedCount,
           (SELECT COUNT(DISTINCT x.PanelistID) FROM PanelistSurvey x JOIN PanelistProfilingData d ON d.PanelistId = x.PanelistID
             WHERE x.SampleID = c.SampleId AND x.IsTest = 0 AND d.QuestionId = e.QuestionId
               AND (d.Answer = CAST(e.AnswerChoiceId AS CHAR) OR d.Answer = e.AnswerText)) AS TotalPanelist,
           0 AS Quota,
           (SELECT COUNT(*) FROM SelectionCriteriaExpressionElement e2 WHERE e2.SelectionCriteriaId = e.SelectionCriteriaId AND e2.QuestionId = e.QuestionId) AS QlevelCount,
           e.Category AS QuestionCategoryId, IFNULL(qc.CategoryName, '') AS CategoryName,
           (SELECT COUNT(*) FROM PanelistSurvey x WHERE x.SampleID = c.SampleId AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3) AS TotalAchievedcount,
           ProjectId AS ProjectId, 0 AS QuotaId, 0 AS QuotaType
    FROM SelectionCriteria c
    JOIN SelectionCriteriaExpressionElement e ON e.SelectionCriteriaId = c.ID
    LEFT JOIN Question q ON q.ID = e.QuestionId
    LEFT JOIN QuestionCategory qc ON qc.ID = e.Category
    WHERE c.SampleId = SampleId
    ORDER BY e.QuestionId, e.ID;
END $$

-- Nested quota monitor: the criteria's questions, then their answers with the counts above.
DROP PROCEDURE IF EXISTS GetSampleNestedCriteriaByProjectIDSampleID $$
CREATE PROCEDURE GetSampleNestedCriteriaByProjectIDSampleID(IN ProjectId INT, IN SampleId INT)
BEGIN
    SELECT DISTINCT e.QuestionId AS QuestionID, IFNULL(e.QuestionText, q.QuestionText) AS Criteria, e.Category AS QuestionCategoryId
    FROM SelectionCriteria c
    JOIN SelectionCriteriaExpressionElement e ON e.SelectionCriteriaId = c.ID
    LEFT JOIN Question q ON q.ID = e.QuestionId
    WHERE c.SampleId = SampleId
    ORDER BY e.QuestionId;
    CALL GetSampleCriteriaByProjectIDSampleID(ProjectId, SampleId);
END $$

-- Quota monitor rows saved by SaveProjectQuotaMonitorDetails, keyed by project and quota id.
DROP PROCEDURE IF EXISTS SaveProjectQuotaMonitorDetails $$
CREATE PROCEDURE SaveProjectQuotaMonitorDetails(IN ProjectID INT, IN SampleID INT, IN QuotaId INT, IN ProjectQuotaDetailsType LONGTEXT)
BEGIN
    DELETE d FROM ProjectQuotaMonitorDetails d WHERE d.ProjectId = ProjectID AND d.QuotaId = QuotaId;
    INSERT INTO ProjectQuotaMonitorDetails (ProjectId, QuotaId, QuotaType, SampleId, AnswerChoiceId, QuestionID, Criteria, Options,
        AchievedCount, TotalPanelist, OperatorText, Quota, QlevelCount, QuestionCategoryId, CategoryName, TotalAchievedcount, CreatedDate)
    SELECT ProjectID, QuotaId, IFNULL(t.QuotaType, 0), IF(IFNULL(t.SampleId, 0) = 0, IFNULL(SampleID, 0), t.SampleId), t.AnswerChoiceId,
           t.QuestionID, t.Criteria, t.Options, IFNULL(t.AchievedCount, 0), IFNULL(t.TotalPanelist, 0), t.OperatorText, IFNULL(t.Quota, 0),
           IFNULL(t.QlevelCount, 0), IFNULL(t.QuestionCategoryId, 0), t.CategoryName, IFNULL(t.TotalAchievedcount, 0), NOW()
    FROM JSON_TABLE(ProjectQuotaDetailsType, '$[*]' COLUMNS(
        ID INT PATH '$[0]', SampleId INT PATH '$[1]', AnswerChoiceId VARCHAR(100) PATH '$[2]', QuestionID VARCHAR(100) PATH '$[3]',
        Criteria TEXT PATH '$[4]', Options TEXT PATH '$[5]', AchievedCount INT PATH '$[6]', TotalPanelist INT PATH '$[7]',
        OperatorText VARCHAR(50) PATH '$[8]', Quota INT PATH '$[9]', QlevelCount INT PATH '$[10]', QuestionCategoryId INT PATH '$[11]',
        CategoryName VARCHAR(250) PATH '$[12]', TotalAchievedcount INT PATH '$[13]', ProjectId INT PATH '$[14]', QuotaId INT PATH '$[15]',
        QuotaType TINYINT PATH '$[16]')) AS t;
END $$

DROP PROCEDURE IF EXISTS GetProjectQuotaMonitorDetailsProjectIDQuotaID $$
CREATE PROCEDURE GetProjectQuotaMonitorDetailsProjectIDQuotaID(IN ProjectId INT, IN QuotaId INT, IN QuotaType TINYINT(1))
BEGIN
    SELECT d.ID, d.SampleId, d.AnswerChoiceId, d.QuestionID, d.Criteria, d.Options, d.AchievedCount, d.TotalPanelist, d.OperatorText,
           d.Quota, d.QlevelCount, d.QuestionCategoryId, d.CategoryName, d.TotalAchievedcount, d.ProjectId, d.QuotaId, d.QuotaType
    FROM ProjectQuotaMonitorDetails d
    WHERE d.ProjectId = ProjectId AND d.QuotaId = QuotaId AND (QuotaType IS NULL OR d.QuotaType = QuotaType)
    ORDER BY d.ID;
END $$

-- The questions (criteria) a saved quota covers.
DROP PROCEDURE IF EXISTS GetProjectQuotaMonitorCriteriaByProjectIDQuotaID $$
CREATE PROCEDURE GetProjectQuotaMonitorCriteriaByProjectIDQuotaID(IN ProjectId INT, IN QuotaId INT)
BEGIN
    SELECT d.QuestionID, MIN(d.Criteria) AS Criteria, MIN(d.QuestionCategoryId) AS QuestionCategoryId, SUM(d.Quota) AS Quota,
           SUM(d.AchievedCount) AS AchievedCount
    FROM ProjectQuotaMonitorDetails d
    WHERE d.ProjectId = ProjectId AND d.QuotaId = QuotaId
    GROUP BY d.QuestionID ORDER BY MIN(d.ID);
END $$

DROP PROCEDURE IF EXISTS DeleteProjectQuotaMonitorByProjectIDQuotaID $$
CREATE PROCEDURE DeleteProjectQuotaMonitorByProjectIDQuotaID(IN ProjectId INT, IN QuotaId INT)
BEGIN
    DELETE d FROM ProjectQuotaMonitorDetails d WHERE d.ProjectId = ProjectId AND d.QuotaId = QuotaId;
END $$

-- 1 when every row of the quota with a target has reached it (the quota is full), else 0.
DROP PROCEDURE IF EXISTS getProjectQuotaMonitorStatus $$
CREATE PROCEDURE getProjectQuotaMonitorStatus(IN quotaid INT)
BEGIN
    SELECT IF(COUNT(*) > 0 AND SUM(d.AchievedCount < d.Quota) = 0, 1, 0) AS QuotaStatus
    FROM ProjectQuotaMonitorDetails d WHERE d.QuotaId = quotaid AND d.Quota > 0;
END $$

-- Vendor portal: the external samples of the vendor with this GUID key, with their field figures;
-- optionally one project and one project status. Not called by the code itself.
DROP PROCEDURE IF EXISTS VendorSamples $$
CREATE PROCEDURE VendorSamples(IN VendorKey CHAR(36), IN ProjectId INT, IN StatusId INT)
BEGIN
    SELECT p.ID AS ProjectID, p.ProjectName, p.StatusID AS ProjectStatusID, ps.StatusName AS ProjectStatus,
           s.ID AS SampleID, s.SampleName, e.ID AS ExternalSampleID, v.ID AS VendorID, v.VendorName,
           COUNT(x.ID) AS Total, IFNULL(SUM(x.PanelistSurveyStatus = 3), 0) AS Completed,
           IFNULL(SUM(x.PanelistSurveyStatus = 4), 0) AS `Terminated`, IFNULL(SUM(x.PanelistSurveyStatus = 5), 0) AS QuotaFull,
           IFNULL(SUM(x.PanelistSurveyStatus = 6), 0) AS QualityFail
    FROM Vendor v
    JOIN ExternalSample e ON e.ExternalVendorId = v.ID
    JOIN ProjectSample s ON s.ID = e.ProjectSampleId
    JOIN Project p ON p.ID = s.ProjectId
    LEFT JOIN ProjectStatus ps ON ps.ID = p.StatusID
    LEFT JOIN PanelistSurvey x ON x.SampleID = s.ID AND x.IsTest = 0
    WHERE v.VendorKey = VendorKey AND e.IsActive = 1
      AND (IFNULL(ProjectId, 0) = 0 OR p.ID = ProjectId)
      AND (IFNULL(StatusId, 0) = 0 OR p.StatusID = StatusId)
    GROUP BY p.ID, p.ProjectName, p.StatusID, ps.StatusName, s.ID, s.SampleName, e.ID, v.ID, v.VendorName
    ORDER BY p.ID DESC, s.ID;
END $$

DROP PROCEDURE IF EXISTS GetExternalSampleforAPIVendors $$
CREATE PROCEDURE GetExternalSampleforAPIVendors(IN VendorKey CHAR(36))
BEGIN
    CALL VendorSamples(VendorKey, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS GetExtSampleforVendorProject $$
CREATE PROCEDURE GetExtSampleforVendorProject(IN VendorKey CHAR(36), IN ProjectId INT)
BEGIN
    CALL VendorSamples(VendorKey, IFNULL(ProjectId, -1), NULL);
END $$

DROP PROCEDURE IF EXISTS GetExtSampleforVendorProjectStatus $$
CREATE PROCEDURE GetExtSampleforVendorProjectStatus(IN VendorKey CHAR(36), IN ProjectId INT, IN StatusId INT)
BEGIN
    CALL VendorSamples(VendorKey, IFNULL(ProjectId, -1), StatusId);
END $$

DROP PROCEDURE IF EXISTS GetExtSampleforVendorStatus $$
CREATE PROCEDURE GetExtSampleforVendorStatus(IN VendorKey CHAR(36), IN StatusId INT)
BEGIN
    CALL VendorSamples(VendorKey, NULL, StatusId);
END $$

-- The vendor's respondents in a project, with one survey status (0 = all).
DROP PROCEDURE IF EXISTS GetExternalSampleforAPIVendorsExport $$
CREATE PROCEDURE GetExternalSampleforAPIVendorsExport(IN VendorKey CHAR(36), IN Projectid INT, IN statusid INT)
BEGIN
    SELECT x.UniqueID, x.ProjectID, p.ProjectName, x.SampleID, s.SampleName, x.PanelistSurveyStatus AS StatusID, st.StatusName,
           x.StartDate, x.EndDate
    FROM Vendor v
    JOIN ExternalSample e ON e.ExternalVendorId = v.ID
    JOIN ProjectSample s ON s.ID = e.ProjectSampleId
    JOIN Project p ON p.ID = s.ProjectId
    JOIN PanelistSurvey x ON x.SampleID = s.ID AND x.IsTest = 0
    LEFT JOIN SurveyStatus st ON st.ID = x.PanelistSurveyStatus
    WHERE v.VendorKey = VendorKey AND e.IsActive = 1 AND p.ID = Projectid
      AND (IFNULL(statusid, 0) = 0 OR x.PanelistSurveyStatus = statusid)
    ORDER BY x.ID;
END $$

-- Redirect links (the portal's end pages a client survey sends panelists back to): of one group's
-- projects, of one project, or of every project.
DROP PROCEDURE IF EXISTS ReuseRedirectLinks $$
CREATE PROCEDURE ReuseRedirectLinks(IN ProjectID INT, IN ProjectGroupID INT)
BEGIN
    SELECT p.ID AS ProjectID, p.ProjectName, p.ProjectGroupID, p.CompleteLink, p.TerminateLink, p.QuotaFullLink, p.QualityFailLink
    FROM Project p
    WHERE p.IsActive = 1
      AND (IFNULL(ProjectGroupID, 0) <> 0 AND p.ProjectGroupID = ProjectGroupID
           OR IFNULL(ProjectGroupID, 0) = 0 AND (IFNULL(ProjectID, 0) = 0 OR p.ID = ProjectID))
    ORDER BY p.ID DESC;
END $$

-- With CloneProjectID: copies the redirect links of ProjectID onto CloneProjectID and returns the
-- copy; without: returns ProjectID's links to clone.
DROP PROCEDURE IF EXISTS CloneRedirectLinks $$
CREATE PROCEDURE CloneRedirectLinks(IN ProjectID INT, IN CloneProjectID INT)
BEGIN
    IF IFNULL(CloneProjectID, 0) <> 0 THEN
        UPDATE Project t JOIN Project src ON src.ID = ProjectID
        SET t.CompleteLink = src.CompleteLink, t.TerminateLink = src.TerminateLink, t.QuotaFullLink = src.QuotaFullLink,
            t.QualityFailLink = src.QualityFailLink, t.ModifiedDate = NOW()
        WHERE t.ID = CloneProjectID;
    END IF;
    SELECT p.ID AS ProjectID, p.ProjectName, p.CompleteLink, p.TerminateLink, p.QuotaFullLink, p.QualityFailLink
    FROM Project p WHERE p.ID = IF(IFNULL(CloneProjectID, 0) <> 0, CloneProjectID, ProjectID);
END $$

-- A project's set-up (its survey request form) with each sample, to start a new project from it.
DROP PROCEDURE IF EXISTS ReuseExistingProjectSRF $$
CREATE PROCEDURE ReuseExistingProjectSRF(IN ProjectID INT)
BEGIN
    SELECT p.ID AS ProjectID, p.ProjectName, p.MarketId, p.ProjectGroupID, p.ClientSurveyURL, p.UsersAllowAccess,
           s.ID AS SampleID, s.SampleName, s.Description, s.SampleSize, s.NumberNeeded, s.MarketId AS SampleMarketId,
           s.IsExternalSample, s.CompletesPointsSample
    FROM Project p
    LEFT JOIN ProjectSample s ON s.ProjectId = p.ID AND s.IsActive = 1
    WHERE p.ID = ProjectID
    ORDER BY s.ID;
END $$

DROP PROCEDURE IF EXISTS GetProjectLinkbyID $$
CREATE PROCEDURE GetProjectLinkbyID(IN ProjectID INT)
BEGIN
    SELECT p.ID AS ProjectID, p.ClientSurveyURL, p.CompleteLink, p.TerminateLink, p.QuotaFullLink, p.QualityFailLink,
           (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'InternalSurveyUrl') AS InternalSurveyUrl
    FROM Project p WHERE p.ID = ProjectID;
END $$

-- The project's end-page links, one row per survey status.
DROP PROCEDURE IF EXISTS Getendpagelinksbyproject $$
CREATE PROCEDURE Getendpagelinksbyproject(IN Projectid INT)
BEGIN
    SELECT 3 AS StatusID, 'Completed' AS StatusName, p.CompleteLink AS Link FROM Project p WHERE p.ID = Projectid
    UNION ALL SELECT 4, 'Terminated', p.TerminateLink FROM Project p WHERE p.ID = Projectid
    UNION ALL SELECT 5, 'Quota Full', p.QuotaFullLink FROM Project p WHERE p.ID = Projectid
    UNION ALL SELECT 6, 'Quality Fail', p.QualityFailLink FROM Project p WHERE p.ID = Projectid;
END $$

DROP PROCEDURE IF EXISTS ClientSurveyURLUpdate $$
CREATE PROCEDURE ClientSurveyURLUpdate(IN ProjectID INT, IN URL TEXT)
BEGIN
    UPDATE Project p SET p.ClientSurveyURL = URL, p.ModifiedDate = NOW() WHERE p.ID = ProjectID;
END $$

-- The project's redirects: 0 none, 1 single (one link for every end), 2 double (complete and
-- terminate apart).
DROP PROCEDURE IF EXISTS Projectredirectscheck $$
CREATE PROCEDURE Projectredirectscheck(IN ProjectID INT)
BEGIN
    SELECT CASE WHEN IFNULL(p.CompleteLink, '') = '' AND IFNULL(p.TerminateLink, '') = '' THEN 0
                WHEN IFNULL(p.CompleteLink, '') = '' OR IFNULL(p.TerminateLink, '') = '' OR p.CompleteLink = p.TerminateLink THEN 1
                ELSE 2 END AS RedirectType
    FROM Project p WHERE p.ID = ProjectID;
END $$

-- De-duplication: the other projects of the project's group, as a comma-separated id list.
DROP PROCEDURE IF EXISTS GetDeDupeProject $$
CREATE PROCEDURE GetDeDupeProject(IN ProjectID INT)
BEGIN
    SELECT IFNULL(GROUP_CONCAT(o.ID ORDER BY o.ID), '') AS DeDupeProjects
    FROM Project p JOIN Project o ON o.ProjectGroupID = p.ProjectGroupID AND o.ID <> p.ID
    WHERE p.ID = ProjectID AND p.ProjectGroupID <> 0;
END $$

-- Splits RowData on SplitOn: one row per piece, trimmed.
DROP PROCEDURE IF EXISTS PrcSplit $$
CREATE PROCEDURE PrcSplit(IN RowData TEXT, IN SplitOn VARCHAR(10))
BEGIN
    DECLARE sep VARCHAR(10) DEFAULT IF(IFNULL(SplitOn, '') = '', ',', SplitOn);
    DECLARE rest TEXT DEFAULT IFNULL(RowData, '');
    DECLARE pos INT;
    DECLARE n INT DEFAULT 0;
    DROP TEMPORARY TABLE IF EXISTS tmpPrcSplit;
    CREATE TEMPORARY TABLE tmpPrcSplit (ID INT, Data TEXT);
    WHILE rest <> '' DO
        SET pos = LOCATE(sep, rest);
        SET n = n + 1;
        IF pos = 0 THEN
            INSERT INTO tmpPrcSplit VALUES (n, TRIM(rest));
            SET rest = '';
        ELSE
            INSERT INTO tmpPrcSplit VALUES (n, TRIM(LEFT(rest, pos - 1)));
            SET rest = SUBSTRING(rest, pos + CHAR_LENGTH(sep));
        END IF;
    END WHILE;
    SELECT t.ID, t.Data FROM tmpPrcSplit t ORDER BY t.ID;
    DROP TEMPORARY TABLE tmpPrcSplit;
END $$

-- A new project group id.
DROP PROCEDURE IF EXISTS ProjectGroupIDGet $$
CREATE PROCEDURE ProjectGroupIDGet()
BEGIN
    INSERT INTO ProjectGroup (CreatedDate) VALUES (NOW());
    SELECT LAST_INSERT_ID() AS ProjectGroupID;
END $$

-- The projects of every group, or of one.
DROP PROCEDURE IF EXISTS ProjectGroupIDGetAll $$
CREATE PROCEDURE ProjectGroupIDGetAll(IN projectgroupid INT)
BEGIN
    SELECT p.ProjectGroupID, p.ID AS ProjectID, p.ProjectName, p.MarketId, p.StatusID
    FROM Project p
    WHERE p.ProjectGroupID <> 0 AND (IFNULL(projectgroupid, 0) = 0 OR p.ProjectGroupID = projectgroupid)
    ORDER BY p.ProjectGroupID, p.ID;
END $$

-- The group's projects of this market (a group's projects share one market).
DROP PROCEDURE IF EXISTS validatemarketforGroupid $$
CREATE PROCEDURE validatemarketforGroupid(IN marketid INT, IN projectgroupid INT)
BEGIN
    SELECT p.ID AS ProjectID, p.MarketId FROM Project p WHERE p.ProjectGroupID = projectgroupid AND p.MarketId = marketid;
END $$

-- 1 when panelists have been drawn into any sample of the project, else 0.
DROP PROCEDURE IF EXISTS CheckIfSampleDrawn $$
CREATE PROCEDURE CheckIfSampleDrawn(IN ProjectID INT)
BEGIN
    SELECT IF(EXISTS(SELECT 1 FROM PanelistSurvey x WHERE x.ProjectID = ProjectID AND x.IsTest = 0), 1, 0) AS IsDrawn;
END $$

-- The e-mail schedules set up for the project.
DROP PROCEDURE IF EXISTS IsProjectInEmailSchedule $$
CREATE PROCEDURE IsProjectInEmailSchedule(IN ProjectID INT)
BEGIN
    SELECT es.ID, es.EmailRowId, es.ProjectID, es.IsEmailScheduled, es.BatchStartTime
    FROM EmailSchedule es WHERE es.ProjectID = ProjectID ORDER BY es.ID;
END $$

-- The selection criteria of a sample, one row per expression element.
DROP PROCEDURE IF EXISTS GetSampleCreteria $$
CREATE PROCEDURE GetSampleCreteria(IN SampleID INT)
BEGIN
    SELECT c.ID AS SelectionCriteriaId, c.SampleId, c.ProjectID, c.CombinedFinalExpression, e.ID AS ElementId,
           e.QuestionId, e.AnswerChoiceId, e.OperatorText, e.QuestionText, e.AnswerText, e.Category
    FROM SelectionCriteria c
    LEFT JOIN SelectionCriteriaExpressionElement e ON e.SelectionCriteriaId = c.ID
    WHERE c.SampleId = SampleID
    ORDER BY c.ID, e.ID;
END $$

-- Other criteria (reminders and the like) of a sample or project, of one type, for one reminder.
DROP PROCEDURE IF EXISTS GetFilterCriteriaForOthers $$
CREATE PROCEDURE GetFilterCriteriaForOthers(IN SampleID INT, IN ProjectID INT, IN CriteriaType INT, IN ReminderID INT)
BEGIN
    SELECT o.ID, o.SampleId, o.ProjectId, o.CriteriaType, o.CombinedFinalExpression, o.ReminderID, o.ReminderType
    FROM SelectionCriteriaOthers o
    WHERE (IFNULL(SampleID, 0) = 0 OR o.SampleId = SampleID)
      AND (IFNULL(ProjectID, 0) = 0 OR o.ProjectId = ProjectID)
      AND (CriteriaType IS NULL OR o.CriteriaType = CriteriaType)
      AND (IFNULL(ReminderID, 0) = 0 OR o.ReminderID = ReminderID)
    ORDER BY o.ID;
END $$

-- A sample's survey links: the client's survey URL and the project's complete and terminate links.
DROP PROCEDURE IF EXISTS GETSurveyUrl $$
CREATE PROCEDURE GETSurveyUrl(IN SampleID INT)
BEGIN
    SELECT s.ID AS SampleID, p.ID AS ProjectID, p.ClientSurveyURL, p.CompleteLink, p.TerminateLink, p.QuotaFullLink, p.QualityFailLink
    FROM ProjectSample s JOIN Project p ON p.ID = s.ProjectId WHERE s.ID = SampleID;
END $$

DROP PROCEDURE IF EXISTS GetSurveyurlbyuniquied $$
CREATE PROCEDURE GetSurveyurlbyuniquied(IN Uniqueid VARCHAR(100))
BEGIN
    SELECT x.UniqueID, x.ProjectID, x.SampleID, x.SurveyUrl, x.PanelStationUrl, p.ClientSurveyURL
    FROM PanelistSurvey x LEFT JOIN Project p ON p.ID = x.ProjectID WHERE x.UniqueID = Uniqueid;
END $$

-- The partner API's rate for an incidence rate, interview length and speciality.
DROP PROCEDURE IF EXISTS API_Ratecardget $$
CREATE PROCEDURE API_Ratecardget(IN IR INT, IN LOI INT, IN Speciality INT)
BEGIN
    SELECT r.Rate FROM APIRateCard r
    WHERE r.Speciality = Speciality AND IR BETWEEN r.IRFrom AND r.IRTo AND LOI BETWEEN r.LOIFrom AND r.LOITo
    ORDER BY r.ID LIMIT 1;
END $$

-- A panelist enters a survey (the portal link): records the entry, browser and mode, and returns the
-- unique id's survey status as text: 2 (started) on a first entry, the final status when the
-- survey is already over, 0 when the unique id is unknown and cannot be recorded. An unknown unique
-- id is recorded in test mode, or for an existing sample (an external respondent).
DROP PROCEDURE IF EXISTS PanelistSurveySave $$
CREATE PROCEDURE PanelistSurveySave(IN UniqueID VARCHAR(100), IN PanelistID VARCHAR(20), IN SurveyUrl TEXT, IN ProjectID VARCHAR(20),
    IN SampleID VARCHAR(20), IN Mode VARCHAR(50), IN ClientUrl TEXT, IN BrowserNameVersion VARCHAR(250), IN BrowserExtraInfo TEXT,
    IN IsMobilebrowser VARCHAR(10))
BEGIN
    DECLARE cur INT DEFAULT NULL;
    DECLARE sid INT DEFAULT CAST(NULLIF(TRIM(SampleID), '') AS INT);
    DECLARE pid INT DEFAULT CAST(NULLIF(TRIM(ProjectID), '') AS INT);
    DECLARE isTest TINYINT(1) DEFAULT IF(LOWER(IFNULL(Mode, '')) = 'test', 1, 0);
    DECLARE mobile TINYINT(1) DEFAULT IF(LOWER(IFNULL(IsMobilebrowser, '')) IN ('1', 'true', 'yes'), 1, 0);
    SELECT x.PanelistSurveyStatus INTO cur FROM PanelistSurvey x WHERE x.UniqueID = UniqueID;
    IF cur IS NULL THEN
        IF isTest = 0 AND NOT EXISTS(SELECT 1 FROM ProjectSample s WHERE s.ID = sid) THEN
            SELECT '0' AS Status;
        ELSE
            IF IFNULL(pid, 0) = 0 THEN
                SELECT s.ProjectId INTO pid FROM ProjectSample s WHERE s.ID = sid;
            END IF;
            INSERT INTO PanelistSurvey (PanelistID, ProjectID, SampleID, UniqueID, SurveyUrl, ClientUrl, PanelistSurveyStatus, IsTest, Mode,
                BrowserNameVersion, BrowserExtraInfo, IsMobileBrowser, StartDate, CreatedDate)
            VALUES (IFNULL(CAST(NULLIF(TRIM(PanelistID), '') AS INT), 0), IFNULL(pid, 0), IFNULL(sid, 0), UniqueID, SurveyUrl, ClientUrl, 2,
                isTest, Mode, BrowserNameVersion, BrowserExtraInfo, mobile, NOW(), NOW());
            SELECT '2' AS Status;
        END IF;
    ELSEIF cur >= 3 THEN
        SELECT CAST(cur AS CHAR) AS Status;
    ELSE
        UPDATE PanelistSurvey x
        SET x.PanelistSurveyStatus = 2, x.StartDate = IFNULL(x.StartDate, NOW()), x.Mode = Mode, x.ClientUrl = IFNULL(ClientUrl, x.ClientUrl),
            x.BrowserNameVersion = BrowserNameVersion, x.BrowserExtraInfo = BrowserExtraInfo, x.IsMobileBrowser = mobile,
            x.IsTest = GREATEST(x.IsTest, isTest), x.ModifiedDate = NOW()
        WHERE x.UniqueID = UniqueID;
        SELECT '2' AS Status;
    END IF;
END $$

DROP PROCEDURE IF EXISTS SampleIDByUniqueIDGet $$
CREATE PROCEDURE SampleIDByUniqueIDGet(IN uniqueID VARCHAR(100))
BEGIN
    SELECT x.SampleID FROM PanelistSurvey x WHERE x.UniqueID = uniqueID;
END $$

-- Where a unique id stands: its panelist, project, sample and survey status.
DROP PROCEDURE IF EXISTS GetSurveySatus $$
CREATE PROCEDURE GetSurveySatus(IN UniqueID VARCHAR(100))
BEGIN
    SELECT x.UniqueID, x.PanelistID, x.ProjectID, x.SampleID, x.PanelistSurveyStatus, st.StatusName, p.ProjectName,
           p.StatusID AS ProjectStatusID, x.SurveyUrl, p.ClientSurveyURL, x.IsTest, x.IsEmailOpened, x.IsMobileBrowser, x.IsMobAppClick
    FROM PanelistSurvey x
    LEFT JOIN SurveyStatus st ON st.ID = x.PanelistSurveyStatus
    LEFT JOIN Project p ON p.ID = x.ProjectID
    WHERE x.UniqueID = UniqueID;
END $$

-- The same, after recording the mobile device the panelist came with (and whether from the app).
DROP PROCEDURE IF EXISTS GetSurveySatus_Ismobile $$
CREATE PROCEDURE GetSurveySatus_Ismobile(IN UniqueID VARCHAR(100), IN MobiledeviceManufac VARCHAR(250), IN MobiledeviceModel VARCHAR(250),
    IN UA_string TEXT, IN IsMobAppClick TINYINT(1))
BEGIN
    UPDATE PanelistSurvey x
    SET x.MobileDeviceManufacturer = MobiledeviceManufac, x.MobileDeviceModel = MobiledeviceModel, x.UAString = UA_string,
        x.IsMobileBrowser = IF(IFNULL(MobiledeviceManufac, '') <> '' OR IFNULL(MobiledeviceModel, '') <> '', 1, x.IsMobileBrowser),
        x.IsMobAppClick = IFNULL(IsMobAppClick, x.IsMobAppClick), x.ModifiedDate = NOW()
    WHERE x.UniqueID = UniqueID;
    CALL GetSurveySatus(UniqueID);
END $$

-- Whether the panelist of a unique id may take the survey: not when another entry of the same project
-- came from the same IP address.
DROP PROCEDURE IF EXISTS Uservalidationstatusget $$
CREATE PROCEDURE Uservalidationstatusget(IN Uniqueid VARCHAR(100))
BEGIN
    SELECT x.UniqueID, x.IPAddress,
           (SELECT COUNT(*) FROM PanelistSurvey o WHERE o.ProjectID = x.ProjectID AND o.ID <> x.ID AND o.IPAddress = x.IPAddress
               AND o.PanelistSurveyStatus >= 2 AND o.IsTest = 0) AS DuplicateIPCount,
           IF(EXISTS(SELECT 1 FROM PanelistSurvey o WHERE o.ProjectID = x.ProjectID AND o.ID <> x.ID AND o.IPAddress = x.IPAddress
               AND o.PanelistSurveyStatus >= 2 AND o.IsTest = 0), 0, 1) AS IsValid
    FROM PanelistSurvey x WHERE x.UniqueID = Uniqueid;
END $$

-- A panelist who failed validation: the survey ends with status 8 (unless it already ended).
DROP PROCEDURE IF EXISTS Surveyvalidationterminates $$
CREATE PROCEDURE Surveyvalidationterminates(IN Uniqueid VARCHAR(100))
BEGIN
    UPDATE PanelistSurvey x SET x.PanelistSurveyStatus = 8, x.EndDate = NOW(), x.ModifiedDate = NOW()
    WHERE x.UniqueID = Uniqueid AND x.PanelistSurveyStatus < 3;
END $$

DROP PROCEDURE IF EXISTS PanelistSurveyIPAddresssave $$
CREATE PROCEDURE PanelistSurveyIPAddresssave(IN Uniqueid VARCHAR(100), IN IPAddress VARCHAR(100))
BEGIN
    UPDATE PanelistSurvey x SET x.IPAddress = IPAddress, x.ModifiedDate = NOW() WHERE x.UniqueID = Uniqueid;
END $$

DROP PROCEDURE IF EXISTS PanelistSurveyPreviouspageurlsave $$
CREATE PROCEDURE PanelistSurveyPreviouspageurlsave(IN Uniqueid VARCHAR(100), IN Previouspage TEXT, IN Ishttps TINYINT(1))
BEGIN
    UPDATE PanelistSurvey x SET x.PreviousPage = Previouspage, x.IsHttps = IFNULL(Ishttps, 0), x.ModifiedDate = NOW()
    WHERE x.UniqueID = Uniqueid;
END $$

-- 1 when the unique id's entry is a test entry (of the project, when one is given), else 0.
DROP PROCEDURE IF EXISTS PanelistsurveytestingGet $$
CREATE PROCEDURE PanelistsurveytestingGet(IN ProjectID INT, IN UniqueID VARCHAR(100))
BEGIN
    SELECT IF(EXISTS(SELECT 1 FROM PanelistSurvey x WHERE x.UniqueID = UniqueID AND x.IsTest = 1
        AND (IFNULL(ProjectID, 0) = 0 OR x.ProjectID = ProjectID)), 1, 0) AS IsTest;
END $$

-- Who is behind a unique id: Test, External (a vendor's respondent) or Internal (a panelist).
DROP PROCEDURE IF EXISTS GetPanelistType $$
CREATE PROCEDURE GetPanelistType(IN UniqueID VARCHAR(100), IN ProjectID INT)
BEGIN
    SELECT CASE WHEN x.IsTest = 1 THEN 'Test' WHEN IFNULL(s.IsExternalSample, 0) = 1 THEN 'External' ELSE 'Internal' END AS PanelistType
    FROM PanelistSurvey x LEFT JOIN ProjectSample s ON s.ID = x.SampleID
    WHERE x.UniqueID = UniqueID AND (IFNULL(ProjectID, 0) = 0 OR x.ProjectID = ProjectID);
END $$

-- Checks a survey status update for a unique id (not called by the code itself). Result row, the
-- same seven columns as ProjectStatusupdate: IsValid, Message, UniqueID, PanelistID, StatusID (the
-- current one), SampleID, ProjectName.
DROP PROCEDURE IF EXISTS StatusUpdateCheck $$
CREATE PROCEDURE StatusUpdateCheck(IN UniqueID VARCHAR(100), IN StatusID INT, IN ProjectNID VARCHAR(20), OUT ok TINYINT(1), OUT msg VARCHAR(100))
BEGIN
    DECLARE cur INT DEFAULT NULL;
    DECLARE pid INT;
    SELECT x.PanelistSurveyStatus, x.ProjectID INTO cur, pid FROM PanelistSurvey x WHERE x.UniqueID = UniqueID;
    SET ok = 0;
    IF cur IS NULL THEN SET msg = 'Unique id not issued';
    ELSEIF IFNULL(CAST(NULLIF(TRIM(ProjectNID), '') AS INT), 0) NOT IN (0, pid) THEN SET msg = 'Unique id of another project';
    ELSEIF cur >= 3 THEN SET msg = 'Survey already ended';
    ELSEIF NOT EXISTS(SELECT 1 FROM SurveyStatus st WHERE st.ID = StatusID AND st.IsFinal = 1) THEN SET msg = 'Invalid status';
    ELSE SET ok = 1, msg = 'Valid';
    END IF;
END $$

DROP PROCEDURE IF EXISTS ProjectStatusupdateValidation $$
CREATE PROCEDURE ProjectStatusupdateValidation(IN UniqueID VARCHAR(100), IN StatusID INT, IN ProjectNID VARCHAR(20))
BEGIN
    DECLARE ok TINYINT(1);
    DECLARE msg VARCHAR(100);
    CALL StatusUpdateCheck(UniqueID, StatusID, ProjectNID, ok, msg);
    SELECT CAST(ok AS SIGNED) AS IsValid, msg AS Message, UniqueID AS UniqueID, IFNULL(x.PanelistID, 0) AS PanelistID,
           IFNULL(x.PanelistSurveyStatus, 0) AS StatusID, IFNULL(x.SampleID, 0) AS SampleID, IFNULL(p.ProjectName, '') AS ProjectName
    FROM (SELECT 1 AS one) o
    LEFT JOIN PanelistSurvey x ON x.UniqueID = UniqueID
    LEFT JOIN Project p ON p.ID = x.ProjectID;
END $$

-- A panelist comes back from the client's survey with a final status. A valid update ends the survey;
-- a complete that brings the project's completes up to its target (the samples' NumberNeeded)
-- completes the project (status 3) and sets IsProjectComplete, once.
DROP PROCEDURE IF EXISTS ProjectStatusupdate $$
CREATE PROCEDURE ProjectStatusupdate(IN UniqueID VARCHAR(100), IN StatusID INT, IN ProjectNID VARCHAR(20), OUT IsProjectComplete TINYINT(1))
BEGIN
    DECLARE ok TINYINT(1);
    DECLARE msg VARCHAR(100);
    DECLARE pid INT;
    DECLARE target INT;
    DECLARE completes INT;
    SET IsProjectComplete = 0;
    CALL StatusUpdateCheck(UniqueID, StatusID, ProjectNID, ok, msg);
    IF ok = 1 THEN
        UPDATE PanelistSurvey x SET x.PanelistSurveyStatus = StatusID, x.EndDate = NOW(), x.ModifiedDate = NOW() WHERE x.UniqueID = UniqueID;
        SET msg = 'Updated';
        SELECT x.ProjectID INTO pid FROM PanelistSurvey x WHERE x.UniqueID = UniqueID AND x.IsTest = 0;
        IF StatusID = 3 AND pid IS NOT NULL THEN
            SELECT IFNULL(SUM(s.NumberNeeded), 0) INTO target FROM ProjectSample s WHERE s.ProjectId = pid AND s.IsActive = 1;
            SELECT COUNT(*) INTO completes FROM PanelistSurvey x WHERE x.ProjectID = pid AND x.IsTest = 0 AND x.PanelistSurveyStatus = 3;
            IF target > 0 AND completes >= target AND EXISTS(SELECT 1 FROM Project p WHERE p.ID = pid AND p.StatusID <> 3) THEN
                UPDATE Project p SET p.StatusID = 3, p.ModifiedDate = NOW() WHERE p.ID = pid;
                SET IsProjectComplete = 1;
            END IF;
        END IF;
    END IF;
    SELECT CAST(ok AS SIGNED) AS Result, msg AS Message, UniqueID AS UniqueID, IFNULL(x.PanelistID, 0) AS PanelistID,
           IFNULL(x.PanelistSurveyStatus, 0) AS StatusID, IFNULL(x.SampleID, 0) AS SampleID, IFNULL(p.ProjectName, '') AS ProjectName
    FROM (SELECT 1 AS one) o
    LEFT JOIN PanelistSurvey x ON x.UniqueID = UniqueID
    LEFT JOIN Project p ON p.ID = x.ProjectID;
END $$

-- Bulk status update (e.g. the client's reconciliation): rows (UniqueID, StatusID); each known unique
-- id takes the status given. Returns each row with Updated 1/0.
DROP PROCEDURE IF EXISTS PanelistSurveyStatusupdate $$
CREATE PROCEDURE PanelistSurveyStatusupdate(IN PanelistSurveyStatusTable LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpStatusUpdate;
    CREATE TEMPORARY TABLE tmpStatusUpdate AS
        SELECT t.UniqueID, t.StatusID FROM JSON_TABLE(IFNULL(PanelistSurveyStatusTable, '[]'), '$[*]' COLUMNS(
            UniqueID VARCHAR(100) PATH '$[0]', StatusID INT PATH '$[1]')) AS t;
    UPDATE PanelistSurvey x JOIN tmpStatusUpdate t ON t.UniqueID = x.UniqueID
    SET x.PanelistSurveyStatus = t.StatusID, x.EndDate = IF(t.StatusID >= 3, NOW(), x.EndDate), x.ModifiedDate = NOW();
    SELECT t.UniqueID, t.StatusID, IF(x.ID IS NULL, 0, 1) AS Updated
    FROM tmpStatusUpdate t LEFT JOIN PanelistSurvey x ON x.UniqueID = t.UniqueID;
    DROP TEMPORARY TABLE tmpStatusUpdate;
END $$

-- One question's answer captured on the way through a survey (its own connection).
DROP PROCEDURE IF EXISTS usp_panelistsurveydatacapture $$
CREATE PROCEDURE usp_panelistsurveydatacapture(IN UniqueID VARCHAR(100), IN StatusID INT, IN ProjectNID VARCHAR(20), IN QId VARCHAR(50),
    IN Ansid VARCHAR(500), IN sampletype VARCHAR(50))
BEGIN
    INSERT INTO PanelistSurveyDataCapture (UniqueID, StatusID, ProjectID, QId, Ansid, SampleType, CreatedDate)
    VALUES (UniqueID, StatusID, IFNULL(CAST(NULLIF(TRIM(ProjectNID), '') AS INT), 0), QId, Ansid, sampletype, NOW());
END $$

-- Where the vendor wants its respondent sent back for this status, with the unique id filled in.
DROP PROCEDURE IF EXISTS GetUrlForExternalsample $$
CREATE PROCEDURE GetUrlForExternalsample(IN UniqueID VARCHAR(100), IN StatusID INT)
BEGIN
    SELECT REPLACE(CASE StatusID WHEN 3 THEN e.ExternalVendorCompletesLink WHEN 4 THEN e.ExternalVendorTerminatesLink
                WHEN 5 THEN e.ExternalVendorQuotaFullLink WHEN 6 THEN e.ExternalVendorclientqualityfaillink
                WHEN 7 THEN e.ExternalVendorpanelduplicatelink ELSE NULL END, '<#uniqueid#>', x.UniqueID) AS Url
    FROM PanelistSurvey x JOIN ExternalSample e ON e.ProjectSampleId = x.SampleID AND e.IsActive = 1
    WHERE x.UniqueID = UniqueID
    ORDER BY e.ID DESC LIMIT 1;
END $$

-- The finishing page (HTML) of this type in a language of the unique id's project market (its
-- default language first).
DROP PROCEDURE IF EXISTS GetFinishingPageTemplate $$
CREATE PROCEDURE GetFinishingPageTemplate(IN UniqueID VARCHAR(100), IN TemplateTypeID INT)
BEGIN
    SELECT f.TemplateContent
    FROM PanelistSurvey x JOIN Project p ON p.ID = x.ProjectID
    JOIN FinishingPageTemplate f ON f.TemplateType = TemplateTypeID AND f.IsActive = 1
    LEFT JOIN MarketLanguage ml ON ml.MarketId = p.MarketId AND ml.LanguageId = f.LanguageID AND ml.IsActive = 1
    WHERE x.UniqueID = UniqueID AND (ml.ID IS NOT NULL OR f.MarketID <> 0 AND f.MarketID = p.MarketId)
    ORDER BY IFNULL(ml.IsDefault, 0) DESC, f.ID DESC LIMIT 1;
END $$

-- The project's end links with the unique id filled in, to try a survey's ends.
DROP PROCEDURE IF EXISTS testing_ProjectUrl $$
CREATE PROCEDURE testing_ProjectUrl(IN UniqueID VARCHAR(100))
BEGIN
    SELECT x.UniqueID, x.ProjectID, REPLACE(p.CompleteLink, '<#uniqueid#>', x.UniqueID) AS CompleteLink,
           REPLACE(p.TerminateLink, '<#uniqueid#>', x.UniqueID) AS TerminateLink,
           REPLACE(p.QuotaFullLink, '<#uniqueid#>', x.UniqueID) AS QuotaFullLink,
           REPLACE(p.QualityFailLink, '<#uniqueid#>', x.UniqueID) AS QualityFailLink
    FROM PanelistSurvey x JOIN Project p ON p.ID = x.ProjectID WHERE x.UniqueID = UniqueID;
END $$

-- The e-mail addresses of the project's team (its creator and the users given access), comma-separated.
DROP PROCEDURE IF EXISTS SMEmailIDsGet $$
CREATE PROCEDURE SMEmailIDsGet(IN ProjectID INT)
BEGIN
    SELECT IFNULL(GROUP_CONCAT(u.Email ORDER BY u.ID SEPARATOR ','), '') AS EmailIDs
    FROM Project p JOIN Users u ON (u.ID = p.CreatedBy OR FIND_IN_SET(u.ID, REPLACE(IFNULL(p.UsersAllowAccess, ''), ' ', '')) > 0)
    WHERE p.ID = ProjectID AND u.IsActive = 1 AND IFNULL(u.Email, '') <> '';
END $$

-- Routing: the live samples the panelist of the unique id is listed for (SavePanelistIdsForRouting) and
-- has not been invited to, that still need completes, in the order listed, as tmpRoutingSample.
DROP PROCEDURE IF EXISTS RoutingSamples $$
CREATE PROCEDURE RoutingSamples(IN UniqueID VARCHAR(100))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpRoutingSample;
    CREATE TEMPORARY TABLE tmpRoutingSample AS
    SELECT r.ID AS RouteID, s.ProjectId AS ProjectID, r.SampleID, p.ProjectName, p.ClientSurveyURL
    FROM PanelistSurvey x
    JOIN SampleRoutingPanelist r ON r.PanelistID = x.PanelistID
    JOIN ProjectSample s ON s.ID = r.SampleID AND s.IsActive = 1
    JOIN Project p ON p.ID = s.ProjectId AND p.StatusID = 2 AND p.IsActive = 1
    WHERE x.UniqueID = UniqueID AND x.PanelistID <> 0
      AND NOT EXISTS(SELECT 1 FROM PanelistSurvey o WHERE o.PanelistID = x.PanelistID AND o.SampleID = r.SampleID)
      AND (s.NumberNeeded = 0 OR s.NumberNeeded > (SELECT COUNT(*) FROM PanelistSurvey c WHERE c.SampleID = s.ID AND c.IsTest = 0 AND c.PanelistSurveyStatus = 3));
END $$

DROP PROCEDURE IF EXISTS RoutingSurvey_new $$
CREATE PROCEDURE RoutingSurvey_new(IN UniqueID VARCHAR(100))
BEGIN
    CALL RoutingSamples(UniqueID);
    SELECT t.ProjectID, t.SampleID, t.ProjectName, t.ClientSurveyURL FROM tmpRoutingSample t ORDER BY t.RouteID;
END $$

-- The first of those samples (its id), or nothing.
DROP PROCEDURE IF EXISTS RoutingSurvey $$
CREATE PROCEDURE RoutingSurvey(IN UniqueID VARCHAR(100))
BEGIN
    CALL RoutingSamples(UniqueID);
    SELECT t.SampleID FROM tmpRoutingSample t ORDER BY t.RouteID LIMIT 1;
END $$

DELIMITER ;
