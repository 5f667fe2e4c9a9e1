CREATE TABLE EmailTemplateCategory (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Category VARCHAR(100) NOT NULL,
    CreatedDate DATETIME NULL,
    UNIQUE KEY UX_EmailTemplateCategory_Category (Category)
);
