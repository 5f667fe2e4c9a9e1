-- How often a draw recurs: the next draw comes IntervalMonths months and IntervalDays days later (both 0: once).
CREATE TABLE DrawFrequency (
    ID INT AUTO_INCREMENT PRIMARY KEY,
    DrawFrequency VARCHAR(50) NOT NULL,
    IntervalDays INT NOT NULL DEFAULT 0,
    IntervalMonths INT NOT NULL DEFAULT 0
);
