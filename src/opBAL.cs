/*
 * Passes project-closure and vendor-cost values to dbopDAL and builds stored-procedure commands
 * that read them back for one project. Each call creates its own dbopDAL, so no state carries over
 * between calls.
 */
using System;
using System.Data.SqlClient;
using PMSLIB;

public class opBAL
{
    public opBAL()
    {

    }

    /// <summary>
    /// Forwards all twenty arguments unchanged to dbopDAL.insertclosure and returns its integer
    /// result; each cost is paired with its own currency string.
    /// </summary>
    public int insertclosure(int Pid, string Invnum, DateTime InvDate, double Invamt, string InvCurr, int completes, double LOI, string notes, double Tcost, string TCurr, double Pcost, string PCurr, double Hcost, string HCurr, double Dcost, string DCurr, double Ocost, string OCurr, int created, DateTime cdate)
    {

        dbopDAL dal = new dbopDAL();
        try
        {
            return dal.insertclosure(Pid, Invnum, InvDate, Invamt, InvCurr, completes, LOI, notes, Tcost, TCurr, Pcost, PCurr, Hcost, HCurr, Dcost, DCurr, Ocost, OCurr, created, cdate);
        }
        catch (Exception ex)
        {
            // The exception is logged first, then the bare throw rethrows it with its original
            // stack trace.
            ExceptionLogger.Log(ex);
            throw;
        }
        finally
        {
            dal = null;
        }
    }

    /// <summary>
    /// Forwards the vendor-cost values to dbopDAL.insertVcost; unlike insertclosure and
    /// getClosureid, a failure here is rethrown without being logged.
    /// </summary>
    public int insertVcost(int PCid, int Pid, int Vid, double CPI, string CPIcurr, int Completes, double cost, int created, DateTime cdate)
    {

        dbopDAL dal = new dbopDAL();
        try
        {
            return dal.insertVcost(PCid, Pid, Vid, CPI, CPIcurr, Completes, cost, created, cdate);
        }
        catch
        {
            throw;
        }
        finally
        {
            dal = null;
        }
    }

    /// <summary>
    /// Looks up a closure id by invoice number through dbopDAL, logging and then rethrowing any
    /// failure.
    /// </summary>
    public int getClosureid(string Invnumber)
    {

        dbopDAL dal = new dbopDAL();
        try
        {
            return dal.getClosureid(Invnumber);
        }
        catch (Exception ex)
        {
            ExceptionLogger.Log(ex);
            throw;
        }
        finally
        {
            dal = null;
        }
    }

    public System.Data.DataTable ProjectClosuredetails(int Projectid)
    {
        System.Data.DataTable dt = new System.Data.DataTable();
        SqlParameter[] _paramarray ={
                                 new SqlParameter("@Projectid",Projectid)
        }; var _cmdass = new SqlCommand("dbo.SpgetProjectclosuredetails");
        // Without StoredProcedure the name would run as a text batch and @Projectid would not
        // reach the procedure.
        _cmdass.CommandType = System.Data.CommandType.StoredProcedure;
        _cmdass.Parameters.AddRange(_paramarray);
        dbopDAL appDAL = new dbopDAL();
        return appDAL.GetDataTable(_cmdass);
    }
    /// <summary>
    /// Follows the same steps as ProjectClosuredetails but runs SpgetVendorcostdetails.
    /// </summary>
    public System.Data.DataTable Vendorcostdetails(int Projectid)
    {
        System.Data.DataTable dt = new System.Data.DataTable();
        SqlParameter[] _paramarray ={
                                 new SqlParameter("@Projectid",Projectid)
        }; var _cmdass = new SqlCommand("dbo.SpgetVendorcostdetails");
        _cmdass.CommandType = System.Data.CommandType.StoredProcedure;
        _cmdass.Parameters.AddRange(_paramarray);
        dbopDAL appDAL = new dbopDAL();
        return appDAL.GetDataTable(_cmdass);
    }

}
