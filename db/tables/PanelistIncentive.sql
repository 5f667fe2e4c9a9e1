-- Points earned (IsRedemption 0) and spent (IsRedemption 1), always stored as positive numbers.
CREATE TABLE PanelistIncentive (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    PanelistId INT NOT NULL,
    Points INT NOT NULL DEFAULT 0,
    TransactionDate DATETIME NULL,
    IsRedemption TINYINT(1) NOT NULL DEFAULT 0,
    RedemptionStatus VARCHAR(50) NULL,
    Source VARCHAR(50) NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    CampaignID INT NULL,
    PSCatalogueId INT NULL,
    ProjectID INT NULL,
    SampleID INT NULL,
    KEY IX_PanelistIncentive_Panelist (PanelistId)
);
