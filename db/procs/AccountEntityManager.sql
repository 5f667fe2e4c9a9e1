-- Procedures of AccountEntityManager: client accounts (an origin parent in a region) for RFPs.
DELIMITER $$

-- One account with the names of its look-ups.
DROP PROCEDURE IF EXISTS spLoadFieldsbasedonAccountEntity $$
CREATE PROCEDURE spLoadFieldsbasedonAccountEntity(IN accountentityid INT)
BEGIN
    SELECT a.ID, a.ID AS AccountEntityID, a.AccountEntityName, IFNULL(a.AccountRegionID, 0) AS AccountRegionID,
        r.AccountRegionName, IFNULL(a.AccountManagerID, 0) AS AccountManagerID, m.AccountManagerName,
        IFNULL(a.OriginParentID, 0) AS OriginParentID, o.OriginParentName, IFNULL(a.AccountLeadID, 0) AS AccountLeadID,
        l.AccountLeadName, IFNULL(a.SalesID, 0) AS SalesID, s.SalesLead, IFNULL(a.ClientCategoryID, 0) AS ClientCategoryID,
        cc.ClientCategoryName, IFNULL(a.ClientID, 0) AS ClientID, c.ClientName, a.Isapproved, a.IsActive,
        a.CreatedBy, a.CreatedDate, a.ModifiedBy, a.ModifiedDate
    FROM AccountEntity a
    LEFT JOIN AccountRegion r ON r.ID = a.AccountRegionID
    LEFT JOIN AccountManager m ON m.ID = a.AccountManagerID
    LEFT JOIN OriginParent o ON o.ID = a.OriginParentID
    LEFT JOIN AccountLead l ON l.ID = a.AccountLeadID
    LEFT JOIN SalesLead s ON s.ID = a.SalesID
    LEFT JOIN ClientCategory cc ON cc.ID = a.ClientCategoryID
    LEFT JOIN Client c ON c.ID = a.ClientID
    WHERE (accountentityid IS NULL OR a.ID = accountentityid) AND a.IsActive = 1
    ORDER BY a.AccountEntityName, a.ID;
END $$

DROP PROCEDURE IF EXISTS SPgetaccountentitydetails $$
CREATE PROCEDURE SPgetaccountentitydetails()
BEGIN
    CALL spLoadFieldsbasedonAccountEntity(NULL);
END $$

-- A new RFP client: the origin parent, region, account manager, AD lead and sales owner are found
-- by name or added; the account of that parent in that region is found or added (not yet
-- approved); the office location with its contact is added. Answers the account, then the office.
DROP PROCEDURE IF EXISTS SaveRfpClientDetails $$
CREATE PROCEDURE SaveRfpClientDetails(IN OriginParentName VARCHAR(200), IN AccountManager VARCHAR(200),
    IN ADLead VARCHAR(200), IN AccountFocus VARCHAR(500), IN City VARCHAR(100), IN ClientName VARCHAR(200),
    IN OfficeLocation VARCHAR(200), IN EmailId VARCHAR(200), IN CreatedBy VARCHAR(50), IN Region VARCHAR(200),
    IN SalesOwner VARCHAR(200), IN Designation VARCHAR(200), IN PhoneNo VARCHAR(50))
BEGIN
    DECLARE parentId, regionId, managerId, leadId, salesId, accountId, officeId INT;
    DECLARE creator INT DEFAULT IFNULL(CAST(NULLIF(TRIM(CreatedBy), '') AS INT), 0);

    SET parentId = (SELECT o.ID FROM OriginParent o WHERE o.OriginParentName = OriginParentName LIMIT 1);
    IF parentId IS NULL THEN
        INSERT INTO OriginParent (OriginParentName) VALUES (OriginParentName);
        SET parentId = LAST_INSERT_ID();
    END IF;
    SET regionId = (SELECT r.ID FROM AccountRegion r WHERE r.AccountRegionName = Region LIMIT 1);
    IF regionId IS NULL AND IFNULL(Region, '') <> '' THEN
        INSERT INTO AccountRegion (AccountRegionName) VALUES (Region);
        SET regionId = LAST_INSERT_ID();
    END IF;
    SET managerId = (SELECT m.ID FROM AccountManager m WHERE m.AccountManagerName = AccountManager LIMIT 1);
    IF managerId IS NULL AND IFNULL(AccountManager, '') <> '' THEN
        INSERT INTO AccountManager (AccountManagerName) VALUES (AccountManager);
        SET managerId = LAST_INSERT_ID();
    END IF;
    SET leadId = (SELECT l.ID FROM AccountLead l WHERE l.AccountLeadName = ADLead LIMIT 1);
    IF leadId IS NULL AND IFNULL(ADLead, '') <> '' THEN
        INSERT INTO AccountLead (AccountLeadName) VALUES (ADLead);
        SET leadId = LAST_INSERT_ID();
    END IF;
    SET salesId = (SELECT s.ID FROM SalesLead s WHERE s.SalesLead = SalesOwner LIMIT 1);
    IF salesId IS NULL AND IFNULL(SalesOwner, '') <> '' THEN
        INSERT INTO SalesLead (SalesLead) VALUES (SalesOwner);
        SET salesId = LAST_INSERT_ID();
    END IF;

    SET accountId = (SELECT a.ID FROM AccountEntity a
                     WHERE a.OriginParentID = parentId AND a.AccountRegionID <=> regionId AND a.IsActive = 1 LIMIT 1);
    IF accountId IS NULL THEN
        INSERT INTO AccountEntity (AccountEntityName, AccountRegionID, AccountManagerID, OriginParentID, AccountLeadID,
            SalesID, AccountFocus, Isapproved, CreatedBy, CreatedDate)
        VALUES (CONCAT_WS(' - ', OriginParentName, NULLIF(Region, '')), regionId, managerId, parentId, leadId, salesId,
            AccountFocus, 0, creator, NOW());
        SET accountId = LAST_INSERT_ID();
    ELSE
        UPDATE AccountEntity a
        SET a.AccountManagerID = IFNULL(managerId, a.AccountManagerID), a.AccountLeadID = IFNULL(leadId, a.AccountLeadID),
            a.SalesID = IFNULL(salesId, a.SalesID), a.AccountFocus = IFNULL(AccountFocus, a.AccountFocus),
            a.ModifiedBy = creator, a.ModifiedDate = NOW()
        WHERE a.ID = accountId;
    END IF;

    INSERT INTO OfficeLocation (AccountEntityId, OfficeLocation, City, EmailId, ClientName, SalesOwner, PhoneNumber,
        Designation, CreatedBy, CreatedDate)
    VALUES (accountId, OfficeLocation, City, EmailId, ClientName, SalesOwner, PhoneNo, Designation, creator, NOW());
    SET officeId = LAST_INSERT_ID();

    CALL spLoadFieldsbasedonAccountEntity(accountId);
    SELECT o.ID, o.AccountEntityId, o.OfficeLocation, o.City, o.EmailId, o.ClientName, o.SalesOwner, o.PhoneNumber,
        o.Designation
    FROM OfficeLocation o WHERE o.ID = officeId;
END $$

DELIMITER ;
