-- Procedures of EmailScheduleManager_SYMELOR: the SYMELOR copy of the e-mail schedules (its
-- readers and status updates are in EmailScheduleManager.sql).
DELIMITER $$

DROP PROCEDURE IF EXISTS EmailSchedule_SYMELORGet $$
CREATE PROCEDURE EmailSchedule_SYMELORGet(IN ID INT, IN EmailRowId INT, IN ProjectID INT)
BEGIN
    SELECT es.ID, es.EmailRowId, es.EmailPerBatch, es.FrequencyInMinutes, es.SendOnMonday, es.SendOnTuesday,
           es.SendOnWednesday, es.SendOnThursday, es.SendOnFriday, es.SendOnSaturday, es.SendOnSunday, es.TimeFrame,
           es.FromTime, es.ToTime, es.BatchStartTime, es.IsEmailScheduled, es.ReminderDate, es.ReminderCount,
           es.SamplePageType, es.CombinedFinalExpression, es.ProjectID, es.IsActive, es.CreatedBy, es.CreatedDate,
           es.ModifiedBy, es.ModifiedDate
    FROM EmailSchedule_SYMELOR es
    WHERE (ID IS NULL OR es.ID = ID) AND (EmailRowId IS NULL OR es.EmailRowId = EmailRowId)
      AND (ProjectID IS NULL OR es.ProjectID = ProjectID)
    ORDER BY es.ID;
END $$

-- The PE save leaves the batch plan out (NULL): an update keeps what the schedule had.
DROP PROCEDURE IF EXISTS EmailSchedule_SYMELORSave $$
CREATE PROCEDURE EmailSchedule_SYMELORSave(IN ID INT, IN EmailRowId INT, IN EmailPerBatch SMALLINT,
    IN FrequencyInMinutes DECIMAL(18,4), IN SendOnMonday TINYINT(1), IN SendOnTuesday TINYINT(1),
    IN SendOnWednesday TINYINT(1), IN SendOnThursday TINYINT(1), IN SendOnFriday TINYINT(1),
    IN SendOnSaturday TINYINT(1), IN SendOnSunday TINYINT(1), IN TimeFrame VARCHAR(100), IN FromTime DATETIME,
    IN ToTime DATETIME, IN BatchStartTime DATETIME, IN IsEmailScheduled TINYINT(1), IN ReminderDate DATETIME,
    IN ReminderCount INT, IN SamplePageType VARCHAR(100), IN CombinedFinalExpression TEXT, IN ProjectID INT,
    IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO EmailSchedule_SYMELOR (EmailRowId, EmailPerBatch, FrequencyInMinutes, SendOnMonday, SendOnTuesday,
            SendOnWednesday, SendOnThursday, SendOnFriday, SendOnSaturday, SendOnSunday, TimeFrame, FromTime, ToTime,
            BatchStartTime, IsEmailScheduled, ReminderDate, ReminderCount, SamplePageType, CombinedFinalExpression,
            ProjectID, IsActive, CreatedBy, CreatedDate)
        VALUES (EmailRowId, EmailPerBatch, FrequencyInMinutes, SendOnMonday, SendOnTuesday, SendOnWednesday,
            SendOnThursday, SendOnFriday, SendOnSaturday, SendOnSunday, TimeFrame, FromTime, ToTime, BatchStartTime,
            IFNULL(IsEmailScheduled, 0), ReminderDate, ReminderCount, SamplePageType, CombinedFinalExpression,
            IFNULL(ProjectID, 0), 1, IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE EmailSchedule_SYMELOR es
        SET es.EmailRowId = IFNULL(EmailRowId, es.EmailRowId), es.EmailPerBatch = IFNULL(EmailPerBatch, es.EmailPerBatch),
            es.FrequencyInMinutes = IFNULL(FrequencyInMinutes, es.FrequencyInMinutes),
            es.SendOnMonday = IFNULL(SendOnMonday, es.SendOnMonday), es.SendOnTuesday = IFNULL(SendOnTuesday, es.SendOnTuesday),
            es.SendOnWednesday = IFNULL(SendOnWednesday, es.SendOnWednesday),
            es.SendOnThursday = IFNULL(SendOnThursday, es.SendOnThursday), es.SendOnFriday = IFNULL(SendOnFriday, es.SendOnFriday),
            es.SendOnSaturday = IFNULL(SendOnSaturday, es.SendOnSaturday), es.SendOnSunday = IFNULL(SendOnSunday, es.SendOnSunday),
            es.TimeFrame = IFNULL(TimeFrame, es.TimeFrame), es.FromTime = IFNULL(FromTime, es.FromTime),
            es.ToTime = IFNULL(ToTime, es.ToTime), es.BatchStartTime = IFNULL(BatchStartTime, es.BatchStartTime),
            es.IsEmailScheduled = IFNULL(IsEmailScheduled, es.IsEmailScheduled), es.ReminderDate = ReminderDate,
            es.ReminderCount = ReminderCount, es.SamplePageType = SamplePageType,
            es.CombinedFinalExpression = CombinedFinalExpression, es.ProjectID = IFNULL(ProjectID, es.ProjectID),
            es.IsActive = IFNULL(IsActive, es.IsActive), es.ModifiedBy = IFNULL(ModifiedBy, 0),
            es.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE es.ID = ID;
    END IF;
    CALL EmailSchedule_SYMELORGet(savedId, NULL, NULL);
END $$

DELIMITER ;
