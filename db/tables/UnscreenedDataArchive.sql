-- Rows moved out of the panelist tables by the archive jobs, each kept as a JSON object.
CREATE TABLE UnscreenedDataArchive (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SourceTable VARCHAR(100) NOT NULL,
    SourceId INT NOT NULL,
    PanelistId INT NULL,
    Data LONGTEXT NULL,
    ArchivedDate DATETIME NULL,
    KEY IX_UnscreenedDataArchive_Source (SourceTable, SourceId)
);
