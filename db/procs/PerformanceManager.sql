-- Procedures of PerformanceManager: index maintenance, as MariaDB offers it. InnoDB has no per-index
-- rebuild: OPTIMIZE TABLE rebuilds the table with all its indexes and frees the unused space.
DELIMITER $$

-- Every index of this database with the free (fragmented) share of its table, most fragmented first.
DROP PROCEDURE IF EXISTS Reindexingcalculation $$
CREATE PROCEDURE Reindexingcalculation()
BEGIN
    SELECT t.TABLE_NAME AS TableName, s.INDEX_NAME AS IndexName, t.TABLE_ROWS AS TableRows,
        t.DATA_LENGTH + t.INDEX_LENGTH AS UsedBytes, t.DATA_FREE AS FreeBytes,
        ROUND(IFNULL(t.DATA_FREE * 100 / NULLIF(t.DATA_LENGTH + t.INDEX_LENGTH + t.DATA_FREE, 0), 0), 2) AS FragmentationPercent
    FROM information_schema.TABLES t
    JOIN (SELECT DISTINCT st.TABLE_NAME, st.INDEX_NAME FROM information_schema.STATISTICS st
          WHERE st.TABLE_SCHEMA = DATABASE()) s ON s.TABLE_NAME = t.TABLE_NAME
    WHERE t.TABLE_SCHEMA = DATABASE() AND t.TABLE_TYPE = 'BASE TABLE'
    ORDER BY FragmentationPercent DESC, t.TABLE_NAME, s.INDEX_NAME;
END $$

-- Rebuilds the table of the given index; answers OPTIMIZE TABLE's report. An unknown table or index is refused.
DROP PROCEDURE IF EXISTS Autoreindexing $$
CREATE PROCEDURE Autoreindexing(IN Tablename VARCHAR(64), IN `Index` VARCHAR(64))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM information_schema.STATISTICS st
                   WHERE st.TABLE_SCHEMA = DATABASE() AND st.TABLE_NAME = Tablename AND st.INDEX_NAME = `Index`) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such table and index';
    END IF;
    SET @pms_reindex = CONCAT('OPTIMIZE TABLE `', REPLACE(Tablename, '`', '``'), '`');
    PREPARE reindex FROM @pms_reindex;
    EXECUTE reindex;
    DEALLOCATE PREPARE reindex;
END $$

DELIMITER ;
