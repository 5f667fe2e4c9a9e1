-- Procedures of PanelSummaryManager: panel summaries by market.
DELIMITER $$

-- Per active project: its panelists and invites, and how many started without completing (SNC),
-- completed (C) and were terminated (T).
DROP PROCEDURE IF EXISTS SurveyPanelSummary $$
CREATE PROCEDURE SurveyPanelSummary()
BEGIN
    SELECT p.MarketId, IFNULL(m.MarketName, '') AS Market, p.ID AS ProjectId, IFNULL(p.ProjectName, '') AS ProjectName,
           COUNT(DISTINCT x.PanelistID) AS PanelistCount, COUNT(x.ID) AS TotalInvites,
           IFNULL(SUM(x.PanelistSurveyStatus = 2), 0) AS SNC, IFNULL(SUM(x.PanelistSurveyStatus = 3), 0) AS C,
           IFNULL(SUM(x.PanelistSurveyStatus = 4), 0) AS T
    FROM Project p
    LEFT JOIN Market m ON m.ID = p.MarketId
    LEFT JOIN PanelistSurvey x ON x.ProjectID = p.ID AND x.IsTest = 0
    WHERE p.IsActive = 1
    GROUP BY p.MarketId, m.MarketName, p.ID, p.ProjectName
    ORDER BY p.MarketId, p.ID;
END $$

-- Pending-earnings campaigns, per campaign: its panelists (PanelistCampaign rows), the invites its
-- send-outs mailed, and how many started without completing (SNC), completed (C) and were terminated
-- (T), by PanelistCampaign.SurveyStatusId (1 started, 2 completed, 3 terminated).
DROP PROCEDURE IF EXISTS PEPanelSummary $$
CREATE PROCEDURE PEPanelSummary()
BEGIN
    SELECT c.MarketId, IFNULL(m.MarketName, '') AS Market, c.ID AS CampaignId, IFNULL(c.CampaignName, '') AS CampaignName,
           COUNT(DISTINCT pc.PanelistId) AS PanelistCount,
           (SELECT COUNT(*) FROM SendOutPECampaignPanelist r WHERE r.CampaignID = c.ID) AS TotalInvites,
           IFNULL(SUM(pc.SurveyStatusId = 1), 0) AS SNC, IFNULL(SUM(pc.SurveyStatusId = 2), 0) AS C, IFNULL(SUM(pc.SurveyStatusId = 3), 0) AS T
    FROM Campaign c
    LEFT JOIN Market m ON m.ID = c.MarketId
    LEFT JOIN PanelistCampaign pc ON pc.CampaignId = c.ID
    WHERE c.IsActive = 1
    GROUP BY c.MarketId, m.MarketName, c.ID, c.CampaignName
    ORDER BY c.MarketId, c.ID;
END $$

DELIMITER ;
