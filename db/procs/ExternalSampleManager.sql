-- Procedures of ExternalSampleManager: a vendor's (external) sample of a project and its end links.
DELIMITER $$

-- One external sample per project sample: updates the sample's row when there is one, else inserts;
-- marks the project sample external and returns the row's ID.
DROP PROCEDURE IF EXISTS ExternalSampleSave $$
CREATE PROCEDURE ExternalSampleSave(IN ExternalVendorId INT, IN SampleName VARCHAR(250), IN ExternalVendorCompletesLink TEXT,
    IN ExternalVendorQuotaFullLink TEXT, IN ExternalVendorTerminatesLink TEXT, IN ExternalVendorclientqualityfaillink TEXT,
    IN ExternalVendorpanelduplicatelink TEXT, IN ResponseNeeded INT, IN StatusId INT, IN CreatedDate DATETIME, IN CreatedBy INT,
    IN ModifiedDate DATETIME, IN ModifiedBy INT, IN IsActive TINYINT(1), IN ProjectId INT, IN IsReverseSampling TINYINT(1),
    IN PartnerUrl TEXT, IN ProjectSampleId INT, IN UniqueidStatic TINYINT(1), IN IsRedirectToPartner TINYINT(1),
    IN CostPerInterview DECIMAL(18,4))
BEGIN
    DECLARE savedId INT DEFAULT NULL;
    SELECT e.ID INTO savedId FROM ExternalSample e WHERE e.ProjectSampleId = ProjectSampleId AND IFNULL(ProjectSampleId, 0) <> 0
    ORDER BY e.ID DESC LIMIT 1;
    IF savedId IS NULL THEN
        INSERT INTO ExternalSample (ExternalVendorId, SampleName, ExternalVendorCompletesLink, ExternalVendorQuotaFullLink,
            ExternalVendorTerminatesLink, ExternalVendorclientqualityfaillink, ExternalVendorpanelduplicatelink, ResponseNeeded, StatusId,
            ProjectId, IsReverseSampling, PartnerUrl, ProjectSampleId, UniqueidStatic, IsRedirectToPartner, CostPerInterview, IsActive,
            CreatedBy, CreatedDate)
        VALUES (IFNULL(ExternalVendorId, 0), SampleName, ExternalVendorCompletesLink, ExternalVendorQuotaFullLink,
            ExternalVendorTerminatesLink, ExternalVendorclientqualityfaillink, ExternalVendorpanelduplicatelink, IFNULL(ResponseNeeded, 0),
            IFNULL(StatusId, 0), IFNULL(ProjectId, 0), IFNULL(IsReverseSampling, 0), PartnerUrl, IFNULL(ProjectSampleId, 0),
            IFNULL(UniqueidStatic, 0), IFNULL(IsRedirectToPartner, 0), IFNULL(CostPerInterview, 0), IFNULL(IsActive, 1),
            IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE ExternalSample e
        SET e.ExternalVendorId = IFNULL(ExternalVendorId, e.ExternalVendorId), e.SampleName = SampleName,
            e.ExternalVendorCompletesLink = ExternalVendorCompletesLink, e.ExternalVendorQuotaFullLink = ExternalVendorQuotaFullLink,
            e.ExternalVendorTerminatesLink = ExternalVendorTerminatesLink,
            e.ExternalVendorclientqualityfaillink = ExternalVendorclientqualityfaillink,
            e.ExternalVendorpanelduplicatelink = ExternalVendorpanelduplicatelink, e.ResponseNeeded = IFNULL(ResponseNeeded, 0),
            e.StatusId = IFNULL(StatusId, 0), e.ProjectId = IFNULL(ProjectId, e.ProjectId), e.IsReverseSampling = IFNULL(IsReverseSampling, 0),
            e.PartnerUrl = PartnerUrl, e.UniqueidStatic = IFNULL(UniqueidStatic, 0), e.IsRedirectToPartner = IFNULL(IsRedirectToPartner, 0),
            e.CostPerInterview = IFNULL(CostPerInterview, 0), e.IsActive = IFNULL(IsActive, e.IsActive),
            e.ModifiedBy = IFNULL(ModifiedBy, 0), e.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE e.ID = savedId;
    END IF;
    UPDATE ProjectSample s SET s.IsExternalSample = 1 WHERE s.ID = ProjectSampleId;
    SELECT savedId AS ID;
END $$

DROP PROCEDURE IF EXISTS ExternalSampleGet $$
CREATE PROCEDURE ExternalSampleGet(IN ProjectSampleID INT)
BEGIN
    SELECT e.ID, e.ExternalVendorId, v.VendorName, e.SampleName, e.ExternalVendorCompletesLink, e.ExternalVendorQuotaFullLink,
           e.ExternalVendorTerminatesLink, e.ExternalVendorclientqualityfaillink AS clientqualityfail,
           e.ExternalVendorpanelduplicatelink AS panelduplicatelink, e.ResponseNeeded, e.StatusId, e.ProjectId, e.IsReverseSampling,
           e.PartnerUrl, e.ProjectSampleId, e.UniqueidStatic, e.IsRedirectToPartner, e.CostPerInterview, e.IsActive,
           e.CreatedBy, e.CreatedDate, e.ModifiedBy, e.ModifiedDate
    FROM ExternalSample e LEFT JOIN Vendor v ON v.ID = e.ExternalVendorId
    WHERE e.ProjectSampleId = ProjectSampleID
    ORDER BY e.ID;
END $$

-- A vendor's external samples in a project, with their field figures.
DROP PROCEDURE IF EXISTS GetExternalVendorSampleDetails $$
CREATE PROCEDURE GetExternalVendorSampleDetails(IN VendorID INT, IN ProjectId INT)
BEGIN
    SELECT e.ID, e.ProjectSampleId AS SampleID, s.SampleName, e.SampleName AS ExternalSampleName, e.CostPerInterview,
           e.ExternalVendorCompletesLink, e.ExternalVendorTerminatesLink, e.ExternalVendorQuotaFullLink,
           COUNT(x.ID) AS Total, IFNULL(SUM(x.PanelistSurveyStatus = 3), 0) AS Completed,
           IFNULL(SUM(x.PanelistSurveyStatus = 4), 0) AS `Terminated`, IFNULL(SUM(x.PanelistSurveyStatus = 5), 0) AS QuotaFull
    FROM ExternalSample e
    LEFT JOIN ProjectSample s ON s.ID = e.ProjectSampleId
    LEFT JOIN PanelistSurvey x ON x.SampleID = e.ProjectSampleId AND x.IsTest = 0
    WHERE e.ExternalVendorId = VendorID AND e.ProjectId = ProjectId
    GROUP BY e.ID, e.ProjectSampleId, s.SampleName, e.SampleName, e.CostPerInterview, e.ExternalVendorCompletesLink,
             e.ExternalVendorTerminatesLink, e.ExternalVendorQuotaFullLink
    ORDER BY e.ID;
END $$

DELIMITER ;
