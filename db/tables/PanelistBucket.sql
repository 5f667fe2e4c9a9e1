CREATE TABLE PanelistBucket (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    BucketId INT NOT NULL,
    PanelistId INT NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    KEY IX_PanelistBucket_Panelist (PanelistId)
);
