CREATE TABLE BidRolesAndResponsibilities (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    BidID INT NOT NULL,
    RolesAndResponsibilitiesID INT NOT NULL,
    IsBArole TINYINT(1) NOT NULL DEFAULT 0,
    KEY IX_BidRolesAndResponsibilities_Bid (BidID)
);
