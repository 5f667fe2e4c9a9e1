-- Procedures of ProjectDynamicLinkManager: the client's per-panelist survey links (or ids) of a project.
DELIMITER $$

-- Uploads links: rows (ProjectId, DynamicLink, IDsLinkByClient, IsUsed, CreatedBy, CreatedDate); a link
-- (or id) the project already has is skipped. Returns per project how many were saved, skipped,
-- and how many the project now has and has unused.
DROP PROCEDURE IF EXISTS ProjectDynamicLinkSave $$
CREATE PROCEDURE ProjectDynamicLinkSave(IN ProjectDynamicLinkTbl LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpLinks;
    CREATE TEMPORARY TABLE tmpLinks AS
        SELECT t.n, t.ProjectId, t.DynamicLink, t.IDsLinkByClient, IFNULL(t.IsUsed, 0) AS IsUsed, IFNULL(t.CreatedBy, 0) AS CreatedBy,
               IFNULL(t.CreatedDate, NOW()) AS CreatedDate, 0 AS IsNew
        FROM JSON_TABLE(IFNULL(ProjectDynamicLinkTbl, '[]'), '$[*]' COLUMNS(n FOR ORDINALITY, ProjectId INT PATH '$[0]',
            DynamicLink TEXT PATH '$[1]', IDsLinkByClient VARCHAR(500) PATH '$[2]', IsUsed TINYINT PATH '$[3]', CreatedBy INT PATH '$[4]',
            CreatedDate DATETIME PATH '$[5]')) AS t;
    UPDATE tmpLinks t SET t.IsNew = 1
    WHERE NOT EXISTS(SELECT 1 FROM ProjectDynamicLink l WHERE l.ProjectId = t.ProjectId
              AND IFNULL(l.DynamicLink, '') = IFNULL(t.DynamicLink, '') AND IFNULL(l.IDsLinkByClient, '') = IFNULL(t.IDsLinkByClient, ''));
    DROP TEMPORARY TABLE IF EXISTS tmpLinksNew;
    CREATE TEMPORARY TABLE tmpLinksNew AS SELECT * FROM tmpLinks t WHERE t.IsNew = 1;
    UPDATE tmpLinks t SET t.IsNew = 0
    WHERE EXISTS(SELECT 1 FROM tmpLinksNew o WHERE o.ProjectId = t.ProjectId AND o.n < t.n
              AND IFNULL(o.DynamicLink, '') = IFNULL(t.DynamicLink, '') AND IFNULL(o.IDsLinkByClient, '') = IFNULL(t.IDsLinkByClient, ''));
    INSERT INTO ProjectDynamicLink (ProjectId, DynamicLink, IDsLinkByClient, IsUsed, CreatedBy, CreatedDate)
    SELECT t.ProjectId, t.DynamicLink, t.IDsLinkByClient, t.IsUsed, t.CreatedBy, t.CreatedDate FROM tmpLinks t WHERE t.IsNew = 1 ORDER BY t.n;
    SELECT t.ProjectId, SUM(t.IsNew) AS Saved, SUM(1 - t.IsNew) AS Skipped,
           (SELECT COUNT(*) FROM ProjectDynamicLink l WHERE l.ProjectId = t.ProjectId) AS TotalLinks,
           (SELECT COUNT(*) FROM ProjectDynamicLink l WHERE l.ProjectId = t.ProjectId AND l.IsUsed = 0) AS UnusedLinks
    FROM tmpLinks t GROUP BY t.ProjectId ORDER BY t.ProjectId;
    DROP TEMPORARY TABLE tmpLinksNew;
    DROP TEMPORARY TABLE tmpLinks;
END $$

-- The project's links, with who they went to.
DROP PROCEDURE IF EXISTS ProjectDynamicLinkDownload $$
CREATE PROCEDURE ProjectDynamicLinkDownload(IN ProjectId INT)
BEGIN
    SELECT l.ID, l.ProjectId, l.DynamicLink, l.IDsLinkByClient, l.IsUsed, l.UsedByUniqueID, l.CreatedDate
    FROM ProjectDynamicLink l WHERE l.ProjectId = ProjectId ORDER BY l.ID;
END $$

DELIMITER ;
