-- Starting rows: settings and look-up values the jobs need.
INSERT INTO ErrorLog (Logger, Message) VALUES ('PMSBL', 'Error log started');

-- bids: bid statuses, bid executives, vendor statuses, UTM sources and mediums, rate cards and their CPI grids
-- (nothing saves these lists)
INSERT INTO BidStatus (ID, StatusName) VALUES (1, 'In Progress'), (2, 'Submitted'), (3, 'Won'), (4, 'Lost'), (5, 'On Hold');
INSERT INTO BidExecutive (ID, Name, Email) VALUES
    (1, 'Asha Rao', 'asha.rao@pms.local'), (2, 'Daniel Moore', 'daniel.moore@pms.local'), (3, 'Priya Nair', 'priya.nair@pms.local');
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
