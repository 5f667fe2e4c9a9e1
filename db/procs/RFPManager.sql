-- Procedures of RfpManager: the look-ups of the RFP form (spgetbidexecutivename, which UserManager calls too, is in
-- UserManager.sql; SPgetaccountentitydetails, which AccountEntityManager calls too, in AccountEntityManager.sql).
DELIMITER $$

-- The RFP form of an account entity: the account, with the client and office of its latest bid (else of its latest
-- office location) and the executive, currency, rate card and terms of its latest bid.
DROP PROCEDURE IF EXISTS SPgetdetails $$
CREATE PROCEDURE SPgetdetails(IN accountentityid VARCHAR(20))
BEGIN
    SELECT a.ID AS AccountEntityID, a.AccountEntityName, COALESCE(b.ClientName, o.ClientName) AS ClientName,
        COALESCE(b.OfficeLocation, o.ID, 0) AS OfficeLocation, IFNULL(b.SalesOwner, 0) AS SalesOwner,
        IFNULL(b.BidExecutiveID, 0) AS BidExecutiveID, e.Name AS BidExecutiveName, IFNULL(b.CurrencyID, 0) AS CurrencyID,
        IFNULL(b.RateCardID, 0) AS RateCardID, IFNULL(b.TermsandConditionsID, 0) AS TermsandConditionsID, b.MethodologyID,
        IFNULL(b.TypeOfStudyID, 0) AS TypeOfStudyID
    FROM AccountEntity a
    LEFT JOIN Bid b ON b.ID = (SELECT MAX(x.ID) FROM Bid x WHERE x.AccountEntityID = a.ID AND x.IsActive = 1)
    LEFT JOIN OfficeLocation o ON o.ID = (SELECT MAX(y.ID) FROM OfficeLocation y WHERE y.AccountEntityId = a.ID AND y.IsActive = 1)
    LEFT JOIN BidExecutive e ON e.ID = b.BidExecutiveID
    WHERE a.ID = accountentityid AND a.IsActive = 1;
END $$

DELIMITER ;
