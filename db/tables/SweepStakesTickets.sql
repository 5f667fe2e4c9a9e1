-- Tickets sold: each for a draw in a market, paid by a points transaction (PanelistIncentive, IsRedemption 1).
CREATE TABLE SweepStakesTickets (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    Ticket VARCHAR(50) NOT NULL,
    DrawMarketGroupID INT NOT NULL,
    PanelistId INT NULL,
    PanellistIncentiveID INT NULL,
    TicketStatusID INT NOT NULL DEFAULT 1,
    CreatedDate DATETIME NULL,
    KEY IX_SweepStakesTickets_Group (DrawMarketGroupID),
    KEY IX_SweepStakesTickets_Panelist (PanelistId)
);
