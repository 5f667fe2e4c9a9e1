-- Project closures and their vendor costs: the procedures of dbopDAL and opBAL.
DELIMITER $$

DROP PROCEDURE IF EXISTS insertclosure $$
CREATE PROCEDURE insertclosure(IN Pid INT, IN Invnum VARCHAR(100), IN InvDate DATETIME, IN Invamt DOUBLE,
    IN InvCurr VARCHAR(10), IN completes INT, IN LOI DOUBLE, IN notes TEXT, IN Tcost DOUBLE, IN TCurr VARCHAR(10),
    IN Pcost DOUBLE, IN PCurr VARCHAR(10), IN Hcost DOUBLE, IN HCurr VARCHAR(10), IN Dcost DOUBLE, IN DCurr VARCHAR(10),
    IN Ocost DOUBLE, IN OCurr VARCHAR(10), IN created INT, IN cdate DATETIME)
BEGIN
    INSERT INTO ProjectClosure (ProjectId, InvoiceNumber, InvoiceDate, InvoiceAmount, InvoiceCurrency, Completes, LOI, Notes,
        Tcost, TCurr, Pcost, PCurr, Hcost, HCurr, Dcost, DCurr, Ocost, OCurr, CreatedBy, CreatedDate)
    VALUES (Pid, Invnum, InvDate, Invamt, InvCurr, completes, LOI, notes,
        Tcost, TCurr, Pcost, PCurr, Hcost, HCurr, Dcost, DCurr, Ocost, OCurr, created, cdate);
    SELECT LAST_INSERT_ID() AS ID;
END $$

DROP PROCEDURE IF EXISTS insertVcost $$
CREATE PROCEDURE insertVcost(IN PCid INT, IN Pid INT, IN Vid INT, IN CPI DOUBLE, IN CPIcurr VARCHAR(10), IN Completes INT,
    IN cost DOUBLE, IN created INT, IN cdate DATETIME)
BEGIN
    INSERT INTO ProjectVendorCost (ProjectClosureId, ProjectId, VendorId, CPI, CPICurrency, Completes, Cost, CreatedBy, CreatedDate)
    VALUES (PCid, Pid, Vid, CPI, CPIcurr, Completes, cost, created, cdate);
    SELECT LAST_INSERT_ID() AS ID;
END $$

DROP PROCEDURE IF EXISTS getClosureid $$
CREATE PROCEDURE getClosureid(IN Invnumber VARCHAR(100))
BEGIN
    SELECT c.ID FROM ProjectClosure c WHERE c.InvoiceNumber = Invnumber ORDER BY c.ID DESC LIMIT 1;
END $$

DROP PROCEDURE IF EXISTS SpgetProjectclosuredetails $$
CREATE PROCEDURE SpgetProjectclosuredetails(IN Projectid INT)
BEGIN
    SELECT c.ID, c.ProjectId, c.InvoiceNumber, c.InvoiceDate, c.InvoiceAmount, c.InvoiceCurrency, c.Completes, c.LOI, c.Notes,
        c.Tcost, c.TCurr, c.Pcost, c.PCurr, c.Hcost, c.HCurr, c.Dcost, c.DCurr, c.Ocost, c.OCurr, c.CreatedBy, c.CreatedDate
    FROM ProjectClosure c WHERE c.ProjectId = Projectid ORDER BY c.ID;
END $$

DROP PROCEDURE IF EXISTS SpgetVendorcostdetails $$
CREATE PROCEDURE SpgetVendorcostdetails(IN Projectid INT)
BEGIN
    SELECT v.ID, v.ProjectClosureId, v.ProjectId, v.VendorId, v.CPI, v.CPICurrency, v.Completes, v.Cost, v.CreatedBy, v.CreatedDate
    FROM ProjectVendorCost v WHERE v.ProjectId = Projectid ORDER BY v.ID;
END $$

DELIMITER ;
