CREATE TABLE FeaturedQuestion (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    QuestionId INT NOT NULL,
    QuestionCategory VARCHAR(50) NOT NULL,
    IsEnabled TINYINT(1) NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedBy INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    ModifiedBy INT NOT NULL DEFAULT 0,
    ModifiedDate DATETIME NULL,
    UNIQUE KEY UX_FeaturedQuestion (QuestionCategory, QuestionId)
);
