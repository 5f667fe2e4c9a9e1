-- The winning tickets of a draw, with the prize each won.
CREATE TABLE DrawWinner (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    DrawID INT NOT NULL,
    TicketID INT NOT NULL,
    PanelistId INT NULL,
    DrawPrizeGroupID INT NULL,
    PrizeID INT NULL,
    PrizeTypeID INT NOT NULL DEFAULT 0,
    CreatedDate DATETIME NULL,
    KEY IX_DrawWinner_Draw (DrawID)
);
