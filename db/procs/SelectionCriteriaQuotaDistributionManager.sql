-- Procedures of SelectionCriteriaQuotaDistributionManager: a sample's quotas (the percentage of the
-- sample per question and answer), nested quotas, included samples and de-dupe projects.
DELIMITER $$

-- Replaces the quotas of the samples in the TVP (columns: SampleID, QuestionID, AnswerChoiceID,
-- AnswerChoiceText, Quota, Counts).
DROP PROCEDURE IF EXISTS SelectionCriteriaQuotaDistributionSave $$
CREATE PROCEDURE SelectionCriteriaQuotaDistributionSave(IN SelectionCriteriaQuotaDistributionTbl LONGTEXT)
BEGIN
    DELETE d FROM SelectionCriteriaQuotaDistribution d
    WHERE d.SampleID IN (SELECT t.sid FROM JSON_TABLE(SelectionCriteriaQuotaDistributionTbl, '$[*]' COLUMNS(sid INT PATH '$[0]')) AS t);
    INSERT INTO SelectionCriteriaQuotaDistribution (SampleID, QuestionID, AnswerChoiceID, AnswerChoiceText, Quota, Counts, CreatedDate)
    SELECT t.sid, IFNULL(t.qid, 0), IFNULL(t.aid, 0), t.txt, IFNULL(t.quota, 0), IFNULL(t.cnt, 0), NOW()
    FROM JSON_TABLE(SelectionCriteriaQuotaDistributionTbl, '$[*]' COLUMNS(sid INT PATH '$[0]', qid INT PATH '$[1]',
        aid INT PATH '$[2]', txt VARCHAR(1000) PATH '$[3]', quota DECIMAL(18,4) PATH '$[4]', cnt INT PATH '$[5]')) AS t;
END $$

-- Replaces the nested quotas of the samples in the TVP (columns: SampleID, QuestionID, Criteria,
-- AnswerChoiceID, Options, Quota, AnswerChoiceText, QlevelCount, IsOpenEnded; ids '#'-joined).
DROP PROCEDURE IF EXISTS SelectionCriteriaNestedQuotaDistributionSave $$
CREATE PROCEDURE SelectionCriteriaNestedQuotaDistributionSave(IN SelectionCriteriaNestedQuotaDistributionTbl LONGTEXT)
BEGIN
    DELETE d FROM SelectionCriteriaNestedQuotaDistribution d
    WHERE d.SampleID IN (SELECT t.sid FROM JSON_TABLE(SelectionCriteriaNestedQuotaDistributionTbl, '$[*]' COLUMNS(sid INT PATH '$[0]')) AS t);
    INSERT INTO SelectionCriteriaNestedQuotaDistribution (SampleID, QuestionID, Criteria, AnswerChoiceID, Options, Quota,
        AnswerChoiceText, QlevelCount, IsOpenEnded, CreatedDate)
    SELECT t.sid, t.qid, t.crit, t.aid, t.opts, t.quota, t.txt, t.lvl, t.oe, NOW()
    FROM JSON_TABLE(SelectionCriteriaNestedQuotaDistributionTbl, '$[*]' COLUMNS(sid INT PATH '$[0]', qid VARCHAR(500) PATH '$[1]',
        crit TEXT PATH '$[2]', aid VARCHAR(500) PATH '$[3]', opts TEXT PATH '$[4]', quota DECIMAL(18,4) PATH '$[5]',
        txt VARCHAR(1000) PATH '$[6]', lvl INT PATH '$[7]', oe TINYINT PATH '$[8]')) AS t;
END $$

DROP PROCEDURE IF EXISTS SelectionQuotaGet $$
CREATE PROCEDURE SelectionQuotaGet(IN SampleID INT)
BEGIN
    SELECT d.ID, d.SampleID, d.QuestionID, d.AnswerChoiceID, d.AnswerChoiceText, d.Quota, d.Counts
    FROM SelectionCriteriaQuotaDistribution d WHERE d.SampleID = SampleID AND d.IsActive = 1 ORDER BY d.ID;
END $$

DROP PROCEDURE IF EXISTS SelectionNestedQuotaGet $$
CREATE PROCEDURE SelectionNestedQuotaGet(IN SampleID INT)
BEGIN
    SELECT d.ID, d.SampleID, d.QuestionID, d.Criteria, d.AnswerChoiceID, d.Options, d.Quota, d.AnswerChoiceText,
        d.QlevelCount, d.IsOpenEnded
    FROM SelectionCriteriaNestedQuotaDistribution d WHERE d.SampleID = SampleID AND d.IsActive = 1 ORDER BY d.ID;
END $$

-- The other projects whose samples the project's samples include: [0] the projects, [1] those samples.
DROP PROCEDURE IF EXISTS ProjectDeDupeProjectsGet $$
CREATE PROCEDURE ProjectDeDupeProjectsGet(IN ProjectID INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpDeDupeSample;
    CREATE TEMPORARY TABLE tmpDeDupeSample (SampleId INT PRIMARY KEY);
    INSERT IGNORE INTO tmpDeDupeSample (SampleId)
    SELECT o.ID FROM ProjectSample s JOIN ProjectSample o
        ON FIND_IN_SET(o.ID, REPLACE(IFNULL(s.IncludedSamples, ''), ' ', '')) > 0 AND o.ProjectId <> s.ProjectId
    WHERE s.ProjectId = ProjectID AND s.IsActive = 1;

    SELECT p.ID, p.ProjectName, p.StepID, p.UsersAllowAccess, p.IsActive, p.CreatedBy, p.CreatedDate
    FROM Project p WHERE p.ID IN (SELECT s.ProjectId FROM ProjectSample s JOIN tmpDeDupeSample t ON t.SampleId = s.ID)
    ORDER BY p.ID;
    SELECT s.ID, s.ProjectId, s.SampleName, s.SampleSize, s.NumberNeeded, s.IsExternalSample, s.PreScreenerId, s.IsActive
    FROM ProjectSample s JOIN tmpDeDupeSample t ON t.SampleId = s.ID ORDER BY s.ProjectId, s.ID;
    DROP TEMPORARY TABLE IF EXISTS tmpDeDupeSample;
END $$

DELIMITER ;
