-- Starting rows: settings and look-up values the jobs need.
INSERT INTO ErrorLog (Logger, Message) VALUES ('PMSBL', 'Error log started');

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
