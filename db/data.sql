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
-- projects: the mail to the project team when a project has all its completes (ProjectStatusupdate reads it by name)
INSERT INTO EmailTemplate (ID, TemplateName, Sender, Subject, Content, TextContent, IsActive, CreatedDate) VALUES
    (1, 'Project Completed Successfully', 'pms@pms.local', 'Project completed',
     '<p>Dear #ToName#,</p><p>The project #ProjectName# (ID #ProjectID#) has received all its completes.</p>',
     'Project completed', 1, NOW());
-- projects: the partner API's rate card (speciality 0 = general population, 1 = physicians)
INSERT INTO APIRateCard (Speciality, IRFrom, IRTo, LOIFrom, LOITo, Rate) VALUES
    (0, 0, 24, 0, 15, 6), (0, 0, 24, 16, 60, 9), (0, 25, 100, 0, 15, 3), (0, 25, 100, 16, 60, 5),
    (1, 0, 24, 0, 15, 60), (1, 0, 24, 16, 60, 90), (1, 25, 100, 0, 15, 40), (1, 25, 100, 16, 60, 55);

-- bids: bid statuses, vendor statuses, UTM sources and mediums, rate cards and their CPI grids (nothing saves these lists)
INSERT INTO BidStatus (ID, StatusName) VALUES (1, 'In Progress'), (2, 'Submitted'), (3, 'Won'), (4, 'Lost'), (5, 'On Hold');
INSERT INTO VendorStatus (ID, StatusName) VALUES (1, 'Active'), (2, 'Under Evaluation'), (3, 'Inactive'), (4, 'Blacklisted');
INSERT INTO UtmSource (ID, SourceName) VALUES (1, 'google'), (2, 'facebook'), (3, 'newsletter'), (4, 'affiliate');
INSERT INTO UtmMedium (ID, MediumName) VALUES (1, 'cpc'), (2, 'email'), (3, 'social'), (4, 'referral');
INSERT INTO RateCard (ID, RateCardName) VALUES (1, 'Genpop Standard'), (2, 'B2B Standard');
-- CPI = market base x incidence factor x length factor x volume factor; the B2B card (audience 2) costs three times more.
INSERT INTO RateCardDetail (RateCardID, MarketName, AudienceId, IRFrom, IRTo, LOIFrom, LOITo, CompletesFrom, CompletesTo, CPI)
SELECT c.ID, m.MarketName, c.ID, i.IRFrom, i.IRTo, l.LOIFrom, l.LOITo, v.CompletesFrom, v.CompletesTo,
    ROUND(m.Base * IF(c.ID = 2, 3, 1) * i.F * l.F * v.F, 2)
FROM RateCard c
CROSS JOIN (SELECT 'India' AS MarketName, 2.00 AS Base UNION ALL SELECT 'United Kingdom', 4.50
            UNION ALL SELECT 'United States', 5.00) m
CROSS JOIN (SELECT 1 AS IRFrom, 10 AS IRTo, 3.0 AS F UNION ALL SELECT 11, 30, 2.0 UNION ALL SELECT 31, 100, 1.0) i
CROSS JOIN (SELECT 1 AS LOIFrom, 10 AS LOITo, 1.0 AS F UNION ALL SELECT 11, 20, 1.5 UNION ALL SELECT 21, 60, 2.2) l
CROSS JOIN (SELECT 1 AS CompletesFrom, 1000 AS CompletesTo, 1.0 AS F UNION ALL SELECT 1001, 1000000, 0.9) v;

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

-- admin: countries, languages and the markets with their languages (nothing saves these links)
INSERT INTO Country (ID, CountryName, CountryCode, CreatedDate) VALUES
    (1, 'United Kingdom', 'GB', NOW()), (2, 'India', 'IN', NOW()), (3, 'United States', 'US', NOW()),
    (4, 'Germany', 'DE', NOW()), (5, 'France', 'FR', NOW());
INSERT INTO Language (ID, LanguageName, LanguageCulture, CreatedDate) VALUES
    (1, 'English', 'en-GB', NOW()), (2, 'Hindi', 'hi-IN', NOW()), (3, 'English (US)', 'en-US', NOW()),
    (4, 'German', 'de-DE', NOW()), (5, 'French', 'fr-FR', NOW());
INSERT INTO Market (ID, MarketName, CountryID, HelpDeskEmailId, IdForMobile, CreatedDate) VALUES
    (1, 'United Kingdom', 1, 'helpdesk.uk@pms.local', 1, NOW()),
    (2, 'India', 2, 'helpdesk.in@pms.local', 2, NOW()),
    (3, 'United States', 3, 'helpdesk.us@pms.local', NULL, NOW());
INSERT INTO MarketLanguage (MarketId, LanguageId, IsDefault, CreatedDate) VALUES
    (1, 1, 1, NOW()), (2, 1, 1, NOW()), (2, 2, 0, NOW()), (3, 3, 1, NOW());

-- admin: module groups, modules, user groups (IsRFP: the groups that handle bids) and the roles and responsibilities of a bid
INSERT INTO ModuleGroup (ID, GroupName, CreatedDate) VALUES
    (1, 'Administration', NOW()), (2, 'Panel', NOW()), (3, 'Projects', NOW()), (4, 'Bids', NOW());
INSERT INTO Module (ID, ModuleName, ModuleGroupId, PageUrl, CreatedDate) VALUES
    (1, 'Users', 1, '~/Admin/Users.aspx', NOW()), (2, 'Roles', 1, '~/Admin/Roles.aspx', NOW()),
    (3, 'Markets', 1, '~/Admin/Markets.aspx', NOW()), (4, 'Settings', 1, '~/Admin/Settings.aspx', NOW()),
    (5, 'Panelists', 2, '~/Panel/Panelists.aspx', NOW()), (6, 'Questions', 2, '~/Panel/Questions.aspx', NOW()),
    (7, 'Campaigns', 2, '~/Panel/Campaigns.aspx', NOW()), (8, 'Projects', 3, '~/Projects/Projects.aspx', NOW()),
    (9, 'Bids', 4, '~/Bids/Bids.aspx', NOW()), (10, 'Reports', 3, '~/Reports/Reports.aspx', NOW());
INSERT INTO UserGroups (ID, GroupName, IsRFP) VALUES
    (1, 'Administrators', 0), (2, 'Project Management', 0), (3, 'Bid Team', 1), (4, 'Sales', 1);
INSERT INTO RolesAndResponsibilities (ID, RolesAndResponsibilities) VALUES
    (1, 'Project management'), (2, 'Questionnaire scripting'), (3, 'Sampling and field management'),
    (4, 'Data processing'), (5, 'Translation'), (6, 'Reporting');

-- admin: regions and client categories of the client accounts
INSERT INTO AccountRegion (ID, AccountRegionName) VALUES (1, 'US'), (2, 'Europe'), (3, 'APAC');
INSERT INTO ClientCategory (ID, ClientCategoryName) VALUES (1, 'Pharmaceutical'), (2, 'Healthcare'), (3, 'Consumer');

-- admin: look-up lists of bids (age groups, audiences, complexities, currencies, tools, methodologies)
INSERT INTO AgeGroup (ID, AgeGroupName, MinAge, MaxAge) VALUES
    (1, '18-24', 18, 24), (2, '25-34', 25, 34), (3, '35-44', 35, 44), (4, '45-54', 45, 54), (5, '55+', 55, NULL);
INSERT INTO Audience (ID, AudienceName, IsNiche) VALUES
    (1, 'General population', 0), (2, 'B2B', 0), (3, 'Physicians', 1), (4, 'IT decision makers', 1), (5, 'Patients', 1);
INSERT INTO Complexity (ID, ComplexityName) VALUES (1, 'Low'), (2, 'Medium'), (3, 'High');
INSERT INTO Currency (ID, CurrencyName, CurrencyCode) VALUES
    (1, 'US Dollar', 'USD'), (2, 'Euro', 'EUR'), (3, 'Pound Sterling', 'GBP'), (4, 'Indian Rupee', 'INR');
INSERT INTO Tool (ID, ToolName) VALUES (1, 'Translation'), (2, 'Coding'), (3, 'Data processing'), (4, 'Charting');
INSERT INTO Methodology (ID, MethodologyName) VALUES
    (1, 'Online survey'), (2, 'CATI'), (3, 'Face to face'), (4, 'Qualitative'), (5, 'Mobile survey');

-- admin: comparison operators and the question types (ids as the questions area's QuestionType) that offer them
INSERT INTO Operator (ID, OperatorName, OperatorText, Description) VALUES
    (1, 'Equal', '=', 'Is equal to'), (2, 'NotEqual', '!=', 'Is not equal to'),
    (3, 'GreaterThan', '>', 'Is greater than'), (4, 'LessThan', '<', 'Is less than'),
    (5, 'GreaterOrEqual', '>=', 'Is greater than or equal to'), (6, 'LessOrEqual', '<=', 'Is less than or equal to'),
    (7, 'Between', 'Between', 'Lies between two values'), (8, 'Contains', 'Contains', 'Contains the text'),
    (9, 'IsFilled', 'Is filled', 'Has an answer'), (10, 'IsNotFilled', 'Is not filled', 'Has no answer');
INSERT INTO QuestionTypeOperator (QuestionTypeID, OperatorID, IsVisible) VALUES
    (1, 1, 1), (1, 2, 1), (1, 8, 1), (1, 9, 1), (1, 10, 1),
    (2, 1, 1), (2, 2, 1), (2, 3, 1), (2, 4, 1), (2, 5, 1), (2, 6, 1), (2, 7, 1), (2, 9, 1), (2, 10, 1),
    (3, 1, 1), (3, 2, 1), (3, 3, 1), (3, 4, 1), (3, 5, 1), (3, 6, 1), (3, 7, 1), (3, 9, 1), (3, 10, 1),
    (4, 1, 1), (4, 2, 1), (4, 3, 1), (4, 4, 1), (4, 7, 1), (4, 9, 1), (4, 10, 1),
    (5, 1, 1), (5, 2, 1), (5, 9, 0), (5, 10, 0), (6, 1, 1), (6, 2, 1), (6, 9, 0), (6, 10, 0),
    (7, 1, 1), (7, 2, 1), (7, 9, 0), (7, 10, 0), (8, 1, 1), (8, 2, 1), (8, 9, 0), (8, 10, 0),
    (9, 1, 1), (9, 2, 1);

-- admin: internal fields (3 is Age, PMSLIB.Enumerations.InternalField) and their answer choices
INSERT INTO InternalFields (ID, FieldName, DisplayName, TableName, QuestionTypeId) VALUES
    (1, 'Gender', 'Gender', 'Panelist', 1), (2, 'DateOfBirth', 'Date of birth', 'Panelist', 4),
    (3, 'Age', 'Age', 'Panelist', 3), (4, 'City', 'City', 'Panelist', 1),
    (5, 'DateOfJoining', 'Date of joining', 'Panelist', 4), (6, 'IsMobileNumberVerified', 'Mobile number verified', 'Panelist', 8);
INSERT INTO InternalFieldAnswerChoice (InternalFieldId, `Text`, `Value`, Sequence) VALUES
    (1, 'Male', 'Male', 1), (1, 'Female', 'Female', 2), (6, 'Yes', '1', 1), (6, 'No', '0', 2);

-- admin: the SQS queue that the bounce reader polls
INSERT INTO SQSQueue (ID, QueueName, QueueUrl) VALUES (1, 'pms-ses-bounces', 'https://sqs.example.invalid/000000000000/pms-ses-bounces');

-- content: draw frequencies (the interval to the next draw of a series; 1 = once), draw and ticket statuses, the
-- prizes a draw can offer and the terms and conditions a bid can refer to (nothing saves these)
INSERT INTO DrawFrequency (ID, DrawFrequency, IntervalDays, IntervalMonths) VALUES
    (1, 'Once', 0, 0), (2, 'Weekly', 7, 0), (3, 'Monthly', 0, 1), (4, 'Quarterly', 0, 3);
INSERT INTO DrawStatus (ID, DrawStatusName) VALUES (1, 'Open'), (2, 'Postponed'), (3, 'Drawn');
INSERT INTO TicketStatus (ID, TicketStatus) VALUES (1, 'Active'), (2, 'Won'), (3, 'Not won'), (4, 'Cancelled');
INSERT INTO Prize (ID, PrizeName) VALUES
    (1, 'Shopping voucher 100'), (2, 'Shopping voucher 50'), (3, 'Tablet'), (4, 'Smartphone'), (5, 'Bonus points 500');
INSERT INTO TermsandConditions (ID, Title, Description, CreatedDate) VALUES
    (1, 'Standard terms', 'Prices are valid for 30 days from the date of the bid. Invoicing on completion of fieldwork.', NOW()),
    (2, 'Tracker terms', 'Prices are valid for the agreed waves. Invoicing at the end of each wave.', NOW());

-- panelists: panelist statuses, cities by postal code, specialties of external panelists, the site links
-- (TandCLink, PPLink), the ISD codes of the starting countries (the portal address, PortalUrl, is the
-- projects' PortalURL row: keys match in any case)
INSERT INTO PanelistStatus (ID, StatusName) VALUES (1, 'Registered'), (2, 'Active'), (3, 'Unsubscribed'), (4, 'Inactive');
INSERT INTO City (CountryCode, CityName, Zip) VALUES
    ('IN', 'New Delhi', 110001), ('IN', 'Mumbai', 400001), ('IN', 'Bengaluru', 560001), ('IN', 'Chennai', 600001),
    ('IN', 'Kolkata', 700001), ('IN', 'Hyderabad', 500001), ('IN', 'Pune', 411001), ('IN', 'Ahmedabad', 380001),
    ('US', 'New York', 10001), ('US', 'Chicago', 60601), ('US', 'Los Angeles', 90001),
    ('GB', 'London', NULL), ('GB', 'Manchester', NULL),
    ('RU', 'Moscow', 101000), ('RU', 'Saint Petersburg', 190000);
INSERT INTO Specialty (ID, SpecialtyName) VALUES (1, 'Cardiology'), (2, 'Oncology'), (3, 'General Practice');
INSERT INTO SubSpecialty (SpecialtyId, SubSpecialtyName) VALUES
    (1, 'Interventional Cardiology'), (1, 'Electrophysiology'), (2, 'Medical Oncology'), (2, 'Radiation Oncology'),
    (3, 'Family Medicine');
INSERT IGNORE INTO Settings (`Key`, `Value`) VALUES ('TandCLink', 'http://127.0.0.1:8080/TermsAndConditions.aspx'),
    ('PPLink', 'http://127.0.0.1:8080/PrivacyPolicy.aspx');
UPDATE Country SET ISDCode = CASE CountryCode WHEN 'GB' THEN '+44' WHEN 'IN' THEN '+91' WHEN 'US' THEN '+1'
    WHEN 'DE' THEN '+49' WHEN 'FR' THEN '+33' END WHERE ISDCode IS NULL;

-- emails: the mail settings (the local SMTP server), the SES sender settings, the portals and the kinds
-- of e-mail (the schedulers' @SenderType)
INSERT INTO Settings (`Key`, `Value`, CreatedDate) VALUES
    ('InterlAppMailSetting', 'Host:127.0.0.1;Port:2525;Username:x;Password:x;EnableSsl:false', NOW()),
    ('PanelStationMailSetting', 'Host:127.0.0.1;Port:2525;Username:x;Password:x;EnableSsl:false', NOW()),
    ('TestMailSetting', 'Host:127.0.0.1;Port:2525;Username:x;Password:x;EnableSsl:false', NOW()),
    ('UseTestMailSetting', 'false', NOW()),
    ('AWSAccessKey', 'YOUR_AWS_ACCESS_KEY_ID', NOW()),
    ('AWSSecretKey', 'YOUR_AWS_SECRET_ACCESS_KEY', NOW()),
    ('AWSDefaultEmailSender', 'noreply@pms.local', NOW()),
    ('AWSReturnEmail', 'bounces@pms.local', NOW());
INSERT INTO Portal (ID, PortalName) VALUES (1, 'PanelStation'), (2, 'InterlApp');
INSERT INTO EmailType (ID, EmailType) VALUES
    (1, 'Sample invitation'), (2, 'Campaign send-out'), (3, 'Communique'), (4, 'Redemption'), (5, 'Points expiry');

-- campaigns: campaign types (PB = panel builder, PE = profile enrichment), campaign statuses and the
-- recipients of the campaign reports
INSERT INTO CampaignType (ID, CampaignType, Module) VALUES
    (1, 'Panel Building', 'PB'), (2, 'River Sampling Internal', 'PB'), (3, 'River Sampling External', 'PB'),
    (4, 'Custom Panel', 'PB'), (5, 'Profile Enrichment', 'PE'), (6, 'Pop Up Profiler', 'PB');
INSERT INTO CampaignStatus (ID, Status) VALUES (1, 'In Progress'), (2, 'Live'), (3, 'Paused'), (4, 'Closed');
INSERT INTO Settings (`Key`, `Value`, CreatedDate) VALUES
    ('PBEmailIDs', 'pb.reports@pms.local,panel.team@pms.local', NOW()),
    ('PEEmailIDs', 'pe.reports@pms.local', NOW());

-- testfix: look-up rows the tests read rather than make (no manager saves them): the countries of the
-- sweepstakes' regions and a market whose default language is German
INSERT INTO Country (ID, CountryName, CountryCode, CreatedDate) VALUES
    (6, 'China', 'CN', NOW()), (7, 'Brazil', 'BR', NOW()), (8, 'Mexico', 'MX', NOW());
INSERT INTO Market (ID, MarketName, CountryID, HelpDeskEmailId, CreatedDate) VALUES (4, 'Germany', 4, 'helpdesk.de@pms.local', NOW());
INSERT INTO MarketLanguage (MarketId, LanguageId, IsDefault, CreatedDate) VALUES (4, 4, 1, NOW());
