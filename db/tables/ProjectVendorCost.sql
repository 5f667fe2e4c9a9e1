CREATE TABLE ProjectVendorCost (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    ProjectClosureId INT NOT NULL,
    ProjectId INT NOT NULL,
    VendorId INT NOT NULL,
    CPI DOUBLE NOT NULL DEFAULT 0,
    CPICurrency VARCHAR(10) NULL,
    Completes INT NOT NULL DEFAULT 0,
    Cost DOUBLE NOT NULL DEFAULT 0,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_ProjectVendorCost_Project (ProjectId)
);
