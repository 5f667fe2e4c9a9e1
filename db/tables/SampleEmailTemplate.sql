CREATE TABLE SampleEmailTemplate (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    SampleId INT NOT NULL,
    TemplateId INT NOT NULL,
    CreatedDate DATETIME NULL,
    UNIQUE KEY UX_SampleEmailTemplate (SampleId, TemplateId)
);
