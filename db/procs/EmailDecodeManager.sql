-- Procedures of EmailDecodeManager: an address beside its encoded form, with retention flags.
DELIMITER $$

DROP PROCEDURE IF EXISTS sp_SaveDecodedMail $$
CREATE PROCEDURE sp_SaveDecodedMail(IN Email VARCHAR(200), IN EncodedMail VARCHAR(500),
    IN ThirtyDaysRetention TINYINT(1), IN sixtyDaysRetention TINYINT(1), IN ninetyDaysRetention TINYINT(1))
BEGIN
    INSERT INTO EmailDecode (Email, EncodedMail, ThirtyDaysRetention, SixtyDaysRetention, NinetyDaysRetention,
        CreatedDate)
    VALUES (Email, EncodedMail, IFNULL(ThirtyDaysRetention, 0), IFNULL(sixtyDaysRetention, 0),
        IFNULL(ninetyDaysRetention, 0), NOW())
    ON DUPLICATE KEY UPDATE EncodedMail = VALUES(EncodedMail), ThirtyDaysRetention = VALUES(ThirtyDaysRetention),
        SixtyDaysRetention = VALUES(SixtyDaysRetention), NinetyDaysRetention = VALUES(NinetyDaysRetention),
        ModifiedDate = NOW();
END $$

DELIMITER ;
