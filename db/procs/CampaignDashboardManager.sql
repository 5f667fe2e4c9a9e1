-- Procedures of CampaignDashboardManager: one campaign's KPI card.
DELIMITER $$

-- Dates arrive as text in the caller's culture: ISO (yyyy-MM-dd[ HH:mm:ss]) or, as SQL Server's
-- default month-day-year order reads them, MM/dd/yyyy[ HH:mm:ss | hh:mm:ss AM].
DROP FUNCTION IF EXISTS CampaignDashboardDate $$
CREATE FUNCTION CampaignDashboardDate(txt VARCHAR(50)) RETURNS DATETIME DETERMINISTIC
BEGIN
    DECLARE t VARCHAR(50) DEFAULT TRIM(txt);
    IF IFNULL(t, '') = '' THEN
        RETURN NULL;
    END IF;
    IF t REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}' THEN
        RETURN CAST(t AS DATETIME);
    END IF;
    IF t REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}$' THEN
        RETURN STR_TO_DATE(t, '%m/%d/%Y');
    END IF;
    IF t REGEXP '[AaPp][Mm]$' THEN
        RETURN STR_TO_DATE(t, '%m/%d/%Y %h:%i:%s %p');
    END IF;
    RETURN STR_TO_DATE(t, '%m/%d/%Y %H:%i:%s');
END $$

-- Counts within the range (each event by its own date), cumulative figures over the whole campaign.
-- Clicks: visits of the campaign link (landing modes 0 and 2); SOI: panelist campaigns; DOI: those
-- activated; TOI: those verified; survey outcomes from PanelistCampaign.SurveyStatusId (1 started,
-- 2 completed, 3 terminated, 4 quota full, 5 screened out). Budget = leads required x CPA, used =
-- DOI x CPA. CTR = SOI / clicks, CR = DOI / clicks, RR = survey responses / SOI, EPCA = money used /
-- completes, all in percent but EPCA.
DROP PROCEDURE IF EXISTS CampaignDashboardGet $$
CREATE PROCEDURE CampaignDashboardGet(IN CampaignId VARCHAR(20), IN StartDate VARCHAR(50), IN EndDate VARCHAR(50))
BEGIN
    DECLARE fromDate DATETIME DEFAULT CampaignDashboardDate(StartDate);
    DECLARE toDate DATETIME DEFAULT CampaignDashboardDate(EndDate);
    DECLARE id INT DEFAULT CAST(CampaignId AS SIGNED);
    IF toDate IS NOT NULL AND TIME(toDate) = '00:00:00' THEN
        SET toDate = toDate + INTERVAL 1 DAY - INTERVAL 1 SECOND;
    END IF;

    SELECT k.*,
        CAST(k.LeadsRequired * k.Cpa AS DECIMAL(18,4)) AS TotalBudget,
        CAST(k.AllDOI * k.Cpa AS DECIMAL(18,4)) AS BudgetUtilisationInMoney,
        CAST(IF(k.LeadsRequired > 0, k.AllDOI * 100 / k.LeadsRequired, 0) AS DECIMAL(18,4)) AS BudgetUtilisationInPercent,
        CAST(IF(k.NoOfClicks > 0, k.SOI * 100 / k.NoOfClicks, 0) AS DECIMAL(18,4)) AS CTR,
        CAST(IF(k.SOI > 0, (k.SOI - k.DOI) * 100 / k.SOI, 0) AS DECIMAL(18,4)) AS SoiDoiDifrencePercentage,
        CAST(IF(k.SOI > 0, (k.StartedNotCompleted + k.Completed + k.`Terminated` + k.QoutaFull + k.Screened) * 100 / k.SOI, 0) AS DECIMAL(18,4)) AS RR,
        CAST(IF(k.NoOfClicks > 0, k.DOI * 100 / k.NoOfClicks, 0) AS DECIMAL(18,4)) AS CR,
        CAST(IF(k.Completed > 0, k.DOI * k.Cpa / k.Completed, 0) AS DECIMAL(18,4)) AS EPCA,
        CAST(IF(k.AllSOI > 0, k.AllResponses * 100 / k.AllSOI, 0) AS DECIMAL(18,4)) AS CumulativeRR,
        CAST(IF(k.AllClicks > 0, k.AllDOI * 100 / k.AllClicks, 0) AS DECIMAL(18,4)) AS CumulativeCR,
        CAST(IF(k.AllCompleted > 0, k.AllDOI * k.Cpa / k.AllCompleted, 0) AS DECIMAL(18,4)) AS CumulativeEPCA
    FROM (
        SELECT c.ID AS CampaignId, c.CampaignName, c.MarketId, IFNULL(m.MarketName, '') AS MarketName,
            IFNULL(c.RecruitmentType, '') AS RecruitmentType, c.CampaignTypeId, IFNULL(ct.CampaignType, '') AS CampaignType,
            c.VendorId, IFNULL(v.VendorName, '') AS VendorName, c.LeadsRequired, c.Cpa, c.Loi, c.CreatedDate,
            IFNULL(cs.Status, '') AS Status,
            IF(c.PreScreener = 1, 'Yes', 'No') AS PreScreener, IFNULL(c.CampaignDescription, '') AS CampaignDescription,
            IFNULL(c.UtmSource, '') AS UTMSource, IFNULL(c.UtmMedium, '') AS UTMMedium,
            (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID
                AND (fromDate IS NULL OR pc.CreatedDate >= fromDate) AND (toDate IS NULL OR pc.CreatedDate <= toDate)) AS SOI,
            (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID AND pc.IsDOI = 1
                AND (fromDate IS NULL OR IFNULL(pc.DOIDate, pc.CreatedDate) >= fromDate)
                AND (toDate IS NULL OR IFNULL(pc.DOIDate, pc.CreatedDate) <= toDate)) AS DOI,
            (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID AND pc.IsVerified = 1
                AND (fromDate IS NULL OR IFNULL(pc.VerifiedDate, pc.CreatedDate) >= fromDate)
                AND (toDate IS NULL OR IFNULL(pc.VerifiedDate, pc.CreatedDate) <= toDate)) AS TOI,
            s.Screened, s.StartedNotCompleted, s.Completed, s.`Terminated`, s.QoutaFull,
            (SELECT COUNT(*) FROM CampaignClickHistory h WHERE h.CampaignId = c.ID AND h.ModeType IN (0, 1)
                AND (fromDate IS NULL OR h.CreatedDate >= fromDate) AND (toDate IS NULL OR h.CreatedDate <= toDate)) AS NoOfClicks,
            (SELECT COUNT(DISTINCT IFNULL(h.IPAddress, CONCAT('#', h.ID))) FROM CampaignClickHistory h
                WHERE h.CampaignId = c.ID AND h.ModeType IN (0, 1)
                AND (fromDate IS NULL OR h.CreatedDate >= fromDate) AND (toDate IS NULL OR h.CreatedDate <= toDate)) AS UniqueClicks,
            (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID) AS AllSOI,
            (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID AND pc.IsDOI = 1) AS AllDOI,
            (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID AND pc.SurveyStatusId BETWEEN 1 AND 5) AS AllResponses,
            (SELECT COUNT(*) FROM PanelistCampaign pc WHERE pc.CampaignId = c.ID AND pc.SurveyStatusId = 2) AS AllCompleted,
            (SELECT COUNT(*) FROM CampaignClickHistory h WHERE h.CampaignId = c.ID AND h.ModeType IN (0, 1)) AS AllClicks
        FROM Campaign c
        LEFT JOIN Market m ON m.ID = c.MarketId
        LEFT JOIN Vendor v ON v.ID = c.VendorId
        LEFT JOIN CampaignType ct ON ct.ID = c.CampaignTypeId
        LEFT JOIN CampaignStatus cs ON cs.ID = c.StatusId
        JOIN (SELECT IFNULL(SUM(pc.SurveyStatusId = 5), 0) AS Screened, IFNULL(SUM(pc.SurveyStatusId = 1), 0) AS StartedNotCompleted,
                  IFNULL(SUM(pc.SurveyStatusId = 2), 0) AS Completed, IFNULL(SUM(pc.SurveyStatusId = 3), 0) AS `Terminated`,
                  IFNULL(SUM(pc.SurveyStatusId = 4), 0) AS QoutaFull
              FROM PanelistCampaign pc WHERE pc.CampaignId = id
                AND (fromDate IS NULL OR IFNULL(pc.ModifiedDate, pc.CreatedDate) >= fromDate)
                AND (toDate IS NULL OR IFNULL(pc.ModifiedDate, pc.CreatedDate) <= toDate)) s
        WHERE c.ID = id
    ) k;
END $$

DELIMITER ;
