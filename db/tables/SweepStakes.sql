-- Sweepstakes draws. DrawStatusId as DrawStatus; a recurring draw (DrawFrequencyId with an interval) is followed,
-- once drawn, by a new draw whose ParentDrawId is the first draw of the series (0 for that first draw).
-- Threshold: the points balance a panelist needs to buy tickets; Prizes: the number of winners.
CREATE TABLE SweepStakes (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    DrawName VARCHAR(200) NULL,
    DrawDate DATETIME NULL,
    DrawFrequencyId INT NOT NULL DEFAULT 0,
    Threshold INT NOT NULL DEFAULT 0,
    Prizes INT NOT NULL DEFAULT 0,
    DrawImage VARCHAR(500) NULL,
    ParentDrawId INT NOT NULL DEFAULT 0,
    DrawStatusId INT NOT NULL DEFAULT 1,
    DrawnDate DATETIME NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL
);
