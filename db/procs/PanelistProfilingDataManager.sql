-- Procedures of PanelistProfilingDataManager.
DELIMITER $$

-- criteria: selection and sampling. Every criterion comes as @QuesionId (a question, an internal field or a
-- hybrid question, as @Category says) and @Answer, the tail of a predicate that
-- PanelistProfilingDataManager.GetQuestionType builds in T-SQL ("= '5'", " in ( 1,2 )", "Between 18-25",
-- "> convert(date,'01/01/2020',103)", "Like '%x%'", "!= ''" for Is filled, "= ''" for Is not filled).
-- CriteriaMatch splices it, rewritten only where MariaDB reads T-SQL differently, after the answer of each
-- active panelist and leaves the matching ids in the temporary table CriteriaPanelist; the procedures the
-- code calls then narrow that set to their scope and return it as PanelistId.

-- The T-SQL idioms of a predicate in MariaDB's words: convert(date,'dd/mm/yyyy',103) becomes STR_TO_DATE and
-- a range written "Between 18-25" becomes "BETWEEN 18 AND 25". The caller's values stay as they are.
DROP FUNCTION IF EXISTS CriteriaPredicate $$
CREATE FUNCTION CriteriaPredicate(predicate LONGTEXT) RETURNS LONGTEXT DETERMINISTIC
BEGIN
    SET predicate = TRIM(IFNULL(predicate, ''));
    SET predicate = REGEXP_REPLACE(predicate,
        '(?i)convert\\s*\\(\\s*date\\s*,\\s*(\'[^\']*\')\\s*,\\s*103\\s*\\)', 'STR_TO_DATE(\\1,\'%d/%m/%Y\')');
    SET predicate = REGEXP_REPLACE(predicate,
        '(?i)between\\s+(-?[0-9]+(\\.[0-9]+)?)\\s*-\\s*(-?[0-9]+(\\.[0-9]+)?)', 'BETWEEN \\1 AND \\3');
    RETURN predicate;
END $$

-- Fills CriteriaPanelist with the active panelists whom the criterion picks.
-- Profile questions: a positive predicate picks a panelist when one of their answers to the question meets it;
-- a negative one (!=, not in, not like, not between) when they answered and none of their answers fails it,
-- so "not in list" on a multi-choice question leaves out everyone who chose a listed answer.
-- Internal fields: the predicate applies to the field (a column of the panelist, or Age from the date of
-- birth). A hybrid question is expanded by the code from its own elements, so it matches nobody here.
DROP PROCEDURE IF EXISTS CriteriaMatch $$
CREATE PROCEDURE CriteriaMatch(IN questionId INT, IN answer LONGTEXT, IN categoryId INT)
BEGIN
    DECLARE categoryName VARCHAR(200) DEFAULT '';
    DECLARE predicate LONGTEXT;
    DECLARE fieldName VARCHAR(200);
    DECLARE fieldTable VARCHAR(200);
    DECLARE valueExpr TEXT;
    DECLARE fromClause TEXT;
    DECLARE isDate TINYINT(1);
    -- Text answers are compared with numbers and dates: a value that doesn't convert must not stop the query.
    SET SESSION sql_mode = '';
    DROP TEMPORARY TABLE IF EXISTS CriteriaPanelist;
    CREATE TEMPORARY TABLE CriteriaPanelist (PanelistId INT PRIMARY KEY);
    SELECT TRIM(c.CategoryName) INTO categoryName FROM QuestionCategory c WHERE c.ID = categoryId LIMIT 1;
    SET predicate = CriteriaPredicate(answer);
    SET isDate = predicate LIKE '%STR_TO_DATE(%';

    IF categoryName = 'Internal Fields' THEN
        SELECT TRIM(f.FieldName), TRIM(f.TableName) INTO fieldName, fieldTable
        FROM InternalFields f WHERE f.ID = questionId LIMIT 1;
        IF IFNULL(fieldName, '') <> '' THEN
            SET fieldName = REPLACE(fieldName, '`', '');
            IF fieldName = 'Age' THEN
                SET valueExpr = 'TIMESTAMPDIFF(YEAR, p.DateOfBirth, CURDATE())';
                SET fromClause = 'Panelist p';
            ELSEIF IFNULL(fieldTable, '') IN ('', 'Panelist') THEN
                SET valueExpr = CONCAT('p.`', fieldName, '`');
                SET fromClause = 'Panelist p';
            ELSE
                SET valueExpr = CONCAT('t.`', fieldName, '`');
                SET fromClause = CONCAT('Panelist p JOIN `', REPLACE(fieldTable, '`', ''), '` t ON t.PanelistId = p.ID');
            END IF;
            IF isDate THEN
                SET valueExpr = CONCAT('DATE(', valueExpr, ')');
            END IF;
            IF predicate IN ('= \'\'', '!= \'\'') THEN
                SET valueExpr = CONCAT('IFNULL(', valueExpr, ', \'\')');
            END IF;
            SET @criteriaSql = CONCAT('INSERT IGNORE INTO CriteriaPanelist SELECT p.ID FROM ', fromClause,
                ' WHERE p.IsActive = 1 AND ', valueExpr, ' ', predicate);
            PREPARE criteriaStmt FROM @criteriaSql;
            EXECUTE criteriaStmt;
            DEALLOCATE PREPARE criteriaStmt;
        END IF;
    ELSEIF categoryName = 'Hybrid' THEN
        SET predicate = '';
    ELSEIF predicate IN ('= \'\'', '!= \'\'') THEN
        -- Is filled / Is not filled: whether the panelist has a non-empty answer to the question.
        INSERT IGNORE INTO CriteriaPanelist
        SELECT p.ID FROM Panelist p
        WHERE p.IsActive = 1
          AND (EXISTS (SELECT 1 FROM PanelistProfilingData a
                       WHERE a.PanelistId = p.ID AND a.QuestionId = questionId AND a.IsActive = 1
                         AND IFNULL(a.Answer, '') <> '')) = (predicate = '!= \'\'');
    ELSE
        IF isDate THEN
            SET valueExpr = 'CASE WHEN a.Answer REGEXP ''^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}'' THEN STR_TO_DATE(LEFT(a.Answer, 10), ''%d/%m/%Y'') WHEN a.Answer REGEXP ''^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}'' THEN STR_TO_DATE(LEFT(a.Answer, 10), ''%Y-%m-%d'') END';
        ELSE
            SET valueExpr = 'a.Answer';
        END IF;
        IF predicate REGEXP '(?i)^(!=|<>|not\\s+in|not\\s+like|not\\s+between)' THEN
            SET @criteriaSql = CONCAT('INSERT IGNORE INTO CriteriaPanelist SELECT a.PanelistId FROM PanelistProfilingData a ',
                'JOIN Panelist p ON p.ID = a.PanelistId AND p.IsActive = 1 WHERE a.QuestionId = ', IFNULL(questionId, 0),
                ' AND a.IsActive = 1 GROUP BY a.PanelistId HAVING SUM(CASE WHEN ', valueExpr, ' ', predicate,
                ' THEN 0 ELSE 1 END) = 0');
        ELSE
            SET @criteriaSql = CONCAT('INSERT IGNORE INTO CriteriaPanelist SELECT DISTINCT a.PanelistId FROM PanelistProfilingData a ',
                'JOIN Panelist p ON p.ID = a.PanelistId AND p.IsActive = 1 WHERE a.QuestionId = ', IFNULL(questionId, 0),
                ' AND a.IsActive = 1 AND ', valueExpr, ' ', predicate);
        END IF;
        PREPARE criteriaStmt FROM @criteriaSql;
        EXECUTE criteriaStmt;
        DEALLOCATE PREPARE criteriaStmt;
    END IF;
END $$

-- Keeps in CriteriaPanelist the panelists of one market (0 or NULL keeps everyone).
DROP PROCEDURE IF EXISTS CriteriaKeepMarket $$
CREATE PROCEDURE CriteriaKeepMarket(IN marketId INT)
BEGIN
    IF IFNULL(marketId, 0) <> 0 THEN
        DELETE c FROM CriteriaPanelist c
        WHERE NOT EXISTS (SELECT 1 FROM Panelist p WHERE p.ID = c.PanelistId AND p.MarketId = marketId);
    END IF;
END $$

-- The scope of a sample, a campaign and an e-mail communique: a sample keeps the panelists of its market
-- (the sample's own, else its project's), a campaign the panelists linked to it, a communique the panelists
-- it went to. A zero id leaves the set as it is.
DROP PROCEDURE IF EXISTS CriteriaKeepScope $$
CREATE PROCEDURE CriteriaKeepScope(IN sampleId INT, IN campaignId INT, IN emailCommuniqueId INT)
BEGIN
    DECLARE sampleMarket INT DEFAULT 0;
    IF IFNULL(sampleId, 0) <> 0 THEN
        SELECT COALESCE(NULLIF(s.MarketId, 0), pr.MarketId, 0) INTO sampleMarket
        FROM ProjectSample s LEFT JOIN Project pr ON pr.ID = s.ProjectId WHERE s.ID = sampleId;
        CALL CriteriaKeepMarket(sampleMarket);
    END IF;
    IF IFNULL(campaignId, 0) <> 0 THEN
        DELETE c FROM CriteriaPanelist c
        WHERE NOT EXISTS (SELECT 1 FROM PanelistCampaign pc
                          WHERE pc.PanelistId = c.PanelistId AND pc.CampaignId = campaignId AND pc.IsActive = 1);
    END IF;
    IF IFNULL(emailCommuniqueId, 0) <> 0 THEN
        DELETE c FROM CriteriaPanelist c
        WHERE NOT EXISTS (SELECT 1 FROM EmailCommuniquePanelist ep
                          WHERE ep.PanelistId = c.PanelistId AND ep.EmailCommuniqueId = emailCommuniqueId);
    END IF;
END $$

-- The panelists who meet one criterion, over the whole panel or within a sample, campaign or communique.
DROP PROCEDURE IF EXISTS PanelistByCriteriaGet $$
CREATE PROCEDURE PanelistByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT, IN SampleId INT,
    IN CampaignId INT, IN EmailCommuniqueId INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(SampleId, CampaignId, EmailCommuniqueId);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
END $$

-- The panelists of a sample's market whose answer to a city question is one of the cities listed in @Answer
-- ("Pune,Mumbai", the caller having cut the quotes off): the answer itself or, for a question with answer
-- choices, the text of the chosen answer.
DROP PROCEDURE IF EXISTS PanelistByCitiesGet_new $$
CREATE PROCEDURE PanelistByCitiesGet_new(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT, IN SampleId INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS CriteriaPanelist;
    CREATE TEMPORARY TABLE CriteriaPanelist (PanelistId INT PRIMARY KEY);
    INSERT IGNORE INTO CriteriaPanelist
    SELECT a.PanelistId
    FROM PanelistProfilingData a
    JOIN Panelist p ON p.ID = a.PanelistId AND p.IsActive = 1
    LEFT JOIN AnswerChoice ac ON ac.QuestionId = a.QuestionId AND CAST(ac.ID AS CHAR) = TRIM(a.Answer)
    WHERE a.QuestionId = QuesionId AND a.IsActive = 1
      AND (FIND_IN_SET(TRIM(a.Answer), REGEXP_REPLACE(TRIM(Answer), '\\s*,\\s*', ',')) > 0
           OR FIND_IN_SET(TRIM(ac.AnswerChoiceText), REGEXP_REPLACE(TRIM(Answer), '\\s*,\\s*', ',')) > 0);
    CALL CriteriaKeepScope(SampleId, 0, 0);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
END $$

-- Like PanelistByCriteriaGet within a sample, but whole rows: the panelist and the value the criterion was
-- tested on (the internal field under its field name, or the profile answer as Answer). A non-zero
-- @ProjectQuotaId keeps the panelists who have a survey in that project.
DROP PROCEDURE IF EXISTS PanelistByCriteriaGetInternalFields $$
CREATE PROCEDURE PanelistByCriteriaGetInternalFields(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT,
    IN SampleId INT, IN ProjectQuotaId INT)
BEGIN
    DECLARE fieldName VARCHAR(200);
    DECLARE categoryName VARCHAR(200) DEFAULT '';
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(SampleId, 0, 0);
    IF IFNULL(ProjectQuotaId, 0) <> 0 THEN
        DELETE c FROM CriteriaPanelist c
        WHERE NOT EXISTS (SELECT 1 FROM PanelistSurvey ps WHERE ps.PanelistID = c.PanelistId AND ps.ProjectID = ProjectQuotaId);
    END IF;
    SELECT TRIM(qc.CategoryName) INTO categoryName FROM QuestionCategory qc WHERE qc.ID = Category LIMIT 1;
    SELECT REPLACE(TRIM(f.FieldName), '`', '') INTO fieldName FROM InternalFields f WHERE f.ID = QuesionId LIMIT 1;
    IF categoryName = 'Internal Fields' AND IFNULL(fieldName, '') <> '' THEN
        IF fieldName = 'Age' THEN
            SELECT c.PanelistId, TIMESTAMPDIFF(YEAR, p.DateOfBirth, CURDATE()) AS Age
            FROM CriteriaPanelist c JOIN Panelist p ON p.ID = c.PanelistId ORDER BY c.PanelistId;
        ELSE
            SET @criteriaSql = CONCAT('SELECT c.PanelistId, p.`', fieldName, '` FROM CriteriaPanelist c ',
                'JOIN Panelist p ON p.ID = c.PanelistId ORDER BY c.PanelistId');
            PREPARE criteriaStmt FROM @criteriaSql;
            EXECUTE criteriaStmt;
            DEALLOCATE PREPARE criteriaStmt;
        END IF;
    ELSE
        SELECT c.PanelistId, GROUP_CONCAT(a.Answer ORDER BY a.ID SEPARATOR ',') AS Answer
        FROM CriteriaPanelist c
        LEFT JOIN PanelistProfilingData a ON a.PanelistId = c.PanelistId AND a.QuestionId = QuesionId AND a.IsActive = 1
        GROUP BY c.PanelistId ORDER BY c.PanelistId;
    END IF;
END $$

-- The panelists of a market who meet one criterion (market reports and routing).
DROP PROCEDURE IF EXISTS PanelistCountByCriteriaGet $$
CREATE PROCEDURE PanelistCountByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT, IN MarketId INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepMarket(MarketId);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
END $$

-- As PanelistCountByCriteriaGet, then the report's base: the number of active panelists of the market who
-- answered the question (who have a value in the internal field).
DROP PROCEDURE IF EXISTS PanelistCountByCriteriaGet_Overloaded $$
CREATE PROCEDURE PanelistCountByCriteriaGet_Overloaded(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT,
    IN MarketId INT)
BEGIN
    DECLARE baseCount INT DEFAULT 0;
    CALL CriteriaMatch(QuesionId, '!= \'\'', Category);
    CALL CriteriaKeepMarket(MarketId);
    SELECT COUNT(*) INTO baseCount FROM CriteriaPanelist;
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepMarket(MarketId);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
    SELECT baseCount AS TotalBaseCount;
END $$

-- The panelists of the whole panel who meet one criterion, for a new bucket.
DROP PROCEDURE IF EXISTS PanelistCountByCriteriaGetForNewBucket $$
CREATE PROCEDURE PanelistCountByCriteriaGetForNewBucket(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
END $$

-- The panelists who meet one criterion and are due a reminder: invited to the sample (to any sample of
-- @ProjectID when @IsAProjectLevelReminder is 1) and not yet at a final survey status.
DROP PROCEDURE IF EXISTS ReminderPanelistByCriteriaGet $$
CREATE PROCEDURE ReminderPanelistByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT, IN SampleId INT,
    IN CampaignId INT, IN EmailCommuniqueId INT, IN ProjectID INT, IN IsAProjectLevelReminder INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(0, CampaignId, EmailCommuniqueId);
    SELECT c.PanelistId FROM CriteriaPanelist c
    WHERE EXISTS (SELECT 1 FROM PanelistSurvey ps JOIN SurveyStatus st ON st.ID = ps.PanelistSurveyStatus
                  WHERE ps.PanelistID = c.PanelistId AND ps.IsActive = 1 AND st.IsFinal = 0
                    AND (CASE WHEN IFNULL(IsAProjectLevelReminder, 0) = 1 THEN ps.ProjectID = ProjectID
                              ELSE ps.SampleID = SampleId END))
    ORDER BY c.PanelistId;
END $$

-- The panelists who meet one criterion, were sent the send-out @SendOutID and have not opened it.
DROP PROCEDURE IF EXISTS SendOutReminderPanelistByCriteriaGet $$
CREATE PROCEDURE SendOutReminderPanelistByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT,
    IN SampleId INT, IN CampaignId INT, IN EmailCommuniqueId INT, IN SendOutID INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(SampleId, 0, EmailCommuniqueId);
    SELECT c.PanelistId FROM CriteriaPanelist c
    WHERE EXISTS (SELECT 1 FROM SendOutPECampaignPanelist r
                  WHERE r.PanelistID = c.PanelistId AND r.SendOutPECampaignID = SendOutID AND r.IsEmailOpened = 0)
    ORDER BY c.PanelistId;
END $$

-- The panelists who meet one criterion and completed the sample (any sample of @ProjectID when
-- @IsAProjectLevelReminder is 1): the completes that a quota cell counts.
DROP PROCEDURE IF EXISTS QuotaMonitorPanelistByCriteriaGet $$
CREATE PROCEDURE QuotaMonitorPanelistByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT,
    IN SampleId INT, IN CampaignId INT, IN EmailCommuniqueId INT, IN ProjectID INT, IN IsAProjectLevelReminder INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(0, CampaignId, EmailCommuniqueId);
    SELECT c.PanelistId FROM CriteriaPanelist c
    WHERE EXISTS (SELECT 1 FROM PanelistSurvey ps JOIN SurveyStatus st ON st.ID = ps.PanelistSurveyStatus
                  WHERE ps.PanelistID = c.PanelistId AND ps.IsActive = 1 AND st.StatusName = 'Completed'
                    AND (CASE WHEN IFNULL(IsAProjectLevelReminder, 0) = 1 THEN ps.ProjectID = ProjectID
                              ELSE ps.SampleID = SampleId END))
    ORDER BY c.PanelistId;
END $$

-- The sampling facts of the given panelists (@PanelistIds: one id a row): response rate and the bucket they
-- are in with its priority and whether it is included (2 when the panelist is in no bucket). Ranked buckets
-- come first by priority, panelists in no bucket last, each by response rate; @Count > 0 keeps that many.
DROP PROCEDURE IF EXISTS PanelistByIdsGet $$
CREATE PROCEDURE PanelistByIdsGet(IN PanelistIds LONGTEXT, IN `Count` INT)
BEGIN
    DECLARE limitCount INT DEFAULT IF(IFNULL(`Count`, 0) > 0, `Count`, 2147483647);
    SELECT p.ID AS PanelistId, p.ResponseRate, IFNULL(b.ID, 0) AS BucketId, IFNULL(b.Priority, 0) AS BucketPriority,
        IFNULL(b.IsIncluded, 2) AS IsBucketIncluded
    FROM (SELECT DISTINCT t.id FROM JSON_TABLE(IFNULL(PanelistIds, '[]'), '$[*]' COLUMNS(id INT PATH '$[0]')) AS t) ids
    JOIN Panelist p ON p.ID = ids.id
    LEFT JOIN PanelistBucket pb
        ON pb.ID = (SELECT MIN(x.ID) FROM PanelistBucket x WHERE x.PanelistId = p.ID AND x.IsActive = 1)
    LEFT JOIN Buckets b ON b.ID = pb.BucketId
    ORDER BY (IFNULL(b.Priority, 0) = 0), IFNULL(b.Priority, 0), p.ResponseRate DESC, p.ID
    LIMIT limitCount;
END $$

DELIMITER ;
