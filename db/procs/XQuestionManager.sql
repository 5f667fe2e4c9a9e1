-- Procedures of XQuestionManager: questions as shown to panelists. A question's text is shown in the
-- language asked for (a market's default language when only the market is known) where a translation
-- exists, else in the question's own text.
DELIMITER $$

-- Internal: the questions listed in the temporary table tmpQuestionnaire (QuestionId, Sequence, Mandatory)
-- as the four result sets the questionnaire loaders read: [0] questions, [1] their answer choices with QId,
-- [2] the mandatory questions, [3] skip-pattern rows (none are stored: an empty set of answer choices).
DROP PROCEDURE IF EXISTS QuestionnaireSetsGet $$
CREATE PROCEDURE QuestionnaireSetsGet(IN LanguageId INT)
BEGIN
    SELECT q.ID, q.QuestionTypeId, q.QuestionCategoryId, q.QuestionName,
        COALESCE(NULLIF(qt.QuestionText, ''), q.QuestionText) AS QuestionText,
        COALESCE(NULLIF(qt.Instructions, ''), q.Instructions) AS Instructions,
        q.IsGridType, q.IsRandom, q.IsHtmlType, t.Mandatory,
        COALESCE(NULLIF(qt.TextBeforeAnswer, ''), q.TextBeforeAnswer) AS TextBeforeAnswer,
        COALESCE(NULLIF(qt.TextAfterAnswer, ''), q.TextAfterAnswer) AS TextAfterAnswer,
        q.IsActive, q.CreatedBy, q.CreatedDate, q.ModifiedBy, q.ModifiedDate
    FROM tmpQuestionnaire t
    JOIN Question q ON q.ID = t.QuestionId AND q.IsActive = 1
    LEFT JOIN QuestionTranslation qt ON qt.QuestionId = q.ID AND qt.LanguageId = LanguageId AND qt.IsActive = 1
    ORDER BY t.Sequence, q.ID;

    SELECT a.ID, a.QuestionId AS QId, a.AnswerChoiceSequence,
        COALESCE(NULLIF(act.AnswerChoiceText, ''), a.AnswerChoiceText) AS AnswerChoiceText,
        a.IsThisDefaultAnswer, a.IsNoneoftheAbove, a.ParentAnswerChoice, a.KeepPosition,
        COALESCE(NULLIF(act.BeforeAnswerText, ''), a.BeforeAnswerText) AS BeforeAnswerText,
        a.IsActive, a.CreatedBy, a.CreatedDate, a.ModifiedBy, a.ModifiedDate
    FROM tmpQuestionnaire t
    JOIN AnswerChoice a ON a.QuestionId = t.QuestionId AND a.IsActive = 1
    LEFT JOIN AnswerChoiceTranslation act ON act.AnswerChoiceId = a.ID AND act.LanguageId = LanguageId AND act.IsActive = 1
    ORDER BY t.Sequence, a.AnswerChoiceSequence, a.ID;

    SELECT q.ID, q.QuestionText FROM tmpQuestionnaire t JOIN Question q ON q.ID = t.QuestionId
    WHERE t.Mandatory = 1 AND q.IsActive = 1 ORDER BY t.Sequence;

    SELECT a.ID, a.QuestionId AS QId, a.AnswerChoiceText FROM AnswerChoice a WHERE 1 = 0;
    DROP TEMPORARY TABLE IF EXISTS tmpQuestionnaire;
END $$

DROP PROCEDURE IF EXISTS QuestionnaireTempCreate $$
CREATE PROCEDURE QuestionnaireTempCreate()
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpQuestionnaire;
    CREATE TEMPORARY TABLE tmpQuestionnaire (QuestionId INT NOT NULL, Sequence INT NOT NULL DEFAULT 0,
        Mandatory TINYINT(1) NOT NULL DEFAULT 0);
END $$

-- One question in the language of the market (its default language) or of the campaign's market.
-- BaseParentChildEntity then loads its answer choices through AnswerChoiceGet.
DROP PROCEDURE IF EXISTS QuestionGetWithTranslationCheck $$
CREATE PROCEDURE QuestionGetWithTranslationCheck(IN MarketId INT, IN CampaignId INT, IN ID INT)
BEGIN
    DECLARE lang INT DEFAULT NULL;
    DECLARE mkt INT DEFAULT MarketId;
    IF mkt IS NULL AND CampaignId IS NOT NULL THEN
        SELECT c.MarketId INTO mkt FROM Campaign c WHERE c.ID = CampaignId;
    END IF;
    IF mkt IS NOT NULL THEN
        SELECT ml.LanguageId INTO lang FROM MarketLanguage ml
        WHERE ml.MarketId = mkt AND ml.IsActive = 1 ORDER BY ml.IsDefault DESC, ml.ID LIMIT 1;
    END IF;
    SELECT q.ID, q.QuestionTypeId, q.QuestionCategoryId, q.QuestionName,
        COALESCE(NULLIF(qt.QuestionText, ''), q.QuestionText) AS QuestionText,
        COALESCE(NULLIF(qt.Instructions, ''), q.Instructions) AS Instructions,
        q.IsGridType, q.IsActive, q.CreatedBy, q.CreatedDate, q.ModifiedBy, q.ModifiedDate
    FROM Question q
    LEFT JOIN QuestionTranslation qt ON qt.QuestionId = q.ID AND qt.LanguageId = lang AND qt.IsActive = 1
    WHERE q.ID = ID AND q.IsActive = 1;
END $$

-- One question in a language (LanguageID, else the market's default language): the question row, then its
-- answer choices, each falling back to the question's own text where no translation exists.
DROP PROCEDURE IF EXISTS QuestionGetByLanguage $$
CREATE PROCEDURE QuestionGetByLanguage(IN ID INT, IN MarketId INT, IN LanguageID INT)
BEGIN
    DECLARE lang INT DEFAULT LanguageID;
    IF lang IS NULL AND MarketId IS NOT NULL THEN
        SELECT ml.LanguageId INTO lang FROM MarketLanguage ml
        WHERE ml.MarketId = MarketId AND ml.IsActive = 1 ORDER BY ml.IsDefault DESC, ml.ID LIMIT 1;
    END IF;
    CALL QuestionnaireTempCreate();
    INSERT INTO tmpQuestionnaire (QuestionId) VALUES (ID);
    CALL QuestionnaireSetsGet(lang);
END $$

DROP PROCEDURE IF EXISTS QuestionGet_Dependency $$
CREATE PROCEDURE QuestionGet_Dependency()
BEGIN
    SELECT q.ID, q.QuestionName, q.QuestionText, q.QuestionTypeId, q.QuestionCategoryId, q.ModifiedDate
    FROM Question q WHERE q.IsActive = 1 ORDER BY q.ID;
END $$

-- The campaign's questionnaire (CampaignQuestionnaire, in DisplayOrder; every question is mandatory).
DROP PROCEDURE IF EXISTS QuestionGetByCampign $$
CREATE PROCEDURE QuestionGetByCampign(IN CampaignId INT, IN LanguageID INT)
BEGIN
    CALL QuestionnaireTempCreate();
    INSERT INTO tmpQuestionnaire (QuestionId, Sequence, Mandatory)
    SELECT cq.QuestionId, cq.DisplayOrder, 1 FROM CampaignQuestionnaire cq
    WHERE cq.CampaignId = CampaignId AND cq.IsActive = 1;
    CALL QuestionnaireSetsGet(LanguageID);
END $$

-- The prescreener's questionnaire, as PreScreenerXMLSave stored it (the questions of any market).
DROP PROCEDURE IF EXISTS QuestionGetByPrescreener $$
CREATE PROCEDURE QuestionGetByPrescreener(IN PrescreenerId INT, IN LanguageID INT)
BEGIN
    CALL QuestionnaireTempCreate();
    INSERT INTO tmpQuestionnaire (QuestionId, Sequence, Mandatory)
    SELECT pq.QuestionId, MIN(pq.Sequence), MAX(pq.Mandatory) FROM PreScreenerQuestion pq
    WHERE pq.PreScreenerId = PrescreenerId GROUP BY pq.QuestionId;
    CALL QuestionnaireSetsGet(LanguageID);
END $$

-- The questionnaire of a panelist's campaign, in the campaign market's default language. Returns the
-- campaign's XML, the panelist, and an error message when the panelist campaign is unknown.
DROP PROCEDURE IF EXISTS QuestionGetByPanelistCampign $$
CREATE PROCEDURE QuestionGetByPanelistCampign(IN PanelistCampaignID INT, OUT `xml` LONGTEXT,
    OUT ErrorMessage VARCHAR(8000), OUT PanelistID INT)
BEGIN
    DECLARE campaign INT DEFAULT NULL;
    DECLARE lang INT DEFAULT NULL;
    SET `xml` = '', ErrorMessage = '', PanelistID = 0;
    SELECT pc.CampaignId, pc.PanelistId INTO campaign, PanelistID
    FROM PanelistCampaign pc WHERE pc.ID = PanelistCampaignID;
    IF campaign IS NULL THEN
        SET ErrorMessage = 'Panelist campaign not found';
    ELSE
        SELECT IFNULL(c.CampaignXML, ''),
            (SELECT ml.LanguageId FROM MarketLanguage ml WHERE ml.MarketId = c.MarketId AND ml.IsActive = 1
             ORDER BY ml.IsDefault DESC, ml.ID LIMIT 1)
        INTO `xml`, lang
        FROM Campaign c WHERE c.ID = campaign;
    END IF;
    CALL QuestionnaireTempCreate();
    INSERT INTO tmpQuestionnaire (QuestionId, Sequence, Mandatory)
    SELECT cq.QuestionId, cq.DisplayOrder, 1 FROM CampaignQuestionnaire cq
    WHERE cq.CampaignId = campaign AND cq.IsActive = 1;
    CALL QuestionnaireSetsGet(lang);
END $$

-- The polls for a panelist: the enabled featured questions that the panelist has not answered, in
-- the language of LanguageCulture (else the market's default language): the question, then its choices.
DROP PROCEDURE IF EXISTS spGetPollingQuestionByMarket $$
CREATE PROCEDURE spGetPollingQuestionByMarket(IN PanelistID INT, IN MarketID INT, IN LanguageCulture VARCHAR(20))
BEGIN
    DECLARE lang INT DEFAULT NULL;
    SELECT l.ID INTO lang FROM Language l WHERE l.LanguageCulture = LanguageCulture AND l.IsActive = 1 LIMIT 1;
    IF lang IS NULL THEN
        SELECT ml.LanguageId INTO lang FROM MarketLanguage ml
        WHERE ml.MarketId = MarketID AND ml.IsActive = 1 ORDER BY ml.IsDefault DESC, ml.ID LIMIT 1;
    END IF;
    CALL QuestionnaireTempCreate();
    INSERT INTO tmpQuestionnaire (QuestionId, Sequence)
    SELECT f.QuestionId, f.ID FROM FeaturedQuestion f
    JOIN Question q ON q.ID = f.QuestionId AND q.IsActive = 1
    WHERE f.QuestionCategory = 'Question' AND f.IsEnabled = 1
      AND NOT EXISTS (SELECT 1 FROM PanelistProfilingData p
                      WHERE p.PanelistId = PanelistID AND p.QuestionId = f.QuestionId AND p.IsActive = 1)
    ORDER BY f.ID;
    CALL QuestionnaireSetsGet(lang);
END $$

-- Poll answers (TVP columns: ID, PanelistId, QuestionId, Answer, CreatedBy, CreatedDate, ModifiedBy,
-- ModifiedDate): each replaces the panelist's answer to that question.
DROP PROCEDURE IF EXISTS spInsertPollingData $$
CREATE PROCEDURE spInsertPollingData(IN PanelistProfilingData LONGTEXT)
BEGIN
    UPDATE PanelistProfilingData p
    JOIN JSON_TABLE(PanelistProfilingData, '$[*]' COLUMNS(panelist INT PATH '$[1]', question INT PATH '$[2]',
        answer TEXT PATH '$[3]', modBy INT PATH '$[6]')) AS t ON t.panelist = p.PanelistId AND t.question = p.QuestionId
    SET p.Answer = t.answer, p.IsActive = 1, p.ModifiedBy = IFNULL(t.modBy, 0), p.ModifiedDate = NOW();

    INSERT INTO PanelistProfilingData (PanelistId, QuestionId, Answer, IsActive, CreatedBy, CreatedDate)
    SELECT t.panelist, t.question, t.answer, 1, IFNULL(t.creBy, 0), NOW()
    FROM JSON_TABLE(PanelistProfilingData, '$[*]' COLUMNS(panelist INT PATH '$[1]', question INT PATH '$[2]',
        answer TEXT PATH '$[3]', creBy INT PATH '$[4]')) AS t
    WHERE NOT EXISTS (SELECT 1 FROM PanelistProfilingData p WHERE p.PanelistId = t.panelist AND p.QuestionId = t.question);
END $$

-- The answer choices (with their questions) whose text is the given answer.
DROP PROCEDURE IF EXISTS Getmappedanswers $$
CREATE PROCEDURE Getmappedanswers(IN Answer TEXT)
BEGIN
    SELECT a.QuestionId, q.QuestionText, a.ID AS AnswerChoiceId, a.AnswerChoiceText
    FROM AnswerChoice a JOIN Question q ON q.ID = a.QuestionId AND q.IsActive = 1
    WHERE a.IsActive = 1 AND TRIM(a.AnswerChoiceText) = TRIM(Answer)
    ORDER BY a.QuestionId, a.ID;
END $$

DELIMITER ;
