-- Starting rows: settings and look-up values the jobs need.
INSERT INTO ErrorLog (Logger, Message) VALUES ('PMSBL', 'Error log started');

-- criteria (borrowed until main has them; the owners' rows, as INSERT IGNORE): question types and categories
-- (questions), operators per question type and internal fields (admin), project and survey statuses (projects)
INSERT IGNORE INTO QuestionType (ID, QuestionTypeName, CreatedDate) VALUES
    (1, 'TextBox', NOW()), (2, 'Decimal', NOW()), (3, 'Integer', NOW()), (4, 'Date', NOW()), (5, 'DropDown', NOW()),
    (6, 'DropDownList', NOW()), (7, 'CheckBoxList', NOW()), (8, 'RadioButtonList', NOW()), (9, 'Grid', NOW());
INSERT IGNORE INTO QuestionCategory (ID, CategoryName, IsExternalSample, CreatedDate) VALUES
    (1, 'Demographics', 1, NOW()), (2, 'Household', 1, NOW()), (3, 'Lifestyle', 1, NOW()), (4, 'Health', 1, NOW()),
    (5, 'Automotive', 1, NOW()), (6, 'Technology', 1, NOW()), (7, 'Finance', 1, NOW()), (8, 'Travel', 1, NOW()),
    (9, 'Media', 1, NOW()), (10, 'Shopping', 1, NOW()), (11, 'Employment', 1, NOW()), (12, 'Education', 1, NOW()),
    (13, 'Leisure', 1, NOW()), (14, 'Business', 1, NOW()), (15, 'Internal Fields', 0, NOW()), (16, 'Hybrid', 0, NOW()),
    (17, 'Panelist Meta Data', 0, NOW()), (18, 'Internal Conditional', 0, NOW());
INSERT IGNORE INTO Operator (ID, OperatorName, OperatorText, Description) VALUES
    (1, 'Equal', '=', 'Is equal to'), (2, 'NotEqual', '!=', 'Is not equal to'),
    (3, 'GreaterThan', '>', 'Is greater than'), (4, 'LessThan', '<', 'Is less than'),
    (5, 'GreaterOrEqual', '>=', 'Is greater than or equal to'), (6, 'LessOrEqual', '<=', 'Is less than or equal to'),
    (7, 'Between', 'Between', 'Lies between two values'), (8, 'Contains', 'Contains', 'Contains the text'),
    (9, 'IsFilled', 'Is filled', 'Has an answer'), (10, 'IsNotFilled', 'Is not filled', 'Has no answer');
INSERT IGNORE INTO QuestionTypeOperator (ID, QuestionTypeID, OperatorID, IsVisible) VALUES
    (1, 1, 1, 1), (2, 1, 2, 1), (3, 1, 8, 1), (4, 1, 9, 1), (5, 1, 10, 1),
    (6, 2, 1, 1), (7, 2, 2, 1), (8, 2, 3, 1), (9, 2, 4, 1), (10, 2, 5, 1), (11, 2, 6, 1), (12, 2, 7, 1), (13, 2, 9, 1), (14, 2, 10, 1),
    (15, 3, 1, 1), (16, 3, 2, 1), (17, 3, 3, 1), (18, 3, 4, 1), (19, 3, 5, 1), (20, 3, 6, 1), (21, 3, 7, 1), (22, 3, 9, 1), (23, 3, 10, 1),
    (24, 4, 1, 1), (25, 4, 2, 1), (26, 4, 3, 1), (27, 4, 4, 1), (28, 4, 7, 1), (29, 4, 9, 1), (30, 4, 10, 1),
    (31, 5, 1, 1), (32, 5, 2, 1), (33, 5, 9, 0), (34, 5, 10, 0), (35, 6, 1, 1), (36, 6, 2, 1), (37, 6, 9, 0), (38, 6, 10, 0),
    (39, 7, 1, 1), (40, 7, 2, 1), (41, 7, 9, 0), (42, 7, 10, 0), (43, 8, 1, 1), (44, 8, 2, 1), (45, 8, 9, 0), (46, 8, 10, 0),
    (47, 9, 1, 1), (48, 9, 2, 1);
INSERT IGNORE INTO InternalFields (ID, FieldName, DisplayName, TableName, QuestionTypeId) VALUES
    (1, 'Gender', 'Gender', 'Panelist', 5), (2, 'DateOfBirth', 'Date of birth', 'Panelist', 4),
    (3, 'Age', 'Age', 'Panelist', 3), (4, 'City', 'City', 'Panelist', 1),
    (5, 'DateOfJoining', 'Date of joining', 'Panelist', 4), (6, 'IsMobileNumberVerified', 'Mobile number verified', 'Panelist', 8);
INSERT IGNORE INTO SurveyStatus (ID, StatusName, IsFinal) VALUES
    (1, 'Invited', 0), (2, 'Started', 0), (3, 'Completed', 1), (4, 'Terminated', 1), (5, 'Quota Full', 1),
    (6, 'Quality Fail', 1), (7, 'Panel Duplicate', 1), (8, 'Validation Terminate', 1);
INSERT IGNORE INTO ProjectStatus (ID, StatusName) VALUES (1, 'New'), (2, 'Live'), (3, 'Completed'), (4, 'Closed'), (5, 'On Hold');
