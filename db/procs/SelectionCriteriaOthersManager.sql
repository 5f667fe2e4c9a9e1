-- Procedures of SelectionCriteriaOthersManager: a sample's criteria other than quotas, one per sample and
-- criteria type; the quota-monitor save also keeps the project's named quota monitor.
DELIMITER $$

DROP PROCEDURE IF EXISTS SelectionCriteriaOthersGet $$
CREATE PROCEDURE SelectionCriteriaOthersGet(IN ID INT, IN SampleId INT, IN ProjectId INT, IN CriteriaType INT)
BEGIN
    SELECT s.ID, s.SampleId, s.ProjectId, s.CriteriaType, s.CombinedFinalExpression, IFNULL(m.Name, '') AS ProjectQuotaName,
        s.IsActive, s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM SelectionCriteriaOthers s LEFT JOIN ProjectQuotaMonitor m ON m.ID = s.ProjectQuotaMonitorId
    WHERE (ID IS NULL OR s.ID = ID) AND (SampleId IS NULL OR s.SampleId = SampleId)
      AND (ProjectId IS NULL OR s.ProjectId = ProjectId) AND (CriteriaType IS NULL OR s.CriteriaType = CriteriaType)
    ORDER BY s.ID;
END $$

-- Internal: inserts or updates a criterion (ID 0: the sample's criterion of that type, if any); the id in savedId.
DROP PROCEDURE IF EXISTS SelectionCriteriaOthersUpsert $$
CREATE PROCEDURE SelectionCriteriaOthersUpsert(IN ID INT, IN SampleId INT, IN ProjectId INT, IN CriteriaType INT,
    IN CombinedFinalExpression TEXT, IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME,
    OUT savedId INT)
BEGIN
    SET savedId = NULLIF(ID, 0);
    IF savedId IS NULL THEN
        SELECT s.ID INTO savedId FROM SelectionCriteriaOthers s
        WHERE s.SampleId = IFNULL(SampleId, 0) AND s.CriteriaType = IFNULL(CriteriaType, 0) LIMIT 1;
    END IF;
    IF savedId IS NULL THEN
        INSERT INTO SelectionCriteriaOthers (SampleId, ProjectId, CriteriaType, CombinedFinalExpression, CreatedBy, CreatedDate)
        VALUES (IFNULL(SampleId, 0), IFNULL(ProjectId, 0), IFNULL(CriteriaType, 0), CombinedFinalExpression, IFNULL(CreatedBy, 0),
            IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE SelectionCriteriaOthers s
        SET s.ProjectId = IFNULL(ProjectId, s.ProjectId), s.CriteriaType = IFNULL(CriteriaType, s.CriteriaType),
            s.CombinedFinalExpression = CombinedFinalExpression, s.ModifiedBy = IFNULL(ModifiedBy, 0),
            s.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE s.ID = savedId;
    END IF;
END $$

DROP PROCEDURE IF EXISTS SelectionCriteriaOthersSave $$
CREATE PROCEDURE SelectionCriteriaOthersSave(IN ID INT, IN SampleId INT, IN ProjectId INT, IN CriteriaType INT,
    IN CombinedFinalExpression TEXT, IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT;
    CALL SelectionCriteriaOthersUpsert(ID, SampleId, ProjectId, CriteriaType, CombinedFinalExpression, CreatedBy, CreatedDate,
        ModifiedBy, ModifiedDate, savedId);
    CALL SelectionCriteriaOthersGet(savedId, NULL, NULL, NULL);
END $$

-- Saves the criterion, then creates the project's quota monitor of that name (or reuses it) and ties the
-- criterion to it. Returns the criterion's id.
DROP PROCEDURE IF EXISTS SelectionCriteriaOthersSaveWithQuotaMonitor $$
CREATE PROCEDURE SelectionCriteriaOthersSaveWithQuotaMonitor(IN ID INT, IN SampleId INT, IN ProjectID INT, IN CriteriaType INT,
    IN CombinedFinalExpression TEXT, IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME,
    IN ProjectQuotaName VARCHAR(500))
BEGIN
    DECLARE savedId INT;
    DECLARE monitorId INT DEFAULT NULL;
    CALL SelectionCriteriaOthersUpsert(ID, SampleId, ProjectID, CriteriaType, CombinedFinalExpression, CreatedBy, CreatedDate,
        ModifiedBy, ModifiedDate, savedId);
    IF IFNULL(ProjectQuotaName, '') <> '' THEN
        SELECT m.ID INTO monitorId FROM ProjectQuotaMonitor m
        WHERE m.ProjectID = IFNULL(ProjectID, 0) AND m.Name = ProjectQuotaName AND m.IsActive = 1 LIMIT 1;
        IF monitorId IS NULL THEN
            INSERT INTO ProjectQuotaMonitor (ProjectID, SampleID, Name, CreatedBy, CreatedDate)
            VALUES (IFNULL(ProjectID, 0), IFNULL(SampleId, 0), ProjectQuotaName, IFNULL(CreatedBy, 0), NOW());
            SET monitorId = LAST_INSERT_ID();
        ELSE
            UPDATE ProjectQuotaMonitor m SET m.SampleID = IFNULL(SampleId, m.SampleID), m.ModifiedBy = IFNULL(ModifiedBy, 0),
                m.ModifiedDate = NOW()
            WHERE m.ID = monitorId;
        END IF;
        UPDATE SelectionCriteriaOthers s SET s.ProjectQuotaMonitorId = monitorId WHERE s.ID = savedId;
    END IF;
    SELECT savedId AS ID;
END $$

DELIMITER ;
