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
