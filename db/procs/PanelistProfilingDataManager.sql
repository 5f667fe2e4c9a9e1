-- Procedures of PanelistProfilingDataManager's profile and registration jobs (and the derived child procedures
-- of PanelistManager's profile answers).
-- Profile answers arrive as a table-valued parameter of rows (ID, PanelistId, QuestionId, Answer, CreatedBy,
-- CreatedDate, ModifiedBy, ModifiedDate[, Comments]); dates before 1900 stand for "none" (the code sends
-- 1753-01-01 for a missing date).
DELIMITER $$

DROP PROCEDURE IF EXISTS PanelistProfilingDataGet $$
CREATE PROCEDURE PanelistProfilingDataGet(IN ID INT, IN PanelistId INT, IN QuestionId INT, IN IsActive TINYINT(1))
BEGIN
    SELECT d.ID, d.PanelistId, d.QuestionId, d.Answer, d.Comments, d.IsActive, d.CreatedBy, d.CreatedDate,
        d.ModifiedBy, d.ModifiedDate
    FROM PanelistProfilingData d
    WHERE (ID IS NULL OR d.ID = ID) AND (PanelistId IS NULL OR d.PanelistId = PanelistId)
      AND (QuestionId IS NULL OR d.QuestionId = QuestionId) AND (IsActive IS NULL OR d.IsActive = IsActive)
    ORDER BY d.PanelistId, d.QuestionId, d.ID;
END $$

-- The same read under the name derived without AppendGetSetAfterProcName (PanelistManager's child list).
DROP PROCEDURE IF EXISTS GetPanelistProfilingData $$
CREATE PROCEDURE GetPanelistProfilingData(IN ID INT, IN PanelistId INT, IN QuestionId INT, IN IsActive TINYINT(1))
BEGIN
    CALL PanelistProfilingDataGet(ID, PanelistId, QuestionId, IsActive);
END $$

-- A panelist's active answers with the question and, for a choice, the answer choice's text.
DROP PROCEDURE IF EXISTS PanelistProfilingGetData $$
CREATE PROCEDURE PanelistProfilingGetData(IN ID INT, IN PanelistId INT, IN QuestionId INT)
BEGIN
    SELECT d.ID, d.PanelistId, d.QuestionId, d.Answer, d.Comments, d.IsActive, d.CreatedBy, d.CreatedDate,
        d.ModifiedBy, d.ModifiedDate, q.QuestionName, q.QuestionText, COALESCE(ac.AnswerChoiceText, d.Answer) AS AnswerText
    FROM PanelistProfilingData d
    LEFT JOIN Question q ON q.ID = d.QuestionId
    LEFT JOIN AnswerChoice ac ON ac.QuestionId = d.QuestionId AND CAST(ac.ID AS CHAR) = d.Answer
    WHERE d.IsActive = 1 AND (ID IS NULL OR d.ID = ID) AND (PanelistId IS NULL OR d.PanelistId = PanelistId)
      AND (QuestionId IS NULL OR d.QuestionId = QuestionId)
    ORDER BY d.PanelistId, d.QuestionId, d.ID;
END $$

-- Saves answers given as table rows. pPanelistId, when given, is the panelist of every row. A row with the ID of
-- an answer updates it; the other rows are new answers, and they replace the panelist's other answers to the
-- same question (so a multiple choice is saved as a whole).
DROP PROCEDURE IF EXISTS PanelistAnswersSave $$
CREATE PROCEDURE PanelistAnswersSave(IN pPanelistId INT, IN pRows LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpAnswers;
    CREATE TEMPORARY TABLE tmpAnswers AS
    SELECT t.RowNo, IFNULL(t.ID, 0) AS ID, COALESCE(pPanelistId, t.PanelistId) AS PanelistId, t.QuestionId, t.Answer,
        t.Comments, IFNULL(t.CreatedBy, 0) AS CreatedBy, IF(YEAR(t.CreatedDate) < 1900, NULL, t.CreatedDate) AS CreatedDate,
        IFNULL(t.ModifiedBy, 0) AS ModifiedBy, IF(YEAR(t.ModifiedDate) < 1900, NULL, t.ModifiedDate) AS ModifiedDate
    FROM JSON_TABLE(IFNULL(pRows, '[]'), '$[*]' COLUMNS(RowNo FOR ORDINALITY, ID INT PATH '$[0]', PanelistId INT PATH '$[1]',
         QuestionId INT PATH '$[2]', Answer TEXT PATH '$[3]', CreatedBy INT PATH '$[4]', CreatedDate DATETIME PATH '$[5]',
         ModifiedBy INT PATH '$[6]', ModifiedDate DATETIME PATH '$[7]', Comments TEXT PATH '$[8]')) t
    WHERE IFNULL(COALESCE(pPanelistId, t.PanelistId), 0) <> 0 AND t.QuestionId IS NOT NULL;
    DROP TEMPORARY TABLE IF EXISTS tmpAnswerKeys;
    CREATE TEMPORARY TABLE tmpAnswerKeys AS SELECT DISTINCT a.PanelistId, a.QuestionId FROM tmpAnswers a;
    DROP TEMPORARY TABLE IF EXISTS tmpAnswerIds;
    CREATE TEMPORARY TABLE tmpAnswerIds AS SELECT a.ID FROM tmpAnswers a WHERE a.ID > 0;
    DELETE d FROM PanelistProfilingData d JOIN tmpAnswerKeys k ON k.PanelistId = d.PanelistId AND k.QuestionId = d.QuestionId
    WHERE d.ID NOT IN (SELECT i.ID FROM tmpAnswerIds i);
    UPDATE PanelistProfilingData d JOIN tmpAnswers a ON a.ID = d.ID AND a.PanelistId = d.PanelistId
    SET d.QuestionId = a.QuestionId, d.Answer = a.Answer, d.Comments = IFNULL(a.Comments, d.Comments), d.IsActive = 1,
        d.ModifiedBy = a.ModifiedBy, d.ModifiedDate = IFNULL(a.ModifiedDate, NOW());
    INSERT INTO PanelistProfilingData (PanelistId, QuestionId, Answer, Comments, IsActive, CreatedBy, CreatedDate)
    SELECT a.PanelistId, a.QuestionId, a.Answer, a.Comments, 1, a.CreatedBy, IFNULL(a.CreatedDate, NOW())
    FROM tmpAnswers a
    WHERE NOT EXISTS(SELECT 1 FROM PanelistProfilingData d WHERE d.ID = a.ID AND d.PanelistId = a.PanelistId)
    ORDER BY a.RowNo;
END $$

-- Two callers share this name: PanelistProfilingDataManager.PanelistProfileSave sends the answers as the table
-- PanelistProfilingData; PanelistManager's panelist save sends one answer as scalar parameters (derived child
-- save), which is inserted (always active: a new answer object carries IsActive false) or updated and returned.
DROP PROCEDURE IF EXISTS PanelistProfilingDataSave $$
CREATE PROCEDURE PanelistProfilingDataSave(IN ID INT, IN PanelistId INT, IN QuestionId INT, IN Answer TEXT, IN Comments TEXT,
    IN IsActive TINYINT(1), IN CreatedBy INT, IN CreatedDate DATETIME, IN ModifiedBy INT, IN ModifiedDate DATETIME,
    IN PanelistProfilingData LONGTEXT)
BEGIN
    DECLARE savedId INT DEFAULT ID;
    IF PanelistProfilingData IS NOT NULL THEN
        CALL PanelistAnswersSave(NULL, PanelistProfilingData);
    ELSE
        IF IFNULL(ID, 0) = 0 THEN
            INSERT INTO PanelistProfilingData (PanelistId, QuestionId, Answer, Comments, IsActive, CreatedBy, CreatedDate)
            VALUES (PanelistId, QuestionId, Answer, Comments, 1, IFNULL(CreatedBy, 0), IFNULL(CreatedDate, NOW()));
            SET savedId = LAST_INSERT_ID();
        ELSE
            UPDATE PanelistProfilingData d
            SET d.QuestionId = IFNULL(QuestionId, d.QuestionId), d.Answer = Answer, d.Comments = Comments,
                d.IsActive = IFNULL(IsActive, d.IsActive), d.ModifiedBy = IFNULL(ModifiedBy, 0),
                d.ModifiedDate = IFNULL(ModifiedDate, NOW())
            WHERE d.ID = ID;
        END IF;
        CALL PanelistProfilingDataGet(savedId, NULL, NULL, NULL);
    END IF;
END $$

-- "My profile": the panelist's own details (those given) and their answers.
DROP PROCEDURE IF EXISTS PanelistMyProfilingDataSave $$
CREATE PROCEDURE PanelistMyProfilingDataSave(IN PanelistId INT, IN FirstName VARCHAR(100), IN LastName VARCHAR(100),
    IN Gender VARCHAR(20), IN DateOfBirth VARCHAR(30), IN City VARCHAR(100), IN Zip VARCHAR(20), IN ModifiedBy INT,
    IN PanelistProfilingData LONGTEXT)
BEGIN
    DECLARE vBirth DATETIME DEFAULT NULL;
    CALL PanelistParseDate(DateOfBirth, vBirth);
    IF IFNULL(PanelistId, 0) <> 0 THEN
        UPDATE Panelist p
        SET p.FirstName = IFNULL(FirstName, p.FirstName), p.LastName = IFNULL(LastName, p.LastName),
            p.Gender = IFNULL(Gender, p.Gender), p.DateOfBirth = IFNULL(vBirth, p.DateOfBirth),
            p.City = IFNULL(City, p.City), p.Zip = IFNULL(Zip, p.Zip),
            p.ModifiedBy = IFNULL(ModifiedBy, 0), p.ModifiedDate = NOW()
        WHERE p.ID = PanelistId;
    END IF;
    CALL PanelistAnswersSave(NULLIF(PanelistId, 0), PanelistProfilingData);
END $$

-- A profile campaign answered by a panelist (campaign link mode 3, the pop-up profiler, the Web API): the answers
-- are saved, the panelist campaign is found or made from PanelistCampaignId or CampaignId, and the campaign's
-- points are awarded once all its questions are answered. pResult: 1 saved, 2 saved and points awarded,
-- 0 no such panelist.
DROP PROCEDURE IF EXISTS PanelistCampaignAnswersSave $$
CREATE PROCEDURE PanelistCampaignAnswersSave(IN pPanelistId INT, IN pPanelistCampaignId INT, IN pCampaignId INT,
    IN pRows LONGTEXT, IN pSource VARCHAR(50), OUT pResult INT)
BEGIN
    DECLARE vPanelistId INT DEFAULT NULLIF(pPanelistId, 0);
    DECLARE vPcId INT DEFAULT NULLIF(pPanelistCampaignId, 0);
    DECLARE vCampaignId INT DEFAULT NULLIF(pCampaignId, 0);
    DECLARE vPoints INT DEFAULT 0;
    DECLARE vAwarded INT DEFAULT 0;
    SET pResult = 0;
    IF vPcId IS NOT NULL THEN
        SELECT pc.PanelistId, pc.CampaignId INTO vPanelistId, vCampaignId FROM PanelistCampaign pc WHERE pc.ID = vPcId;
    END IF;
    IF vPanelistId IS NULL THEN
        SELECT MAX(t.PanelistId) INTO vPanelistId
        FROM JSON_TABLE(IFNULL(pRows, '[]'), '$[*]' COLUMNS(PanelistId INT PATH '$[1]')) t;
    END IF;
    IF vPanelistId IS NOT NULL AND EXISTS(SELECT 1 FROM Panelist p WHERE p.ID = vPanelistId) THEN
        CALL PanelistAnswersSave(vPanelistId, pRows);
        SET pResult = 1;
        IF vPcId IS NULL AND vCampaignId IS NOT NULL THEN
            SELECT MAX(pc.ID) INTO vPcId FROM PanelistCampaign pc WHERE pc.PanelistId = vPanelistId AND pc.CampaignId = vCampaignId;
            IF vPcId IS NULL THEN
                INSERT INTO PanelistCampaign (PanelistId, CampaignId, IsDOI, DOIDate, CreatedDate)
                VALUES (vPanelistId, vCampaignId, 1, NOW(), NOW());
                SET vPcId = LAST_INSERT_ID();
            END IF;
        END IF;
        IF vPcId IS NOT NULL THEN
            SELECT IFNULL(c.Points, 0), pc.PointsAwarded INTO vPoints, vAwarded
            FROM PanelistCampaign pc LEFT JOIN Campaign c ON c.ID = pc.CampaignId WHERE pc.ID = vPcId;
            IF vPoints > 0 AND vAwarded = 0
               AND NOT EXISTS(SELECT 1 FROM CampaignQuestionnaire cq WHERE cq.CampaignId = vCampaignId AND cq.IsActive = 1
                              AND NOT EXISTS(SELECT 1 FROM PanelistProfilingData d
                                             WHERE d.PanelistId = vPanelistId AND d.QuestionId = cq.QuestionId)) THEN
                INSERT INTO PanelistIncentive (PanelistId, Points, TransactionDate, IsRedemption, Source, CampaignID, CreatedDate)
                VALUES (vPanelistId, vPoints, NOW(), 0, pSource, vCampaignId, NOW());
                UPDATE PanelistCampaign pc SET pc.PointsAwarded = vPoints, pc.ModifiedDate = NOW() WHERE pc.ID = vPcId;
                SET pResult = 2;
            END IF;
        END IF;
    END IF;
END $$

DROP PROCEDURE IF EXISTS PanelistProfilingDataSaveMode3 $$
CREATE PROCEDURE PanelistProfilingDataSaveMode3(IN PanelistId INT, IN PanelistCampaignId INT, IN CampaignId INT,
    IN PanelistProfilingData LONGTEXT, OUT Result INT)
BEGIN
    CALL PanelistCampaignAnswersSave(PanelistId, PanelistCampaignId, CampaignId, PanelistProfilingData, 'Profile', Result);
END $$

DROP PROCEDURE IF EXISTS PopUpProfilerPanelistProfilingDataSaveMode3 $$
CREATE PROCEDURE PopUpProfilerPanelistProfilingDataSaveMode3(IN PanelistId INT, IN PanelistCampaignId INT,
    IN CampaignId INT, IN PanelistProfilingData LONGTEXT, OUT Result INT)
BEGIN
    CALL PanelistCampaignAnswersSave(PanelistId, PanelistCampaignId, CampaignId, PanelistProfilingData, 'PopUpProfiler', Result);
END $$

-- The app's profile save; with a SessionId the session must be the panelist's valid one (Result -1 otherwise).
DROP PROCEDURE IF EXISTS PanelistProfileDataSaveWebAPI $$
CREATE PROCEDURE PanelistProfileDataSaveWebAPI(IN PanelistId INT, IN PanelistCampaignId INT, IN CampaignId INT,
    IN SessionId VARCHAR(200), IN PanelistProfilingData LONGTEXT, OUT Result INT)
BEGIN
    IF IFNULL(SessionId, '') <> '' AND NOT PanelistSessionValid(PanelistId, SessionId) THEN
        SET Result = -1;
    ELSE
        CALL PanelistCampaignAnswersSave(PanelistId, PanelistCampaignId, CampaignId, PanelistProfilingData, 'WebAPI', Result);
    END IF;
END $$

-- A date sent as text: yyyy-MM-dd[ HH:mm:ss] (time dropped), dd/MM/yyyy or dd-MM-yyyy; NULL when it is none of them.
DROP PROCEDURE IF EXISTS PanelistParseDate $$
CREATE PROCEDURE PanelistParseDate(IN pText VARCHAR(30), OUT pDate DATETIME)
BEGIN
    DECLARE vText VARCHAR(30) DEFAULT TRIM(pText);
    DECLARE CONTINUE HANDLER FOR SQLWARNING, SQLEXCEPTION SET pDate = NULL;
    SET pDate = NULL;
    IF vText REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}' THEN
        SET pDate = STR_TO_DATE(SUBSTRING_INDEX(vText, ' ', 1), '%Y-%m-%d');
    ELSEIF vText REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}$' THEN
        SET pDate = STR_TO_DATE(vText, '%d/%m/%Y');
    ELSEIF vText REGEXP '^[0-9]{1,2}-[0-9]{1,2}-[0-9]{4}$' THEN
        SET pDate = STR_TO_DATE(vText, '%d-%m-%Y');
    END IF;
END $$

-- Registration. A new e-mail makes a panelist (status 1, registered); a known one keeps its panelist and
-- password. The panelist is linked to the campaign (one panelist campaign per campaign) and the answers are
-- saved. The market defaults to the campaign's (else the country code's), the language to the market's default
-- one; a missing city comes from the postal code.
DROP PROCEDURE IF EXISTS PanelistRegister $$
CREATE PROCEDURE PanelistRegister(IN pEmail VARCHAR(200), IN pPassword VARCHAR(200), IN pFirstName VARCHAR(100),
    IN pLastName VARCHAR(100), IN pGender VARCHAR(20), IN pDateOfBirth VARCHAR(30), IN pMobileNo VARCHAR(30),
    IN pCity VARCHAR(100), IN pZip VARCHAR(20), IN pCampaignId INT, IN pMarketId INT, IN pLanguageId INT,
    IN pCountryCode VARCHAR(10), IN pIP VARCHAR(50), IN pDeviceId VARCHAR(200), IN pSubId INT, IN pHistoryId INT,
    IN pHaveCar TINYINT(1), IN pRows LONGTEXT, OUT pPanelistId INT, OUT pPanelistCampaignId INT)
BEGIN
    DECLARE vBirth DATETIME DEFAULT NULL;
    DECLARE vMarketId INT DEFAULT NULLIF(pMarketId, 0);
    DECLARE vLanguageId INT DEFAULT NULLIF(pLanguageId, 0);
    DECLARE vCampaignId INT DEFAULT NULLIF(pCampaignId, 0);
    DECLARE vCity VARCHAR(100) DEFAULT NULLIF(TRIM(pCity), '');
    SET pPanelistId = NULL, pPanelistCampaignId = NULL;
    CALL PanelistParseDate(pDateOfBirth, vBirth);
    IF vCampaignId IS NOT NULL THEN
        SELECT COALESCE(vMarketId, NULLIF(c.MarketId, 0)) INTO vMarketId FROM Campaign c WHERE c.ID = vCampaignId;
    END IF;
    IF vMarketId IS NULL AND IFNULL(pCountryCode, '') <> '' THEN
        SELECT MIN(m.ID) INTO vMarketId FROM Market m JOIN Country co ON co.ID = m.CountryID
        WHERE co.CountryCode = pCountryCode AND m.IsActive = 1;
    END IF;
    IF vLanguageId IS NULL AND vMarketId IS NOT NULL THEN
        SELECT MIN(ml.LanguageId) INTO vLanguageId FROM MarketLanguage ml
        WHERE ml.MarketId = vMarketId AND ml.IsDefault = 1 AND ml.IsActive = 1;
    END IF;
    IF vCity IS NULL AND IFNULL(pZip, '') <> '' THEN
        SELECT MIN(ci.CityName) INTO vCity FROM City ci WHERE CAST(ci.Zip AS CHAR) = TRIM(pZip);
    END IF;
    IF IFNULL(pEmail, '') <> '' THEN
        SELECT MAX(p.ID) INTO pPanelistId FROM Panelist p WHERE p.Email = pEmail;
    END IF;
    IF pPanelistId IS NULL THEN
        INSERT INTO Panelist (Email, Password, FirstName, LastName, Gender, DateOfBirth, MobileNo, City, Zip, MarketId,
            LanguageId, CampaignId, StatusId, DateOfJoining, DeviceId, SubId, HaveCar, IsActive, CreatedDate)
        VALUES (pEmail, pPassword, pFirstName, pLastName, pGender, vBirth, NULLIF(pMobileNo, ''), vCity, NULLIF(pZip, ''),
            vMarketId, vLanguageId, vCampaignId, 1, NOW(), NULLIF(pDeviceId, ''), NULLIF(pSubId, 0), pHaveCar, 1, NOW());
        SET pPanelistId = LAST_INSERT_ID();
    ELSE
        UPDATE Panelist p
        SET p.FirstName = COALESCE(p.FirstName, pFirstName), p.LastName = COALESCE(p.LastName, pLastName),
            p.Gender = COALESCE(p.Gender, pGender), p.DateOfBirth = COALESCE(p.DateOfBirth, vBirth),
            p.City = COALESCE(p.City, vCity), p.Zip = COALESCE(p.Zip, NULLIF(pZip, '')),
            p.MarketId = COALESCE(p.MarketId, vMarketId), p.LanguageId = COALESCE(p.LanguageId, vLanguageId),
            p.HaveCar = COALESCE(pHaveCar, p.HaveCar), p.ModifiedDate = NOW()
        WHERE p.ID = pPanelistId;
    END IF;
    SELECT MAX(pc.ID) INTO pPanelistCampaignId FROM PanelistCampaign pc
    WHERE pc.PanelistId = pPanelistId AND pc.CampaignId <=> vCampaignId;
    IF pPanelistCampaignId IS NULL THEN
        INSERT INTO PanelistCampaign (PanelistId, CampaignId, IP, SubId, HistoryId, IsQualityFollowup, CreatedDate)
        VALUES (pPanelistId, vCampaignId, pIP, NULLIF(pSubId, 0), NULLIF(pHistoryId, 0),
            IFNULL((SELECT c.QualityFollowUp FROM Campaign c WHERE c.ID = vCampaignId), 0), NOW());
        SET pPanelistCampaignId = LAST_INSERT_ID();
    END IF;
    CALL PanelistAnswersSave(pPanelistId, pRows);
END $$

-- The result sets of the registration procedures: the panelist row, then the campaign data of the
-- registration (with the market settings for the apps when pWithSettings).
DROP PROCEDURE IF EXISTS PanelistRegistrationResult $$
CREATE PROCEDURE PanelistRegistrationResult(IN pPanelistId INT, IN pPanelistCampaignId INT, IN pWithSettings TINYINT(1))
BEGIN
    SELECT p.* FROM Panelist p WHERE p.ID = pPanelistId;
    IF pWithSettings = 1 THEN
        SELECT pc.IsQualityFollowup AS ISQUALITYFOLLOWUP, pc.ID AS PANELISTCAMPAIGNID, IFNULL(p.LanguageId, 0) AS LANGUAGEID,
            co.ISDCode, co.CountryCode, m.FBLink, (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'TandCLink') AS TandCLink,
            (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'PPLink') AS PPLink,
            IFNULL(co.MobileNumberMaxLength, 0) AS MobileNumberMaxLength
        FROM PanelistCampaign pc JOIN Panelist p ON p.ID = pc.PanelistId
        LEFT JOIN Market m ON m.ID = p.MarketId LEFT JOIN Country co ON co.ID = m.CountryID
        WHERE pc.ID = pPanelistCampaignId;
    ELSE
        SELECT pc.IsQualityFollowup AS ISQUALITYFOLLOWUP, pc.ID AS PANELISTCAMPAIGNID, IFNULL(p.LanguageId, 0) AS LANGUAGEID
        FROM PanelistCampaign pc JOIN Panelist p ON p.ID = pc.PanelistId WHERE pc.ID = pPanelistCampaignId;
    END IF;
END $$

-- Web registration: the new panelist's and panelist campaign's ids come back as output parameters.
DROP PROCEDURE IF EXISTS PanelistCampaignDataSave $$
CREATE PROCEDURE PanelistCampaignDataSave(IN Email VARCHAR(200), IN Password VARCHAR(200), IN FirstName VARCHAR(100),
    IN LastName VARCHAR(100), IN Gender VARCHAR(20), IN DateOfBirth VARCHAR(30), IN MobileNo VARCHAR(30),
    IN City VARCHAR(100), IN Zip VARCHAR(20), IN CampaignId INT, IN MarketId INT, IN LanguageId INT, IN IP VARCHAR(50),
    IN DeviceId VARCHAR(200), IN SubId INT, IN HistoryId INT, IN PanelistProfilingData LONGTEXT,
    OUT PanelistId INT, OUT PanelistCampaignId INT)
BEGIN
    CALL PanelistRegister(Email, Password, FirstName, LastName, Gender, DateOfBirth, MobileNo, City, Zip, CampaignId,
        MarketId, LanguageId, NULL, IP, DeviceId, SubId, HistoryId, NULL, PanelistProfilingData, PanelistId, PanelistCampaignId);
END $$

-- Registration from the mobile app (the app sends the e-mail as Email or EmailId).
DROP PROCEDURE IF EXISTS spRegisterPanelistthroughMobileApp $$
CREATE PROCEDURE spRegisterPanelistthroughMobileApp(IN Email VARCHAR(200), IN EmailId VARCHAR(200),
    IN Password VARCHAR(200), IN FirstName VARCHAR(100), IN LastName VARCHAR(100), IN Gender VARCHAR(20),
    IN DateOfBirth VARCHAR(30), IN MobileNo VARCHAR(30), IN City VARCHAR(100), IN Zip VARCHAR(20), IN CampaignId INT,
    IN MarketId INT, IN LanguageId INT, IN CountryCode VARCHAR(10), IN IP VARCHAR(50), IN DeviceId VARCHAR(200),
    IN PanelistProfilingData LONGTEXT)
BEGIN
    DECLARE vPanelistId INT;
    DECLARE vPcId INT;
    CALL PanelistRegister(COALESCE(Email, EmailId), Password, FirstName, LastName, Gender, DateOfBirth, MobileNo, City, Zip,
        CampaignId, MarketId, LanguageId, CountryCode, IP, DeviceId, NULL, NULL, NULL, PanelistProfilingData, vPanelistId, vPcId);
    CALL PanelistRegistrationResult(vPanelistId, vPcId, 0);
END $$

-- Registration through the Web API; the second result set carries the market settings too. The answers'
-- Comments column, which the newer callers send, is kept.
DROP PROCEDURE IF EXISTS spWebAPIRegisterPanelist $$
CREATE PROCEDURE spWebAPIRegisterPanelist(IN Email VARCHAR(200), IN EmailId VARCHAR(200), IN Password VARCHAR(200),
    IN FirstName VARCHAR(100), IN LastName VARCHAR(100), IN Gender VARCHAR(20), IN DateOfBirth VARCHAR(30),
    IN MobileNo VARCHAR(30), IN City VARCHAR(100), IN Zip VARCHAR(20), IN CampaignId INT, IN MarketId INT,
    IN LanguageId INT, IN CountryCode VARCHAR(10), IN IP VARCHAR(50), IN DeviceId VARCHAR(200),
    IN PanelistProfilingData LONGTEXT)
BEGIN
    DECLARE vPanelistId INT;
    DECLARE vPcId INT;
    CALL PanelistRegister(COALESCE(Email, EmailId), Password, FirstName, LastName, Gender, DateOfBirth, MobileNo, City, Zip,
        CampaignId, MarketId, LanguageId, CountryCode, IP, DeviceId, NULL, NULL, NULL, PanelistProfilingData, vPanelistId, vPcId);
    CALL PanelistRegistrationResult(vPanelistId, vPcId, 1);
END $$

-- The newer Web API registration: as spWebAPIRegisterPanelist, and the app's device (AppDeviceTypeID,
-- AppDeviceID) is kept for push notifications.
DROP PROCEDURE IF EXISTS spWebAPIRegisterPanelist_new $$
CREATE PROCEDURE spWebAPIRegisterPanelist_new(IN Email VARCHAR(200), IN EmailId VARCHAR(200), IN Password VARCHAR(200),
    IN FirstName VARCHAR(100), IN LastName VARCHAR(100), IN Gender VARCHAR(20), IN DateOfBirth VARCHAR(30),
    IN MobileNo VARCHAR(30), IN City VARCHAR(100), IN Zip VARCHAR(20), IN CampaignId INT, IN MarketId INT,
    IN LanguageId INT, IN CountryCode VARCHAR(10), IN IP VARCHAR(50), IN DeviceId VARCHAR(200), IN AppDeviceTypeID VARCHAR(20),
    IN AppDeviceID VARCHAR(500), IN PanelistProfilingData LONGTEXT)
BEGIN
    DECLARE vPanelistId INT;
    DECLARE vPcId INT;
    CALL PanelistRegister(COALESCE(Email, EmailId), Password, FirstName, LastName, Gender, DateOfBirth, MobileNo, City, Zip,
        CampaignId, MarketId, LanguageId, CountryCode, IP, DeviceId, NULL, NULL, NULL, PanelistProfilingData, vPanelistId, vPcId);
    IF IFNULL(AppDeviceID, '') <> '' THEN
        CALL PanelistAppDeviceSave(vPanelistId, AppDeviceTypeID, AppDeviceID, NULL);
    END IF;
    CALL PanelistRegistrationResult(vPanelistId, vPcId, 1);
END $$

-- Co-registration from a partner's form (no password: the panelist sets one after activation).
DROP PROCEDURE IF EXISTS spRegisterPanelistthroughcoregistration $$
CREATE PROCEDURE spRegisterPanelistthroughcoregistration(IN FirstName VARCHAR(100), IN LastName VARCHAR(100),
    IN EmailId VARCHAR(200), IN Gender VARCHAR(20), IN DateOfBirth VARCHAR(30), IN City VARCHAR(100), IN CampaignId INT)
BEGIN
    DECLARE vPanelistId INT;
    DECLARE vPcId INT;
    CALL PanelistRegister(EmailId, NULL, FirstName, LastName, Gender, DateOfBirth, NULL, City, NULL, CampaignId, NULL, NULL,
        NULL, NULL, NULL, NULL, NULL, NULL, NULL, vPanelistId, vPcId);
    CALL PanelistRegistrationResult(vPanelistId, vPcId, 0);
END $$

DROP PROCEDURE IF EXISTS spRegisterPanelistthroughcoregistrationWIthCarfeatureid $$
CREATE PROCEDURE spRegisterPanelistthroughcoregistrationWIthCarfeatureid(IN FirstName VARCHAR(100),
    IN LastName VARCHAR(100), IN EmailId VARCHAR(200), IN Gender VARCHAR(20), IN DateOfBirth VARCHAR(30),
    IN City VARCHAR(100), IN CampaignId INT, IN havecar INT)
BEGIN
    DECLARE vPanelistId INT;
    DECLARE vPcId INT;
    CALL PanelistRegister(EmailId, NULL, FirstName, LastName, Gender, DateOfBirth, NULL, City, NULL, CampaignId, NULL, NULL,
        NULL, NULL, NULL, NULL, NULL, havecar <> 0, NULL, vPanelistId, vPcId);
    CALL PanelistRegistrationResult(vPanelistId, vPcId, 0);
END $$

-- Registration form of the site (Historyid: the visit that led to it).
DROP PROCEDURE IF EXISTS spRegisterPanelistregistration $$
CREATE PROCEDURE spRegisterPanelistregistration(IN FirstName VARCHAR(100), IN LastName VARCHAR(100),
    IN EmailId VARCHAR(200), IN Gender VARCHAR(20), IN DateOfBirth VARCHAR(30), IN City VARCHAR(100), IN CampaignId INT,
    IN Zip VARCHAR(20), IN Historyid INT)
BEGIN
    DECLARE vPanelistId INT;
    DECLARE vPcId INT;
    CALL PanelistRegister(EmailId, NULL, FirstName, LastName, Gender, DateOfBirth, NULL, City, Zip, CampaignId, NULL, NULL,
        NULL, NULL, NULL, NULL, Historyid, NULL, NULL, vPanelistId, vPcId);
    CALL PanelistRegistrationResult(vPanelistId, vPcId, 0);
END $$

DROP PROCEDURE IF EXISTS spRegisterPanelistregistrationwithcar $$
CREATE PROCEDURE spRegisterPanelistregistrationwithcar(IN FirstName VARCHAR(100), IN LastName VARCHAR(100),
    IN EmailId VARCHAR(200), IN Gender VARCHAR(20), IN DateOfBirth VARCHAR(30), IN CampaignId INT, IN City VARCHAR(100),
    IN Zip VARCHAR(20), IN ishavecar TINYINT(1), IN Historyid INT)
BEGIN
    DECLARE vPanelistId INT;
    DECLARE vPcId INT;
    CALL PanelistRegister(EmailId, NULL, FirstName, LastName, Gender, DateOfBirth, NULL, City, Zip, CampaignId, NULL, NULL,
        NULL, NULL, NULL, NULL, Historyid, ishavecar, NULL, vPanelistId, vPcId);
    CALL PanelistRegistrationResult(vPanelistId, vPcId, 0);
END $$

-- The partner's sub id of a co-registration, on the panelist and their latest panelist campaign.
DROP PROCEDURE IF EXISTS spSubidsave $$
CREATE PROCEDURE spSubidsave(IN panelistid INT, IN subid INT)
BEGIN
    UPDATE Panelist p SET p.SubId = subid WHERE p.ID = panelistid;
    UPDATE PanelistCampaign pc SET pc.SubId = subid
    WHERE pc.ID = (SELECT MAX(x.ID) FROM PanelistCampaign x WHERE x.PanelistId = panelistid);
END $$

-- Whether an e-mail and device may register through the app: STATUS 1 with 'Valid user', or STATUS 0 with
-- the reason (e-mail or device already registered).
DROP PROCEDURE IF EXISTS ValidateUserStatus $$
CREATE PROCEDURE ValidateUserStatus(IN pEmailId VARCHAR(200), IN pDeviceId VARCHAR(200), OUT pStatus TINYINT(1),
    OUT pMessage VARCHAR(200))
BEGIN
    IF IFNULL(TRIM(pEmailId), '') = '' THEN
        SET pStatus = 0, pMessage = 'Please enter your e-mail address.';
    ELSEIF EXISTS(SELECT 1 FROM Panelist p WHERE p.Email = pEmailId) THEN
        SET pStatus = 0, pMessage = 'This e-mail address is already registered.';
    ELSEIF IFNULL(pDeviceId, '') <> '' AND EXISTS(SELECT 1 FROM Panelist p WHERE p.DeviceId = pDeviceId) THEN
        SET pStatus = 0, pMessage = 'This device is already registered.';
    ELSE
        SET pStatus = 1, pMessage = 'Valid user';
    END IF;
END $$

DROP PROCEDURE IF EXISTS spValidateUserforMobileApp $$
CREATE PROCEDURE spValidateUserforMobileApp(IN EmailId VARCHAR(200), IN DeviceId VARCHAR(200))
BEGIN
    DECLARE vStatus TINYINT(1);
    DECLARE vMessage VARCHAR(200);
    CALL ValidateUserStatus(EmailId, DeviceId, vStatus, vMessage);
    SELECT vStatus AS STATUS, vMessage AS MESSAGE;
END $$

-- The Web API's check before registration: the status with the country's mobile length and the links, then the
-- country's cities for the registration form.
DROP PROCEDURE IF EXISTS spWebAPIValidateUserforMobileApp $$
CREATE PROCEDURE spWebAPIValidateUserforMobileApp(IN EmailId VARCHAR(200), IN DeviceId VARCHAR(200),
    IN CountryCode VARCHAR(10))
BEGIN
    DECLARE vStatus TINYINT(1);
    DECLARE vMessage VARCHAR(200);
    CALL ValidateUserStatus(EmailId, DeviceId, vStatus, vMessage);
    SELECT vStatus AS STATUS, vMessage AS MESSAGE,
        IFNULL((SELECT MAX(co.MobileNumberMaxLength) FROM Country co WHERE co.CountryCode = CountryCode), 0) AS MobileNumberMaxLength,
        (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'PPLink') AS PPLink,
        (SELECT s.`Value` FROM Settings s WHERE s.`Key` = 'TandCLink') AS TandCLink;
    SELECT ci.ID AS CityAnsID, ci.CityName FROM City ci WHERE ci.CountryCode = CountryCode ORDER BY ci.CityName;
END $$

DROP PROCEDURE IF EXISTS CityByZipget $$
CREATE PROCEDURE CityByZipget(IN Zip INT)
BEGIN
    SELECT ci.CityName AS City, ci.ID, ci.CountryCode FROM City ci WHERE ci.Zip = Zip ORDER BY ci.ID;
END $$

-- Archive job: answers of panelists who never activated their registration, older than the days of setting
-- UnscreenedDataArchiveDays (90 by default), move to UnscreenedDataArchive.
DROP PROCEDURE IF EXISTS panelistprofilingdatadelete_unscreeneddata $$
CREATE PROCEDURE panelistprofilingdatadelete_unscreeneddata()
BEGIN
    DECLARE vBefore DATETIME;
    CALL UnscreenedArchiveDate(vBefore);
    DROP TEMPORARY TABLE IF EXISTS tmpArchive;
    CREATE TEMPORARY TABLE tmpArchive AS SELECT d.ID FROM PanelistProfilingData d JOIN Panelist p ON p.ID = d.PanelistId
    WHERE p.StatusId = 1 AND d.CreatedDate < vBefore;
    INSERT INTO UnscreenedDataArchive (SourceTable, SourceId, PanelistId, Data, ArchivedDate)
    SELECT 'PanelistProfilingData', d.ID, d.PanelistId,
        JSON_OBJECT('ID', d.ID, 'PanelistId', d.PanelistId, 'QuestionId', d.QuestionId, 'Answer', d.Answer,
                    'Comments', d.Comments, 'CreatedDate', d.CreatedDate), NOW()
    FROM PanelistProfilingData d JOIN tmpArchive t ON t.ID = d.ID;
    DELETE d FROM PanelistProfilingData d JOIN tmpArchive t ON t.ID = d.ID;
END $$

DELIMITER ;

-- criteria: selection and sampling (PanelistByCriteriaGet and its kin, PanelistByIdsGet).
DELIMITER $$

-- criteria: selection and sampling. Every criterion comes as @QuesionId (a question, an internal field or a
-- hybrid question, as @Category says) and @Answer, the tail of a predicate that
-- PanelistProfilingDataManager.GetQuestionType builds in T-SQL ("= '5'", " in ( 1,2 )", "Between 18-25",
-- "> convert(date,'01/01/2020',103)", "Like '%x%'", "!= ''" for Is filled, "= ''" for Is not filled).
-- CriteriaMatch splices it, rewritten only where MariaDB reads T-SQL differently, after the answer of each
-- active panelist and leaves the matching ids in the temporary table CriteriaPanelist; the procedures the
-- code calls then narrow that set to their scope and return it as PanelistId.

-- The T-SQL idioms of a predicate in MariaDB's words: convert(date,'dd/mm/yyyy',103) becomes STR_TO_DATE and
-- a range written "Between 18-25" becomes "BETWEEN 18 AND 25". The caller's values stay as they are.
DROP FUNCTION IF EXISTS CriteriaPredicate $$
CREATE FUNCTION CriteriaPredicate(predicate LONGTEXT) RETURNS LONGTEXT DETERMINISTIC
BEGIN
    SET predicate = TRIM(IFNULL(predicate, ''));
    SET predicate = REGEXP_REPLACE(predicate,
        '(?i)convert\\s*\\(\\s*date\\s*,\\s*(\'[^\']*\')\\s*,\\s*103\\s*\\)', 'STR_TO_DATE(\\1,\'%d/%m/%Y\')');
    SET predicate = REGEXP_REPLACE(predicate,
        '(?i)between\\s+(-?[0-9]+(\\.[0-9]+)?)\\s*-\\s*(-?[0-9]+(\\.[0-9]+)?)', 'BETWEEN \\1 AND \\3');
    RETURN predicate;
END $$

-- Fills CriteriaPanelist with the active panelists whom the criterion picks.
-- Profile questions: a positive predicate picks a panelist when one of their answers to the question meets it;
-- a negative one (!=, not in, not like, not between) when they answered and none of their answers fails it,
-- so "not in list" on a multi-choice question leaves out everyone who chose a listed answer.
-- Internal fields: the predicate applies to the field (a column of the panelist, or Age from the date of
-- birth). A hybrid question is expanded by the code from its own elements, so it matches nobody here.
DROP PROCEDURE IF EXISTS CriteriaMatch $$
CREATE PROCEDURE CriteriaMatch(IN questionId INT, IN answer LONGTEXT, IN categoryId INT)
BEGIN
    DECLARE categoryName VARCHAR(200) DEFAULT '';
    DECLARE predicate LONGTEXT;
    DECLARE fieldName VARCHAR(200);
    DECLARE fieldTable VARCHAR(200);
    DECLARE valueExpr TEXT;
    DECLARE fromClause TEXT;
    DECLARE isDate TINYINT(1);
    -- Text answers are compared with numbers and dates: a value that doesn't convert must not stop the query.
    SET SESSION sql_mode = '';
    DROP TEMPORARY TABLE IF EXISTS CriteriaPanelist;
    CREATE TEMPORARY TABLE CriteriaPanelist (PanelistId INT PRIMARY KEY);
    SELECT TRIM(c.CategoryName) INTO categoryName FROM QuestionCategory c WHERE c.ID = categoryId LIMIT 1;
    SET predicate = CriteriaPredicate(answer);
    SET isDate = predicate LIKE '%STR_TO_DATE(%';

    IF categoryName = 'Internal Fields' THEN
        SELECT TRIM(f.FieldName), TRIM(f.TableName) INTO fieldName, fieldTable
        FROM InternalFields f WHERE f.ID = questionId LIMIT 1;
        IF IFNULL(fieldName, '') <> '' THEN
            SET fieldName = REPLACE(fieldName, '`', '');
            IF fieldName = 'Age' THEN
                SET valueExpr = 'TIMESTAMPDIFF(YEAR, p.DateOfBirth, CURDATE())';
                SET fromClause = 'Panelist p';
            ELSEIF IFNULL(fieldTable, '') IN ('', 'Panelist') THEN
                SET valueExpr = CONCAT('p.`', fieldName, '`');
                SET fromClause = 'Panelist p';
            ELSE
                SET valueExpr = CONCAT('t.`', fieldName, '`');
                SET fromClause = CONCAT('Panelist p JOIN `', REPLACE(fieldTable, '`', ''), '` t ON t.PanelistId = p.ID');
            END IF;
            IF isDate THEN
                SET valueExpr = CONCAT('DATE(', valueExpr, ')');
            END IF;
            IF predicate IN ('= \'\'', '!= \'\'') THEN
                SET valueExpr = CONCAT('IFNULL(', valueExpr, ', \'\')');
            END IF;
            SET @criteriaSql = CONCAT('INSERT IGNORE INTO CriteriaPanelist SELECT p.ID FROM ', fromClause,
                ' WHERE p.IsActive = 1 AND ', valueExpr, ' ', predicate);
            PREPARE criteriaStmt FROM @criteriaSql;
            EXECUTE criteriaStmt;
            DEALLOCATE PREPARE criteriaStmt;
        END IF;
    ELSEIF categoryName = 'Hybrid' THEN
        SET predicate = '';
    ELSEIF predicate IN ('= \'\'', '!= \'\'') THEN
        -- Is filled / Is not filled: whether the panelist has a non-empty answer to the question.
        INSERT IGNORE INTO CriteriaPanelist
        SELECT p.ID FROM Panelist p
        WHERE p.IsActive = 1
          AND (EXISTS (SELECT 1 FROM PanelistProfilingData a
                       WHERE a.PanelistId = p.ID AND a.QuestionId = questionId AND a.IsActive = 1
                         AND IFNULL(a.Answer, '') <> '')) = (predicate = '!= \'\'');
    ELSE
        IF isDate THEN
            SET valueExpr = 'CASE WHEN a.Answer REGEXP ''^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}'' THEN STR_TO_DATE(LEFT(a.Answer, 10), ''%d/%m/%Y'') WHEN a.Answer REGEXP ''^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}'' THEN STR_TO_DATE(LEFT(a.Answer, 10), ''%Y-%m-%d'') END';
        ELSE
            SET valueExpr = 'a.Answer';
        END IF;
        IF predicate REGEXP '(?i)^(!=|<>|not\\s+in|not\\s+like|not\\s+between)' THEN
            SET @criteriaSql = CONCAT('INSERT IGNORE INTO CriteriaPanelist SELECT a.PanelistId FROM PanelistProfilingData a ',
                'JOIN Panelist p ON p.ID = a.PanelistId AND p.IsActive = 1 WHERE a.QuestionId = ', IFNULL(questionId, 0),
                ' AND a.IsActive = 1 GROUP BY a.PanelistId HAVING SUM(CASE WHEN ', valueExpr, ' ', predicate,
                ' THEN 0 ELSE 1 END) = 0');
        ELSE
            SET @criteriaSql = CONCAT('INSERT IGNORE INTO CriteriaPanelist SELECT DISTINCT a.PanelistId FROM PanelistProfilingData a ',
                'JOIN Panelist p ON p.ID = a.PanelistId AND p.IsActive = 1 WHERE a.QuestionId = ', IFNULL(questionId, 0),
                ' AND a.IsActive = 1 AND ', valueExpr, ' ', predicate);
        END IF;
        PREPARE criteriaStmt FROM @criteriaSql;
        EXECUTE criteriaStmt;
        DEALLOCATE PREPARE criteriaStmt;
    END IF;
END $$

-- Keeps in CriteriaPanelist the panelists of one market (0 or NULL keeps everyone).
DROP PROCEDURE IF EXISTS CriteriaKeepMarket $$
CREATE PROCEDURE CriteriaKeepMarket(IN marketId INT)
BEGIN
    IF IFNULL(marketId, 0) <> 0 THEN
        DELETE c FROM CriteriaPanelist c
        WHERE NOT EXISTS (SELECT 1 FROM Panelist p WHERE p.ID = c.PanelistId AND p.MarketId = marketId);
    END IF;
END $$

-- The scope of a sample, a campaign and an e-mail communique: a sample keeps the panelists of its market
-- (the sample's own, else its project's), a campaign the panelists linked to it, a communique the panelists
-- it went to. A zero id leaves the set as it is.
DROP PROCEDURE IF EXISTS CriteriaKeepScope $$
CREATE PROCEDURE CriteriaKeepScope(IN sampleId INT, IN campaignId INT, IN emailCommuniqueId INT)
BEGIN
    DECLARE sampleMarket INT DEFAULT 0;
    IF IFNULL(sampleId, 0) <> 0 THEN
        SELECT COALESCE(NULLIF(s.MarketId, 0), pr.MarketId, 0) INTO sampleMarket
        FROM ProjectSample s LEFT JOIN Project pr ON pr.ID = s.ProjectId WHERE s.ID = sampleId;
        CALL CriteriaKeepMarket(sampleMarket);
    END IF;
    IF IFNULL(campaignId, 0) <> 0 THEN
        DELETE c FROM CriteriaPanelist c
        WHERE NOT EXISTS (SELECT 1 FROM PanelistCampaign pc
                          WHERE pc.PanelistId = c.PanelistId AND pc.CampaignId = campaignId AND pc.IsActive = 1);
    END IF;
    IF IFNULL(emailCommuniqueId, 0) <> 0 THEN
        DELETE c FROM CriteriaPanelist c
        WHERE NOT EXISTS (SELECT 1 FROM EmailCommuniquePanelist ep
                          WHERE ep.PanelistId = c.PanelistId AND ep.EmailCommuniqueId = emailCommuniqueId);
    END IF;
END $$

-- The panelists who meet one criterion, over the whole panel or within a sample, campaign or communique.
DROP PROCEDURE IF EXISTS PanelistByCriteriaGet $$
CREATE PROCEDURE PanelistByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT, IN SampleId INT,
    IN CampaignId INT, IN EmailCommuniqueId INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(SampleId, CampaignId, EmailCommuniqueId);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
END $$

-- The panelists of a sample's market whose answer to a city question is one of the cities listed in @Answer
-- ("Pune,Mumbai", the caller having cut the quotes off): the answer itself or, for a question with answer
-- choices, the text of the chosen answer.
DROP PROCEDURE IF EXISTS PanelistByCitiesGet_new $$
CREATE PROCEDURE PanelistByCitiesGet_new(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT, IN SampleId INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS CriteriaPanelist;
    CREATE TEMPORARY TABLE CriteriaPanelist (PanelistId INT PRIMARY KEY);
    INSERT IGNORE INTO CriteriaPanelist
    SELECT a.PanelistId
    FROM PanelistProfilingData a
    JOIN Panelist p ON p.ID = a.PanelistId AND p.IsActive = 1
    LEFT JOIN AnswerChoice ac ON ac.QuestionId = a.QuestionId AND CAST(ac.ID AS CHAR) = TRIM(a.Answer)
    WHERE a.QuestionId = QuesionId AND a.IsActive = 1
      AND (FIND_IN_SET(TRIM(a.Answer), REGEXP_REPLACE(TRIM(Answer), '\\s*,\\s*', ',')) > 0
           OR FIND_IN_SET(TRIM(ac.AnswerChoiceText), REGEXP_REPLACE(TRIM(Answer), '\\s*,\\s*', ',')) > 0);
    CALL CriteriaKeepScope(SampleId, 0, 0);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
END $$

-- Like PanelistByCriteriaGet within a sample, but whole rows: the panelist and the value the criterion was
-- tested on (the internal field under its field name, or the profile answer as Answer). A non-zero
-- @ProjectQuotaId keeps the panelists who have a survey in that project.
DROP PROCEDURE IF EXISTS PanelistByCriteriaGetInternalFields $$
CREATE PROCEDURE PanelistByCriteriaGetInternalFields(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT,
    IN SampleId INT, IN ProjectQuotaId INT)
BEGIN
    DECLARE fieldName VARCHAR(200);
    DECLARE categoryName VARCHAR(200) DEFAULT '';
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(SampleId, 0, 0);
    IF IFNULL(ProjectQuotaId, 0) <> 0 THEN
        DELETE c FROM CriteriaPanelist c
        WHERE NOT EXISTS (SELECT 1 FROM PanelistSurvey ps WHERE ps.PanelistID = c.PanelistId AND ps.ProjectID = ProjectQuotaId);
    END IF;
    SELECT TRIM(qc.CategoryName) INTO categoryName FROM QuestionCategory qc WHERE qc.ID = Category LIMIT 1;
    SELECT REPLACE(TRIM(f.FieldName), '`', '') INTO fieldName FROM InternalFields f WHERE f.ID = QuesionId LIMIT 1;
    IF categoryName = 'Internal Fields' AND IFNULL(fieldName, '') <> '' THEN
        IF fieldName = 'Age' THEN
            SELECT c.PanelistId, TIMESTAMPDIFF(YEAR, p.DateOfBirth, CURDATE()) AS Age
            FROM CriteriaPanelist c JOIN Panelist p ON p.ID = c.PanelistId ORDER BY c.PanelistId;
        ELSE
            SET @criteriaSql = CONCAT('SELECT c.PanelistId, p.`', fieldName, '` FROM CriteriaPanelist c ',
                'JOIN Panelist p ON p.ID = c.PanelistId ORDER BY c.PanelistId');
            PREPARE criteriaStmt FROM @criteriaSql;
            EXECUTE criteriaStmt;
            DEALLOCATE PREPARE criteriaStmt;
        END IF;
    ELSE
        SELECT c.PanelistId, GROUP_CONCAT(a.Answer ORDER BY a.ID SEPARATOR ',') AS Answer
        FROM CriteriaPanelist c
        LEFT JOIN PanelistProfilingData a ON a.PanelistId = c.PanelistId AND a.QuestionId = QuesionId AND a.IsActive = 1
        GROUP BY c.PanelistId ORDER BY c.PanelistId;
    END IF;
END $$

-- The panelists of a market who meet one criterion (market reports and routing).
DROP PROCEDURE IF EXISTS PanelistCountByCriteriaGet $$
CREATE PROCEDURE PanelistCountByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT, IN MarketId INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepMarket(MarketId);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
END $$

-- As PanelistCountByCriteriaGet, then the report's base: the number of active panelists of the market who
-- answered the question (who have a value in the internal field).
DROP PROCEDURE IF EXISTS PanelistCountByCriteriaGet_Overloaded $$
CREATE PROCEDURE PanelistCountByCriteriaGet_Overloaded(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT,
    IN MarketId INT)
BEGIN
    DECLARE baseCount INT DEFAULT 0;
    CALL CriteriaMatch(QuesionId, '!= \'\'', Category);
    CALL CriteriaKeepMarket(MarketId);
    SELECT COUNT(*) INTO baseCount FROM CriteriaPanelist;
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepMarket(MarketId);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
    SELECT baseCount AS TotalBaseCount;
END $$

-- The panelists of the whole panel who meet one criterion, for a new bucket.
DROP PROCEDURE IF EXISTS PanelistCountByCriteriaGetForNewBucket $$
CREATE PROCEDURE PanelistCountByCriteriaGetForNewBucket(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    SELECT c.PanelistId FROM CriteriaPanelist c ORDER BY c.PanelistId;
END $$

-- The panelists who meet one criterion and are due a reminder: invited to the sample (to any sample of
-- @ProjectID when @IsAProjectLevelReminder is 1) and not yet at a final survey status.
DROP PROCEDURE IF EXISTS ReminderPanelistByCriteriaGet $$
CREATE PROCEDURE ReminderPanelistByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT, IN SampleId INT,
    IN CampaignId INT, IN EmailCommuniqueId INT, IN ProjectID INT, IN IsAProjectLevelReminder INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(0, CampaignId, EmailCommuniqueId);
    SELECT c.PanelistId FROM CriteriaPanelist c
    WHERE EXISTS (SELECT 1 FROM PanelistSurvey ps JOIN SurveyStatus st ON st.ID = ps.PanelistSurveyStatus
                  WHERE ps.PanelistID = c.PanelistId AND ps.IsActive = 1 AND st.IsFinal = 0
                    AND (CASE WHEN IFNULL(IsAProjectLevelReminder, 0) = 1 THEN ps.ProjectID = ProjectID
                              ELSE ps.SampleID = SampleId END))
    ORDER BY c.PanelistId;
END $$

-- The panelists who meet one criterion, were sent the send-out @SendOutID and have not opened it.
DROP PROCEDURE IF EXISTS SendOutReminderPanelistByCriteriaGet $$
CREATE PROCEDURE SendOutReminderPanelistByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT,
    IN SampleId INT, IN CampaignId INT, IN EmailCommuniqueId INT, IN SendOutID INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(SampleId, 0, EmailCommuniqueId);
    SELECT c.PanelistId FROM CriteriaPanelist c
    WHERE EXISTS (SELECT 1 FROM SendOutPECampaignPanelist r
                  WHERE r.PanelistID = c.PanelistId AND r.SendOutPECampaignID = SendOutID AND r.IsEmailOpened = 0)
    ORDER BY c.PanelistId;
END $$

-- The panelists who meet one criterion and completed the sample (any sample of @ProjectID when
-- @IsAProjectLevelReminder is 1): the completes that a quota cell counts.
DROP PROCEDURE IF EXISTS QuotaMonitorPanelistByCriteriaGet $$
CREATE PROCEDURE QuotaMonitorPanelistByCriteriaGet(IN QuesionId INT, IN Answer LONGTEXT, IN Category INT,
    IN SampleId INT, IN CampaignId INT, IN EmailCommuniqueId INT, IN ProjectID INT, IN IsAProjectLevelReminder INT)
BEGIN
    CALL CriteriaMatch(QuesionId, Answer, Category);
    CALL CriteriaKeepScope(0, CampaignId, EmailCommuniqueId);
    SELECT c.PanelistId FROM CriteriaPanelist c
    WHERE EXISTS (SELECT 1 FROM PanelistSurvey ps JOIN SurveyStatus st ON st.ID = ps.PanelistSurveyStatus
                  WHERE ps.PanelistID = c.PanelistId AND ps.IsActive = 1 AND st.StatusName = 'Completed'
                    AND (CASE WHEN IFNULL(IsAProjectLevelReminder, 0) = 1 THEN ps.ProjectID = ProjectID
                              ELSE ps.SampleID = SampleId END))
    ORDER BY c.PanelistId;
END $$

-- The sampling facts of the given panelists (@PanelistIds: one id a row): response rate and the bucket they
-- are in with its priority and whether it is included (2 when the panelist is in no bucket). Ranked buckets
-- come first by priority, panelists in no bucket last, each by response rate; @Count > 0 keeps that many.
DROP PROCEDURE IF EXISTS PanelistByIdsGet $$
CREATE PROCEDURE PanelistByIdsGet(IN PanelistIds LONGTEXT, IN `Count` INT)
BEGIN
    DECLARE limitCount INT DEFAULT IF(IFNULL(`Count`, 0) > 0, `Count`, 2147483647);
    SELECT p.ID AS PanelistId, p.ResponseRate, IFNULL(b.ID, 0) AS BucketId, IFNULL(b.Priority, 0) AS BucketPriority,
        IFNULL(b.IsIncluded, 2) AS IsBucketIncluded
    FROM (SELECT DISTINCT t.id FROM JSON_TABLE(IFNULL(PanelistIds, '[]'), '$[*]' COLUMNS(id INT PATH '$[0]')) AS t) ids
    JOIN Panelist p ON p.ID = ids.id
    LEFT JOIN PanelistBucket pb
        ON pb.ID = (SELECT MIN(x.ID) FROM PanelistBucket x WHERE x.PanelistId = p.ID AND x.IsActive = 1)
    LEFT JOIN Buckets b ON b.ID = pb.BucketId
    ORDER BY (IFNULL(b.Priority, 0) = 0), IFNULL(b.Priority, 0), p.ResponseRate DESC, p.ID
    LIMIT limitCount;
END $$

DELIMITER ;
