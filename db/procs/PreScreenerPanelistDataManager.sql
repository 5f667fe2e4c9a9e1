-- Procedures of PreScreenerPanelistDataManager: a panelist's answers to a prescreener.
DELIMITER $$

-- Replaces the panelist's answers to the prescreener (TVP columns: ID, PreScreenerId, PanelistUniqueId,
-- PanelistId, ProjectId, QuestionId, Answer, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate). Result is 1
-- once saved, 0 for an unknown prescreener.
DROP PROCEDURE IF EXISTS PreScreenerPanelistDataSave $$
CREATE PROCEDURE PreScreenerPanelistDataSave(IN PreScreenerPanelistData LONGTEXT, IN PanelistUniqueId VARCHAR(100),
    IN PreScreenerId INT, OUT Result INT)
BEGIN
    SET Result = 0;
    IF EXISTS (SELECT 1 FROM PreScreener p WHERE p.ID = PreScreenerId) THEN
        DELETE d FROM PreScreenerPanelistData d WHERE d.PreScreenerId = PreScreenerId AND d.PanelistUniqueId = PanelistUniqueId;
        INSERT INTO PreScreenerPanelistData (PreScreenerId, PanelistUniqueId, PanelistId, ProjectId, QuestionId, Answer,
            IsActive, CreatedBy, CreatedDate)
        SELECT PreScreenerId, PanelistUniqueId, IFNULL(t.panelist, 0), IFNULL(t.project, 0), IFNULL(t.question, 0), t.answer,
            1, IFNULL(t.creBy, 0), NOW()
        FROM JSON_TABLE(IFNULL(PreScreenerPanelistData, '[]'), '$[*]' COLUMNS(panelist INT PATH '$[3]', project INT PATH '$[4]',
            question INT PATH '$[5]', answer TEXT PATH '$[6]', creBy INT PATH '$[7]')) AS t;
        SET Result = 1;
    END IF;
END $$

DROP PROCEDURE IF EXISTS PreScreenerPanelistDataGet $$
CREATE PROCEDURE PreScreenerPanelistDataGet(IN ID INT, IN PreScreenerId INT, IN PanelistUniqueId VARCHAR(100),
    IN PanelistId INT, IN ProjectId INT, IN QuestionId INT)
BEGIN
    SELECT d.ID, d.PreScreenerId, d.PanelistUniqueId, d.PanelistId, d.ProjectId, d.QuestionId, d.Answer,
        d.IsActive, d.CreatedBy, d.CreatedDate, d.ModifiedBy, d.ModifiedDate
    FROM PreScreenerPanelistData d
    WHERE (ID IS NULL OR d.ID = ID) AND (PreScreenerId IS NULL OR d.PreScreenerId = PreScreenerId)
      AND (PanelistUniqueId IS NULL OR d.PanelistUniqueId = PanelistUniqueId) AND (PanelistId IS NULL OR d.PanelistId = PanelistId)
      AND (ProjectId IS NULL OR d.ProjectId = ProjectId) AND (QuestionId IS NULL OR d.QuestionId = QuestionId)
    ORDER BY d.ID;
END $$

DELIMITER ;
