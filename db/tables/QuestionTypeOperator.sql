CREATE TABLE QuestionTypeOperator (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    QuestionTypeID INT NOT NULL,
    OperatorID INT NOT NULL,
    IsVisible TINYINT(1) NOT NULL DEFAULT 1,
    KEY IX_QuestionTypeOperator_Type (QuestionTypeID)
);
