CREATE TABLE BidDocumentLibrary (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    BidID INT NOT NULL,
    DocumentsLinkID INT NOT NULL,
    KEY IX_BidDocumentLibrary_Bid (BidID)
);
