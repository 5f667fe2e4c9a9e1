-- Procedures of PanelistSuspectManager: panelists that clients flagged as suspect, and their warning mails.
DELIMITER $$

-- Saves the uploaded rows (Panelistid, remark, suspectedBy, createdby, createdDate) of existing panelists.
-- Result sets: the rows saved, then the panelist ids of the upload that are not panelists.
DROP PROCEDURE IF EXISTS PanelistSuspectedListSave $$
CREATE PROCEDURE PanelistSuspectedListSave(IN PanelistSuspectedTbl LONGTEXT)
BEGIN
    DECLARE vFirst INT;
    DROP TEMPORARY TABLE IF EXISTS tmpSuspect;
    CREATE TEMPORARY TABLE tmpSuspect AS
    SELECT t.RowNo, t.PanelistId, t.Remark, t.SuspectedBy, IFNULL(t.CreatedBy, 0) AS CreatedBy,
        IF(YEAR(t.CreatedDate) < 1900, NULL, t.CreatedDate) AS CreatedDate,
        EXISTS(SELECT 1 FROM Panelist p WHERE p.ID = t.PanelistId) AS Found
    FROM JSON_TABLE(IFNULL(PanelistSuspectedTbl, '[]'), '$[*]' COLUMNS(RowNo FOR ORDINALITY, PanelistId INT PATH '$[0]',
         Remark TEXT PATH '$[1]', SuspectedBy VARCHAR(200) PATH '$[2]', CreatedBy INT PATH '$[3]',
         CreatedDate DATETIME PATH '$[4]')) t;
    SET vFirst = IFNULL((SELECT MAX(s.ID) FROM PanelistSuspect s), 0);
    INSERT INTO PanelistSuspect (PanelistId, Remark, SuspectedByClientName, IsWarningMailSent, CreatedBy, CreatedDate)
    SELECT t.PanelistId, t.Remark, t.SuspectedBy, 0, t.CreatedBy, IFNULL(t.CreatedDate, NOW())
    FROM tmpSuspect t WHERE t.Found = 1 ORDER BY t.RowNo;
    SELECT s.ID, s.PanelistId, s.Remark, s.SuspectedByClientName, s.IsWarningMailSent, s.CreatedDate
    FROM PanelistSuspect s WHERE s.ID > vFirst ORDER BY s.ID;
    SELECT t.PanelistId FROM tmpSuspect t WHERE t.Found = 0 ORDER BY t.RowNo;
END $$

-- The suspects still to be warned, with what the warning mail needs.
DROP PROCEDURE IF EXISTS SendmailSuspectedPanelist $$
CREATE PROCEDURE SendmailSuspectedPanelist()
BEGIN
    SELECT s.ID, s.PanelistId, p.Email, p.FirstName, p.LastName, p.LanguageId, s.Remark, s.SuspectedByClientName, s.CreatedDate
    FROM PanelistSuspect s JOIN Panelist p ON p.ID = s.PanelistId
    WHERE s.IsWarningMailSent = 0 AND s.IsActive = 1 AND IFNULL(p.Email, '') <> ''
    ORDER BY s.ID;
END $$

-- Marks the suspects whose warning mail went out (IDTable: rows holding the suspect row's ID).
DROP PROCEDURE IF EXISTS PanelistSuspectisMaillSentStatusUpdate $$
CREATE PROCEDURE PanelistSuspectisMaillSentStatusUpdate(IN IDTable LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpSuspectIds;
    CREATE TEMPORARY TABLE tmpSuspectIds AS
    SELECT t.ID FROM JSON_TABLE(IFNULL(IDTable, '[]'), '$[*]' COLUMNS(ID INT PATH '$[0]')) t;
    UPDATE PanelistSuspect s JOIN tmpSuspectIds t ON t.ID = s.ID
    SET s.IsWarningMailSent = 1, s.MailSentDate = NOW(), s.ModifiedDate = NOW();
END $$

DELIMITER ;
