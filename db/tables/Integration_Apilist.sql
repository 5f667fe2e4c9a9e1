CREATE TABLE Integration_Apilist (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleId INT NOT NULL,
    Url TEXT NULL,
    ApilistId INT NOT NULL DEFAULT 0,
    KEY IX_Integration_Apilist_Sample (SampleId)
);
