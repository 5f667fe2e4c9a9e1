-- Look-up of Panelist.StatusId (rows in db/data.sql).
CREATE TABLE PanelistStatus (
    ID INT PRIMARY KEY,
    StatusName VARCHAR(100) NOT NULL
);
