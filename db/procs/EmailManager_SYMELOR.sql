-- Procedures of EmailManager_SYMELOR: the SYMELOR copy of the e-mail records.
DELIMITER $$

DROP PROCEDURE IF EXISTS Emails_SYMELORGet $$
CREATE PROCEDURE Emails_SYMELORGet(IN ID INT, IN Name VARCHAR(200), IN SampleId INT, IN ProjectID INT)
BEGIN
    SELECT e.ID, e.Name, e.Subject, e.Sender, e.Content, e.TextContent, e.Category, e.TemplateId, e.ProjectID,
           e.SampleId, e.CampaignId, e.SendOutPEId, e.EmailCommuniqueID, e.IncentiveBatchID, e.SampleReminderID,
           e.SendOutReminderID, e.IsScheduled, e.IsActive, e.CreatedBy, e.CreatedDate, e.ModifiedBy, e.ModifiedDate
    FROM Emails_SYMELOR e
    WHERE (ID IS NULL OR e.ID = ID) AND (Name IS NULL OR e.Name = Name) AND (SampleId IS NULL OR e.SampleId = SampleId)
      AND (ProjectID IS NULL OR e.ProjectID = ProjectID)
    ORDER BY e.ID;
END $$

DROP PROCEDURE IF EXISTS Emails_SYMELORSave $$
CREATE PROCEDURE Emails_SYMELORSave(IN ID INT, IN Name VARCHAR(200), IN Subject VARCHAR(500), IN Sender VARCHAR(200),
    IN Content LONGTEXT, IN TextContent LONGTEXT, IN Category VARCHAR(100), IN TemplateId INT, IN ProjectID INT,
    IN SampleId INT, IN CampaignId INT, IN SendOutPEId INT, IN EmailCommuniqueID INT, IN IncentiveBatchID INT,
    IN SampleReminderID INT, IN SendOutReminderID INT, IN IsScheduled TINYINT(1), IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Emails_SYMELOR (Name, Subject, Sender, Content, TextContent, Category, TemplateId, ProjectID,
            SampleId, CampaignId, SendOutPEId, EmailCommuniqueID, IncentiveBatchID, SampleReminderID, SendOutReminderID,
            IsScheduled, IsActive, CreatedBy, CreatedDate)
        VALUES (Name, IFNULL(Subject, ''), IFNULL(Sender, ''), Content, TextContent, Category, IFNULL(TemplateId, 0),
            IFNULL(ProjectID, 0), IFNULL(SampleId, 0), IFNULL(CampaignId, 0), IFNULL(SendOutPEId, 0),
            IFNULL(EmailCommuniqueID, 0), IncentiveBatchID, IFNULL(SampleReminderID, 0), SendOutReminderID,
            IFNULL(IsScheduled, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Emails_SYMELOR e
        SET e.Name = Name, e.Subject = IFNULL(Subject, ''), e.Sender = IFNULL(Sender, ''), e.Content = Content,
            e.TextContent = TextContent, e.Category = Category, e.TemplateId = IFNULL(TemplateId, 0),
            e.ProjectID = IFNULL(ProjectID, 0), e.SampleId = IFNULL(SampleId, 0), e.CampaignId = IFNULL(CampaignId, 0),
            e.SendOutPEId = IFNULL(SendOutPEId, 0), e.EmailCommuniqueID = IFNULL(EmailCommuniqueID, 0),
            e.IncentiveBatchID = IncentiveBatchID, e.SampleReminderID = IFNULL(SampleReminderID, 0),
            e.SendOutReminderID = SendOutReminderID, e.IsScheduled = IFNULL(IsScheduled, e.IsScheduled),
            e.IsActive = IFNULL(IsActive, e.IsActive), e.ModifiedBy = IFNULL(ModifiedBy, 0),
            e.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE e.ID = ID;
    END IF;
    CALL Emails_SYMELORGet(savedId, NULL, NULL, NULL);
END $$

DELIMITER ;
