-- Starting rows: settings and look-up values the jobs need.
INSERT INTO ErrorLog (Logger, Message) VALUES ('PMSBL', 'Error log started');

-- emails: the mail settings (the local SMTP server), the SES sender settings and the portals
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
-- emails: the kinds of e-mail (the schedulers' @SenderType)
INSERT INTO EmailType (ID, EmailType) VALUES
    (1, 'Sample invitation'), (2, 'Campaign send-out'), (3, 'Communique'), (4, 'Redemption'), (5, 'Points expiry');
