-- criteria (borrowed until main has the campaigns area's SendOutPECampaignManager procedures): the ones the criteria tests use.
DELIMITER $$

DROP PROCEDURE IF EXISTS SendOutPECampaignSave $$
CREATE PROCEDURE SendOutPECampaignSave(IN ID INT, IN CampaignID INT, IN CreatedDate DATETIME, IN CreatedBy INT)
BEGIN
    DECLARE savedId INT DEFAULT IFNULL(ID, 0);
    IF savedId = 0 THEN
        INSERT INTO SendOutPECampaign (CampaignID, CreatedBy, CreatedDate)
        VALUES (CampaignID, IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE SendOutPECampaign s SET s.CampaignID = IFNULL(CampaignID, s.CampaignID),
            s.ModifiedBy = IFNULL(CreatedBy, s.ModifiedBy), s.ModifiedDate = IFNULL(CreatedDate, NOW())
        WHERE s.ID = savedId;
    END IF;
    SELECT s.ID, s.CampaignID, s.CreatedBy, s.CreatedDate FROM SendOutPECampaign s WHERE s.ID = savedId;
END $$

DROP PROCEDURE IF EXISTS SendOutPanelistGet $$
CREATE PROCEDURE SendOutPanelistGet(IN CampaignID INT, IN SendOutPEID INT)
BEGIN
    SELECT r.PanelistCampaignID, r.PanelistID, IFNULL(p.FirstName, '') AS FirstName, IFNULL(p.LastName, '') AS LastName,
        IFNULL(p.Email, '') AS Email, p.LanguageId, r.CampaignID, c.CampaignName, IFNULL(c.CampaignUrl, '') AS CampaignUrl,
        IFNULL(r.EncryptedID, '') AS EncryptedID, r.SendOutPECampaignID, r.IsEmailSent, r.IsEmailOpened, r.IsClicked
    FROM SendOutPECampaignPanelist r
    JOIN Campaign c ON c.ID = r.CampaignID
    LEFT JOIN Panelist p ON p.ID = r.PanelistID
    WHERE r.SendOutPECampaignID = SendOutPEID AND (IFNULL(CampaignID, 0) = 0 OR r.CampaignID = CampaignID)
    ORDER BY r.ID;
END $$

DROP PROCEDURE IF EXISTS SendOutPECampaignAddSelected $$
CREATE PROCEDURE SendOutPECampaignAddSelected(IN SendOutPECampaignID INT, IN CampaignID INT, IN CreatedDate DATETIME)
BEGIN
    INSERT INTO PanelistCampaign (PanelistId, CampaignId, CreatedDate)
    SELECT s.PanelistID, CampaignID, IFNULL(CreatedDate, NOW()) FROM SendOutSelected s
    WHERE NOT EXISTS (SELECT 1 FROM PanelistCampaign pc WHERE pc.PanelistId = s.PanelistID AND pc.CampaignId = CampaignID);
    INSERT INTO SendOutPECampaignPanelist (SendOutPECampaignID, CampaignID, PanelistCampaignID, PanelistID, CreatedDate)
    SELECT SendOutPECampaignID, CampaignID,
        (SELECT MAX(pc.ID) FROM PanelistCampaign pc WHERE pc.PanelistId = s.PanelistID AND pc.CampaignId = CampaignID),
        s.PanelistID, IFNULL(CreatedDate, NOW())
    FROM SendOutSelected s
    WHERE NOT EXISTS (SELECT 1 FROM SendOutPECampaignPanelist r
                      WHERE r.SendOutPECampaignID = SendOutPECampaignID AND r.PanelistID = s.PanelistID);
    DROP TEMPORARY TABLE IF EXISTS SendOutSelected;
    CALL SendOutPanelistGet(CampaignID, SendOutPECampaignID);
END $$

DROP PROCEDURE IF EXISTS PanelistCampaignPEAdhocSendOutSave $$
CREATE PROCEDURE PanelistCampaignPEAdhocSendOutSave(IN SendOutPECampaignID INT, IN CampaignID INT,
    IN CreatedDate DATETIME, IN PanelistIDs LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS SendOutSelected;
    CREATE TEMPORARY TABLE SendOutSelected (PanelistID INT PRIMARY KEY);
    INSERT IGNORE INTO SendOutSelected (PanelistID)
    SELECT p.ID FROM JSON_TABLE(IFNULL(PanelistIDs, '[]'), '$[*]' COLUMNS (PanelistID INT PATH '$[0]')) AS t
    JOIN Panelist p ON p.ID = t.PanelistID AND p.IsActive = 1;
    CALL SendOutPECampaignAddSelected(SendOutPECampaignID, CampaignID, CreatedDate);
END $$

DROP PROCEDURE IF EXISTS IsEmailOpenedUpdatePE $$
CREATE PROCEDURE IsEmailOpenedUpdatePE(IN PanelistCampaignID INT)
BEGIN
    UPDATE SendOutPECampaignPanelist r
    SET r.IsEmailOpened = 1, r.EmailOpenedDate = IFNULL(r.EmailOpenedDate, NOW())
    WHERE r.ID = (SELECT MAX(x.ID) FROM SendOutPECampaignPanelist x WHERE x.PanelistCampaignID = PanelistCampaignID);
    UPDATE PanelistCampaign pc SET pc.IsEmailOpened = 1 WHERE pc.ID = PanelistCampaignID;
END $$

DELIMITER ;
