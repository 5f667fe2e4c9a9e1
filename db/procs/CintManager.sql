-- Procedures of CintManager (and the same look-up in OBRELINManager): external vendors' respondents.
DELIMITER $$

-- The project of a respondent's unique id.
DROP PROCEDURE IF EXISTS API_GetProjectIdByUniqueId $$
CREATE PROCEDURE API_GetProjectIdByUniqueId(IN UniqueId VARCHAR(100))
BEGIN
    SELECT x.ProjectID FROM PanelistSurvey x WHERE x.UniqueID = UniqueId;
END $$

DELIMITER ;
