CREATE TABLE VendorRating (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectId INT NOT NULL,
    VendorId INT NOT NULL,
    Feasibility DECIMAL(18,4) NOT NULL DEFAULT 0,
    PriceCompetiveness DECIMAL(18,4) NOT NULL DEFAULT 0,
    QualityOfSamples DECIMAL(18,4) NOT NULL DEFAULT 0,
    Delivery DECIMAL(18,4) NOT NULL DEFAULT 0,
    PositiveComments TEXT NULL,
    NegativeComments TEXT NULL,
    Rating DECIMAL(18,4) NOT NULL DEFAULT 0,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_VendorRating_Vendor (VendorId),
    KEY IX_VendorRating_Project (ProjectId)
);
