-- Procedures of PanelistCampaignManager: panelist campaign rows and the double opt-in reminder data.
DELIMITER $$

DROP PROCEDURE IF EXISTS PanelistCampaignGet $$
CREATE PROCEDURE PanelistCampaignGet(IN ID INT, IN PanelistId INT, IN CampaignId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT pc.ID, pc.PanelistId, pc.CampaignId, pc.IsDOI, pc.DOIDate, pc.IsQualityFollowup, pc.PointsAwarded, pc.IsActive,
        pc.CreatedBy, pc.CreatedDate, pc.ModifiedBy, pc.ModifiedDate
    FROM PanelistCampaign pc
    WHERE (ID IS NULL OR pc.ID = ID) AND (PanelistId IS NULL OR pc.PanelistId = PanelistId)
      AND (CampaignId IS NULL OR pc.CampaignId = CampaignId) AND (IsActive IS NULL OR pc.IsActive = IsActive)
    ORDER BY pc.ID;
END $$

DROP PROCEDURE IF EXISTS PanelistCampaignSave $$
CREATE PROCEDURE PanelistCampaignSave(IN ID INT, IN PanelistId INT, IN CampaignId INT, IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO PanelistCampaign (PanelistId, CampaignId, IsQualityFollowup, IsActive, CreatedBy, CreatedDate)
        VALUES (PanelistId, CampaignId, IFNULL((SELECT c.QualityFollowUp FROM Campaign c WHERE c.ID = CampaignId), 0),
            IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE PanelistCampaign pc
        SET pc.PanelistId = IFNULL(NULLIF(PanelistId, 0), pc.PanelistId), pc.CampaignId = IFNULL(CampaignId, pc.CampaignId),
            pc.IsActive = IFNULL(IsActive, pc.IsActive), pc.ModifiedBy = IFNULL(ModifiedBy, 0),
            pc.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE pc.ID = ID;
    END IF;
    CALL PanelistCampaignGet(savedId, NULL, NULL, NULL);
END $$

-- The double opt-in reminders due (as spGetDOIReminderMails) and, as PortalUrl, the portal address the
-- activation links start with (setting PortalUrl).
DROP PROCEDURE IF EXISTS spGetDOIReminderMailsData $$
CREATE PROCEDURE spGetDOIReminderMailsData(OUT PortalUrl VARCHAR(400))
BEGIN
    SET PortalUrl = (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'PortalUrl');
    CALL spGetDOIReminderMails();
END $$

DELIMITER ;
