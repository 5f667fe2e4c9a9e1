CREATE TABLE SampleReminderPanelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleReminderID INT NOT NULL,
    PanelistID INT NOT NULL,
    KEY IX_SampleReminderPanelist_Reminder (SampleReminderID)
);
