-- Starting rows: settings and look-up values the jobs need.
INSERT INTO ErrorLog (Logger, Message) VALUES ('PMSBL', 'Error log started');

-- panelists: panelist statuses, cities by postal code, specialties of external panelists, the portal address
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
INSERT INTO Settings (`Key`, `Value`) VALUES ('PortalUrl', 'http://127.0.0.1:8080');
