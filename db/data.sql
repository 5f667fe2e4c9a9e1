-- Starting rows: settings and look-up values the jobs need.
INSERT INTO ErrorLog (Logger, Message) VALUES ('PMSBL', 'Error log started');

-- campaigns: campaign types (PB = panel builder, PE = profile enrichment), campaign statuses and the
-- recipients of the campaign reports
INSERT INTO CampaignType (ID, CampaignType, Module) VALUES
    (1, 'Panel Building', 'PB'), (2, 'River Sampling Internal', 'PB'), (3, 'River Sampling External', 'PB'),
    (4, 'Custom Panel', 'PB'), (5, 'Profile Enrichment', 'PE'), (6, 'Pop Up Profiler', 'PB');
INSERT INTO CampaignStatus (ID, Status) VALUES (1, 'In Progress'), (2, 'Live'), (3, 'Paused'), (4, 'Closed');
INSERT INTO Settings (`Key`, `Value`, CreatedDate) VALUES
    ('PBEmailIDs', 'pb.reports@pms.local,panel.team@pms.local', NOW()),
    ('PEEmailIDs', 'pe.reports@pms.local', NOW());
