-- The prizes of a draw; PrizeTypeID is the prize's place (1 = first prize), the order winners are drawn in.
CREATE TABLE DrawPrizeGroup (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    DrawID INT NOT NULL,
    PrizeID INT NOT NULL,
    PrizeTypeID INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    CreatedDate DATETIME NULL,
    KEY IX_DrawPrizeGroup_Draw (DrawID)
);
