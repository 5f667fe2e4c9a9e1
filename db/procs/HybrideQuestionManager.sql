-- Procedures of HybrideQuestionManager: hybrid questions (expressions over other questions, written
-- "(Q<question id>...A$...)" in ExpressionIdText) and featured questions (questions and hybrid questions,
-- QuestionCategory 'Question' or 'Hybrid', switched on for panelists).
DELIMITER $$

DROP PROCEDURE IF EXISTS HybrideQuestionGet $$
CREATE PROCEDURE HybrideQuestionGet(IN ID INT, IN HybrideQuestionName VARCHAR(500))
BEGIN
    SELECT h.ID, h.ExpressionText, h.ExpressionIdText, h.HybrideQuestionName, h.QuestionTypeId,
        h.IsActive, h.CreatedBy, h.CreatedDate, h.ModifiedBy, h.ModifiedDate
    FROM HybrideQuestion h
    WHERE h.IsActive = 1 AND (ID IS NULL OR h.ID = ID) AND (HybrideQuestionName IS NULL OR h.HybrideQuestionName = HybrideQuestionName)
    ORDER BY h.ID;
END $$

DROP PROCEDURE IF EXISTS HybrideQuestionSave $$
CREATE PROCEDURE HybrideQuestionSave(IN ID INT, IN ExpressionText TEXT, IN ExpressionIdText TEXT,
    IN HybrideQuestionName VARCHAR(500), IN QuestionTypeId INT, IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO HybrideQuestion (ExpressionText, ExpressionIdText, HybrideQuestionName, QuestionTypeId, IsActive, CreatedBy, CreatedDate)
        VALUES (ExpressionText, ExpressionIdText, HybrideQuestionName, QuestionTypeId, 1, IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE HybrideQuestion h
        SET h.ExpressionText = ExpressionText, h.ExpressionIdText = ExpressionIdText, h.HybrideQuestionName = HybrideQuestionName,
            h.QuestionTypeId = QuestionTypeId, h.ModifiedBy = IFNULL(ModifiedBy, 0), h.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE h.ID = ID;
    END IF;
    CALL HybrideQuestionGet(savedId, NULL);
END $$

-- Whether the question is used in the expression of an active hybrid question.
DROP PROCEDURE IF EXISTS HybridQuestioRelationCheck $$
CREATE PROCEDURE HybridQuestioRelationCheck(IN ID INT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM HybrideQuestion h WHERE h.IsActive = 1
        AND REPLACE(h.ExpressionIdText, ' ', '') REGEXP CONCAT('Q', ID, '([^0-9]|$)')) AS IsRelated;
END $$

DROP PROCEDURE IF EXISTS HybrideQuestionDelete $$
CREATE PROCEDURE HybrideQuestionDelete(IN ID INT)
BEGIN
    UPDATE HybrideQuestion h SET h.IsActive = 0, h.ModifiedDate = NOW() WHERE h.ID = ID;
    UPDATE FeaturedQuestion f SET f.IsEnabled = 0, f.ModifiedDate = NOW() WHERE f.QuestionCategory = 'Hybrid' AND f.QuestionId = ID;
END $$

-- The questions and hybrid questions that can be featured, with whether they are; ID 0 and empty texts
-- mean "any".
DROP PROCEDURE IF EXISTS FeaturedQuestionGet $$
CREATE PROCEDURE FeaturedQuestionGet(IN ID INT, IN QuestionName VARCHAR(500), IN QuestionCategory VARCHAR(50))
BEGIN
    SELECT x.ID, x.QuestionName, x.QuestionCategory, x.IsEnabled FROM (
        SELECT q.ID, q.QuestionName, 'Question' AS QuestionCategory, IFNULL(f.IsEnabled, 0) AS IsEnabled
        FROM Question q LEFT JOIN FeaturedQuestion f ON f.QuestionCategory = 'Question' AND f.QuestionId = q.ID
        WHERE q.IsActive = 1 AND q.GroupId = 0
        UNION ALL
        SELECT h.ID, h.HybrideQuestionName, 'Hybrid', IFNULL(f.IsEnabled, 0)
        FROM HybrideQuestion h LEFT JOIN FeaturedQuestion f ON f.QuestionCategory = 'Hybrid' AND f.QuestionId = h.ID
        WHERE h.IsActive = 1) x
    WHERE (IFNULL(ID, 0) = 0 OR x.ID = ID)
      AND (IFNULL(QuestionName, '') = '' OR x.QuestionName LIKE CONCAT('%', QuestionName, '%'))
      AND (IFNULL(QuestionCategory, '') = '' OR x.QuestionCategory = QuestionCategory)
    ORDER BY x.QuestionCategory DESC, x.ID;
END $$

-- Switches a question on or off as featured; Status is the text 'true' once saved.
DROP PROCEDURE IF EXISTS UpdateFeaturedQuestionStatus $$
CREATE PROCEDURE UpdateFeaturedQuestionStatus(IN ID INT, IN QuestionCategory VARCHAR(50), IN IsEnabled TINYINT(1))
BEGIN
    INSERT INTO FeaturedQuestion (QuestionId, QuestionCategory, IsEnabled, CreatedDate)
    VALUES (ID, QuestionCategory, IFNULL(IsEnabled, 0), NOW())
    ON DUPLICATE KEY UPDATE IsEnabled = IFNULL(VALUES(IsEnabled), 0), ModifiedDate = NOW();
    SELECT IF(ROW_COUNT() > 0 OR EXISTS (SELECT 1 FROM FeaturedQuestion f WHERE f.QuestionId = ID
        AND f.QuestionCategory = QuestionCategory), 'true', 'false') AS Status;
END $$

DELIMITER ;
