CREATE TABLE RolesAndResponsibilities (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    RolesAndResponsibilities VARCHAR(200) NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1
);
