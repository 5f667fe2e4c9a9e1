-- Procedures of BucketsManager: panelist buckets (named criteria with a priority), kept in bucket groups.
DELIMITER $$

DROP PROCEDURE IF EXISTS BucketsGet $$
CREATE PROCEDURE BucketsGet(IN ID INT, IN BucketName VARCHAR(200), IN BucketGroupID INT)
BEGIN
    SELECT b.ID, b.BucketName, b.Criteria, b.IsIncluded, b.Priority, b.BucketGroupID,
        b.IsActive, b.CreatedBy, b.CreatedDate, b.ModifiedBy, b.ModifiedDate
    FROM Buckets b
    WHERE b.IsActive = 1 AND (ID IS NULL OR b.ID = ID) AND (BucketName IS NULL OR b.BucketName = BucketName)
      AND (BucketGroupID IS NULL OR b.BucketGroupID = BucketGroupID)
    ORDER BY b.Priority, b.ID;
END $$

DROP PROCEDURE IF EXISTS BucketsGetbyBucketGroupID $$
CREATE PROCEDURE BucketsGetbyBucketGroupID(IN BucketGroupID INT)
BEGIN
    CALL BucketsGet(NULL, NULL, IFNULL(BucketGroupID, 0));
END $$

DROP PROCEDURE IF EXISTS BucketGroupGet $$
CREATE PROCEDURE BucketGroupGet()
BEGIN
    SELECT g.ID, g.BucketGroupName, g.CreatedDate, (SELECT COUNT(*) FROM Buckets b WHERE b.BucketGroupID = g.ID AND b.IsActive = 1) AS BucketCount
    FROM BucketGroup g WHERE g.IsActive = 1 ORDER BY g.ID;
END $$

-- Internal: upserts the buckets of the TVP (ID, BucketName, Criteria, IsIncluded, IsActive, Priority,
-- CreatedBy, CreatedDate, ModifiedBy, ModifiedDate); new ones go into GroupId.
DROP PROCEDURE IF EXISTS BucketTableMerge $$
CREATE PROCEDURE BucketTableMerge(IN BucketTable LONGTEXT, IN GroupId INT)
BEGIN
    UPDATE Buckets b
    JOIN JSON_TABLE(BucketTable, '$[*]' COLUMNS(bid INT PATH '$[0]', nm VARCHAR(200) PATH '$[1]', crit TEXT PATH '$[2]',
        incl TINYINT PATH '$[3]', active TINYINT PATH '$[4]', prio SMALLINT PATH '$[5]', modBy INT PATH '$[8]')) AS t ON t.bid = b.ID
    SET b.BucketName = t.nm, b.Criteria = t.crit, b.IsIncluded = IFNULL(t.incl, 0), b.IsActive = IFNULL(t.active, 1),
        b.Priority = IFNULL(t.prio, 0), b.ModifiedBy = IFNULL(t.modBy, 0), b.ModifiedDate = NOW();
    INSERT INTO Buckets (BucketName, Criteria, IsIncluded, IsActive, Priority, BucketGroupID, CreatedBy, CreatedDate)
    SELECT t.nm, t.crit, IFNULL(t.incl, 0), IFNULL(t.active, 1), IFNULL(t.prio, 0), GroupId, IFNULL(t.creBy, 0), NOW()
    FROM JSON_TABLE(BucketTable, '$[*]' COLUMNS(bid INT PATH '$[0]', nm VARCHAR(200) PATH '$[1]', crit TEXT PATH '$[2]',
        incl TINYINT PATH '$[3]', active TINYINT PATH '$[4]', prio SMALLINT PATH '$[5]', creBy INT PATH '$[6]')) AS t
    WHERE IFNULL(t.bid, 0) = 0;
END $$

-- Saves the bucket set into the default bucket group (1).
DROP PROCEDURE IF EXISTS BucketsSave $$
CREATE PROCEDURE BucketsSave(IN BucketTable LONGTEXT)
BEGIN
    CALL BucketTableMerge(IFNULL(BucketTable, '[]'), 1);
END $$

-- Saves the bucket set as a new bucket group.
DROP PROCEDURE IF EXISTS BucketsNewSave $$
CREATE PROCEDURE BucketsNewSave(IN BucketTable LONGTEXT)
BEGIN
    INSERT INTO BucketGroup (BucketGroupName, CreatedDate) VALUES ('', NOW());
    UPDATE BucketGroup g SET g.BucketGroupName = CONCAT('Bucket group ', g.ID) WHERE g.ID = LAST_INSERT_ID();
    CALL BucketTableMerge(IFNULL(BucketTable, '[]'), LAST_INSERT_ID());
END $$

DELIMITER ;
