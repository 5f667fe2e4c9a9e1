CREATE TABLE RoleModule (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    RoleId INT NOT NULL,
    ModuleId INT NOT NULL,
    KEY IX_RoleModule_Role (RoleId)
);
