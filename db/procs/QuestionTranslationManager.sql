-- Procedures of QuestionTranslationManager: a question's text in another language, with its answer
-- choices' texts (QuestionTranslation and AnswerChoiceTranslation).
DELIMITER $$

-- Derived Get (QuestionTranslationByQuestionIDGet sends @QuestionID): the question's translations, each
-- with its language's name and the question's own text as QuestionTextEnglish.
DROP PROCEDURE IF EXISTS GetQuestionTranslation $$
CREATE PROCEDURE GetQuestionTranslation(IN ID INT, IN QuestionID INT, IN LanguageId INT)
BEGIN
    SELECT qt.ID, qt.QuestionId, qt.LanguageId, IFNULL(l.LanguageName, '') AS LanguageName, qt.QuestionText,
        qt.Instructions, q.QuestionText AS QuestionTextEnglish, qt.TextBeforeAnswer, qt.TextAfterAnswer,
        qt.IsActive, qt.CreatedBy, qt.CreatedDate, qt.ModifiedBy, qt.ModifiedDate
    FROM QuestionTranslation qt
    JOIN Question q ON q.ID = qt.QuestionId
    LEFT JOIN Language l ON l.ID = qt.LanguageId
    WHERE (ID IS NULL OR qt.ID = ID) AND (QuestionID IS NULL OR qt.QuestionId = QuestionID)
      AND (LanguageId IS NULL OR qt.LanguageId = LanguageId)
    ORDER BY qt.QuestionId, qt.LanguageId;
END $$

-- Derived child Get of a translation's answer-choice texts.
DROP PROCEDURE IF EXISTS GetAnswerChoiceTranslation $$
CREATE PROCEDURE GetAnswerChoiceTranslation(IN QuestionTranslationId INT)
BEGIN
    SELECT act.ID, act.QuestionTranslationId AS QtId, act.AnswerChoiceId, act.AnswerChoiceText, act.LanguageId,
        act.BeforeAnswerText, act.IsActive, act.CreatedBy, act.CreatedDate, act.ModifiedBy, act.ModifiedDate
    FROM AnswerChoiceTranslation act WHERE act.QuestionTranslationId = QuestionTranslationId ORDER BY act.ID;
END $$

-- Every answer choice of the question with its text in the translation (ID 0 and an empty text where
-- none is saved yet) and its own text as AnswerChoiceTextEnglish.
DROP PROCEDURE IF EXISTS AnswerChoiceTranslationGet $$
CREATE PROCEDURE AnswerChoiceTranslationGet(IN QuestionId INT, IN QuestionTranslationId INT)
BEGIN
    SELECT IFNULL(act.ID, 0) AS ID, IFNULL(QuestionTranslationId, 0) AS QtId, a.ID AS AnswerChoiceId,
        IFNULL(act.AnswerChoiceText, '') AS AnswerChoiceText, IFNULL(act.LanguageId, IFNULL(qt.LanguageId, 0)) AS LanguageId,
        act.BeforeAnswerText, a.AnswerChoiceText AS AnswerChoiceTextEnglish, IFNULL(act.IsActive, 1) AS IsActive
    FROM AnswerChoice a
    LEFT JOIN QuestionTranslation qt ON qt.ID = QuestionTranslationId
    LEFT JOIN AnswerChoiceTranslation act ON act.AnswerChoiceId = a.ID AND act.QuestionTranslationId = QuestionTranslationId
    WHERE a.QuestionId = QuestionId AND a.IsActive = 1
    ORDER BY a.AnswerChoiceSequence, a.ID;
END $$

-- Saves a translation (one per question and language: ID 0 updates an existing one) and its answer-choice
-- texts (TVP columns: ID, AnswerChoiceId, AnswerChoiceText, LanguageId, CreatedBy, CreatedDate, ModifiedBy,
-- ModifiedDate, IsActive, BeforeAnswerText), one per answer choice.
DROP PROCEDURE IF EXISTS QuestionTranslationSave $$
CREATE PROCEDURE QuestionTranslationSave(IN ID INT, IN QuestionId INT, IN QuestionText TEXT, IN Instructions TEXT,
    IN CreatedDate DATETIME, IN CreatedBy INT, IN ModifiedDate DATETIME, IN ModifiedBy INT, IN IsActive TINYINT(1),
    IN LanguageId INT, IN AnswerChoiceTranslation LONGTEXT, IN TextBeforeAnswer TEXT, IN TextAfterAnswer TEXT)
BEGIN
    DECLARE savedId INT DEFAULT NULLIF(ID, 0);
    IF savedId IS NULL THEN
        SELECT qt.ID INTO savedId FROM QuestionTranslation qt
        WHERE qt.QuestionId = QuestionId AND qt.LanguageId = LanguageId LIMIT 1;
    END IF;
    IF savedId IS NULL THEN
        INSERT INTO QuestionTranslation (QuestionId, LanguageId, QuestionText, Instructions, TextBeforeAnswer, TextAfterAnswer,
            IsActive, CreatedBy, CreatedDate)
        VALUES (QuestionId, LanguageId, QuestionText, Instructions, TextBeforeAnswer, TextAfterAnswer, IFNULL(IsActive, 1),
            IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE QuestionTranslation qt
        SET qt.QuestionText = QuestionText, qt.Instructions = Instructions, qt.TextBeforeAnswer = TextBeforeAnswer,
            qt.TextAfterAnswer = TextAfterAnswer, qt.LanguageId = IFNULL(LanguageId, qt.LanguageId),
            qt.IsActive = IFNULL(IsActive, qt.IsActive), qt.ModifiedBy = IFNULL(ModifiedBy, 0),
            qt.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE qt.ID = savedId;
    END IF;
    IF AnswerChoiceTranslation IS NOT NULL THEN
        UPDATE AnswerChoiceTranslation act
        JOIN JSON_TABLE(AnswerChoiceTranslation, '$[*]' COLUMNS(choice INT PATH '$[1]', txt TEXT PATH '$[2]',
            lang INT PATH '$[3]', modBy INT PATH '$[6]', active TINYINT PATH '$[8]', beforeTxt TEXT PATH '$[9]')) AS t
            ON t.choice = act.AnswerChoiceId
        SET act.AnswerChoiceText = t.txt, act.LanguageId = IFNULL(t.lang, act.LanguageId), act.BeforeAnswerText = t.beforeTxt,
            act.IsActive = IFNULL(t.active, 1), act.ModifiedBy = IFNULL(t.modBy, 0), act.ModifiedDate = NOW()
        WHERE act.QuestionTranslationId = savedId;
        INSERT INTO AnswerChoiceTranslation (QuestionTranslationId, AnswerChoiceId, LanguageId, AnswerChoiceText,
            BeforeAnswerText, IsActive, CreatedBy, CreatedDate)
        SELECT savedId, t.choice, IFNULL(t.lang, LanguageId), t.txt, t.beforeTxt, IFNULL(t.active, 1), IFNULL(t.creBy, 0), NOW()
        FROM JSON_TABLE(AnswerChoiceTranslation, '$[*]' COLUMNS(choice INT PATH '$[1]', txt TEXT PATH '$[2]',
            lang INT PATH '$[3]', creBy INT PATH '$[4]', active TINYINT PATH '$[8]', beforeTxt TEXT PATH '$[9]')) AS t
        WHERE NOT EXISTS (SELECT 1 FROM AnswerChoiceTranslation x
                          WHERE x.QuestionTranslationId = savedId AND x.AnswerChoiceId = t.choice);
    END IF;
END $$

-- The grid's sub-questions (GroupId) with their translation into LanguageID (ID 0 and an empty text where
-- there is none), then the translations' answer-choice texts with QtId = the translation's ID.
DROP PROCEDURE IF EXISTS QuestionTranslationGet $$
CREATE PROCEDURE QuestionTranslationGet(IN GroupId INT, IN LanguageID INT)
BEGIN
    SELECT IFNULL(qt.ID, 0) AS ID, q.ID AS QuestionId, LanguageID AS LanguageId, IFNULL(l.LanguageName, '') AS LanguageName,
        IFNULL(qt.QuestionText, '') AS QuestionText, IFNULL(qt.Instructions, '') AS Instructions,
        q.QuestionText AS QuestionTextEnglish, qt.TextBeforeAnswer, qt.TextAfterAnswer, IFNULL(qt.IsActive, 1) AS IsActive
    FROM Question q
    LEFT JOIN QuestionTranslation qt ON qt.QuestionId = q.ID AND qt.LanguageId = LanguageID
    LEFT JOIN Language l ON l.ID = LanguageID
    WHERE q.GroupId = GroupId AND q.IsActive = 1
    ORDER BY q.ID;
    SELECT act.ID, act.QuestionTranslationId AS QtId, act.AnswerChoiceId, act.AnswerChoiceText, act.LanguageId,
        act.BeforeAnswerText, act.IsActive
    FROM AnswerChoiceTranslation act
    JOIN QuestionTranslation qt ON qt.ID = act.QuestionTranslationId AND qt.LanguageId = LanguageID
    JOIN Question q ON q.ID = qt.QuestionId AND q.GroupId = GroupId AND q.IsActive = 1
    ORDER BY act.QuestionTranslationId, act.ID;
END $$

DELIMITER ;
