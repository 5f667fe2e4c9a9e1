-- Procedures of ClientVersionManager: the client version of a bid (what the client-version page and mail show).
DELIMITER $$

-- By the bid's unique id: the bid, its data-collection costs (the included standard-template rows), its other costs
-- and the totals; typeofstudy returns the bid's type of study, which decides what the page shows.
DROP PROCEDURE IF EXISTS spBindClientVersionDetails $$
CREATE PROCEDURE spBindClientVersionDetails(IN UniqueId VARCHAR(50), OUT typeofstudy INT)
BEGIN
    DECLARE vBid INT;
    SELECT MAX(b.ID), MAX(b.TypeOfStudyID) INTO vBid, typeofstudy FROM Bid b WHERE b.UniqueId = UniqueId;
    SELECT b.ID AS BidID, b.UniqueId, b.OppurtunityName, b.ClientName, b.RfpDescription, b.Comments,
        b.OtherActivitiesComments, b.ClientFileName, b.CurrencyID, b.RevisionNo, b.ShowGrandTotal, b.ShowCompositeCPI,
        b.ShowDataCollectionCosts, e.Name AS BidExecutiveName, e.Email AS BidExecutiveEmail, b.CreatedDate
    FROM Bid b LEFT JOIN BidExecutive e ON e.ID = b.BidExecutiveID
    WHERE b.ID = vBid;
    SELECT s.MarketID, m.MarketName, s.AudienceId, s.AudienceSegment, s.IR, s.LOIinminutes, s.CompletesRequired,
        s.Feasibility, s.CPI, s.TotalCosts, s.FieldTime
    FROM BidStandardTemplate s LEFT JOIN Market m ON m.ID = s.MarketID
    WHERE s.BidID = vBid AND s.IsIncluded = 1 ORDER BY s.ID;
    SELECT o.CostTypeID, o.NumberOfMarkets, o.NumberOfWords, o.NoOfCompletes, o.NoOfOpenends, o.NoOfBanners,
        o.TranslationText, o.TotalCost, o.FieldTime
    FROM BidOtherCost o WHERE o.BidID = vBid ORDER BY o.ID;
    SELECT x.DataCollectionCosts, x.OtherCosts, x.DataCollectionCosts + x.OtherCosts AS GrandTotal, x.Completes,
        IF(x.Completes > 0, ROUND((x.DataCollectionCosts + x.OtherCosts) / x.Completes, 2), 0) AS CompositeCPI
    FROM (SELECT
        IFNULL((SELECT SUM(CAST(s.TotalCosts AS DECIMAL(18,2))) FROM BidStandardTemplate s
                WHERE s.BidID = vBid AND s.IsIncluded = 1), 0) AS DataCollectionCosts,
        IFNULL((SELECT SUM(o.TotalCost) FROM BidOtherCost o WHERE o.BidID = vBid), 0) AS OtherCosts,
        IFNULL((SELECT SUM(CAST(s.CompletesRequired AS DECIMAL(18,0))) FROM BidStandardTemplate s
                WHERE s.BidID = vBid AND s.IsIncluded = 1), 0) AS Completes) x
    WHERE vBid IS NOT NULL;
END $$

DELIMITER ;
