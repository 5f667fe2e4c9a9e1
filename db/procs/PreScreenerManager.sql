-- Procedures of PreScreenerManager: prescreener questionnaires of projects (their questions per market are
-- kept as the XML PreScreenerXMLSave receives, <PreScreener><Question QuestionId=".." Sequence=".."
-- Mandatory="1"/>...</PreScreener>, and as PreScreenerQuestion rows), and a panelist passing one, recorded
-- on the panelist's survey (PanelistSurvey, found by its UniqueID; the sample names the prescreener).
DELIMITER $$

DROP PROCEDURE IF EXISTS PreScreenerSave $$
CREATE PROCEDURE PreScreenerSave(IN PreScreenerId INT, IN PreScreenerName VARCHAR(500), IN ProjectID INT,
    IN IsCloned TINYINT(1), IN ClonedPreScreenerID INT, IN IsActive TINYINT(1), IN PreScreenerTestLink TEXT,
    IN PreScreenerLiveLink TEXT, IN CreatedBy INT, IN ModifiedBy INT, OUT ReturnId INT)
BEGIN
    IF IFNULL(PreScreenerId, 0) = 0 THEN
        INSERT INTO PreScreener (PreScreenerName, ProjectID, IsCloned, ClonedPreScreenerID, IsActive, PreScreenerTestLink,
            PreScreenerLiveLink, CreatedBy, CreatedDate)
        VALUES (PreScreenerName, IFNULL(ProjectID, 0), IFNULL(IsCloned, 0), IFNULL(ClonedPreScreenerID, 0), IFNULL(IsActive, 1),
            PreScreenerTestLink, PreScreenerLiveLink, IFNULL(CreatedBy, 0), NOW());
        SET ReturnId = LAST_INSERT_ID();
        -- A clone starts with the questionnaire of the prescreener it was cloned from.
        IF IFNULL(IsCloned, 0) = 1 AND IFNULL(ClonedPreScreenerID, 0) <> 0 THEN
            INSERT INTO PreScreenerXML (PreScreenerId, MarketId, PrescreenerXML, CreatedBy, CreatedDate)
            SELECT ReturnId, x.MarketId, x.PrescreenerXML, IFNULL(CreatedBy, 0), NOW() FROM PreScreenerXML x
            WHERE x.PreScreenerId = ClonedPreScreenerID;
            INSERT INTO PreScreenerQuestion (PreScreenerId, MarketId, QuestionId, Sequence, Mandatory)
            SELECT ReturnId, q.MarketId, q.QuestionId, q.Sequence, q.Mandatory FROM PreScreenerQuestion q
            WHERE q.PreScreenerId = ClonedPreScreenerID;
        END IF;
    ELSE
        UPDATE PreScreener p
        SET p.PreScreenerName = IFNULL(PreScreenerName, p.PreScreenerName),
            p.ProjectID = IF(IFNULL(ProjectID, 0) = 0, p.ProjectID, ProjectID),
            p.IsActive = IFNULL(IsActive, p.IsActive),
            p.PreScreenerTestLink = IFNULL(PreScreenerTestLink, p.PreScreenerTestLink),
            p.PreScreenerLiveLink = IFNULL(PreScreenerLiveLink, p.PreScreenerLiveLink),
            p.ModifiedBy = IFNULL(ModifiedBy, 0), p.ModifiedDate = NOW()
        WHERE p.ID = PreScreenerId;
        SET ReturnId = IF(ROW_COUNT() >= 0 AND EXISTS (SELECT 1 FROM PreScreener x WHERE x.ID = PreScreenerId), PreScreenerId, 0);
    END IF;
END $$

-- Internal: the prescreener rows (with the questionnaire XML of MarketId, else of its first market). PreScreener
-- redeclares IsActive, CreatedBy and ModifiedBy with other types than BaseEntity's, so a column of one of
-- those names makes the reflection mapper fail on an ambiguous property: the active flag comes as IsEnabled.
DROP PROCEDURE IF EXISTS PreScreenerRowsGet $$
CREATE PROCEDURE PreScreenerRowsGet(IN PreScreenerId INT, IN ProjectID INT, IN PreScreenerName VARCHAR(500),
    IN IsActive TINYINT(1), IN MarketId INT)
BEGIN
    SELECT p.ID AS PreScreenerID, p.PreScreenerName, p.ProjectID, p.IsCloned, p.ClonedPreScreenerID, p.IsActive AS IsEnabled,
        p.PreScreenerTestLink, p.PreScreenerLiveLink, p.CreatedDate, p.ModifiedDate, CONCAT(p.ID, ' - ', p.PreScreenerName) AS PreScreenerIdName,
        IFNULL(x.MarketId, 0) AS MarketID, x.PrescreenerXML
    FROM PreScreener p
    LEFT JOIN PreScreenerXML x ON x.ID = (SELECT x2.ID FROM PreScreenerXML x2 WHERE x2.PreScreenerId = p.ID
        ORDER BY (x2.MarketId = IFNULL(MarketId, -1)) DESC, x2.ID LIMIT 1)
    WHERE (PreScreenerId IS NULL OR p.ID = PreScreenerId) AND (ProjectID IS NULL OR p.ProjectID = ProjectID)
      AND (PreScreenerName IS NULL OR p.PreScreenerName LIKE CONCAT('%', PreScreenerName, '%'))
      AND (IsActive IS NULL OR p.IsActive = IsActive)
    ORDER BY p.ID DESC;
END $$

DROP PROCEDURE IF EXISTS PreScreenerGet $$
CREATE PROCEDURE PreScreenerGet()
BEGIN
    CALL PreScreenerRowsGet(NULL, NULL, NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS PreScreenerGetByName $$
CREATE PROCEDURE PreScreenerGetByName(IN PreScreenerName VARCHAR(500))
BEGIN
    CALL PreScreenerRowsGet(NULL, NULL, IFNULL(PreScreenerName, ''), NULL, NULL);
END $$

-- With PanelistUniqueId, the XML is that of the market of the panelist's sample.
DROP PROCEDURE IF EXISTS PreScreenerGetByPreScreenerId $$
CREATE PROCEDURE PreScreenerGetByPreScreenerId(IN PrescreenerId INT, IN IsActive TINYINT(1), IN PanelistUniqueId VARCHAR(100))
BEGIN
    DECLARE mkt INT DEFAULT NULL;
    IF PanelistUniqueId IS NOT NULL THEN
        SELECT s.MarketId INTO mkt FROM PanelistSurvey ps JOIN ProjectSample s ON s.ID = ps.SampleID
        WHERE ps.UniqueID = PanelistUniqueId LIMIT 1;
    END IF;
    CALL PreScreenerRowsGet(IFNULL(PrescreenerId, 0), NULL, NULL, IsActive, mkt);
END $$

DROP PROCEDURE IF EXISTS PreScreenerGetByProjectId $$
CREATE PROCEDURE PreScreenerGetByProjectId(IN ProjectID INT)
BEGIN
    CALL PreScreenerRowsGet(NULL, IFNULL(ProjectID, 0), NULL, NULL, NULL);
END $$

DROP PROCEDURE IF EXISTS GetActivePreScreenerByProjectId $$
CREATE PROCEDURE GetActivePreScreenerByProjectId(IN ProjectID INT)
BEGIN
    CALL PreScreenerRowsGet(NULL, IFNULL(ProjectID, 0), NULL, 1, NULL);
END $$

-- Stores the questionnaire XML of a market and its questions; Result says whether it was added or updated.
DROP PROCEDURE IF EXISTS PreScreenerXMLSave $$
CREATE PROCEDURE PreScreenerXMLSave(IN PreScreenerXML LONGTEXT, IN PreScreenerId INT, IN ModifiedBy INT, IN MarketId INT,
    OUT Result VARCHAR(4000))
BEGIN
    DECLARE n INT DEFAULT 0;
    DECLARE i INT DEFAULT 1;
    DECLARE mkt INT DEFAULT IFNULL(MarketId, 0);
    IF NOT EXISTS (SELECT 1 FROM PreScreener p WHERE p.ID = PreScreenerId) THEN
        SET Result = 'Prescreener not found';
    ELSE
        IF EXISTS (SELECT 1 FROM PreScreenerXML x WHERE x.PreScreenerId = PreScreenerId AND x.MarketId = mkt) THEN
            UPDATE PreScreenerXML x SET x.PrescreenerXML = PreScreenerXML, x.ModifiedBy = IFNULL(ModifiedBy, 0), x.ModifiedDate = NOW()
            WHERE x.PreScreenerId = PreScreenerId AND x.MarketId = mkt;
            SET Result = 'Prescreener questionnaire updated';
        ELSE
            INSERT INTO PreScreenerXML (PreScreenerId, MarketId, PrescreenerXML, CreatedBy, CreatedDate)
            VALUES (PreScreenerId, mkt, PreScreenerXML, IFNULL(ModifiedBy, 0), NOW());
            SET Result = 'Prescreener questionnaire saved';
        END IF;
        DELETE q FROM PreScreenerQuestion q WHERE q.PreScreenerId = PreScreenerId AND q.MarketId = mkt;
        SET n = IFNULL(ExtractValue(PreScreenerXML, 'count(//Question)'), 0);
        WHILE i <= n DO
            INSERT INTO PreScreenerQuestion (PreScreenerId, MarketId, QuestionId, Sequence, Mandatory)
            VALUES (PreScreenerId, mkt, ExtractValue(PreScreenerXML, CONCAT('//Question[', i, ']/@QuestionId')),
                IFNULL(NULLIF(ExtractValue(PreScreenerXML, CONCAT('//Question[', i, ']/@Sequence')), ''), i),
                IF(ExtractValue(PreScreenerXML, CONCAT('//Question[', i, ']/@Mandatory')) IN ('1', 'true'), 1, 0));
            SET i = i + 1;
        END WHILE;
        UPDATE PreScreener p SET p.ModifiedBy = IFNULL(ModifiedBy, 0), p.ModifiedDate = NOW() WHERE p.ID = PreScreenerId;
    END IF;
END $$

-- Internal: the survey row of a unique id as PreScreenerPanelistSurveySample (ID = the sample's prescreener).
DROP PROCEDURE IF EXISTS PreScreenerSurveyRowGet $$
CREATE PROCEDURE PreScreenerSurveyRowGet(IN UniqueId VARCHAR(100), IN SampleId INT)
BEGIN
    SELECT IFNULL(s.PreScreenerId, 0) AS ID, IFNULL(s.PreScreenerId, 0) AS PreScreenerId, ps.ID AS PanelistSurveyId,
        ps.PanelistID AS PanelistId, ps.ProjectID AS ProjectId, ps.SampleID AS SampleId, ps.SurveyUrl AS SurveyURL,
        ps.UniqueID AS PanelistUniqueId, s.IsExternalSample, ps.PanelistSurveyStatus AS StatusId, ps.IsTest,
        ps.IsActive, ps.CreatedDate, ps.ModifiedDate
    FROM PanelistSurvey ps JOIN ProjectSample s ON s.ID = ps.SampleID
    WHERE (UniqueId IS NULL OR ps.UniqueID = UniqueId) AND (SampleId IS NULL OR ps.SampleID = SampleId)
    ORDER BY ps.ID DESC LIMIT 1;
END $$

DROP PROCEDURE IF EXISTS PreScreenerGetByPanelistUniqueId $$
CREATE PROCEDURE PreScreenerGetByPanelistUniqueId(IN PanelistUniqueId VARCHAR(100))
BEGIN
    CALL PreScreenerSurveyRowGet(IFNULL(PanelistUniqueId, ''), NULL);
END $$

-- [0] the sample with its prescreener; [1] for an external sample, the survey of the respondent whose
-- unique id is PanelistUid (SurveyURL, UniqueId).
DROP PROCEDURE IF EXISTS PreScreenerGetByExternalSampleId $$
CREATE PROCEDURE PreScreenerGetByExternalSampleId(IN SampleId INT, IN PanelistUid VARCHAR(100))
BEGIN
    SELECT IFNULL(s.PreScreenerId, 0) AS ID, IFNULL(s.PreScreenerId, 0) AS PreScreenerId, s.ID AS SampleId,
        s.ProjectId, s.IsExternalSample, PanelistUid AS PanelistUniqueId, s.IsActive
    FROM ProjectSample s WHERE s.ID = SampleId;
    SELECT ps.SurveyUrl AS SurveyURL, ps.UniqueID AS UniqueId
    FROM PanelistSurvey ps JOIN ProjectSample s ON s.ID = ps.SampleID AND s.IsExternalSample = 1
    WHERE ps.SampleID = SampleId AND ps.UniqueID = PanelistUid;
END $$

-- Sets the survey's status and its start (IsStartTime) or end time; ReturnId is the survey row, 0 if none.
DROP PROCEDURE IF EXISTS UpdatePreScreenerStatusInPanelistSurvey $$
CREATE PROCEDURE UpdatePreScreenerStatusInPanelistSurvey(IN StatusId INT, IN PanelistUniqueId VARCHAR(100),
    IN IsStartTime TINYINT(1), OUT ReturnId INT)
BEGIN
    SET ReturnId = 0;
    SELECT ps.ID INTO ReturnId FROM PanelistSurvey ps WHERE ps.UniqueID = PanelistUniqueId LIMIT 1;
    UPDATE PanelistSurvey ps
    SET ps.PanelistSurveyStatus = IFNULL(StatusId, ps.PanelistSurveyStatus),
        ps.StartDate = IF(IFNULL(IsStartTime, 0) = 1, NOW(), ps.StartDate),
        ps.EndDate = IF(IFNULL(IsStartTime, 0) = 1, ps.EndDate, NOW()), ps.ModifiedDate = NOW()
    WHERE ps.ID = ReturnId;
END $$

-- A test pass through a prescreener: the survey row of the unique id, marked as a test.
DROP PROCEDURE IF EXISTS SavePreScreenerTestingStatus $$
CREATE PROCEDURE SavePreScreenerTestingStatus(IN PanelistID INT, IN UniqueID VARCHAR(100), IN ProjectID INT, IN SampleID INT,
    IN StatusID INT, IN SurveyUrl TEXT, OUT ReturnId INT)
BEGIN
    SET ReturnId = 0;
    SELECT ps.ID INTO ReturnId FROM PanelistSurvey ps WHERE ps.UniqueID = UniqueID LIMIT 1;
    IF ReturnId = 0 THEN
        INSERT INTO PanelistSurvey (PanelistID, ProjectID, SampleID, UniqueID, SurveyUrl, PanelistSurveyStatus, IsTest, StartDate, CreatedDate)
        VALUES (IFNULL(PanelistID, 0), IFNULL(ProjectID, 0), IFNULL(SampleID, 0), UniqueID, SurveyUrl, IFNULL(StatusID, 1), 1, NOW(), NOW());
        SET ReturnId = LAST_INSERT_ID();
    ELSE
        UPDATE PanelistSurvey ps
        SET ps.PanelistSurveyStatus = IFNULL(StatusID, ps.PanelistSurveyStatus), ps.SurveyUrl = IFNULL(SurveyUrl, ps.SurveyUrl),
            ps.IsTest = 1, ps.ModifiedDate = NOW()
        WHERE ps.ID = ReturnId;
    END IF;
END $$

DELIMITER ;
