-- Starting rows: settings and look-up values the jobs need.
INSERT INTO ErrorLog (Logger, Message) VALUES ('PMSBL', 'Error log started');

-- projects: survey statuses of a panelist's survey, project statuses, survey topics, portal addresses
INSERT INTO SurveyStatus (ID, StatusName, IsFinal) VALUES
    (1, 'Invited', 0), (2, 'Started', 0), (3, 'Completed', 1), (4, 'Terminated', 1), (5, 'Quota Full', 1),
    (6, 'Quality Fail', 1), (7, 'Panel Duplicate', 1), (8, 'Validation Terminate', 1), (9, 'Quality Fail Pending', 1),
    (10, 'Quality Fail Rejected', 1), (11, 'Prescreener Terminate', 1);
INSERT INTO ProjectStatus (ID, StatusName) VALUES (1, 'New'), (2, 'Live'), (3, 'Completed'), (4, 'Closed'), (5, 'On Hold');
INSERT INTO SurveyTopic (ID, TopicName) VALUES (1, 'General'), (2, 'Health'), (3, 'Technology'), (4, 'Travel'), (5, 'Food and Drink');
INSERT IGNORE INTO Settings (`Key`, `Value`) VALUES
    ('PortalURL', 'http://127.0.0.1:8080/'),
    ('InternalSurveyUrl', 'http://127.0.0.1:8080/Survey/ID=<#uniqueid#>.aspx'),
    ('PushNotificationMessage', 'A new survey is waiting for you');
-- projects: the partner API's rate card (speciality 0 = general population, 1 = physicians)
INSERT INTO APIRateCard (Speciality, IRFrom, IRTo, LOIFrom, LOITo, Rate) VALUES
    (0, 0, 24, 0, 15, 6), (0, 0, 24, 16, 60, 9), (0, 25, 100, 0, 15, 3), (0, 25, 100, 16, 60, 5),
    (1, 0, 24, 0, 15, 60), (1, 0, 24, 16, 60, 90), (1, 25, 100, 0, 15, 40), (1, 25, 100, 16, 60, 55);
