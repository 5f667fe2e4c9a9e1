CREATE TABLE AnswerChoice (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    QuestionId INT NOT NULL,
    AnswerChoiceText TEXT NULL,
    AnswerChoiceSequence INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    KEY IX_AnswerChoice_Question (QuestionId)
);
