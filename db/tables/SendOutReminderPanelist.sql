CREATE TABLE SendOutReminderPanelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SendOutReminderID INT NOT NULL,
    PanelistID INT NOT NULL,
    KEY IX_SendOutReminderPanelist_Reminder (SendOutReminderID)
);
