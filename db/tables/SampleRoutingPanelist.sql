CREATE TABLE SampleRoutingPanelist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleID INT NOT NULL,
    PanelistID INT NOT NULL,
    CreatedDate DATETIME NULL,
    UNIQUE KEY UX_SampleRoutingPanelist (SampleID, PanelistID),
    KEY IX_SampleRoutingPanelist_Panelist (PanelistID)
);
