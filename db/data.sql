-- Starting rows: settings and look-up values the jobs need.
INSERT INTO ErrorLog (Logger, Message) VALUES ('PMSBL', 'Error log started');

-- questions: question types (ids as PMSBL.Enumerations.QuestionType; 9 = grid, as XQuestionManager tests
-- QuestionTypeId == 9 with IsGridType) and question categories (17 = Panelist Meta Data and 18 = Internal
-- Conditional as PMSLIB.Enumerations.QuestionCategory; "Internal Fields" and "Hybrid" are matched by name)
INSERT INTO QuestionType (ID, QuestionTypeName, CreatedDate) VALUES
    (1, 'TextBox', NOW()), (2, 'Decimal', NOW()), (3, 'Integer', NOW()), (4, 'Date', NOW()), (5, 'DropDown', NOW()),
    (6, 'DropDownList', NOW()), (7, 'CheckBoxList', NOW()), (8, 'RadioButtonList', NOW()), (9, 'Grid', NOW());
INSERT INTO QuestionCategory (ID, CategoryName, IsExternalSample, CreatedDate) VALUES
    (1, 'Demographics', 1, NOW()), (2, 'Household', 1, NOW()), (3, 'Lifestyle', 1, NOW()), (4, 'Health', 1, NOW()),
    (5, 'Automotive', 1, NOW()), (6, 'Technology', 1, NOW()), (7, 'Finance', 1, NOW()), (8, 'Travel', 1, NOW()),
    (9, 'Media', 1, NOW()), (10, 'Shopping', 1, NOW()), (11, 'Employment', 1, NOW()), (12, 'Education', 1, NOW()),
    (13, 'Leisure', 1, NOW()), (14, 'Business', 1, NOW()), (15, 'Internal Fields', 0, NOW()), (16, 'Hybrid', 0, NOW()),
    (17, 'Panelist Meta Data', 0, NOW()), (18, 'Internal Conditional', 0, NOW());
-- questions: the placeholders templates may use (nothing saves them)
INSERT INTO PlaceHolder (HolderName, HolderValue, Description, HolderType, EventId, CreatedDate) VALUES
    ('#ToName#', 'FirstName', 'The recipient''s name', 'Email', 0, NOW()),
    ('#ProjectID#', 'ProjectID', 'The project''s id', 'Email', 0, NOW()),
    ('#ProjectName#', 'ProjectName', 'The project''s name', 'Email', 0, NOW()),
    ('#SurveyLink#', 'SurveyUrl', 'The panelist''s survey link', 'Email', 0, NOW()),
    ('#Points#', 'Points', 'The points offered for a complete', 'Email', 0, NOW());
-- questions: the default bucket group, which BucketsSave fills (BucketsNewSave makes new groups)
INSERT INTO BucketGroup (ID, BucketGroupName, CreatedDate) VALUES (1, 'Default buckets', NOW());
