-- Procedures of UserManager (staff users). UserGroupsGet, which it shares with RoleManager, is in RoleManager.sql.
DELIMITER $$

-- Derived Get: live users, each with the name and template category of the user's role. With a
-- Password it is the login: the user of that e-mail whose password matches.
DROP PROCEDURE IF EXISTS UserGet $$
CREATE PROCEDURE UserGet(IN ID INT, IN Email VARCHAR(200), IN Password VARCHAR(200), IN RoleID INT, IN GroupId INT,
    IN IsActive TINYINT(1))
BEGIN
    SELECT u.ID, u.FirstName, u.LastName, u.Email, u.Password, IFNULL(u.RoleID, 0) AS RoleID,
        IFNULL(u.GroupId, 0) AS GroupId, r.RoleName, r.TemplateCategory AS RoleTemplateCategory,
        CAST(NULL AS CHAR) AS SmTeamMemberName, u.IsActive, u.CreatedBy, u.CreatedDate, u.ModifiedBy, u.ModifiedDate
    FROM Users u
    LEFT JOIN Role r ON r.ID = u.RoleID
    WHERE (ID IS NULL OR u.ID = ID) AND (Email IS NULL OR u.Email = Email)
      AND (Password IS NULL OR BINARY u.Password = BINARY Password)
      AND (RoleID IS NULL OR u.RoleID = RoleID) AND (GroupId IS NULL OR u.GroupId = GroupId)
      AND u.IsActive = IFNULL(IsActive, 1)
    ORDER BY u.FirstName, u.LastName, u.ID;
END $$

-- Derived Save. An update without a password keeps the current one. A second live user with the
-- same e-mail is refused, since the e-mail is the login.
DROP PROCEDURE IF EXISTS UserSave $$
CREATE PROCEDURE UserSave(IN ID INT, IN FirstName VARCHAR(100), IN LastName VARCHAR(100), IN Email VARCHAR(200),
    IN Password VARCHAR(200), IN RoleID INT, IN GroupId INT, IN IsActive TINYINT(1), IN CreatedBy INT,
    IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF EXISTS (SELECT 1 FROM Users u WHERE u.Email = Email AND u.IsActive = 1 AND u.ID <> IFNULL(ID, 0)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A user with this e-mail already exists';
    END IF;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Users (FirstName, LastName, Email, Password, RoleID, GroupId, PasswordChangedDate, IsActive,
            CreatedBy, CreatedDate)
        VALUES (FirstName, LastName, Email, Password, NULLIF(RoleID, 0), NULLIF(GroupId, 0), NOW(), IFNULL(IsActive, 1),
            IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Users u
        SET u.FirstName = FirstName, u.LastName = LastName, u.Email = Email,
            u.PasswordChangedDate = IF(Password IS NULL OR Password = u.Password, u.PasswordChangedDate, NOW()),
            u.Password = IFNULL(Password, u.Password), u.RoleID = NULLIF(RoleID, 0), u.GroupId = NULLIF(GroupId, 0),
            u.IsActive = IFNULL(IsActive, u.IsActive), u.ModifiedBy = IFNULL(ModifiedBy, 0),
            u.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE u.ID = ID;
    END IF;
    CALL UserGet(savedId, NULL, NULL, NULL, NULL, (SELECT u.IsActive FROM Users u WHERE u.ID = savedId));
END $$

-- Soft delete: the user can no longer log in nor appears in the lists.
DROP PROCEDURE IF EXISTS UserDelete $$
CREATE PROCEDURE UserDelete(IN ID INT)
BEGIN
    UPDATE Users u SET u.IsActive = 0, u.ModifiedDate = NOW() WHERE u.ID = ID;
END $$

-- A user whose password has expired sets a new one: it must differ from the current password.
DROP PROCEDURE IF EXISTS Passwordexipry $$
CREATE PROCEDURE Passwordexipry(IN UserId INT, IN Password VARCHAR(200))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Users u WHERE u.ID = UserId AND u.IsActive = 1) THEN
        SELECT 'User not found' AS Message;
    ELSEIF EXISTS (SELECT 1 FROM Users u WHERE u.ID = UserId AND BINARY u.Password = BINARY Password) THEN
        SELECT 'New password must differ from the current password' AS Message;
    ELSE
        UPDATE Users u SET u.Password = Password, u.PasswordChangedDate = NOW(), u.ModifiedDate = NOW()
        WHERE u.ID = UserId;
        SELECT 'Password changed' AS Message;
    END IF;
END $$

-- A row when the password is the user's current one.
DROP PROCEDURE IF EXISTS CheckPassword $$
CREATE PROCEDURE CheckPassword(IN UserId INT, IN Password VARCHAR(200))
BEGIN
    SELECT u.ID FROM Users u WHERE u.ID = UserId AND u.IsActive = 1 AND BINARY u.Password = BINARY Password;
END $$

-- Bid executives: the live users of the RFP (bid) groups.
DROP PROCEDURE IF EXISTS spgetbidexecutivename $$
CREATE PROCEDURE spgetbidexecutivename()
BEGIN
    SELECT u.ID, u.FirstName, u.LastName, u.Email, IFNULL(u.RoleID, 0) AS RoleID, u.GroupId, r.RoleName, u.IsActive
    FROM Users u
    JOIN UserGroups g ON g.ID = u.GroupId AND g.IsRFP = 1 AND g.IsActive = 1
    LEFT JOIN Role r ON r.ID = u.RoleID
    WHERE u.IsActive = 1
    ORDER BY u.FirstName, u.LastName;
END $$

DROP PROCEDURE IF EXISTS spGetbidexecutiveGroupname $$
CREATE PROCEDURE spGetbidexecutiveGroupname()
BEGIN
    SELECT u.ID, CONCAT_WS(' ', u.FirstName, u.LastName) AS Name, u.Email, g.ID AS GroupId, g.GroupName
    FROM Users u
    JOIN UserGroups g ON g.ID = u.GroupId AND g.IsRFP = 1 AND g.IsActive = 1
    WHERE u.IsActive = 1
    ORDER BY g.GroupName, u.FirstName, u.LastName;
END $$

DROP PROCEDURE IF EXISTS GroupNameByUserId $$
CREATE PROCEDURE GroupNameByUserId(IN UserId INT)
BEGIN
    SELECT g.ID, g.GroupName FROM Users u JOIN UserGroups g ON g.ID = u.GroupId WHERE u.ID = UserId;
END $$

-- The roles a user can be given.
DROP PROCEDURE IF EXISTS getUserRoles $$
CREATE PROCEDURE getUserRoles()
BEGIN
    SELECT r.ID, r.RoleName, r.Description FROM Role r WHERE r.IsActive = 1 ORDER BY r.RoleName;
END $$

-- Derived Save of SaveHsUser (TableName HSuser): users of the HealthSight RFP portal.
DROP PROCEDURE IF EXISTS HSuserSave $$
CREATE PROCEDURE HSuserSave(IN ID INT, IN FirstName VARCHAR(100), IN LastName VARCHAR(100), IN Email VARCHAR(200),
    IN Password VARCHAR(200), IN RoleID INT, IN GroupId INT, IN RoleName VARCHAR(100), IN IsActive TINYINT(1),
    IN CreatedBy INT, IN CreatedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO HSuser (FirstName, LastName, Email, Password, RoleID, RoleName, GroupId, IsActive, CreatedBy, CreatedDate)
        VALUES (FirstName, LastName, Email, Password, NULLIF(RoleID, 0), RoleName, NULLIF(GroupId, 0), IFNULL(IsActive, 1),
            IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE HSuser h
        SET h.FirstName = FirstName, h.LastName = LastName, h.Email = Email, h.Password = IFNULL(Password, h.Password),
            h.RoleID = NULLIF(RoleID, 0), h.RoleName = RoleName, h.GroupId = NULLIF(GroupId, 0),
            h.IsActive = IFNULL(IsActive, h.IsActive)
        WHERE h.ID = ID;
    END IF;
    SELECT h.ID, h.FirstName, h.LastName, h.Email, h.Password, IFNULL(h.RoleID, 0) AS RoleID, h.RoleName,
        IFNULL(h.GroupId, 0) AS GroupId, h.IsActive, h.CreatedBy, h.CreatedDate
    FROM HSuser h WHERE h.ID = savedId;
END $$

DELIMITER ;
