/*
 * Runs the closure stored procedures for opBAL. Each insert or lookup method builds a
 * StoredProcedure command, hands it to a new SqlHelper and passes the scalar text it gets back to
 * ToIntSafe. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PMSDAL;

/// <summary>
/// Data access of opBAL: project closures (invoice and cost heads) and their vendor costs.
/// </summary>
public class dbopDAL
{
    /// <summary>
    /// Records a project's closure and returns its new id.
    /// </summary>
    public int insertclosure(int Pid, string Invnum, DateTime InvDate, double Invamt, string InvCurr, int completes, double LOI, string notes, double Tcost, string TCurr, double Pcost, string PCurr, double Hcost, string HCurr, double Dcost, string DCurr, double Ocost, string OCurr, int created, DateTime cdate)
    {
        SqlCommand command = new SqlCommand("dbo.insertclosure");
        command.CommandType = CommandType.StoredProcedure;
        // Parameter types are inferred from the arguments, so the double amounts go as float and
        // the dates as datetime. A null string argument reaches the procedure as SQL NULL through
        // SqlHelper.Prepare.
        command.Parameters.AddRange(new[] {
            new SqlParameter("@Pid", Pid), new SqlParameter("@Invnum", Invnum), new SqlParameter("@InvDate", InvDate),
            new SqlParameter("@Invamt", Invamt), new SqlParameter("@InvCurr", InvCurr), new SqlParameter("@completes", completes),
            new SqlParameter("@LOI", LOI), new SqlParameter("@notes", notes), new SqlParameter("@Tcost", Tcost),
            new SqlParameter("@TCurr", TCurr), new SqlParameter("@Pcost", Pcost), new SqlParameter("@PCurr", PCurr),
            new SqlParameter("@Hcost", Hcost), new SqlParameter("@HCurr", HCurr), new SqlParameter("@Dcost", Dcost),
            new SqlParameter("@DCurr", DCurr), new SqlParameter("@Ocost", Ocost), new SqlParameter("@OCurr", OCurr),
            new SqlParameter("@created", created), new SqlParameter("@cdate", cdate) });
        // The new id is the first column of the procedure's first row; ExecuteScalar gives an
        // empty string when there is no row.
        return new SqlHelper().ExecuteScalar(command).ToIntSafe();
    }

    /// <summary>
    /// Records one vendor's cost against a closure and returns its new id.
    /// </summary>
    public int insertVcost(int PCid, int Pid, int Vid, double CPI, string CPIcurr, int Completes, double cost, int created, DateTime cdate)
    {
        SqlCommand command = new SqlCommand("dbo.insertVcost");
        command.CommandType = CommandType.StoredProcedure;
        // Same conversion as insertclosure: CPI and cost go as float and the date as datetime.
        command.Parameters.AddRange(new[] {
            new SqlParameter("@PCid", PCid), new SqlParameter("@Pid", Pid), new SqlParameter("@Vid", Vid),
            new SqlParameter("@CPI", CPI), new SqlParameter("@CPIcurr", CPIcurr), new SqlParameter("@Completes", Completes),
            new SqlParameter("@cost", cost), new SqlParameter("@created", created), new SqlParameter("@cdate", cdate) });
        return new SqlHelper().ExecuteScalar(command).ToIntSafe();
    }

    /// <summary>
    /// The id of the closure with this invoice number, or 0.
    /// </summary>
    public int getClosureid(string Invnumber)
    {
        SqlCommand command = new SqlCommand("dbo.getClosureid");
        command.CommandType = CommandType.StoredProcedure;
        // A null invoice number is sent as SQL NULL once Prepare runs.
        command.Parameters.AddWithValue("@Invnumber", Invnumber);
        return new SqlHelper().ExecuteScalar(command).ToIntSafe();
    }

    /// <summary>
    /// Passes any command straight to SqlHelper, which runs it on its own connection and returns
    /// its first result set, or an empty table.
    /// </summary>
    public DataTable GetDataTable(SqlCommand command)
    {
        return new SqlHelper().GetDataTable(command);
    }
}
