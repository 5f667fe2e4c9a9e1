-- What BidExecutiveManager reads (its given SQL `Select * from BidExecutive`): the bid executives are the users of
-- the groups that handle bids (UserGroups.IsRFP), the list that spgetbidexecutivename gives the RFP form; a bid's
-- BidExecutiveID is the user's id. A view over Users, made here because the tables are loaded before the procedures.
CREATE OR REPLACE VIEW BidExecutive AS
SELECT u.ID, TRIM(CONCAT(IFNULL(u.FirstName, ''), ' ', IFNULL(u.LastName, ''))) AS Name, u.Email, u.IsActive,
    u.CreatedBy, u.CreatedDate, u.ModifiedBy, u.ModifiedDate
FROM Users u JOIN UserGroups g ON g.ID = u.GroupId
WHERE g.IsRFP = 1;
