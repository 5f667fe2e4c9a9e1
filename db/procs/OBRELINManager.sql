-- Procedures of OBRELINManager (partner integration). Its helpers run procedures their callers
-- name; these are the integration's own.
DELIMITER $$

-- The partner API addresses of a sample.
DROP PROCEDURE IF EXISTS API_ApilistGet $$
CREATE PROCEDURE API_ApilistGet(IN SampleID INT)
BEGIN
    SELECT a.ID, a.SampleId, a.Url, a.ApilistId FROM Integration_Apilist a WHERE a.SampleId = SampleID ORDER BY a.ID;
END $$

DROP PROCEDURE IF EXISTS API_ApilistSave $$
CREATE PROCEDURE API_ApilistSave(IN SampleId INT, IN Url TEXT, IN ApilistId INT)
BEGIN
    INSERT INTO Integration_Apilist (SampleId, Url, ApilistId) VALUES (SampleId, Url, IFNULL(ApilistId, 0));
END $$

-- An input zip the integration received and extracted; not yet proceeded with or discarded unless said.
DROP PROCEDURE IF EXISTS API_SaveIntegrationInputInfo $$
CREATE PROCEDURE API_SaveIntegrationInputInfo(IN InputZipFileName VARCHAR(500), IN ExtractFilePath VARCHAR(1000), IN IsProceed BIGINT,
    IN IsDiscarded BIGINT)
BEGIN
    INSERT INTO Integration_InputInfo (InputZipFileName, ExtractFilePath, IsProceed, IsDiscarded, CreatedDate)
    VALUES (InputZipFileName, ExtractFilePath, IF(IFNULL(IsProceed, 0) <> 0, 1, 0), IF(IFNULL(IsDiscarded, 0) <> 0, 1, 0), NOW());
END $$

DROP PROCEDURE IF EXISTS API_IntegrationInputInfoGet $$
CREATE PROCEDURE API_IntegrationInputInfoGet(IN InputZipFileName VARCHAR(500))
BEGIN
    SELECT i.ID, i.InputZipFileName, i.ExtractFilePath, i.IsProceed, i.IsDiscarded, i.IsActive, i.CreatedDate
    FROM Integration_InputInfo i WHERE (InputZipFileName IS NULL OR i.InputZipFileName = InputZipFileName) ORDER BY i.ID;
END $$

-- How many input zips wait (neither proceeded with nor discarded).
DROP PROCEDURE IF EXISTS API_IntegrationInputPendingCount $$
CREATE PROCEDURE API_IntegrationInputPendingCount(IN MinID INT)
BEGIN
    SELECT COUNT(*) FROM Integration_InputInfo i WHERE i.IsProceed = 0 AND i.IsDiscarded = 0 AND i.ID >= IFNULL(MinID, 0);
END $$

-- Marks an input zip proceeded with and gives back where it was extracted.
DROP PROCEDURE IF EXISTS API_IntegrationInputProceed $$
CREATE PROCEDURE API_IntegrationInputProceed(IN InputZipFileName VARCHAR(500), INOUT ExtractFilePath VARCHAR(1000))
BEGIN
    UPDATE Integration_InputInfo i SET i.IsProceed = 1 WHERE i.InputZipFileName = InputZipFileName;
    SELECT i.ExtractFilePath INTO ExtractFilePath FROM Integration_InputInfo i WHERE i.InputZipFileName = InputZipFileName
    ORDER BY i.ID DESC LIMIT 1;
END $$

-- A partner's data feed: each row of the table is kept as it came (JSON), with the client and operation.
DROP PROCEDURE IF EXISTS API_SavePartnerFeed $$
CREATE PROCEDURE API_SavePartnerFeed(IN ClientID VARCHAR(100), IN UpdateOperationType VARCHAR(50),
    IN Integration_BAPartnerApiDataMap_UsType LONGTEXT)
BEGIN
    DECLARE i INT DEFAULT 0;
    DECLARE n INT DEFAULT IFNULL(JSON_LENGTH(Integration_BAPartnerApiDataMap_UsType), 0);
    WHILE i < n DO
        INSERT INTO Integration_PartnerFeed (ClientID, UpdateOperationType, RowData, CreatedDate)
        VALUES (ClientID, UpdateOperationType, JSON_EXTRACT(Integration_BAPartnerApiDataMap_UsType, CONCAT('$[', i, ']')), NOW());
        SET i = i + 1;
    END WHILE;
END $$

DROP PROCEDURE IF EXISTS API_PartnerFeedGet $$
CREATE PROCEDURE API_PartnerFeedGet(IN ClientID VARCHAR(100))
BEGIN
    SELECT f.ID, f.ClientID, f.UpdateOperationType, f.RowData, f.CreatedDate FROM Integration_PartnerFeed f WHERE f.ClientID = ClientID ORDER BY f.ID;
END $$

-- A partner's project, in steps (AddProject): step 1 saves the project and returns it, so its samples
-- follow; step 3 puts the project live and returns nothing, so the samples are not saved again.
DROP PROCEDURE IF EXISTS API_ProjectSave $$
CREATE PROCEDURE API_ProjectSave(IN ID INT, IN ProjectName VARCHAR(250), IN StepID INT, IN UsersAllowAccess VARCHAR(1000),
    IN MarketId INT, IN StatusID INT, IN ProjectGroupID INT, IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    IF IFNULL(StepID, 0) = 3 THEN
        UPDATE Project p SET p.StepID = 3, p.StatusID = 2, p.ModifiedDate = NOW() WHERE p.ID = ID;
    ELSE
        CALL ProjectSave(ID, ProjectName, StepID, UsersAllowAccess, MarketId, StatusID, ProjectGroupID, IsActive, CreatedBy,
            CreatedDate, ModifiedBy, ModifiedDate);
    END IF;
END $$

DELIMITER ;
