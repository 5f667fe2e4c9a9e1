-- Procedures of RfpReportManager: the monthly bid report.
DELIMITER $$

-- One row: the bids created in the month (deleted ones left out), by status, and their revisions.
DROP PROCEDURE IF EXISTS spgetbidsforreport $$
CREATE PROCEDURE spgetbidsforreport(IN bidyear INT, IN bidmonth INT)
BEGIN
    SELECT bidyear AS ReportYear, bidmonth AS ReportMonth, COUNT(b.ID) AS TotalBids,
        IFNULL(SUM(b.BidStatusID = 1), 0) AS InProgressBids, IFNULL(SUM(b.BidStatusID = 2), 0) AS SubmittedBids,
        IFNULL(SUM(b.BidStatusID = 3), 0) AS WonBids, IFNULL(SUM(b.BidStatusID = 4), 0) AS LostBids,
        IFNULL(SUM(b.IsHS), 0) AS HSBids, IFNULL(SUM(b.RevisionNo), 0) AS Revisions
    FROM Bid b
    WHERE b.IsActive = 1 AND YEAR(b.CreatedDate) = bidyear AND MONTH(b.CreatedDate) = bidmonth;
END $$

DELIMITER ;
