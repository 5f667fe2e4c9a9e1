-- Procedures of PanelistSummaryReportManager: one panelist's activity summary.
DELIMITER $$

-- By ID or e-mail: the summary (survey counts by status, points, response and conversion rates), then the points
-- earned (with the status of the survey or campaign they came from, a complete first), then the points spent.
-- Survey statuses as in PanelistManager.sql: SNC counts the started ones, QF the quota fulls, QFR the quality
-- fails, PT the validation terminates; no status stands for QFP and PSNC, which stay 0.
DROP PROCEDURE IF EXISTS PanelistSummaryGet $$
CREATE PROCEDURE PanelistSummaryGet(IN ID INT, IN Email VARCHAR(200))
BEGIN
    DECLARE vId INT;
    SELECT MAX(p.ID) INTO vId FROM Panelist p
    WHERE (ID IS NULL OR p.ID = ID) AND (Email IS NULL OR p.Email = Email) AND (ID IS NOT NULL OR Email IS NOT NULL);
    SELECT p.ID, p.ID AS PanelistID, p.Email, p.FirstName, p.LastName, p.Gender, p.DateOfBirth, p.DateOfJoining,
        p.StatusId, st.StatusName AS Status, IFNULL(p.LanguageId, 0) AS LanguagePreferenceId, l.LanguageName AS LanguagePreference,
        IFNULL(p.MarketId, 0) AS MarketId, m.MarketName AS Market, p.MobileNo, p.IsMobileNumberVerified,
        IFNULL(s.Responses, 0) AS NoOfResponse, IFNULL(s.Invites, 0) AS TotalInvites,
        IFNULL(i.Earned, 0) - IFNULL(i.Spent, 0) AS PointBalance, IFNULL(i.Earned, 0) AS PointsEarned,
        IFNULL(i.Spent, 0) AS PointsSpent, IFNULL(s.SNC, 0) AS TotalSNC, IFNULL(s.Completes, 0) AS TotalCompletes,
        IFNULL(s.QF, 0) AS TotalQF, IFNULL(s.QFP, 0) AS TotalQFP, IFNULL(s.QFR, 0) AS TotalQFR, IFNULL(s.PT, 0) AS TotalPT,
        IFNULL(s.PSNC, 0) AS TotalPSNC, IFNULL(s.Terminates, 0) AS TotalTerminates,
        CAST(IF(IFNULL(s.Invites, 0) = 0, 0, s.Responses * 100 / s.Invites) AS DECIMAL(18,4)) AS RR,
        CAST(IF(IFNULL(s.Responses, 0) = 0, 0, s.Completes * 100 / s.Responses) AS DECIMAL(18,4)) AS CR
    FROM Panelist p
    LEFT JOIN PanelistStatus st ON st.ID = p.StatusId
    LEFT JOIN Language l ON l.ID = p.LanguageId
    LEFT JOIN Market m ON m.ID = p.MarketId
    LEFT JOIN (SELECT ps.PanelistId, COUNT(*) AS Invites, SUM(ps.PanelistSurveyStatus <> 1) AS Responses,
                      SUM(ps.PanelistSurveyStatus = 3) AS Completes, SUM(ps.PanelistSurveyStatus = 4) AS Terminates,
                      SUM(ps.PanelistSurveyStatus = 5) AS QF, SUM(ps.PanelistSurveyStatus = 2) AS SNC,
                      0 AS QFP, SUM(ps.PanelistSurveyStatus = 6) AS QFR,
                      SUM(ps.PanelistSurveyStatus = 8) AS PT, 0 AS PSNC
               FROM PanelistSurvey ps WHERE ps.PanelistId = vId AND ps.IsTest = 0 GROUP BY ps.PanelistId) s ON s.PanelistId = p.ID
    LEFT JOIN (SELECT x.PanelistId, SUM(IF(x.IsRedemption = 0, x.Points, 0)) AS Earned,
                      SUM(IF(x.IsRedemption = 1, x.Points, 0)) AS Spent
               FROM PanelistIncentive x WHERE x.PanelistId = vId AND x.IsActive = 1 GROUP BY x.PanelistId) i ON i.PanelistId = p.ID
    WHERE p.ID = vId;
    SELECT i.ID, i.TransactionDate, i.Points, i.RedemptionStatus, i.IsRedemption, NULL AS RedeemChoices, i.Source,
        IFNULL(COALESCE(i.ProjectID, i.CampaignID), 0) AS SourceId,
        COALESCE(ELT((SELECT ps.PanelistSurveyStatus FROM PanelistSurvey ps
                      WHERE ps.PanelistId = i.PanelistId AND ps.ProjectId = i.ProjectID
                      ORDER BY ps.PanelistSurveyStatus = 3 DESC, ps.ID DESC LIMIT 1),
                     'Invited', 'Started', 'Completed', 'Terminated', 'Quota Full', 'Quality Fail', 'Panel Duplicate',
                     'Validation Terminate'),
                 IF(i.CampaignID IS NOT NULL, 'Registered', NULL)) AS SourceStatus
    FROM PanelistIncentive i WHERE i.PanelistId = vId AND i.IsRedemption = 0 AND i.IsActive = 1
    ORDER BY i.TransactionDate DESC, i.ID DESC;
    SELECT i.ID, i.TransactionDate, i.Points, i.RedemptionStatus, i.IsRedemption, c.ItemName AS RedeemChoices, i.Source,
        IFNULL(i.PSCatalogueId, 0) AS SourceId, i.RedemptionStatus AS SourceStatus
    FROM PanelistIncentive i LEFT JOIN PSCatalog c ON c.ID = i.PSCatalogueId
    WHERE i.PanelistId = vId AND i.IsRedemption = 1 AND i.IsActive = 1
    ORDER BY i.TransactionDate DESC, i.ID DESC;
END $$

DELIMITER ;
