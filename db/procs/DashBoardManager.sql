-- Procedures of DashBoardManager: searching bids and listing a bid's revisions.
DELIMITER $$

-- Each filter applies when given: the bid, a part of its opportunity or client name, its account entity, executive
-- and status, its creation date range, and UserID (the bids the user created or is given access to).
DROP PROCEDURE IF EXISTS spGetListofBids $$
CREATE PROCEDURE spGetListofBids(IN BidID INT, IN OppurtunityName VARCHAR(500), IN ClientName VARCHAR(300),
    IN AccountEntityID INT, IN BidExecutiveID INT, IN BidStatusID INT, IN FromDate DATETIME, IN ToDate DATETIME,
    IN UserID INT)
BEGIN
    SELECT b.ID AS BidID, b.UniqueId, b.OppurtunityName, b.ClientName, b.AccountEntityID, b.BidExecutiveID,
        e.Name AS BidExecutiveName, b.TypeOfStudyID, b.BidStatusID, s.StatusName AS BidStatus, b.RevisionNo,
        b.FollowUpStatus, b.AllowAccessTo, b.IsHS, b.CreatedBy, b.CreatedDate, b.ModifiedDate
    FROM Bid b
    LEFT JOIN BidExecutive e ON e.ID = b.BidExecutiveID
    LEFT JOIN BidStatus s ON s.ID = b.BidStatusID
    WHERE b.IsActive = 1
      AND (BidID IS NULL OR BidID = 0 OR b.ID = BidID)
      AND (IFNULL(OppurtunityName, '') = '' OR b.OppurtunityName LIKE CONCAT('%', OppurtunityName, '%'))
      AND (IFNULL(ClientName, '') = '' OR b.ClientName LIKE CONCAT('%', ClientName, '%'))
      AND (IFNULL(AccountEntityID, 0) = 0 OR b.AccountEntityID = AccountEntityID)
      AND (IFNULL(BidExecutiveID, 0) = 0 OR b.BidExecutiveID = BidExecutiveID)
      AND (IFNULL(BidStatusID, 0) = 0 OR b.BidStatusID = BidStatusID)
      AND (FromDate IS NULL OR b.CreatedDate >= FromDate)
      AND (ToDate IS NULL OR b.CreatedDate < DATE_ADD(DATE(ToDate), INTERVAL 1 DAY))
      AND (IFNULL(UserID, 0) = 0 OR b.CreatedBy = UserID OR FIND_IN_SET(UserID, REPLACE(IFNULL(b.AllowAccessTo, ''), ' ', '')) > 0)
    ORDER BY b.ID DESC;
END $$

DROP PROCEDURE IF EXISTS spGetRevisions $$
CREATE PROCEDURE spGetRevisions(IN Bidid INT)
BEGIN
    SELECT r.ID AS RevisionId, r.BidID, r.RevisionNo, r.IsFinal, r.CreatedBy, r.CreatedDate, r.FinalisedDate
    FROM BidRevision r WHERE r.BidID = Bidid ORDER BY r.RevisionNo;
END $$

DELIMITER ;
