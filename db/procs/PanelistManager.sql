-- Procedures of PanelistManager: panelist records, login and sessions, activation and quality follow-up,
-- unsubscribe, e-mail/mobile/OTP checks, the dashboard's survey lists, batch and archive jobs.
-- Panelist.StatusId: 1 registered (single opt-in), 2 active (double opt-in done), 3 unsubscribed, 4 inactive.
-- PanelistSurvey.PanelistSurveyStatus (the projects area's SurveyStatus): 1 invited, 2 started, 3 completed,
-- 4 terminated, 5 quota full, 6 quality fail, 7 panel duplicate, 8 validation terminate. Project.StatusID 2: live.
-- The market settings the apps get: the country's ISD code, code and mobile number length, the market's FBLink,
-- the settings TandCLink and PPLink.
DELIMITER $$

-- Derived Get of the Panelist record (PanelistGet, PanelistGetByIdPassword): each non-NULL parameter filters
-- (the password with its case, as at login).
DROP PROCEDURE IF EXISTS PanelistGet $$
CREATE PROCEDURE PanelistGet(IN ID INT, IN Email VARCHAR(200), IN Password VARCHAR(200), IN MobileNo VARCHAR(30),
    IN StatusId INT, IN MarketId INT)
BEGIN
    SELECT p.* FROM Panelist p
    WHERE (ID IS NULL OR p.ID = ID) AND (Email IS NULL OR p.Email = Email)
      AND (Password IS NULL OR BINARY p.Password = BINARY Password) AND (MobileNo IS NULL OR p.MobileNo = MobileNo)
      AND (StatusId IS NULL OR p.StatusId = StatusId) AND (MarketId IS NULL OR p.MarketId = MarketId)
    ORDER BY p.ID;
END $$

-- Derived Save of the Panelist record; its profile answers follow through PanelistProfilingDataSave.
DROP PROCEDURE IF EXISTS PanelistSave $$
CREATE PROCEDURE PanelistSave(IN ID INT, IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME,
    IN ModifiedBy INT, IN ModifiedDate DATETIME, IN ErrorMessage TEXT, IN ReasonForUnsubscription TEXT)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF IFNULL(ID, 0) = 0 THEN
        INSERT INTO Panelist (IsActive, ReasonForUnsubscription, DateOfJoining, CreatedBy, CreatedDate)
        VALUES (IFNULL(IsActive, 1), ReasonForUnsubscription, NOW(), IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE Panelist p
        SET p.IsActive = IFNULL(IsActive, p.IsActive),
            p.ReasonForUnsubscription = IFNULL(ReasonForUnsubscription, p.ReasonForUnsubscription),
            p.ModifiedBy = IFNULL(ModifiedBy, 0), p.ModifiedDate = IFNULL(ModifiedDate, NOW())
        WHERE p.ID = ID;
    END IF;
    SELECT p.* FROM Panelist p WHERE p.ID = savedId;
END $$

-- Checks a login and records its session. E-mail and password (compared with its case), or a social id (Twitter, Facebook or another
-- plug-in); a social id not yet known is linked to the panelist of the given e-mail. On success pPanelistId is
-- set and pError is NULL; otherwise pError holds the message for the member.
DROP PROCEDURE IF EXISTS PanelistLoginCheck $$
CREATE PROCEDURE PanelistLoginCheck(IN pEmail VARCHAR(200), IN pPassword VARCHAR(200), IN pSessionId VARCHAR(200),
    IN pDeviceId VARCHAR(200), IN pIP VARCHAR(200), IN pTwitterId VARCHAR(100), IN pFacebookId VARCHAR(100),
    IN pSocialUserId VARCHAR(200), IN pSocialPlugInId VARCHAR(50), IN pAppDeviceTypeID VARCHAR(20), IN pAppDeviceID VARCHAR(500),
    OUT pPanelistId INT, OUT pError VARCHAR(500))
BEGIN
    DECLARE vStatus INT;
    DECLARE vActive TINYINT(1);
    DECLARE vPassword VARCHAR(200);
    SET pPanelistId = NULL, pError = NULL;
    IF IFNULL(pTwitterId, '') <> '' OR IFNULL(pFacebookId, '') <> '' OR IFNULL(pSocialUserId, '') <> '' THEN
        SELECT p.ID INTO pPanelistId FROM Panelist p
        WHERE (IFNULL(pTwitterId, '') <> '' AND p.TwitterId = pTwitterId)
           OR (IFNULL(pFacebookId, '') <> '' AND p.FacebookId = pFacebookId)
           OR (IFNULL(pSocialUserId, '') <> '' AND p.SocialPlugInUserID = pSocialUserId
               AND IFNULL(p.SocialPlugInId, '') = IFNULL(pSocialPlugInId, ''))
        ORDER BY p.ID DESC LIMIT 1;
        IF pPanelistId IS NULL AND IFNULL(pEmail, '') <> '' THEN
            SELECT p.ID INTO pPanelistId FROM Panelist p WHERE p.Email = pEmail ORDER BY p.ID DESC LIMIT 1;
            IF pPanelistId IS NOT NULL THEN
                UPDATE Panelist p
                SET p.TwitterId = IF(IFNULL(pTwitterId, '') <> '', pTwitterId, p.TwitterId),
                    p.FacebookId = IF(IFNULL(pFacebookId, '') <> '', pFacebookId, p.FacebookId),
                    p.SocialPlugInUserID = IF(IFNULL(pSocialUserId, '') <> '', pSocialUserId, p.SocialPlugInUserID),
                    p.SocialPlugInId = IF(IFNULL(pSocialUserId, '') <> '', pSocialPlugInId, p.SocialPlugInId)
                WHERE p.ID = pPanelistId;
            END IF;
        END IF;
        IF pPanelistId IS NULL THEN
            SET pError = 'No account is linked to this social login. Please register first.';
        END IF;
    ELSE
        SELECT p.ID, p.Password INTO pPanelistId, vPassword FROM Panelist p
        WHERE p.Email = pEmail ORDER BY p.ID DESC LIMIT 1;
        IF pPanelistId IS NULL OR pPassword IS NULL OR vPassword IS NULL OR BINARY vPassword <> BINARY pPassword THEN
            SET pPanelistId = NULL, pError = 'Invalid email address or password.';
        END IF;
    END IF;
    IF pPanelistId IS NOT NULL THEN
        SELECT p.StatusId, p.IsActive INTO vStatus, vActive FROM Panelist p WHERE p.ID = pPanelistId;
        IF vStatus = 3 THEN
            SET pError = 'Your account has been unsubscribed.';
        ELSEIF vStatus = 4 OR vActive = 0 THEN
            SET pError = 'Your account is inactive.';
        ELSEIF vStatus = 1 THEN
            SET pError = 'Your account is not activated yet. Please activate it from the link in your registration e-mail.';
        END IF;
        IF pError IS NOT NULL THEN
            SET pPanelistId = NULL;
        END IF;
    END IF;
    IF pPanelistId IS NOT NULL THEN
        INSERT INTO PanelistSession (PanelistId, PSessionId, SessionStart, IP, DeviceId, IsActive, CreatedDate)
        VALUES (pPanelistId, pSessionId, NOW(), pIP, pDeviceId, 1, NOW());
        IF IFNULL(pDeviceId, '') <> '' THEN
            UPDATE Panelist p SET p.DeviceId = pDeviceId WHERE p.ID = pPanelistId;
        END IF;
        IF IFNULL(pAppDeviceID, '') <> '' THEN
            CALL PanelistAppDeviceSave(pPanelistId, pAppDeviceTypeID, pAppDeviceID, NULL);
        END IF;
    END IF;
END $$

-- Keeps one app-device row per panelist and device type: its device id and push notification id.
DROP PROCEDURE IF EXISTS PanelistAppDeviceSave $$
CREATE PROCEDURE PanelistAppDeviceSave(IN pPanelistId INT, IN pAppDeviceTypeID VARCHAR(20), IN pAppDeviceID VARCHAR(500),
    IN pNotificationID VARCHAR(500))
BEGIN
    DECLARE vId INT;
    DECLARE vType INT DEFAULT IFNULL(CAST(NULLIF(TRIM(pAppDeviceTypeID), '') AS SIGNED), 0);
    SELECT MAX(d.ID) INTO vId FROM PanelistTPSAppDeviceIds d WHERE d.PanelistId = pPanelistId AND d.AppDeviceTypeID = vType;
    IF vId IS NULL THEN
        INSERT INTO PanelistTPSAppDeviceIds (PanelistId, AppDeviceTypeID, AppDeviceID, NotificationID, CreatedDate)
        VALUES (pPanelistId, vType, pAppDeviceID, pNotificationID, NOW());
    ELSE
        UPDATE PanelistTPSAppDeviceIds d
        SET d.AppDeviceID = IFNULL(NULLIF(pAppDeviceID, ''), d.AppDeviceID),
            d.NotificationID = IFNULL(NULLIF(pNotificationID, ''), d.NotificationID), d.ModifiedDate = NOW()
        WHERE d.ID = vId;
    END IF;
END $$

-- The market settings the apps show: ISD and country code, links and the length of a mobile number.
DROP PROCEDURE IF EXISTS PanelistMarketSettingsGet $$
CREATE PROCEDURE PanelistMarketSettingsGet(IN pPanelistId INT)
BEGIN
    SELECT co.ISDCode, co.CountryCode, (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'TandCLink') AS TandCLink,
        (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'PPLink') AS PPLink, m.FBLink,
        IFNULL(co.MobileNumberMaxLength, 0) AS MobileNumberMaxLength
    FROM Panelist p JOIN Market m ON m.ID = p.MarketId LEFT JOIN Country co ON co.ID = m.CountryID
    WHERE p.ID = pPanelistId;
END $$

-- The answer of a login: one row with ErrorMessage when PanelistLoginCheck refused it, else the panelist row.
DROP PROCEDURE IF EXISTS PanelistLoginResult $$
CREATE PROCEDURE PanelistLoginResult(IN pPanelistId INT, IN pError VARCHAR(500))
BEGIN
    IF pError IS NOT NULL THEN
        SELECT pError AS ErrorMessage;
    ELSE
        SELECT p.* FROM Panelist p WHERE p.ID = pPanelistId;
    END IF;
END $$

-- Login of the web site, the Russian site, the XML service and the apps: the panelist row, or one row with
-- ErrorMessage.
DROP PROCEDURE IF EXISTS PANELISTVERIFY $$
CREATE PROCEDURE PANELISTVERIFY(IN EMAIL VARCHAR(200), IN PASSWORD VARCHAR(200), IN SESSIONID VARCHAR(200),
    IN DeviceId VARCHAR(200), IN IP VARCHAR(200), IN TwitterId VARCHAR(100), IN FacebookId VARCHAR(100),
    IN AppDeviceTypeID VARCHAR(20), IN AppDeviceID VARCHAR(500))
BEGIN
    DECLARE vId INT;
    DECLARE vError VARCHAR(500);
    CALL PanelistLoginCheck(EMAIL, PASSWORD, SESSIONID, DeviceId, IP, TwitterId, FacebookId, NULL, NULL,
        AppDeviceTypeID, AppDeviceID, vId, vError);
    CALL PanelistLoginResult(vId, vError);
END $$

-- Web API login: the market settings first, then the panelist row or ErrorMessage.
DROP PROCEDURE IF EXISTS PanelistValidateforMobileandDeskTopAPP $$
CREATE PROCEDURE PanelistValidateforMobileandDeskTopAPP(IN EMAIL VARCHAR(200), IN PASSWORD VARCHAR(200),
    IN SESSIONID VARCHAR(200), IN DeviceId VARCHAR(200), IN AppDeviceTypeID VARCHAR(20), IN AppDeviceID VARCHAR(500))
BEGIN
    DECLARE vId INT;
    DECLARE vError VARCHAR(500);
    CALL PanelistLoginCheck(EMAIL, PASSWORD, SESSIONID, DeviceId, NULL, NULL, NULL, NULL, NULL,
        AppDeviceTypeID, AppDeviceID, vId, vError);
    CALL PanelistMarketSettingsGet(IFNULL(vId, 0));
    CALL PanelistLoginResult(vId, vError);
END $$

-- Social login of the apps: the panelist row or ErrorMessage first, then the market settings.
DROP PROCEDURE IF EXISTS PanelistSocialLoginVerify $$
CREATE PROCEDURE PanelistSocialLoginVerify(IN EMAIL VARCHAR(200), IN PASSWORD VARCHAR(200), IN SESSIONID VARCHAR(200),
    IN SocialPlugInUserID VARCHAR(200), IN SocialPlugInId VARCHAR(50), IN DeviceId VARCHAR(200),
    IN AppDeviceTypeID VARCHAR(20), IN AppDeviceID VARCHAR(500))
BEGIN
    DECLARE vId INT;
    DECLARE vError VARCHAR(500);
    CALL PanelistLoginCheck(EMAIL, PASSWORD, SESSIONID, DeviceId, NULL, NULL, NULL, SocialPlugInUserID, SocialPlugInId,
        AppDeviceTypeID, AppDeviceID, vId, vError);
    CALL PanelistLoginResult(vId, vError);
    CALL PanelistMarketSettingsGet(IFNULL(vId, 0));
END $$

-- Whether the session is the panelist's latest one and has not ended.
DROP FUNCTION IF EXISTS PanelistSessionValid $$
CREATE FUNCTION PanelistSessionValid(pPanelistId INT, pSessionId VARCHAR(200)) RETURNS TINYINT(1) READS SQL DATA
BEGIN
    RETURN EXISTS(SELECT 1 FROM PanelistSession s
                  WHERE s.ID = (SELECT MAX(l.ID) FROM PanelistSession l WHERE l.PanelistId = pPanelistId)
                    AND s.PSessionId = pSessionId AND s.SessionEnd IS NULL);
END $$

-- 1 when the session is valid (PanelistSessionValid), else 0.
DROP PROCEDURE IF EXISTS PanelistSessionCheck $$
CREATE PROCEDURE PanelistSessionCheck(IN PanelistID INT, IN SessionID VARCHAR(200))
BEGIN
    SELECT IF(PanelistSessionValid(PanelistID, SessionID), 1, 0) AS IsValid;
END $$

DROP PROCEDURE IF EXISTS PanelisChangePassword $$
CREATE PROCEDURE PanelisChangePassword(IN Password VARCHAR(200), IN Id INT)
BEGIN
    UPDATE Panelist p SET p.Password = Password, p.ModifiedDate = NOW() WHERE p.ID = Id;
    SELECT p.ID, p.Email, p.FirstName, p.LastName FROM Panelist p WHERE p.ID = Id;
END $$

-- Activation from the link of the registration mail. IsDOI (default true) confirms the double opt-in of the
-- panelist campaign; false activates a single opt-in registration. The first activation makes the panelist
-- active and awards the campaign's points, plus the market's joining points on the panelist's first
-- activation. Result sets: the panelist row, then the incentive row awarded now (none when nothing was).
DROP PROCEDURE IF EXISTS PANELISTACTIVATION $$
CREATE PROCEDURE PANELISTACTIVATION(IN PanelistCampaignID INT, IN Mode VARCHAR(20), IN IsDOI VARCHAR(10))
BEGIN
    DECLARE vPanelistId INT;
    DECLARE vCampaignId INT;
    DECLARE vCampaignDOI TINYINT(1);
    DECLARE vStatus INT;
    DECLARE vDoDOI TINYINT(1) DEFAULT IFNULL(IsDOI, '1') NOT IN ('0', 'false', 'False', 'FALSE');
    DECLARE vFresh TINYINT(1) DEFAULT 0;
    DECLARE vPoints INT DEFAULT 0;
    DECLARE vIncentiveId INT DEFAULT 0;
    SELECT pc.PanelistId, pc.CampaignId, pc.IsDOI, p.StatusId INTO vPanelistId, vCampaignId, vCampaignDOI, vStatus
    FROM PanelistCampaign pc JOIN Panelist p ON p.ID = pc.PanelistId WHERE pc.ID = PanelistCampaignID;
    IF vPanelistId IS NOT NULL AND vStatus IN (1, 2) THEN
        IF vDoDOI = 1 AND vCampaignDOI = 0 THEN
            UPDATE PanelistCampaign pc SET pc.IsDOI = 1, pc.DOIDate = NOW(), pc.ActivationMode = Mode, pc.ModifiedDate = NOW()
            WHERE pc.ID = PanelistCampaignID;
            SET vFresh = 1;
        ELSEIF vDoDOI = 0 AND vStatus = 1 THEN
            UPDATE PanelistCampaign pc SET pc.ActivationMode = Mode, pc.ModifiedDate = NOW() WHERE pc.ID = PanelistCampaignID;
            SET vFresh = 1;
        END IF;
        IF vFresh = 1 THEN
            SELECT IFNULL((SELECT c.Points FROM Campaign c WHERE c.ID = vCampaignId), 0)
                 + IF(vStatus = 1, IFNULL((SELECT m.JoiningPoints FROM Panelist p JOIN Market m ON m.ID = p.MarketId
                                           WHERE p.ID = vPanelistId), 0), 0)
            INTO vPoints;
            UPDATE Panelist p SET p.StatusId = 2, p.ActivationDate = IFNULL(p.ActivationDate, NOW()), p.ModifiedDate = NOW()
            WHERE p.ID = vPanelistId;
            IF vPoints > 0 THEN
                INSERT INTO PanelistIncentive (PanelistId, Points, TransactionDate, IsRedemption, Source, CampaignID, CreatedDate)
                VALUES (vPanelistId, vPoints, NOW(), 0, 'Activation', vCampaignId, NOW());
                SET vIncentiveId = LAST_INSERT_ID();
                UPDATE PanelistCampaign pc SET pc.PointsAwarded = pc.PointsAwarded + vPoints WHERE pc.ID = PanelistCampaignID;
            END IF;
        END IF;
    END IF;
    SELECT p.* FROM Panelist p WHERE p.ID = vPanelistId;
    SELECT i.* FROM PanelistIncentive i WHERE i.ID = vIncentiveId;
END $$

-- The thank-you page of a registration: the panelist, then the campaign's points, quality follow-up flag,
-- pixel, budget use (double opt-ins in percent of the leads required, whose cost is Cpa each) and whether the
-- welcome mail was already sent (it counts as sent from this call on).
DROP PROCEDURE IF EXISTS CheckQualityFollowup $$
CREATE PROCEDURE CheckQualityFollowup(IN PanelistCampaignID INT)
BEGIN
    SELECT p.* FROM Panelist p JOIN PanelistCampaign pc ON pc.PanelistId = p.ID WHERE pc.ID = PanelistCampaignID;
    SELECT IFNULL(c.Points, 0) AS Points, IFNULL(c.QualityFollowUp, 0) AS QualityFollowup, pc.IsDOI AS IsVerified,
        c.PixelCode AS pixelCode, CAST(pc.PanelistId AS CHAR) AS PanelistID,
        CASE WHEN IFNULL(c.LeadsRequired, 0) > 0
             THEN ROUND((SELECT COUNT(*) FROM PanelistCampaign x WHERE x.CampaignId = c.ID AND x.IsDOI = 1) * 100
                        / c.LeadsRequired, 4)
             ELSE 0 END AS BudgetUtilization,
        pc.CampaignId AS CampaignID, c.CampaignName, p.LanguageId AS PanelistLanguage, l.LanguageCulture,
        c.StatusId AS CampaignStatus, pc.IsMailSent AS AlreadySentMail
    FROM PanelistCampaign pc JOIN Panelist p ON p.ID = pc.PanelistId
    LEFT JOIN Campaign c ON c.ID = pc.CampaignId LEFT JOIN Language l ON l.ID = p.LanguageId
    WHERE pc.ID = PanelistCampaignID;
    UPDATE PanelistCampaign pc SET pc.IsMailSent = 1 WHERE pc.ID = PanelistCampaignID;
END $$

DROP PROCEDURE IF EXISTS PanelistUnsubscribeMark $$
CREATE PROCEDURE PanelistUnsubscribeMark(IN pPanelistId INT, IN pReason TEXT)
BEGIN
    UPDATE Panelist p
    SET p.StatusId = 3, p.ReasonForUnsubscription = pReason, p.UnsubscribeDate = NOW(), p.ModifiedDate = NOW()
    WHERE p.ID = pPanelistId;
END $$

-- Unsubscribe from the member area; the scalar is the panelist's id (0 when there is none).
DROP PROCEDURE IF EXISTS PanelistUnsubscribeSave $$
CREATE PROCEDURE PanelistUnsubscribeSave(IN ID INT, IN ReasonForUnsubscription TEXT)
BEGIN
    CALL PanelistUnsubscribeMark(ID, ReasonForUnsubscription);
    SELECT IFNULL((SELECT p.ID FROM Panelist p WHERE p.ID = ID), 0) AS ID;
END $$

-- Unsubscribe from the link of a survey invitation: the panelist is found by ID or by the invitation's UniqueID.
DROP PROCEDURE IF EXISTS PanelistUnsubscribe $$
CREATE PROCEDURE PanelistUnsubscribe(IN ID INT, IN ReasonForUnsubscription TEXT, IN UniqueID VARCHAR(100))
BEGIN
    DECLARE vId INT DEFAULT NULLIF(ID, 0);
    IF vId IS NULL AND IFNULL(UniqueID, '') <> '' THEN
        SELECT ps.PanelistId INTO vId FROM PanelistSurvey ps WHERE ps.UniqueId = UniqueID LIMIT 1;
    END IF;
    CALL PanelistUnsubscribeMark(vId, ReasonForUnsubscription);
END $$

DROP PROCEDURE IF EXISTS PanelistUnsubscribenew $$
CREATE PROCEDURE PanelistUnsubscribenew(IN ID INT, IN Reason TEXT)
BEGIN
    CALL PanelistUnsubscribeMark(ID, Reason);
END $$

DROP PROCEDURE IF EXISTS PanelistunsubscribeReasonssave $$
CREATE PROCEDURE PanelistunsubscribeReasonssave(IN PanelistID INT, IN ReasonID INT, IN Reason TEXT)
BEGIN
    INSERT INTO PanelistUnsubscribeReasons (PanelistId, ReasonId, Reason, CreatedDate)
    VALUES (PanelistID, ReasonID, Reason, NOW());
END $$

-- EmailStatus: the StatusId of the panelist registered with the e-mail, 0 when none is.
DROP PROCEDURE IF EXISTS PanelistEmailVerify $$
CREATE PROCEDURE PanelistEmailVerify(IN PanelistEmail VARCHAR(200), OUT EmailStatus INT)
BEGIN
    SET EmailStatus = IFNULL((SELECT p.StatusId FROM Panelist p WHERE p.Email = PanelistEmail ORDER BY p.ID DESC LIMIT 1), 0);
END $$

-- MobileStatus: 1 when a panelist already has the mobile number, else 0.
DROP PROCEDURE IF EXISTS PanelistMobileVerify $$
CREATE PROCEDURE PanelistMobileVerify(IN PanelistMobile VARCHAR(30), OUT MobileStatus INT)
BEGIN
    SET MobileStatus = IF(EXISTS(SELECT 1 FROM Panelist p WHERE p.MobileNo = PanelistMobile), 1, 0);
END $$

-- The panelist of an e-mail, with a new one-time password for the caller to send (valid for the minutes of
-- setting OTPValidityMinutes, 15 by default). No row when the e-mail is not registered.
DROP PROCEDURE IF EXISTS spgetPanelistbyemail $$
CREATE PROCEDURE spgetPanelistbyemail(IN Email VARCHAR(200))
BEGIN
    DECLARE vId INT;
    DECLARE vOtp VARCHAR(10);
    SELECT p.ID INTO vId FROM Panelist p WHERE p.Email = Email ORDER BY p.ID DESC LIMIT 1;
    IF vId IS NOT NULL THEN
        SET vOtp = LPAD(FLOOR(RAND() * 1000000), 6, '0');
        INSERT INTO OTP (Email, PanelistId, OTP, CreatedDate, ExpiryDate)
        VALUES (Email, vId, vOtp, NOW(), NOW() + INTERVAL IFNULL((SELECT CAST(s.`Value` AS UNSIGNED) FROM Settings s
                                                                 WHERE s.`Key` = 'OTPValidityMinutes'), 15) MINUTE);
    END IF;
    SELECT p.ID, p.Email, p.FirstName, p.LastName, p.MobileNo, p.StatusId, vOtp AS OTP FROM Panelist p WHERE p.ID = vId;
END $$

-- Status 1 when the OTP is the e-mail's latest one and still valid (it is then used up), else 0.
DROP PROCEDURE IF EXISTS sp_VerifyOtp $$
CREATE PROCEDURE sp_VerifyOtp(IN Email VARCHAR(200), IN OTP VARCHAR(10))
BEGIN
    DECLARE vId INT;
    DECLARE vOtp VARCHAR(10);
    DECLARE vExpiry DATETIME;
    DECLARE vPanelistId INT;
    SELECT o.ID, o.OTP, o.ExpiryDate, o.PanelistId INTO vId, vOtp, vExpiry, vPanelistId
    FROM OTP o WHERE o.Email = Email AND o.IsVerified = 0 ORDER BY o.ID DESC LIMIT 1;
    IF vId IS NULL OR vOtp <> OTP THEN
        SELECT 0 AS Status, 'Invalid OTP.' AS Message, 0 AS PanelistId;
    ELSEIF vExpiry < NOW() THEN
        SELECT 0 AS Status, 'The OTP has expired.' AS Message, 0 AS PanelistId;
    ELSE
        UPDATE OTP o SET o.IsVerified = 1, o.VerifiedDate = NOW() WHERE o.ID = vId;
        SELECT 1 AS Status, 'OTP verified.' AS Message, IFNULL(vPanelistId, 0) AS PanelistId;
    END IF;
END $$

-- The id of the panelist's mobile record (scalar, none when there is none) and whether it is verified.
DROP PROCEDURE IF EXISTS GetIDForMobile $$
CREATE PROCEDURE GetIDForMobile(IN PanelistID INT, OUT IsVerified TINYINT(1))
BEGIN
    DECLARE vId INT;
    SELECT m.ID, m.IsVerified INTO vId, IsVerified FROM PanelistMobile m
    WHERE m.PanelistId = PanelistID ORDER BY m.ID DESC LIMIT 1;
    SET IsVerified = IFNULL(IsVerified, 0);
    SELECT m.ID FROM PanelistMobile m WHERE m.ID = vId;
END $$

-- Keeps the panelist's mobile record and the number on the panelist.
DROP PROCEDURE IF EXISTS MobileSave $$
CREATE PROCEDURE MobileSave(IN PanelistID INT, IN IsVerified TINYINT(1), IN MobileNo VARCHAR(30))
BEGIN
    DECLARE vId INT;
    SELECT m.ID INTO vId FROM PanelistMobile m WHERE m.PanelistId = PanelistID ORDER BY m.ID DESC LIMIT 1;
    IF vId IS NULL THEN
        INSERT INTO PanelistMobile (PanelistId, MobileNo, IsVerified, CreatedDate)
        VALUES (PanelistID, MobileNo, IFNULL(IsVerified, 0), NOW());
    ELSE
        UPDATE PanelistMobile m SET m.MobileNo = MobileNo, m.IsVerified = IFNULL(IsVerified, 0), m.ModifiedDate = NOW()
        WHERE m.ID = vId;
    END IF;
    UPDATE Panelist p SET p.MobileNo = MobileNo, p.IsMobileNumberVerified = IFNULL(IsVerified, 0), p.ModifiedDate = NOW()
    WHERE p.ID = PanelistID;
END $$

DROP PROCEDURE IF EXISTS uspsavemoverificationtracking $$
CREATE PROCEDURE uspsavemoverificationtracking(IN panelistid INT, IN codegenrated INT, IN veryfied INT)
BEGIN
    INSERT INTO PanelistMobileVerificationTracking (PanelistId, CodeGenerated, Verified, CreatedDate)
    VALUES (panelistid, IFNULL(codegenrated, 0), IFNULL(veryfied, 0), NOW());
END $$

-- How many other panelists have the mobile number.
DROP PROCEDURE IF EXISTS VerifyMobile $$
CREATE PROCEDURE VerifyMobile(IN PanelistID INT, IN MobileNo VARCHAR(30))
BEGIN
    SELECT COUNT(*) AS DuplicateCount FROM Panelist p WHERE p.MobileNo = MobileNo AND p.ID <> IFNULL(PanelistID, 0);
END $$

-- The app's mobile number step: scalar 1 when the (unverified) number is kept, 0 with ErrorMessage when another
-- panelist has it.
DROP PROCEDURE IF EXISTS MobileVerification $$
CREATE PROCEDURE MobileVerification(IN PanelistId INT, IN MobileNumber VARCHAR(30), OUT ErrorMessage VARCHAR(250))
BEGIN
    SET ErrorMessage = '';
    IF EXISTS(SELECT 1 FROM Panelist p WHERE p.MobileNo = MobileNumber AND p.ID <> PanelistId) THEN
        SET ErrorMessage = 'This mobile number is already registered with another account.';
        SELECT 0 AS Result;
    ELSE
        CALL MobileSave(PanelistId, 0, MobileNumber);
        SELECT 1 AS Result;
    END IF;
END $$

DROP PROCEDURE IF EXISTS MobileSaveforMobileApp $$
CREATE PROCEDURE MobileSaveforMobileApp(IN PanelistID INT, IN IsVerified TINYINT(1), IN MobileNo VARCHAR(30),
    OUT ErrorMessage VARCHAR(50))
BEGIN
    SET ErrorMessage = '';
    IF EXISTS(SELECT 1 FROM Panelist p WHERE p.MobileNo = MobileNo AND p.ID <> PanelistID) THEN
        SET ErrorMessage = 'Mobile number already registered.';
    ELSE
        CALL MobileSave(PanelistID, IsVerified, MobileNo);
    END IF;
END $$

-- The contact details of the panelist and the help desk address of their market.
DROP PROCEDURE IF EXISTS GetHelpdeskMailForContactUs $$
CREATE PROCEDURE GetHelpdeskMailForContactUs(IN PanelistId INT, OUT HelpDeskEmailId VARCHAR(4000),
    OUT ErrorMessage VARCHAR(4000))
BEGIN
    SET HelpDeskEmailId = NULL, ErrorMessage = '';
    IF NOT EXISTS(SELECT 1 FROM Panelist p WHERE p.ID = PanelistId) THEN
        SET ErrorMessage = 'Panelist not found.';
    ELSE
        SELECT m.HelpDeskEmailId INTO HelpDeskEmailId FROM Panelist p JOIN Market m ON m.ID = p.MarketId WHERE p.ID = PanelistId;
        IF IFNULL(HelpDeskEmailId, '') = '' THEN
            SET ErrorMessage = 'No help desk e-mail is set for your market.';
        END IF;
    END IF;
    SELECT p.ID, p.Email, p.FirstName, p.LastName, p.MobileNo, m.MarketName
    FROM Panelist p LEFT JOIN Market m ON m.ID = p.MarketId WHERE p.ID = PanelistId;
END $$

-- The surveys a panelist is invited to and has not entered yet, of live projects (points: the sample's points
-- for a complete), as tmpAvailableSurvey.
DROP PROCEDURE IF EXISTS PanelistAvailableSurveys $$
CREATE PROCEDURE PanelistAvailableSurveys(IN PanelistID INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpAvailableSurvey;
    CREATE TEMPORARY TABLE tmpAvailableSurvey AS
    SELECT ps.ID, ps.ProjectId, pr.ProjectName AS SurveyTitle, IFNULL(s.CompletesPointsSample, 0) AS Points,
        COALESCE(ps.PanelStationUrl, ps.SurveyUrl) AS SurveyLink, ps.StartDate, ps.EndDate, ps.CreatedDate
    FROM PanelistSurvey ps JOIN Project pr ON pr.ID = ps.ProjectId LEFT JOIN ProjectSample s ON s.ID = ps.SampleId
    WHERE ps.PanelistId = PanelistID AND ps.PanelistSurveyStatus = 1 AND ps.IsActive = 1 AND ps.IsTest = 0
      AND pr.IsActive = 1 AND pr.StatusID = 2;
END $$

-- Those surveys.
DROP PROCEDURE IF EXISTS PanelistAvailableSurveyGet $$
CREATE PROCEDURE PanelistAvailableSurveyGet(IN PanelistID INT)
BEGIN
    CALL PanelistAvailableSurveys(PanelistID);
    SELECT a.ID, a.ProjectId, a.SurveyTitle, a.Points, a.SurveyLink, a.CreatedDate FROM tmpAvailableSurvey a ORDER BY a.ID DESC;
END $$

-- Every survey invitation of the panelist with its status.
DROP PROCEDURE IF EXISTS InvitePanelistForSurveyGet $$
CREATE PROCEDURE InvitePanelistForSurveyGet(IN PanelistID INT)
BEGIN
    SELECT ps.ID, ps.ProjectId, pr.ProjectName AS SurveyTitle, IFNULL(s.CompletesPointsSample, 0) AS Points,
        COALESCE(ps.PanelStationUrl, ps.SurveyUrl) AS SurveyLink, ps.PanelistSurveyStatus,
        ELT(ps.PanelistSurveyStatus, 'Invited', 'Started', 'Completed', 'Terminated', 'Quota Full', 'Quality Fail',
            'Panel Duplicate', 'Validation Terminate') AS SurveyStatus,
        ps.StartDate, ps.EndDate, ps.CreatedDate
    FROM PanelistSurvey ps JOIN Project pr ON pr.ID = ps.ProjectId LEFT JOIN ProjectSample s ON s.ID = ps.SampleId
    WHERE ps.PanelistId = PanelistID AND ps.IsActive = 1 AND ps.IsTest = 0
    ORDER BY ps.ID DESC;
END $$

-- The profile campaigns of a panelist: the questions of each campaign's questionnaire and how many of them
-- the panelist has answered.
DROP PROCEDURE IF EXISTS PanelistCampaignFeatures $$
CREATE PROCEDURE PanelistCampaignFeatures(IN pPanelistId INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpPanelistCampaignFeatures;
    CREATE TEMPORARY TABLE tmpPanelistCampaignFeatures AS
    SELECT pc.ID AS PanelistCampaignId, c.ID AS CampaignId, c.CampaignName, c.CampaignURL, c.Points,
        (SELECT COUNT(*) FROM CampaignQuestionnaire cq WHERE cq.CampaignId = c.ID AND cq.IsActive = 1) AS TotalFeatures,
        (SELECT COUNT(DISTINCT cq.QuestionId) FROM CampaignQuestionnaire cq
         JOIN PanelistProfilingData d ON d.QuestionId = cq.QuestionId AND d.PanelistId = pc.PanelistId AND d.IsActive = 1
         WHERE cq.CampaignId = c.ID AND cq.IsActive = 1) AS FeaturesFilled,
        pc.CreatedDate
    FROM PanelistCampaign pc JOIN Campaign c ON c.ID = pc.CampaignId
    WHERE pc.PanelistId = pPanelistId AND pc.IsActive = 1 AND c.IsActive = 1;
END $$

-- The dashboard: surveys to take, then profile campaigns not yet finished, both in the same columns (the code
-- builds each campaign's link from ID and SurveyLink).
DROP PROCEDURE IF EXISTS PanelistAvailableSurveyandProfilerGet $$
CREATE PROCEDURE PanelistAvailableSurveyandProfilerGet(IN PanelistID INT)
BEGIN
    CALL PanelistAvailableSurveys(PanelistID);
    SELECT a.ID, a.ProjectId, a.SurveyTitle, a.Points, a.SurveyLink, 0 AS IsProfiler FROM tmpAvailableSurvey a ORDER BY a.ID DESC;
    CALL PanelistCampaignFeatures(PanelistID);
    SELECT f.PanelistCampaignId AS ID, f.CampaignId AS ProjectId, f.CampaignName AS SurveyTitle, f.Points,
        f.CampaignURL AS SurveyLink, 1 AS IsProfiler
    FROM tmpPanelistCampaignFeatures f WHERE f.FeaturesFilled < f.TotalFeatures
    ORDER BY f.PanelistCampaignId;
END $$

-- Each profile campaign of the panelist with its questions and answers counted (the code fills
-- PercentageOfComplete).
DROP PROCEDURE IF EXISTS GetCampaignInfoBypanelist $$
CREATE PROCEDURE GetCampaignInfoBypanelist(IN PanelistID INT)
BEGIN
    CALL PanelistCampaignFeatures(PanelistID);
    SELECT f.PanelistCampaignId, f.CampaignName, f.CampaignURL, f.TotalFeatures, f.FeaturesFilled,
        '0' AS PercentageOfComplete
    FROM tmpPanelistCampaignFeatures f ORDER BY f.PanelistCampaignId;
END $$

-- The app's survey list; a notification id sent along is kept for the panelist's device type.
DROP PROCEDURE IF EXISTS spWebAPIGetPanelistSurvey $$
CREATE PROCEDURE spWebAPIGetPanelistSurvey(IN PanelistID INT, IN AppDeviceTypeID VARCHAR(20), IN NotificationID VARCHAR(500))
BEGIN
    IF IFNULL(NotificationID, '') <> '' THEN
        CALL PanelistAppDeviceSave(PanelistID, AppDeviceTypeID, NULL, NotificationID);
    END IF;
    CALL PanelistAvailableSurveys(PanelistID);
    SELECT a.ID AS Id, a.ProjectId, a.SurveyTitle, a.Points, a.SurveyLink, a.StartDate AS StartTime, a.EndDate, a.CreatedDate
    FROM tmpAvailableSurvey a ORDER BY a.ID DESC;
END $$

-- The rewards catalogue of the panelist's market (items without a market count for every market).
DROP PROCEDURE IF EXISTS GetRewardPartnersforMobileApp $$
CREATE PROCEDURE GetRewardPartnersforMobileApp(IN PanelistId INT)
BEGIN
    SELECT c.ID AS Id, c.ItemName AS PartnerName, c.Description, c.ImageURL, c.Points
    FROM PSCatalog c JOIN Panelist p ON p.ID = PanelistId
    WHERE c.IsActive = 1 AND (c.MarketId IS NULL OR c.MarketId = p.MarketId)
    ORDER BY c.ItemName;
END $$

-- A campaign's XML: the one stored with the campaign, else the campaign and its questionnaire built as XML.
DROP PROCEDURE IF EXISTS getCampaignXml $$
CREATE PROCEDURE getCampaignXml(IN ID INT)
BEGIN
    SELECT COALESCE(NULLIF(c.CampaignXML, ''), CONCAT('<Campaign ID="', c.ID, '" Name="',
        REPLACE(REPLACE(REPLACE(REPLACE(IFNULL(c.CampaignName, ''), '&', '&amp;'), '<', '&lt;'), '>', '&gt;'), '"', '&quot;'),
        '" MarketId="', IFNULL(c.MarketId, ''), '">',
        IFNULL((SELECT GROUP_CONCAT(CONCAT('<Question ID="', cq.QuestionId, '" />') ORDER BY cq.DisplayOrder, cq.ID SEPARATOR '')
                FROM CampaignQuestionnaire cq WHERE cq.CampaignId = c.ID AND cq.IsActive = 1), ''),
        '</Campaign>')) AS CampaignXml
    FROM Campaign c WHERE c.ID = ID;
END $$

-- Batch: each panelist's response rate, the share in percent of survey invitations they entered.
DROP PROCEDURE IF EXISTS SP_UPDATEPANELISTDATA $$
CREATE PROCEDURE SP_UPDATEPANELISTDATA()
BEGIN
    UPDATE Panelist p
    JOIN (SELECT ps.PanelistId, COUNT(*) AS Invites, SUM(ps.PanelistSurveyStatus <> 1) AS Responses
          FROM PanelistSurvey ps WHERE ps.IsTest = 0 GROUP BY ps.PanelistId) r ON r.PanelistId = p.ID
    SET p.ResponseRate = ROUND(r.Responses * 100 / r.Invites, 4);
END $$

-- Batch: each panelist's latest survey participation.
DROP PROCEDURE IF EXISTS Dateoflastparticipationupdate $$
CREATE PROCEDURE Dateoflastparticipationupdate()
BEGIN
    UPDATE Panelist p
    JOIN (SELECT ps.PanelistId, MAX(COALESCE(ps.EndDate, ps.StartDate)) AS LastDate
          FROM PanelistSurvey ps WHERE ps.StartDate IS NOT NULL AND ps.IsTest = 0 GROUP BY ps.PanelistId) l ON l.PanelistId = p.ID
    SET p.DateOfLastParticipation = l.LastDate;
END $$

-- Archive jobs: rows about panelists who never got into a survey or campaign ("unscreened") older than the days
-- of setting UnscreenedDataArchiveDays (90 by default) move to UnscreenedDataArchive.
DROP PROCEDURE IF EXISTS UnscreenedArchiveDate $$
CREATE PROCEDURE UnscreenedArchiveDate(OUT pBefore DATETIME)
BEGIN
    SET pBefore = NOW() - INTERVAL IFNULL((SELECT CAST(s.`Value` AS UNSIGNED) FROM Settings s
                                           WHERE s.`Key` = 'UnscreenedDataArchiveDays'), 90) DAY;
END $$

-- Invitations never entered.
DROP PROCEDURE IF EXISTS panelistsurveydelete_unscreeneddata $$
CREATE PROCEDURE panelistsurveydelete_unscreeneddata()
BEGIN
    DECLARE vBefore DATETIME;
    CALL UnscreenedArchiveDate(vBefore);
    DROP TEMPORARY TABLE IF EXISTS tmpArchive;
    CREATE TEMPORARY TABLE tmpArchive AS SELECT ps.ID FROM PanelistSurvey ps
    WHERE ps.PanelistSurveyStatus = 1 AND ps.CreatedDate < vBefore;
    INSERT INTO UnscreenedDataArchive (SourceTable, SourceId, PanelistId, Data, ArchivedDate)
    SELECT 'PanelistSurvey', ps.ID, ps.PanelistId,
        JSON_OBJECT('ID', ps.ID, 'PanelistID', ps.PanelistID, 'ProjectID', ps.ProjectID, 'SampleID', ps.SampleID,
                    'UniqueID', ps.UniqueID, 'SurveyUrl', ps.SurveyUrl, 'PanelStationUrl', ps.PanelStationUrl,
                    'PanelistSurveyStatus', ps.PanelistSurveyStatus, 'CreatedDate', ps.CreatedDate), NOW()
    FROM PanelistSurvey ps JOIN tmpArchive t ON t.ID = ps.ID;
    DELETE ps FROM PanelistSurvey ps JOIN tmpArchive t ON t.ID = ps.ID;
END $$

-- Sample reminders sent to panelists who never entered the sample's survey.
DROP PROCEDURE IF EXISTS panelistsurveyremindersdelete_unscreeneddata $$
CREATE PROCEDURE panelistsurveyremindersdelete_unscreeneddata()
BEGIN
    DECLARE vBefore DATETIME;
    CALL UnscreenedArchiveDate(vBefore);
    DROP TEMPORARY TABLE IF EXISTS tmpArchive;
    CREATE TEMPORARY TABLE tmpArchive AS SELECT rp.ID FROM SampleReminderPanelist rp JOIN SampleReminder r ON r.ID = rp.SampleReminderID
    WHERE r.CreatedDate < vBefore
      AND NOT EXISTS(SELECT 1 FROM PanelistSurvey ps WHERE ps.PanelistID = rp.PanelistID AND ps.SampleID = r.SampleID
                     AND ps.PanelistSurveyStatus <> 1);
    INSERT INTO UnscreenedDataArchive (SourceTable, SourceId, PanelistId, Data, ArchivedDate)
    SELECT 'SampleReminderPanelist', rp.ID, rp.PanelistID,
        JSON_OBJECT('ID', rp.ID, 'SampleReminderID', rp.SampleReminderID, 'PanelistID', rp.PanelistID, 'ProjectID', r.ProjectID,
                    'SampleID', r.SampleID, 'CreatedDate', r.CreatedDate), NOW()
    FROM SampleReminderPanelist rp JOIN SampleReminder r ON r.ID = rp.SampleReminderID JOIN tmpArchive t ON t.ID = rp.ID;
    DELETE rp FROM SampleReminderPanelist rp JOIN tmpArchive t ON t.ID = rp.ID;
END $$

-- Campaign send-out reminders sent to panelists who never opened that campaign's mail.
DROP PROCEDURE IF EXISTS ReminderPanelistdelete_unscreeneddata $$
CREATE PROCEDURE ReminderPanelistdelete_unscreeneddata()
BEGIN
    DECLARE vBefore DATETIME;
    CALL UnscreenedArchiveDate(vBefore);
    DROP TEMPORARY TABLE IF EXISTS tmpArchive;
    CREATE TEMPORARY TABLE tmpArchive AS SELECT rp.ID FROM SendOutReminderPanelist rp JOIN SendOutReminder r ON r.ID = rp.SendOutReminderID
    WHERE r.CreatedDate < vBefore
      AND NOT EXISTS(SELECT 1 FROM PanelistCampaign pc WHERE pc.PanelistId = rp.PanelistID AND pc.CampaignId = r.CampaignID
                     AND pc.IsEmailOpened = 1);
    INSERT INTO UnscreenedDataArchive (SourceTable, SourceId, PanelistId, Data, ArchivedDate)
    SELECT 'SendOutReminderPanelist', rp.ID, rp.PanelistID,
        JSON_OBJECT('ID', rp.ID, 'SendOutReminderID', rp.SendOutReminderID, 'PanelistID', rp.PanelistID,
                    'CampaignID', r.CampaignID, 'SendOutID', r.SendOutID, 'CreatedDate', r.CreatedDate), NOW()
    FROM SendOutReminderPanelist rp JOIN SendOutReminder r ON r.ID = rp.SendOutReminderID JOIN tmpArchive t ON t.ID = rp.ID;
    DELETE rp FROM SendOutReminderPanelist rp JOIN tmpArchive t ON t.ID = rp.ID;
END $$

-- E-mail communique recipients whose mail never went out or failed.
DROP PROCEDURE IF EXISTS Panelistemailcommuniquedelete_unscreeneddata $$
CREATE PROCEDURE Panelistemailcommuniquedelete_unscreeneddata()
BEGIN
    DECLARE vBefore DATETIME;
    CALL UnscreenedArchiveDate(vBefore);
    DROP TEMPORARY TABLE IF EXISTS tmpArchive;
    CREATE TEMPORARY TABLE tmpArchive AS SELECT e.ID FROM EmailCommuniquePanelist e
    WHERE e.CreatedDate < vBefore AND (e.IsEmailSent = 0 OR e.IsFailed = 1);
    INSERT INTO UnscreenedDataArchive (SourceTable, SourceId, PanelistId, Data, ArchivedDate)
    SELECT 'EmailCommuniquePanelist', e.ID, e.PanelistID,
        JSON_OBJECT('ID', e.ID, 'EmailCommuniqueID', e.EmailCommuniqueID, 'PanelistID', e.PanelistID,
                    'IsEmailSent', e.IsEmailSent, 'IsFailed', e.IsFailed, 'CreatedDate', e.CreatedDate), NOW()
    FROM EmailCommuniquePanelist e JOIN tmpArchive t ON t.ID = e.ID;
    DELETE e FROM EmailCommuniquePanelist e JOIN tmpArchive t ON t.ID = e.ID;
END $$

-- Bulk status change from an upload: the table's rows are (PanelistId, StatusId). Given as
-- PanelistStatusTable the statuses are set and logged; given as PanelistStatusTableLog they are only logged.
-- One row back per uploaded row with its Result.
DROP PROCEDURE IF EXISTS PanelistStatusupdate $$
CREATE PROCEDURE PanelistStatusupdate(IN PanelistStatusTable LONGTEXT, IN PanelistStatusTableLog LONGTEXT)
BEGIN
    DECLARE vApply TINYINT(1) DEFAULT PanelistStatusTable IS NOT NULL;
    DROP TEMPORARY TABLE IF EXISTS tmpPanelistStatus;
    CREATE TEMPORARY TABLE tmpPanelistStatus AS
    SELECT t.RowNo, t.PanelistId, t.StatusId, p.StatusId AS OldStatusId, p.ID IS NOT NULL AS Found
    FROM JSON_TABLE(COALESCE(PanelistStatusTable, PanelistStatusTableLog, '[]'), '$[*]'
         COLUMNS(RowNo FOR ORDINALITY, PanelistId INT PATH '$[0]', StatusId INT PATH '$[1]')) t
    LEFT JOIN Panelist p ON p.ID = t.PanelistId;
    INSERT INTO PanelistStatusLog (PanelistId, OldStatusId, StatusId, IsApplied, CreatedDate)
    SELECT s.PanelistId, s.OldStatusId, s.StatusId, vApply, NOW() FROM tmpPanelistStatus s WHERE s.Found = 1 ORDER BY s.RowNo;
    IF vApply = 1 THEN
        UPDATE Panelist p JOIN tmpPanelistStatus s ON s.PanelistId = p.ID
        SET p.StatusId = s.StatusId, p.ModifiedDate = NOW();
    END IF;
    SELECT s.PanelistId, s.StatusId, s.OldStatusId,
        CASE WHEN s.Found = 0 THEN 'Panelist not found' WHEN vApply = 1 THEN 'Updated' ELSE 'Logged' END AS Result
    FROM tmpPanelistStatus s ORDER BY s.RowNo;
END $$

-- Projects counted by status for the project list (each parameter may list several status ids).
DROP PROCEDURE IF EXISTS ProjectStatusCountOnList $$
CREATE PROCEDURE ProjectStatusCountOnList(IN ProjectStatusLive VARCHAR(100), IN ProjectStatusCompleted VARCHAR(100))
BEGIN
    SELECT IFNULL(SUM(FIND_IN_SET(pr.StatusId, REPLACE(ProjectStatusLive, ' ', '')) > 0), 0) AS LiveProjects,
        IFNULL(SUM(FIND_IN_SET(pr.StatusId, REPLACE(ProjectStatusCompleted, ' ', '')) > 0), 0) AS CompletedProjects,
        COUNT(*) AS TotalProjects
    FROM Project pr WHERE pr.IsActive = 1;
END $$

-- The cities of the country of a campaign's market.
DROP PROCEDURE IF EXISTS Indiacityname $$
CREATE PROCEDURE Indiacityname(IN campaignid INT)
BEGIN
    SELECT ci.ID, ci.CityName FROM Campaign c JOIN Market m ON m.ID = c.MarketId JOIN Country co ON co.ID = m.CountryID
    JOIN City ci ON ci.CountryCode = co.CountryCode
    WHERE c.ID = campaignid ORDER BY ci.CityName;
END $$

-- A panelist's details and profile answers (by question name) for the IMI mobile service.
DROP PROCEDURE IF EXISTS spGetPanelistsDetailsforIMI $$
CREATE PROCEDURE spGetPanelistsDetailsforIMI(IN EmailID VARCHAR(200))
BEGIN
    SELECT p.ID, p.Email, p.FirstName, p.LastName, p.Gender, DATE_FORMAT(p.DateOfBirth, '%d/%m/%Y') AS DateOFBirth,
        COALESCE(MAX(IF(a.QuestionName = 'City', a.AnswerText, NULL)), p.City) AS City,
        MAX(IF(a.QuestionName = 'EmploymentStatus', a.AnswerText, NULL)) AS EmploymentStatus,
        MAX(IF(a.QuestionName = 'Industry', a.AnswerText, NULL)) AS Industry,
        MAX(IF(a.QuestionName = 'MaritalStatus', a.AnswerText, NULL)) AS MaritalStatus,
        MAX(IF(a.QuestionName = 'PersonalIncome', a.AnswerText, NULL)) AS PersonalIncome,
        MAX(IF(a.QuestionName = 'HouseholdIncome', a.AnswerText, NULL)) AS HouseholdIncome,
        MAX(IF(a.QuestionName = 'ElectronicProducts', a.AnswerText, NULL)) AS ElectronicProducts,
        MAX(IF(a.QuestionName = 'PaymentPlanforMobile', a.AnswerText, NULL)) AS PaymentPlanforMobile,
        MAX(IF(a.QuestionName = 'SECIN', a.AnswerText, NULL)) AS SECIN,
        MAX(IF(a.QuestionName = 'SECBR', a.AnswerText, NULL)) AS SECBR,
        MAX(IF(a.QuestionName = 'SECAR', a.AnswerText, NULL)) AS SECAR,
        MAX(IF(a.QuestionName = 'SECTR', a.AnswerText, NULL)) AS SECTR,
        MAX(IF(a.QuestionName = 'SECMX', a.AnswerText, NULL)) AS SECMX,
        MAX(IF(a.QuestionName = 'Education', a.AnswerText, NULL)) AS Education,
        MAX(IF(a.QuestionName = 'PaymentPlanforPersonalMobile', a.AnswerText, NULL)) AS PaymentPlanforPersonalMobile,
        MAX(IF(a.QuestionName = 'PaymentPlanforBusinessMobile', a.AnswerText, NULL)) AS PaymentPlanforBusinessMobile,
        COALESCE(MAX(IF(a.QuestionName = 'Country', a.AnswerText, NULL)), MAX(co.CountryName)) AS Country
    FROM Panelist p
    LEFT JOIN (SELECT d.PanelistId, q.QuestionName,
                      GROUP_CONCAT(COALESCE(ac.AnswerChoiceText, d.Answer) ORDER BY d.ID SEPARATOR ', ') AS AnswerText
               FROM PanelistProfilingData d JOIN Question q ON q.ID = d.QuestionId
               LEFT JOIN AnswerChoice ac ON ac.QuestionId = d.QuestionId AND CAST(ac.ID AS CHAR) = d.Answer
               WHERE d.IsActive = 1 GROUP BY d.PanelistId, q.QuestionName) a ON a.PanelistId = p.ID
    LEFT JOIN Market m ON m.ID = p.MarketId LEFT JOIN Country co ON co.ID = m.CountryId
    WHERE p.Email = EmailID
    GROUP BY p.ID
    ORDER BY p.ID DESC LIMIT 1;
END $$

-- Compares uploaded rows with the panel. SelectedColumn lists, one per row, the Panelist column that each
-- position of the CustomeTable rows holds (e.g. Email, MobileNo). Each uploaded row comes back with its values
-- and the PanelistId of the panelist matching it on all those columns (NULL when none does).
DROP PROCEDURE IF EXISTS spCompareUploadedData_test $$
CREATE PROCEDURE spCompareUploadedData_test(IN CustomeTable LONGTEXT, IN SelectedColumn LONGTEXT)
BEGIN
    DECLARE vSelect TEXT DEFAULT '';
    DECLARE vJoin TEXT DEFAULT '';
    SELECT GROUP_CONCAT(CONCAT('JSON_VALUE(@__cmpRows, CONCAT(''$['', u.RowNo - 1, ''][', s.Pos - 1, ']'')) AS `',
                               c.COLUMN_NAME, '`') ORDER BY s.Pos SEPARATOR ', '),
           GROUP_CONCAT(CONCAT('p.`', c.COLUMN_NAME, '` = JSON_VALUE(@__cmpRows, CONCAT(''$['', u.RowNo - 1, ''][',
                               s.Pos - 1, ']''))') ORDER BY s.Pos SEPARATOR ' AND ')
    INTO vSelect, vJoin
    FROM JSON_TABLE(IFNULL(SelectedColumn, '[]'), '$[*]' COLUMNS(Pos FOR ORDINALITY, ColumnName VARCHAR(100) PATH '$[0]')) s
    JOIN information_schema.COLUMNS c ON c.TABLE_SCHEMA = DATABASE() AND c.TABLE_NAME = 'Panelist'
         AND c.COLUMN_NAME = s.ColumnName;
    SET @__cmpRows = IFNULL(CustomeTable, '[]');
    IF vJoin IS NULL THEN
        SELECT u.RowNo, CAST(NULL AS SIGNED) AS PanelistId, 0 AS IsExisting
        FROM JSON_TABLE(@__cmpRows, '$[*]' COLUMNS(RowNo FOR ORDINALITY)) u;
    ELSE
        SET @__cmpSql = CONCAT('SELECT u.RowNo, ', vSelect, ', MIN(p.ID) AS PanelistId, MIN(p.ID) IS NOT NULL AS IsExisting ',
            'FROM JSON_TABLE(@__cmpRows, ''$[*]'' COLUMNS(RowNo FOR ORDINALITY)) u LEFT JOIN Panelist p ON ', vJoin,
            ' GROUP BY u.RowNo ORDER BY u.RowNo');
        PREPARE cmp FROM @__cmpSql;
        EXECUTE cmp;
        DEALLOCATE PREPARE cmp;
    END IF;
END $$

-- External (e.g. health-care professional) panelists from an upload, rows of (Email, FirstName, LastName,
-- MobileNo, Gender, City, SpecialtyId, SubSpecialtyId); each is linked to the panelist of its e-mail if any.
DROP PROCEDURE IF EXISTS spSaveExternalPanelist $$
CREATE PROCEDURE spSaveExternalPanelist(IN tblExternalPanlst LONGTEXT)
BEGIN
    INSERT INTO ExternalPanelist (Email, FirstName, LastName, MobileNo, Gender, City, SpecialtyId, SubSpecialtyId,
        PanelistId, CreatedDate)
    SELECT t.Email, t.FirstName, t.LastName, t.MobileNo, t.Gender, t.City, t.SpecialtyId, t.SubSpecialtyId,
        (SELECT MAX(p.ID) FROM Panelist p WHERE p.Email = t.Email), NOW()
    FROM JSON_TABLE(IFNULL(tblExternalPanlst, '[]'), '$[*]' COLUMNS(RowNo FOR ORDINALITY,
         Email VARCHAR(200) PATH '$[0]', FirstName VARCHAR(100) PATH '$[1]', LastName VARCHAR(100) PATH '$[2]',
         MobileNo VARCHAR(30) PATH '$[3]', Gender VARCHAR(20) PATH '$[4]', City VARCHAR(100) PATH '$[5]',
         SpecialtyId INT PATH '$[6]', SubSpecialtyId INT PATH '$[7]')) t
    ORDER BY t.RowNo;
END $$

DROP PROCEDURE IF EXISTS spGetSpecialtyandSubSpecialty $$
CREATE PROCEDURE spGetSpecialtyandSubSpecialty()
BEGIN
    SELECT s.ID, s.SpecialtyName FROM Specialty s ORDER BY s.SpecialtyName;
    SELECT ss.ID, ss.SpecialtyId, ss.SubSpecialtyName FROM SubSpecialty ss ORDER BY ss.SpecialtyId, ss.SubSpecialtyName;
END $$

-- Registrations still waiting for the double opt-in, made within the days of setting DOIReminderDays (7 by
-- default), for the reminder mail.
DROP PROCEDURE IF EXISTS spGetDOIReminderMails $$
CREATE PROCEDURE spGetDOIReminderMails()
BEGIN
    SELECT pc.ID AS PanelistCampaignId, p.ID AS PanelistId, p.Email, p.FirstName, p.LastName, pc.CampaignId,
        c.CampaignName, p.LanguageId, l.LanguageCulture, p.MarketId, pc.CreatedDate
    FROM PanelistCampaign pc JOIN Panelist p ON p.ID = pc.PanelistId
    LEFT JOIN Campaign c ON c.ID = pc.CampaignId LEFT JOIN Language l ON l.ID = p.LanguageId
    WHERE pc.IsDOI = 0 AND pc.IsActive = 1 AND p.StatusId = 1 AND IFNULL(p.Email, '') <> ''
      AND pc.CreatedDate >= NOW() - INTERVAL IFNULL((SELECT CAST(s.`Value` AS UNSIGNED) FROM Settings s
                                                     WHERE s.`Key` = 'DOIReminderDays'), 7) DAY
    ORDER BY pc.ID;
END $$

-- Registrations whose opt-in mail failed (a failed mail referring to the panelist campaign) and that are not
-- confirmed yet.
DROP PROCEDURE IF EXISTS spGetSOIFailedMails $$
CREATE PROCEDURE spGetSOIFailedMails()
BEGIN
    SELECT pc.ID AS PanelistCampaignId, p.ID AS PanelistId, p.Email, p.FirstName, p.LastName, pc.CampaignId,
        p.LanguageId, MAX(ef.ID) AS EmailFailedId, MAX(ef.CreatedDate) AS FailedDate
    FROM EmailFailed ef JOIN PanelistCampaign pc ON pc.ID = ef.ReferenceID JOIN Panelist p ON p.ID = pc.PanelistId
    WHERE ef.ToMail = p.Email AND pc.IsDOI = 0 AND p.StatusId = 1
    GROUP BY pc.ID, p.ID, p.Email, p.FirstName, p.LastName, pc.CampaignId, p.LanguageId
    ORDER BY pc.ID;
END $$

DELIMITER ;
