-- Look-up of cities and postal codes by country code (rows in db/data.sql).
CREATE TABLE City (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    CountryCode VARCHAR(10) NOT NULL,
    CityName VARCHAR(100) NOT NULL,
    Zip INT NULL,
    KEY IX_City_Zip (Zip),
    KEY IX_City_CountryCode (CountryCode)
);
