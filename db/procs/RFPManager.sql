-- Procedures of RfpManager: the look-ups of the RFP form.
DELIMITER $$

-- The RFP form of an account entity starts from the details of its latest bid.
DROP PROCEDURE IF EXISTS SPgetdetails $$
CREATE PROCEDURE SPgetdetails(IN accountentityid VARCHAR(20))
BEGIN
    SELECT b.AccountEntityID, b.ClientName, b.OfficeLocation, b.SalesOwner, b.BidExecutiveID, e.Name AS BidExecutiveName,
        b.CurrencyID, b.RateCardID, b.TermsandConditionsID, b.MethodologyID, b.TypeOfStudyID
    FROM Bid b LEFT JOIN BidExecutive e ON e.ID = b.BidExecutiveID
    WHERE b.AccountEntityID = accountentityid AND b.IsActive = 1
    ORDER BY b.ID DESC LIMIT 1;
END $$

DROP PROCEDURE IF EXISTS spgetbidexecutivename $$
CREATE PROCEDURE spgetbidexecutivename()
BEGIN
    SELECT e.ID, e.Name FROM BidExecutive e WHERE e.IsActive = 1 ORDER BY e.Name;
END $$

DELIMITER ;
