-- Procedures of SQSManager (SQSmanager.cs): the SQS queues the bounce reader polls, and the bounces it records.
DELIMITER $$

DROP PROCEDURE IF EXISTS GETSQS $$
CREATE PROCEDURE GETSQS()
BEGIN
    SELECT q.ID, q.QueueName, q.QueueUrl, q.IsActive FROM SQSQueue q WHERE q.IsActive = 1 ORDER BY q.ID;
END $$

-- MessageIdTable: rows of (MessageId, Email, BounceType). A message bounced again counts once more.
DROP PROCEDURE IF EXISTS BounceUpdate $$
CREATE PROCEDURE BounceUpdate(IN MessageIdTable LONGTEXT)
BEGIN
    INSERT INTO BouncedEmail (MessageId, Email, BounceType, BounceCount, BouncedDate)
    SELECT t.MessageId, t.Email, t.BounceType, 1, NOW()
    FROM JSON_TABLE(MessageIdTable, '$[*]' COLUMNS (MessageId VARCHAR(200) PATH '$[0]', Email VARCHAR(200) PATH '$[1]',
        BounceType VARCHAR(100) PATH '$[2]')) AS t
    WHERE t.MessageId IS NOT NULL
    ON DUPLICATE KEY UPDATE BounceCount = BouncedEmail.BounceCount + 1, BouncedDate = NOW(),
        BounceType = IFNULL(VALUES(BounceType), BouncedEmail.BounceType), Email = IFNULL(VALUES(Email), BouncedEmail.Email);
END $$

DELIMITER ;
