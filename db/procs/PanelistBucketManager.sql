-- Procedures of PanelistBucketManager: which panelists fall in which bucket.
DELIMITER $$

DROP PROCEDURE IF EXISTS PanelistBucketGet $$
CREATE PROCEDURE PanelistBucketGet(IN ID INT, IN BucketId INT, IN PanelistId INT)
BEGIN
    SELECT pb.ID, pb.BucketId, b.BucketName, pb.PanelistId, pb.IsActive, pb.CreatedBy, pb.CreatedDate, pb.ModifiedBy, pb.ModifiedDate
    FROM PanelistBucket pb JOIN Buckets b ON b.ID = pb.BucketId
    WHERE pb.IsActive = 1 AND (ID IS NULL OR pb.ID = ID) AND (BucketId IS NULL OR pb.BucketId = BucketId)
      AND (PanelistId IS NULL OR pb.PanelistId = PanelistId)
    ORDER BY pb.ID;
END $$

-- A panelist is in one bucket at a time: saving moves the panelist's row to the bucket.
DROP PROCEDURE IF EXISTS PanelistBucketSave $$
CREATE PROCEDURE PanelistBucketSave(IN ID INT, IN BucketId INT, IN BucketName VARCHAR(200), IN PanelistId INT)
BEGIN
    DECLARE savedId INT DEFAULT NULLIF(ID, 0);
    IF savedId IS NULL THEN
        SELECT pb.ID INTO savedId FROM PanelistBucket pb WHERE pb.PanelistId = PanelistId LIMIT 1;
    END IF;
    IF savedId IS NULL THEN
        INSERT INTO PanelistBucket (BucketId, PanelistId, CreatedDate) VALUES (BucketId, PanelistId, NOW());
        SET savedId = LAST_INSERT_ID();
    ELSE
        UPDATE PanelistBucket pb SET pb.BucketId = BucketId, pb.PanelistId = IFNULL(PanelistId, pb.PanelistId),
            pb.IsActive = 1, pb.ModifiedDate = NOW()
        WHERE pb.ID = savedId;
    END IF;
    CALL PanelistBucketGet(savedId, NULL, NULL);
END $$

-- PanelistIds: a comma-separated list.
DROP PROCEDURE IF EXISTS PanelistBucketGetByPanelistIds $$
CREATE PROCEDURE PanelistBucketGetByPanelistIds(IN PanelistIds LONGTEXT)
BEGIN
    SELECT pb.ID, pb.BucketId, b.BucketName, pb.PanelistId
    FROM PanelistBucket pb JOIN Buckets b ON b.ID = pb.BucketId AND b.IsActive = 1
    WHERE pb.IsActive = 1 AND FIND_IN_SET(pb.PanelistId, REPLACE(IFNULL(PanelistIds, ''), ' ', '')) > 0
    ORDER BY pb.BucketId, pb.PanelistId;
END $$

DELIMITER ;
