CREATE TABLE Question (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    QuestionName VARCHAR(200) NULL,
    QuestionText TEXT NULL,
    QuestionCategoryId INT NULL,
    QuestionTypeId INT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
);
