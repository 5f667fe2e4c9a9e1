-- Procedures of EmailSenderManager: sender accounts, each row carrying the SMTP settings its mail
-- goes out with. EmailSenderGet serves the derived Get and the look-ups by id, name and address.
DELIMITER $$

DROP PROCEDURE IF EXISTS EmailSenderGet $$
CREATE PROCEDURE EmailSenderGet(IN ID INT, IN SenderName VARCHAR(200), IN SenderEmail VARCHAR(200),
    IN UserName VARCHAR(200), IN IsActive TINYINT(1))
BEGIN
    SELECT s.ID, s.UserName, s.SenderName, s.SenderEmail, s.Password, s.Host, s.Port, s.EnableSSL,
           s.UseDefaultCredentials, s.IsActive, s.CreatedBy, s.CreatedDate, s.ModifiedBy, s.ModifiedDate
    FROM EmailSender s
    WHERE (ID IS NULL OR s.ID = ID) AND (SenderName IS NULL OR s.SenderName = SenderName)
      AND (SenderEmail IS NULL OR s.SenderEmail = SenderEmail) AND (UserName IS NULL OR s.UserName = UserName)
      AND (IsActive IS NULL OR s.IsActive = IsActive)
    ORDER BY s.ID;
END $$

DROP PROCEDURE IF EXISTS EmailSenderSave $$
CREATE PROCEDURE EmailSenderSave(IN ID INT, IN UserName VARCHAR(200), IN SenderName VARCHAR(200),
    IN SenderEmail VARCHAR(200), IN Password VARCHAR(200), IN Host VARCHAR(200), IN Port INT, IN EnableSSL TINYINT(1),
    IN UseDefaultCredentials TINYINT(1), IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME,
    IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO EmailSender (UserName, SenderName, SenderEmail, Password, Host, Port, EnableSSL,
            UseDefaultCredentials, IsActive, CreatedBy, CreatedDate)
        VALUES (UserName, SenderName, SenderEmail, Password, Host, IFNULL(Port, 0), IFNULL(EnableSSL, 0),
            IFNULL(UseDefaultCredentials, 0), IFNULL(IsActive, 1), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE EmailSender s
        SET s.UserName = UserName, s.SenderName = SenderName, s.SenderEmail = SenderEmail, s.Password = Password,
            s.Host = Host, s.Port = IFNULL(Port, 0), s.EnableSSL = IFNULL(EnableSSL, 0),
            s.UseDefaultCredentials = IFNULL(UseDefaultCredentials, 0), s.IsActive = IFNULL(IsActive, s.IsActive),
            s.ModifiedBy = IFNULL(ModifiedBy, 0), s.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE s.ID = ID;
    END IF;
    CALL EmailSenderGet(savedId, NULL, NULL, NULL, NULL);
END $$

-- The name the inherited Save derives before a Get wrapper has set AppendGetSetAfterProcName.
DROP PROCEDURE IF EXISTS SaveEmailSender $$
CREATE PROCEDURE SaveEmailSender(IN ID INT, IN UserName VARCHAR(200), IN SenderName VARCHAR(200),
    IN SenderEmail VARCHAR(200), IN Password VARCHAR(200), IN Host VARCHAR(200), IN Port INT, IN EnableSSL TINYINT(1),
    IN UseDefaultCredentials TINYINT(1), IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME,
    IN ModifiedBy INT, IN ModifiedDate DATETIME)
BEGIN
    CALL EmailSenderSave(ID, UserName, SenderName, SenderEmail, Password, Host, Port, EnableSSL,
        UseDefaultCredentials, IsActive, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate);
END $$

DELIMITER ;
