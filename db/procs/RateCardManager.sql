-- Procedures of RateCardManager: rate cards and the CPI a rate card gives a study.
DELIMITER $$

DROP PROCEDURE IF EXISTS spbindratecarddropdown $$
CREATE PROCEDURE spbindratecarddropdown()
BEGIN
    SELECT r.ID, r.RateCardName FROM RateCard r WHERE r.IsActive = 1 ORDER BY r.RateCardName;
END $$

-- The CPI of the rate card's grid row for the market and audience whose incidence, length and completes bands hold
-- the study; nothing when no row matches.
DROP PROCEDURE IF EXISTS GetCPI $$
CREATE PROCEDURE GetCPI(IN MarketName VARCHAR(200), IN RateCardName VARCHAR(200), IN AudienceId INT, IN IR INT,
    IN Completes INT, IN Loi INT)
BEGIN
    SELECT CAST(d.CPI AS DECIMAL(18,2)) AS CPI
    FROM RateCardDetail d JOIN RateCard r ON r.ID = d.RateCardID
    WHERE r.RateCardName = RateCardName AND d.MarketName = MarketName AND d.AudienceId = AudienceId
      AND IR BETWEEN d.IRFrom AND d.IRTo AND Loi BETWEEN d.LOIFrom AND d.LOITo
      AND Completes BETWEEN d.CompletesFrom AND d.CompletesTo
    ORDER BY d.ID LIMIT 1;
END $$

DROP PROCEDURE IF EXISTS insertimage $$
CREATE PROCEDURE insertimage(IN image LONGTEXT)
BEGIN
    INSERT INTO RateCardImage (Image, CreatedDate) VALUES (image, NOW());
END $$

DELIMITER ;
