-- Procedures of QuestionManager (and BaseParentChildEntity.QlibquestionGET, which calls dbo.Questionget,
-- the same procedure as QuestionGet: MariaDB procedure names ignore case).
-- A question's own text is the base (default) language; QuestionTranslation holds the others.
DELIMITER $$

-- Derived Get on a fresh QuestionManager (QuestionSearch): every filter is sent, 0 and NULL mean "any".
DROP PROCEDURE IF EXISTS GetQuestion $$
CREATE PROCEDURE GetQuestion(IN ID INT, IN OldFeatureID INT, IN QuestionCategoryId INT, IN QuestionTypeId INT,
    IN QuestionName VARCHAR(500), IN QuestionText TEXT)
BEGIN
    SELECT q.ID, IFNULL(q.OldFeatureID, 0) AS OldFeatureID, q.QuestionCategoryId, q.QuestionTypeId, q.QuestionName,
        q.QuestionText, q.Instructions, c.CategoryName AS QuestionCategory, t.QuestionTypeName AS QuestionType,
        q.IsRandom, q.IsGridType, q.GroupId, q.IsHtmlType, q.TextBeforeAnswer, q.TextAfterAnswer,
        q.IsActive, q.CreatedBy, q.CreatedDate, q.ModifiedBy, q.ModifiedDate
    FROM Question q
    LEFT JOIN QuestionCategory c ON c.ID = q.QuestionCategoryId
    LEFT JOIN QuestionType t ON t.ID = q.QuestionTypeId
    WHERE q.IsActive = 1
      AND (IFNULL(ID, 0) = 0 OR q.ID = ID)
      AND (IFNULL(OldFeatureID, 0) = 0 OR q.OldFeatureID = OldFeatureID)
      AND (IFNULL(QuestionCategoryId, 0) = 0 OR q.QuestionCategoryId = QuestionCategoryId)
      AND (IFNULL(QuestionTypeId, 0) = 0 OR q.QuestionTypeId = QuestionTypeId)
      AND (IFNULL(QuestionName, '') = '' OR q.QuestionName LIKE CONCAT('%', QuestionName, '%'))
      AND (IFNULL(QuestionText, '') = '' OR q.QuestionText LIKE CONCAT('%', QuestionText, '%'))
    ORDER BY q.ID;
END $$

-- QuestionGet serves several callers:
--  GroupId given (QuestionGridSubQuestionGet): the grid's sub-questions in LanguageId (falling back to the
--  base text), then the sub-questions' answer choices with QId = their question;
--  otherwise the filters of GetQuestion (ID with IsMappedQuestion for GetMappedQuestion; none for all
--  questions, as XQuestionManager.GetQuestions and QlibquestionGET read them).
DROP PROCEDURE IF EXISTS QuestionGet $$
CREATE PROCEDURE QuestionGet(IN ID INT, IN OldFeatureID INT, IN QuestionCategoryId INT, IN QuestionTypeId INT,
    IN QuestionName VARCHAR(500), IN QuestionText TEXT, IN IsMappedQuestion INT, IN GroupId INT, IN LanguageId INT)
BEGIN
    IF IFNULL(GroupId, 0) <> 0 THEN
        SELECT q.ID, q.QuestionCategoryId, q.QuestionTypeId, q.QuestionName,
            COALESCE(NULLIF(qt.QuestionText, ''), q.QuestionText) AS QuestionText,
            COALESCE(NULLIF(qt.Instructions, ''), q.Instructions) AS Instructions,
            q.IsRandom, q.IsGridType, q.GroupId, q.IsHtmlType,
            COALESCE(NULLIF(qt.TextBeforeAnswer, ''), q.TextBeforeAnswer) AS TextBeforeAnswer,
            COALESCE(NULLIF(qt.TextAfterAnswer, ''), q.TextAfterAnswer) AS TextAfterAnswer,
            q.IsActive, q.CreatedBy, q.CreatedDate, q.ModifiedBy, q.ModifiedDate
        FROM Question q
        LEFT JOIN QuestionTranslation qt ON qt.QuestionId = q.ID AND qt.LanguageId = LanguageId AND qt.IsActive = 1
        WHERE q.GroupId = GroupId AND q.IsActive = 1
        ORDER BY q.ID;
        SELECT a.ID, a.QuestionId AS QId, a.AnswerChoiceSequence,
            COALESCE(NULLIF(act.AnswerChoiceText, ''), a.AnswerChoiceText) AS AnswerChoiceText,
            a.IsThisDefaultAnswer, a.IsNoneoftheAbove, a.ParentAnswerChoice, a.KeepPosition,
            COALESCE(NULLIF(act.BeforeAnswerText, ''), a.BeforeAnswerText) AS BeforeAnswerText,
            a.IsActive, a.CreatedBy, a.CreatedDate, a.ModifiedBy, a.ModifiedDate
        FROM AnswerChoice a
        JOIN Question q ON q.ID = a.QuestionId
        LEFT JOIN AnswerChoiceTranslation act ON act.AnswerChoiceId = a.ID AND act.LanguageId = LanguageId AND act.IsActive = 1
        WHERE q.GroupId = GroupId AND q.IsActive = 1 AND a.IsActive = 1
        ORDER BY a.QuestionId, a.AnswerChoiceSequence, a.ID;
    ELSE
        CALL GetQuestion(ID, OldFeatureID, QuestionCategoryId, QuestionTypeId, QuestionName, QuestionText);
    END IF;
END $$

-- Child loads of a question (derived: AnswerChoiceGet with the flag, GetAnswerChoice without it).
DROP PROCEDURE IF EXISTS AnswerChoiceGet $$
CREATE PROCEDURE AnswerChoiceGet(IN ID INT, IN QuestionId INT)
BEGIN
    SELECT a.ID, a.QuestionId AS QId, a.AnswerChoiceSequence, a.AnswerChoiceText, a.IsThisDefaultAnswer,
        a.IsNoneoftheAbove, a.ParentAnswerChoice, a.KeepPosition, a.BeforeAnswerText,
        a.IsActive, a.CreatedBy, a.CreatedDate, a.ModifiedBy, a.ModifiedDate
    FROM AnswerChoice a
    WHERE a.IsActive = 1 AND (ID IS NULL OR a.ID = ID) AND (QuestionId IS NULL OR a.QuestionId = QuestionId)
    ORDER BY a.QuestionId, a.AnswerChoiceSequence, a.ID;
END $$

DROP PROCEDURE IF EXISTS GetAnswerChoice $$
CREATE PROCEDURE GetAnswerChoice(IN ID INT, IN QuestionId INT)
BEGIN
    CALL AnswerChoiceGet(ID, QuestionId);
END $$

-- Saves the question and merges its answer choices (TVP columns: ID, AnswerChoiceSequence,
-- AnswerChoiceText, IsThisDefaultAnswer, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate, IsActive,
-- IsNoneoftheAbove, ParentAnswerChoice, KeepPosition, BeforeAnswerText): a choice with ID 0 is added,
-- one with an ID of this question is updated. Returns the question's id.
DROP PROCEDURE IF EXISTS QuestionSave $$
CREATE PROCEDURE QuestionSave(IN ID INT, IN QuestionCategoryId INT, IN QuestionTypeId INT, IN QuestionName VARCHAR(500),
    IN QuestionText TEXT, IN Instructions TEXT, IN CreatedDate DATETIME, IN CreatedBy INT, IN ModifiedDate DATETIME,
    IN ModifiedBy INT, IN IsActive TINYINT(1), IN AnswerChoice LONGTEXT, IN IsRandom TINYINT(1), IN IsGridType TINYINT(1),
    IN GroupId INT, IN IsHtmlType TINYINT(1), IN TextBeforeAnswer TEXT, IN TextAfterAnswer TEXT)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Question (QuestionCategoryId, QuestionTypeId, QuestionName, QuestionText, Instructions, IsRandom,
            IsGridType, GroupId, IsHtmlType, TextBeforeAnswer, TextAfterAnswer, IsActive, CreatedBy, CreatedDate)
        VALUES (IFNULL(QuestionCategoryId, 0), IFNULL(QuestionTypeId, 0), QuestionName, QuestionText, Instructions,
            IFNULL(IsRandom, 0), IFNULL(IsGridType, 0), IFNULL(GroupId, 0), IFNULL(IsHtmlType, 0), TextBeforeAnswer,
            TextAfterAnswer, IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Question q
        SET q.QuestionCategoryId = IFNULL(QuestionCategoryId, q.QuestionCategoryId),
            q.QuestionTypeId = IFNULL(QuestionTypeId, q.QuestionTypeId), q.QuestionName = QuestionName,
            q.QuestionText = QuestionText, q.Instructions = Instructions, q.IsRandom = IFNULL(IsRandom, q.IsRandom),
            q.IsGridType = IFNULL(IsGridType, q.IsGridType), q.GroupId = IFNULL(GroupId, q.GroupId),
            q.IsHtmlType = IFNULL(IsHtmlType, q.IsHtmlType), q.TextBeforeAnswer = TextBeforeAnswer,
            q.TextAfterAnswer = TextAfterAnswer, q.IsActive = IFNULL(IsActive, q.IsActive),
            q.ModifiedBy = IFNULL(ModifiedBy, 0), q.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE q.ID = ID;
    END IF;

    IF AnswerChoice IS NOT NULL THEN
        UPDATE AnswerChoice a
        JOIN JSON_TABLE(AnswerChoice, '$[*]' COLUMNS(cid INT PATH '$[0]', seq SMALLINT PATH '$[1]',
            txt TEXT PATH '$[2]', isDefault TINYINT PATH '$[3]', modBy INT PATH '$[6]',
            modDate DATETIME PATH '$[7]', active TINYINT PATH '$[8]', isNone TINYINT PATH '$[9]',
            parentChoice INT PATH '$[10]', keepPos TINYINT PATH '$[11]', beforeTxt TEXT PATH '$[12]')) AS t
            ON t.cid = a.ID
        SET a.AnswerChoiceSequence = IFNULL(t.seq, 0), a.AnswerChoiceText = t.txt,
            a.IsThisDefaultAnswer = IFNULL(t.isDefault, 0), a.IsActive = IFNULL(t.active, 1),
            a.IsNoneoftheAbove = IFNULL(t.isNone, 0), a.ParentAnswerChoice = IFNULL(t.parentChoice, 0),
            a.KeepPosition = IFNULL(t.keepPos, 0), a.BeforeAnswerText = t.beforeTxt,
            a.ModifiedBy = IFNULL(t.modBy, 0), a.ModifiedDate = IFNULL(t.modDate, NOW())
        WHERE a.QuestionId = savedId;

        INSERT INTO AnswerChoice (QuestionId, AnswerChoiceSequence, AnswerChoiceText, IsThisDefaultAnswer, IsNoneoftheAbove,
            ParentAnswerChoice, KeepPosition, BeforeAnswerText, IsActive, CreatedBy, CreatedDate)
        SELECT savedId, IFNULL(t.seq, 0), t.txt, IFNULL(t.isDefault, 0), IFNULL(t.isNone, 0), IFNULL(t.parentChoice, 0),
            IFNULL(t.keepPos, 0), t.beforeTxt, IFNULL(t.active, 1), IFNULL(t.creBy, 0), IFNULL(t.creDate, NOW())
        FROM JSON_TABLE(AnswerChoice, '$[*]' COLUMNS(cid INT PATH '$[0]', seq SMALLINT PATH '$[1]',
            txt TEXT PATH '$[2]', isDefault TINYINT PATH '$[3]', creBy INT PATH '$[4]', creDate DATETIME PATH '$[5]',
            active TINYINT PATH '$[8]', isNone TINYINT PATH '$[9]', parentChoice INT PATH '$[10]',
            keepPos TINYINT PATH '$[11]', beforeTxt TEXT PATH '$[12]')) AS t
        WHERE IFNULL(t.cid, 0) = 0;
    END IF;
    SELECT savedId AS ID;
END $$

-- Counts of panelist answers: 0 means the question or answer choice may be deleted. A choice answer is
-- stored as the choice id (several, comma-separated, for multi-select questions).
DROP PROCEDURE IF EXISTS IsQuestionPanelistAssociated $$
CREATE PROCEDURE IsQuestionPanelistAssociated(IN QuestionID INT)
BEGIN
    SELECT COUNT(*) AS AnswerCount FROM PanelistProfilingData p WHERE p.QuestionId = QuestionID AND p.IsActive = 1;
END $$

DROP PROCEDURE IF EXISTS IsAnswerChoicePanelistAssociated $$
CREATE PROCEDURE IsAnswerChoicePanelistAssociated(IN AnswerChoiceID INT, IN QuestionID INT)
BEGIN
    SELECT COUNT(*) AS AnswerCount FROM PanelistProfilingData p
    WHERE p.QuestionId = QuestionID AND p.IsActive = 1
      AND FIND_IN_SET(CAST(AnswerChoiceID AS CHAR), REPLACE(IFNULL(p.Answer, ''), ' ', '')) > 0;
END $$

DROP PROCEDURE IF EXISTS AnswerChoiceDelete $$
CREATE PROCEDURE AnswerChoiceDelete(IN AnswerChoiceID INT, IN QuestionID INT, IN ModifiedBy INT)
BEGIN
    UPDATE AnswerChoice a SET a.IsActive = 0, a.ModifiedBy = IFNULL(ModifiedBy, 0), a.ModifiedDate = NOW()
    WHERE a.ID = AnswerChoiceID AND a.QuestionId = QuestionID;
END $$

-- A soft delete: the question keeps its row with the IsActive the caller sends (false when omitted).
DROP PROCEDURE IF EXISTS QuestionDelete $$
CREATE PROCEDURE QuestionDelete(IN QuestionID INT, IN ModifiedBy INT, IN ModifiedDate DATETIME, IN IsActive TINYINT(1))
BEGIN
    UPDATE Question q SET q.IsActive = IFNULL(IsActive, 0), q.ModifiedBy = IFNULL(ModifiedBy, 0),
        q.ModifiedDate = IFNULL(ModifiedDate, NOW())
    WHERE q.ID = QuestionID;
END $$

-- Question list of the query builder: 0 and NULL filters mean "any".
DROP PROCEDURE IF EXISTS QuestionQueryBuilderGet $$
CREATE PROCEDURE QuestionQueryBuilderGet(IN ID INT, IN QuestionName VARCHAR(500), IN QuestionText TEXT,
    IN QuestionCategoryId INT)
BEGIN
    SELECT q.ID, q.QuestionName, q.QuestionText, q.QuestionCategoryId, q.QuestionTypeId
    FROM Question q
    WHERE q.IsActive = 1 AND q.GroupId = 0
      AND (IFNULL(ID, 0) = 0 OR q.ID = ID)
      AND (IFNULL(QuestionName, '') = '' OR q.QuestionName LIKE CONCAT('%', QuestionName, '%'))
      AND (IFNULL(QuestionText, '') = '' OR q.QuestionText LIKE CONCAT('%', QuestionText, '%'))
      AND (IFNULL(QuestionCategoryId, 0) = 0 OR q.QuestionCategoryId = QuestionCategoryId)
    ORDER BY q.ID;
END $$

-- The search text matches a question id or a part of the question's name, within a category (0: any).
DROP PROCEDURE IF EXISTS QuestionSearchByIdandTextGet $$
CREATE PROCEDURE QuestionSearchByIdandTextGet(IN SearchText VARCHAR(500), IN Category INT)
BEGIN
    SELECT q.ID, q.QuestionName
    FROM Question q
    WHERE q.IsActive = 1 AND q.GroupId = 0
      AND (IFNULL(Category, 0) = 0 OR q.QuestionCategoryId = Category)
      AND (IFNULL(SearchText, '') = '' OR CAST(q.ID AS CHAR) = TRIM(SearchText)
           OR q.QuestionName LIKE CONCAT('%', SearchText, '%'))
    ORDER BY q.ID;
END $$

DROP PROCEDURE IF EXISTS GetAllQuestionsWithCategory $$
CREATE PROCEDURE GetAllQuestionsWithCategory()
BEGIN
    SELECT q.ID, q.QuestionName, q.QuestionText, q.QuestionTypeId, q.QuestionCategoryId, c.CategoryName
    FROM Question q JOIN QuestionCategory c ON c.ID = q.QuestionCategoryId
    WHERE q.IsActive = 1 AND q.GroupId = 0
    ORDER BY c.CategoryName, q.ID;
END $$

-- As GetAllQuestionsWithCategory, limited to the categories offered for external samples.
DROP PROCEDURE IF EXISTS GetAllQuestionsForExternalSampleWithCategory $$
CREATE PROCEDURE GetAllQuestionsForExternalSampleWithCategory()
BEGIN
    SELECT q.ID, q.QuestionName, q.QuestionText, q.QuestionTypeId, q.QuestionCategoryId, c.CategoryName
    FROM Question q JOIN QuestionCategory c ON c.ID = q.QuestionCategoryId
    WHERE q.IsActive = 1 AND q.GroupId = 0 AND c.IsExternalSample = 1
    ORDER BY c.CategoryName, q.ID;
END $$

-- Grid (matrix) questions: the grid question holds the answer choices (columns); its sub-questions (rows)
-- are questions with GroupId = the grid's id, whose own choices point at the grid's by ParentAnswerChoice.
DROP PROCEDURE IF EXISTS QuestionGridTypeSchemaSave $$
CREATE PROCEDURE QuestionGridTypeSchemaSave(IN GroupId INT, IN GridTypeSchema LONGTEXT)
BEGIN
    UPDATE Question q SET q.GridTypeSchema = GridTypeSchema, q.ModifiedDate = NOW() WHERE q.ID = GroupId;
END $$

DROP PROCEDURE IF EXISTS AnswerChoiceGridTypeDelete $$
CREATE PROCEDURE AnswerChoiceGridTypeDelete(IN ParentAnswerChoiceID INT, IN ModifiedBy INT)
BEGIN
    UPDATE AnswerChoice a SET a.IsActive = 0, a.ModifiedBy = IFNULL(ModifiedBy, 0), a.ModifiedDate = NOW()
    WHERE a.ID = ParentAnswerChoiceID OR a.ParentAnswerChoice = ParentAnswerChoiceID;
END $$

DROP PROCEDURE IF EXISTS IsAnswerChoicePanelistAssociatedForGridType $$
CREATE PROCEDURE IsAnswerChoicePanelistAssociatedForGridType(IN ParentAnswerChoiceID INT, IN GroupQuestionID INT)
BEGIN
    SELECT COUNT(*) AS AnswerCount
    FROM PanelistProfilingData p
    JOIN AnswerChoice a ON a.QuestionId = p.QuestionId
        AND (a.ID = ParentAnswerChoiceID OR a.ParentAnswerChoice = ParentAnswerChoiceID)
    JOIN Question q ON q.ID = p.QuestionId AND (q.ID = GroupQuestionID OR q.GroupId = GroupQuestionID)
    WHERE p.IsActive = 1 AND FIND_IN_SET(CAST(a.ID AS CHAR), REPLACE(IFNULL(p.Answer, ''), ' ', '')) > 0;
END $$

DROP PROCEDURE IF EXISTS IsQuestionPanelistAssociatedGridType $$
CREATE PROCEDURE IsQuestionPanelistAssociatedGridType(IN QuestionID INT)
BEGIN
    SELECT COUNT(*) AS AnswerCount
    FROM PanelistProfilingData p JOIN Question q ON q.ID = p.QuestionId
    WHERE p.IsActive = 1 AND (q.ID = QuestionID OR q.GroupId = QuestionID);
END $$

DROP PROCEDURE IF EXISTS QuestionGridTypeDelete $$
CREATE PROCEDURE QuestionGridTypeDelete(IN QuestionID INT, IN ModifiedBy INT)
BEGIN
    UPDATE Question q SET q.IsActive = 0, q.ModifiedBy = IFNULL(ModifiedBy, 0), q.ModifiedDate = NOW()
    WHERE q.ID = QuestionID OR q.GroupId = QuestionID;
END $$

DELIMITER ;
