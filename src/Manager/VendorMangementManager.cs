/*
 * Wraps the vendor and vendor-rating stored procedures in plain C# calls. Each method follows one
 * of two paths. Read methods build a stored-procedure SqlCommand, pass it to a fresh SqlHelper's
 * GetDataTable, keep the result in the shared dt field and return it. Write and path-lookup
 * methods run ExecuteNonQuery and then return the text the procedure put in a 250-character
 * @status output parameter. No call depends on another having run first, and the only state kept
 * between calls is the last table fetched.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PMSDAL;


namespace PMSBL.Manager
{
    /// <summary>
    /// Holds no connection or helper between calls. Every public method builds its own command and
    /// SqlHelper, so any method can be called in any order on the same instance.
    /// </summary>
    public class VendorMangementManager
    {
        #region Constructor

        /// <summary>
        /// Holds the table returned by the most recent read method, which overwrites it each time.
        /// Until the first read it is an empty DataTable created here. Each returned table is the
        /// object GetDataTable produced, so a later call reassigns the field but does not change a
        /// table a caller already holds.
        /// </summary>
        private DataTable dt = new DataTable();
        private DataSet ds = new DataSet();
        private Boolean IsSuccess = true;



        #endregion

        #region Vendor


        /// <summary>
        /// For Geting the vendor count list 
        /// </summary>
        /// <returns></returns>
        public DataTable GetVendorCount()
        {
            // Runs the count procedure with no parameters. The columns and rows of the returned
            // table are whatever the procedure selects.
            SqlCommand cmd = new SqlCommand("dbo.VendorCount ");
            cmd.CommandType = CommandType.StoredProcedure;

            // A new helper is created for every call rather than stored on the instance, so one
            // call leaves nothing behind for the next beyond dt.
            SqlHelper oSqlHelper = new SqlHelper();
            // Replaces whatever table dt held from an earlier call on this instance.
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }

        /// <summary>
        /// For Geting the CountryList 
        /// </summary>
        /// <returns></returns>
        public DataTable GetCountryList()
        {
            // Same read pattern as GetVendorCount: no parameters, and the procedure's result set
            // is returned as a table.
            SqlCommand cmd = new SqlCommand("dbo.GetCountryList ");
            cmd.CommandType = CommandType.StoredProcedure;

            SqlHelper oSqlHelper = new SqlHelper();
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }

        /// <summary>
        /// For Geting the StatusList 
        /// </summary>
        /// <returns></returns>
        public DataTable GetStatusList()
        {
            // Fetches the status values offered for vendors. The procedure is chosen by name here,
            // and its rows are returned unchanged.
            SqlCommand cmd = new SqlCommand("dbo.GetStatusforVendor ");
            cmd.CommandType = CommandType.StoredProcedure;

            SqlHelper oSqlHelper = new SqlHelper();
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }

        /// <summary>
        /// For Geting the Vendor details
        /// </summary>
        /// <returns></returns>
        public DataTable GetVendorDetails()
        {
            // The bracketed form names the procedure the same way as the unbracketed dbo.Name form
            // the other methods use.
            SqlCommand cmd = new SqlCommand("[dbo].[GetVendorDetails]");
            cmd.CommandType = CommandType.StoredProcedure;
            SqlHelper oSqlHelper = new SqlHelper();
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }

        /// <summary>
        /// For Updating the Vendor without link
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="address"></param>
        /// <param name="Tier"></param>
        /// <param name="VendorStatus"></param>
        /// <param name="Audience"></param>
        /// <param name="Methodolgy"></param>
        /// <param name="Remarks"></param>
        /// <param name="Country"></param>
        /// <param name="LogId"></param>
        /// <returns></returns>
        public string UpdateVendor(int id, string name, string address, int Tier, string VendorStatus, string Audience, string Methodolgy, string Remarks, string Country, int LogId)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();

            // Updates a vendor without sending the three document-path parameters that
            // UpdateVendorDetails adds. Any stored paths are therefore left to whatever the
            // procedure does when they are absent.
            SqlCommand cmd = new SqlCommand("dbo.UpdateVendor");
            cmd.CommandType = CommandType.StoredProcedure;
            // With CommandType.StoredProcedure, SqlClient binds parameters by name, so the order
            // of these Add calls does not matter. Each name must match the procedure's declaration
            // exactly, including spellings such as @VenderAdress and @Methodolgy.
            cmd.Parameters.AddWithValue("@ID", id);
            // AddWithValue infers the SQL type from the value: int arguments go as int and strings
            // as nvarchar. A null string leaves the value null, which ADO.NET treats as not
            // supplied, so the procedure's default applies or the call fails.
            cmd.Parameters.AddWithValue("@VendorName", name);
            cmd.Parameters.AddWithValue("@VenderAdress", address);
            cmd.Parameters.AddWithValue("@Tier", Tier);
            cmd.Parameters.AddWithValue("@Vendorstatus", VendorStatus);
            cmd.Parameters.AddWithValue("@Country", Country);
            cmd.Parameters.AddWithValue("@Audience", Audience);
            cmd.Parameters.AddWithValue("@Methodolgy", Methodolgy);
            cmd.Parameters.AddWithValue("@Remarks", Remarks);
            cmd.Parameters.AddWithValue("@ModifiedBy", LogId);
            // Declares the status output. Its Size must be set because a variable-length output
            // parameter needs a buffer length. With 250, a 300-character message comes back as
            // only its first 250 characters.
            cmd.Parameters.Add(new SqlParameter("@status", SqlDbType.VarChar)).Direction = ParameterDirection.Output;
            cmd.Parameters["@status"].Size = 250;
            // The output value is filled in only once execution finishes. Reading @status before
            // this line would give nothing useful.
            oSqlHelper.ExecuteNonQuery(cmd);

            // If the procedure never assigns @status, its Value is DBNull, whose ToString is an
            // empty string. Callers then receive "" rather than null. Any exception from the
            // helper propagates, since nothing here catches it.
            return cmd.Parameters["@status"].Value.ToString();
        }

        /// <summary>
        /// For Updating the Vendor 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="address"></param>
        /// <param name="Tier"></param>
        /// <param name="VendorStatus"></param>
        /// <param name="Audience"></param>
        /// <param name="Methodolgy"></param>
        /// <param name="Remarks"></param>
        /// <param name="Country"></param>
        /// <param name="BookPath"></param>
        /// <param name="RatePath"></param>
        /// <param name="E28Path"></param>
        /// <param name="LogId"></param>
        /// <returns></returns>
        public string UpdateVendorDetails(int id, string name, string address, int Tier, string VendorStatus, string Audience, string Methodolgy, string Remarks, string Country, string BookPath, string RatePath, string E28Path, int LogId)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();

            // Full update that also sends the three document paths. BookPath goes to
            // @PanelBookPath and RatePath to @RateCardPath, so the argument names differ from the
            // procedure's names.
            SqlCommand cmd = new SqlCommand("dbo.UpdateVendorDetails");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ID", id);
            cmd.Parameters.AddWithValue("@VendorName", name);
            cmd.Parameters.AddWithValue("@VenderAdress", address);
            cmd.Parameters.AddWithValue("@Tier", Tier);
            cmd.Parameters.AddWithValue("@Vendorstatus", VendorStatus);
            cmd.Parameters.AddWithValue("@Country", Country);
            cmd.Parameters.AddWithValue("@Audience", Audience);
            cmd.Parameters.AddWithValue("@Methodolgy", Methodolgy);
            cmd.Parameters.AddWithValue("@Remarks", Remarks);
            cmd.Parameters.AddWithValue("@E28Path", E28Path);
            cmd.Parameters.AddWithValue("@PanelBookPath", BookPath);
            cmd.Parameters.AddWithValue("@RateCardPath", RatePath);
            // The caller's login id is recorded as the modifier. InsertVendorDetails sends the
            // same value as @CreatedBy instead.
            cmd.Parameters.AddWithValue("@ModifiedBy", LogId);
            cmd.Parameters.Add(new SqlParameter("@status", SqlDbType.VarChar)).Direction = ParameterDirection.Output;
            cmd.Parameters["@status"].Size = 250;
            oSqlHelper.ExecuteNonQuery(cmd);

            return cmd.Parameters["@status"].Value.ToString();
        }
        /// <summary>
        /// For Deleting the Vendor details
        /// </summary>
        /// <param name="id"></param>
        /// <param name="LogId"></param>
        /// <returns></returns>
        public string DeleteVendorDetails(int id, int LogId)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();
            // Removes a vendor by id and returns the procedure's status text the same way the
            // update methods do.
            SqlCommand cmd = new SqlCommand("dbo.DeleteVendorDetails");
            cmd.CommandType = CommandType.StoredProcedure;
            
           cmd.Parameters.AddWithValue("@ID", id);
            // Here the caller's id goes to @UserID, not to @ModifiedBy as in the updates.
            cmd.Parameters.AddWithValue("@UserID", LogId);
            cmd.Parameters.Add(new SqlParameter("@status", SqlDbType.VarChar)).Direction = ParameterDirection.Output;
            cmd.Parameters["@status"].Size = 250;
            oSqlHelper.ExecuteNonQuery(cmd);

            return cmd.Parameters["@status"].Value.ToString();
        }

        /// <summary>
        /// For Inserting the Vendor details
        /// </summary>
        /// <param name="name"></param>
        /// <param name="address"></param>
        /// <param name="Tier"></param>
        /// <param name="VendorStatus"></param>
        /// <param name="Audience"></param>
        /// <param name="Methodolgy"></param>
        /// <param name="Remarks"></param>
        /// <param name="Country"></param>
        /// <param name="BookPath"></param>
        /// <param name="RatePath"></param>
        /// <param name="E28Path"></param>
        /// <param name="LogId"></param>
        /// <returns></returns>
        public string InsertVendorDetails(string name, string address, int Tier, string VendorStatus, string Audience, string Methodolgy, string Remarks, string Country, string BookPath, string RatePath, string E28Path, int LogId)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();

            // Takes the same fields as UpdateVendorDetails but sends no @ID. Whatever key the new
            // row gets is not returned here; only the status text is.
            SqlCommand cmd = new SqlCommand("dbo.InsertVendorDetails");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@VendorName", name);
            cmd.Parameters.AddWithValue("@VenderAdress", address);
            cmd.Parameters.AddWithValue("@Tier", Tier);
            cmd.Parameters.AddWithValue("@Vendorstatus", VendorStatus);
            cmd.Parameters.AddWithValue("@Country", Country);
            cmd.Parameters.AddWithValue("@Audience", Audience);
            cmd.Parameters.AddWithValue("@Methodolgy", Methodolgy);
            cmd.Parameters.AddWithValue("@Remarks", Remarks);
            cmd.Parameters.AddWithValue("@E28Path", E28Path);
            cmd.Parameters.AddWithValue("@PanelBookPath", BookPath);
            cmd.Parameters.AddWithValue("@RateCardPath", RatePath);
            cmd.Parameters.AddWithValue("@CreatedBy", LogId);
            // Same 250-character status output as the other write methods, read back after
            // ExecuteNonQuery on the next lines.
            cmd.Parameters.Add(new SqlParameter("@status", SqlDbType.VarChar)).Direction = ParameterDirection.Output;
            cmd.Parameters["@status"].Size = 250;
            oSqlHelper.ExecuteNonQuery(cmd);
            return cmd.Parameters["@status"].Value.ToString();
        }

        /// <summary>
        ///For Searching the Vendor details based on name
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public DataTable SearchVendorDetails(string Name)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();

            // The one-argument overload filters by name only, through its own procedure. The
            // two-argument overload below uses a different procedure.
            SqlCommand cmd = new SqlCommand("dbo.SearchBasedonName");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@VendorName", Name);
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }
        /// <summary>
        ///For Searching the Vendor details based on Country
        /// </summary>
        /// <param name="Country"></param>
        /// <returns></returns>
        public DataTable SearchDetails(string Country)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();

            // Filters by country alone. Despite its different method name, it follows the same
            // read pattern as the name search.
            SqlCommand cmd = new SqlCommand("dbo.SearchBasedonCountry");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@Country", Country);
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }

        /// <summary>
        ///For Searching the Vendor details based on name and Country
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Country"></param>
        /// <returns></returns>
        public DataTable SearchVendorDetails(string Name, string Country)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();

            // Sends both filters to a third procedure. Which overload runs is decided at compile
            // time by the number of string arguments, not by whether a value is empty.
            SqlCommand cmd = new SqlCommand("dbo.SearchVendorDetails");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@VendorName", Name);
            cmd.Parameters.AddWithValue("@Country", Country);
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }

        /// <summary>
        /// For Getting Data Based on edit 
        /// </summary>       
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetDataonEdit(int ID)
        {
            // Loads one vendor's row or rows by id for editing. The exact columns come from the
            // procedure.
            SqlCommand cmd = new SqlCommand("dbo.GetDataonEdit ");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ID", ID);
            SqlHelper oSqlHelper = new SqlHelper();

            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }


        /// <summary>
        /// For Getting Data Based on edit 
        /// </summary>       
        /// <param name="ID"></param>
        /// <returns></returns>
        public DataTable GetDataonEditlink(int ID)
        {
            // Same id-based lookup as GetDataonEdit but through the procedure with the link
            // suffix. The two may return different column sets.
            SqlCommand cmd = new SqlCommand("dbo.GetDataonEditlink ");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ID", ID);
            SqlHelper oSqlHelper = new SqlHelper();
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }
        /// <summary>
        /// For Geting the File path
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string GetFilepath(int ID)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();
            // Returns a single path through the @status output rather than a result set, so the
            // same 250-character cap applies. An id with no match yields "" if the procedure
            // leaves the output unset.
            SqlCommand cmd = new SqlCommand("dbo.[GetFilepath]");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ID", ID);
            cmd.Parameters.Add(new SqlParameter("@status", SqlDbType.VarChar)).Direction = ParameterDirection.Output;
            cmd.Parameters["@status"].Size = 250;
            oSqlHelper.ExecuteNonQuery(cmd);

            return cmd.Parameters["@status"].Value.ToString();
        }

        /// <summary>
        /// For Geting the Rate path
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string GetRatepath(int ID)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();
            // Same output-parameter lookup as GetFilepath, against the rate-path procedure.
            SqlCommand cmd = new SqlCommand("dbo.[GetRatepath]");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ID", ID);
            cmd.Parameters.Add(new SqlParameter("@status", SqlDbType.VarChar)).Direction = ParameterDirection.Output;
            cmd.Parameters["@status"].Size = 250;
            oSqlHelper.ExecuteNonQuery(cmd);

            return cmd.Parameters["@status"].Value.ToString();
        }

        /// <summary>
        /// For Geting the E path
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string GetEpath(int ID)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();
            // Third path lookup of the same shape. Only the procedure name differs from
            // GetFilepath and GetRatepath.
            SqlCommand cmd = new SqlCommand("dbo.[GetEpath]");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ID", ID);
            cmd.Parameters.Add(new SqlParameter("@status", SqlDbType.VarChar)).Direction = ParameterDirection.Output;
            cmd.Parameters["@status"].Size = 250;
            oSqlHelper.ExecuteNonQuery(cmd);

            return cmd.Parameters["@status"].Value.ToString();
        }


        /// <summary>
        /// For Inserting the ratings
        /// </summary>
        /// <param name="ProjectId"></param>
        /// <param name="VendorId"></param>
        /// <param name="Feasibility"></param>
        /// <param name="PriceCompetiveness"></param>
        /// <param name="QualityOfSamples"></param>
        /// <param name="Delivery"></param>
        /// <param name="PositiveComments"></param>
        /// <param name="NegativeComments"></param>
        /// <param name="Rating"></param>
        /// <param name="LogId"></param>
        /// <returns></returns>
        public string InsertRatings(int ProjectId, int VendorId, Decimal Feasibility, Decimal PriceCompetiveness,
        Decimal QualityOfSamples, Decimal Delivery, string PositiveComments, string NegativeComments, Decimal Rating, int LogId)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();

            // Stores one rating row for a vendor on a project. The overall Rating is passed in as
            // given; it is not computed from the four component scores in this method.
            SqlCommand cmd = new SqlCommand("dbo.InsertRating");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ProjectId", ProjectId);
            cmd.Parameters.AddWithValue("@VendorId", VendorId);
            cmd.Parameters.AddWithValue("@Feasibility", Feasibility);
            // Decimal arguments are sent as SQL decimal, with precision and scale inferred from
            // each value. For example, 4.5m goes with scale 1, leaving any rounding to the
            // procedure's declared type.
            cmd.Parameters.AddWithValue("@PriceCompetiveness", PriceCompetiveness);
            cmd.Parameters.AddWithValue("@QualityOfSamples", QualityOfSamples);
            cmd.Parameters.AddWithValue("@Delivery", Delivery);
            cmd.Parameters.AddWithValue("@PositiveComments", PositiveComments);
            cmd.Parameters.AddWithValue("@NegativeComments", NegativeComments);
            cmd.Parameters.AddWithValue("@Rating", Rating);
            cmd.Parameters.AddWithValue("@CreatedBy", LogId);
            cmd.Parameters.Add(new SqlParameter("@status", SqlDbType.VarChar)).Direction = ParameterDirection.Output;
            cmd.Parameters["@status"].Size = 250;
            // The status text is read after execution, as in the vendor write methods.
            oSqlHelper.ExecuteNonQuery(cmd);
            return cmd.Parameters["@status"].Value.ToString();
        }

        /// <summary>
        /// For Geting the vendor list
        /// </summary>
        /// <param name="ProjectID"></param>
        /// <returns></returns>
        public DataTable GetVendorList(int ProjectID)
        {
            // Lists the vendors tied to one project, which is the project id InsertRatings and
            // CheckForRatings also take.
            SqlCommand cmd = new SqlCommand("dbo.GetVendorFromProject");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ProjectID", ProjectID);

            SqlHelper oSqlHelper = new SqlHelper();

            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }
        /// <summary>
        /// For Geting the Information of the vendors selected based on id
        /// </summary>
        /// <param name="VendorId"></param>
        /// <returns></returns>
        public DataTable GetInfoText(string VendorId)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();
            // The vendor id arrives as a string and is sent as nvarchar. Any conversion to a
            // number is left to the procedure.
            SqlCommand cmd = new SqlCommand("dbo.GetInfoText");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@VendorID", VendorId);
            oSqlHelper.ExecuteNonQuery(cmd);
            // The table returned comes from this GetDataTable call on the same command object.
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }
            /// <summary>
        /// For Checking if the rating is given for the vendor in the project
        /// </summary>
        /// <param name="ProjectId"></param>
        /// <param name="VendorId"></param>
        /// <returns></returns>
        public DataTable CheckForRatings(int ProjectId, int VendorId)
        {
            string strstatus = string.Empty;
            SqlHelper oSqlHelper = new SqlHelper();
            // Returns the procedure's rows for the project and vendor pair rather than a status
            // string. A caller decides from the table whether a rating exists.
            SqlCommand cmd = new SqlCommand("dbo.CheckForRatings");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@ProjectId", ProjectId);
            cmd.Parameters.AddWithValue("@VendorId", VendorId);
            oSqlHelper.ExecuteNonQuery(cmd);
            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }
            /// <summary>
        /// For Geting the detailed rating for the vendor for matrix feature
        /// </summary>
        /// <param name="VendorID"></param>
        /// <returns></returns>
        public DataTable GetdetailedRatinglist(int VendorID)
        {
            // Returns the per-rating rows for one vendor across projects.
            SqlCommand cmd = new SqlCommand("dbo.GetdetailedRatinglist ");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@VendorID", VendorID);


            SqlHelper oSqlHelper = new SqlHelper();

            dt = oSqlHelper.GetDataTable(cmd);
            return dt;
        }
        #endregion
       
    }



}
