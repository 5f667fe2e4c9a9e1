/*
 * Sends panelist registration data to stored procedures and reads back the registered panelist
 * plus campaign settings. saveSubidforCoregistration records a subid against a panelist and
 * reports success as a bool. The two Register methods build a command and call
 * SqlHelper.GetDataSet. They then map row 0 of table 0 to a Panelist and row 0 of table 1 to the
 * MobileAPIRegistration settings, so both procedures must return their result sets in that order.
 * None of the three methods rethrows: errors are logged and the default result is returned, either
 * false or a MobileAPIRegistration whose fields were never filled.
 */
namespace PMSBL.Manager
{
    using PMSBL.Entity;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using PMSDAL;
    using PMSBL.Entity.PSWebService;

    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {

        public bool saveSubidforCoregistration(int panelistid,int subid)
        {
            // Stays false when ExecuteQuery throws, because the exception is logged and swallowed.
            bool IsSuccess = false;
            try
            {
                SqlCommand cmd = new SqlCommand("spSubidsave");

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@panelistid", panelistid);
                cmd.Parameters.AddWithValue("@subid", subid);
                SqlHelper helper = new SqlHelper();
                // The bool comes straight from SqlHelper.ExecuteQuery.
                IsSuccess = helper.ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return IsSuccess;
        }


        /// <summary>
        /// city and zip default to empty strings, which keeps their parameters off the command;
        /// Historyid defaults to 0 and iscar to false, and both are always sent.
        /// </summary>
        public MobileAPIRegistration RegisterPanelistwithcar(string fname, string lname, string eid, string dob, string gender, int campaignId, string city = "", string zip = "", int Historyid = 0,bool iscar=false)
        {
            DataSet ds = new DataSet();
            MobileAPIRegistration registerObj = new MobileAPIRegistration();
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText ="dbo.spRegisterPanelistregistrationwithcar";
                cmd.Parameters.Add(new SqlParameter("@FirstName", fname));
                cmd.Parameters.Add(new SqlParameter("@LastName", lname));
                cmd.Parameters.Add(new SqlParameter("@EmailId", eid));
                cmd.Parameters.Add(new SqlParameter("@Gender", gender));
                cmd.Parameters.Add(new SqlParameter("@DateOfBirth", dob));
                cmd.Parameters.Add(new SqlParameter("@CampaignId", campaignId));
                // Only an empty string leaves @City out: city "" sends no @City at all, while any
                // other value is added as is. Zip follows the same rule below.
                if (city != "")
                    cmd.Parameters.Add(new SqlParameter("@City", city));

                if (zip != "")
                    cmd.Parameters.Add(new SqlParameter("@Zip", zip));
                cmd.Parameters.Add(new SqlParameter("@ishavecar", iscar));
                cmd.Parameters.Add(new SqlParameter("@Historyid", Historyid));
                SqlHelper helper = new SqlHelper();
                ds = helper.GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Each result set is optional: no rows in table 0 leaves Panalist unset,
                        // and a missing or empty second table leaves the three settings at their
                        // defaults.
                        registerObj.Panalist = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0]);
                    }
                    if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                    {
                        registerObj.ISQualityFollup = ds.Tables[1].Rows[0]["ISQUALITYFOLLOWUP"].ToBooleanSafe();
                        registerObj.PanelistCampaignID = ds.Tables[1].Rows[0]["PANELISTCAMPAIGNID"].ToIntSafe();
                        registerObj.LanguageId = ds.Tables[1].Rows[0]["LANGUAGEID"].ToIntSafe();
                    }
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return registerObj;
        }


        /// <summary>
        /// panelistProfileList becomes a table-valued parameter and each pair in list becomes a
        /// named parameter; IsNew chooses which of the two registration procedures runs.
        /// </summary>
        public MobileAPIRegistration RegisterPanelistWebAPI(List<PanelistProfilingData> panelistProfileList, List<KeyValuePair<String, Object>> list, bool IsNew = false)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            MobileAPIRegistration registerObj = new MobileAPIRegistration();
            // Column order and types must match the structured table type the procedure declares,
            // because SqlClient maps table-valued parameter columns by position; QuestionId,
            // CreatedBy and ModifiedBy are short here.
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("PanelistId", typeof(int));
            dt.Columns.Add("QuestionId", typeof(short));
            dt.Columns.Add("Answer", typeof(string));
            dt.Columns.Add("CreatedBy", typeof(short));
            dt.Columns.Add("CreatedDate", typeof(DateTime));
            dt.Columns.Add("ModifiedBy", typeof(short));
            dt.Columns.Add("ModifiedDate", typeof(DateTime));
            dt.Columns.Add("Comments", typeof(string));

            try
            {
               
                // A null profile list skips the database call entirely and returns the empty
                // registration object; an empty list still calls the procedure, with a zero-row
                // table.
                if (panelistProfileList != null)
                {
                    
                    if (panelistProfileList.Count > 0)
                    {
                        

                        foreach (PanelistProfilingData item in panelistProfileList)
                        {
                            // Values are added by position in the same order as the columns above;
                            // dates and comments pass through the Safe conversion helpers first.
                            dt.Rows.Add(item.ID, item.PanelistId, item.QuestionId, item.Answer, item.CreatedBy, item.CreatedDate.ToDateTimeSafe(), item.ModifiedBy, item.ModifiedDate.ToDateTimeSafe(), item.Comments.ToStringSafe());

                        }
                        
                    }
                    SqlParameter parameter = new SqlParameter("@PanelistProfilingData", dt);
                    parameter.SqlDbType = SqlDbType.Structured;
                    SqlCommand cmd = new SqlCommand();
                    cmd.CommandType = CommandType.StoredProcedure;

                    if (IsNew)
                        cmd.CommandText = "dbo.spWebAPIRegisterPanelist_new";
                    else
                        cmd.CommandText = "dbo.spWebAPIRegisterPanelist";


                    // Each key is used verbatim as the parameter name, so it must match a
                    // parameter of the chosen procedure; a null list throws here and ends in the
                    // logging catch.
                    foreach (var item in list)
                    {
                        cmd.Parameters.Add(new SqlParameter(item.Key, item.Value));
                    }
                    // The structured parameter goes in after the caller's pairs; stored-procedure
                    // parameters bind by name, so its place in the collection does not matter.
                    cmd.Parameters.Add(parameter);
                    SqlHelper helper = new SqlHelper();
                    ds = helper.GetDataSet(cmd);
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            registerObj.Panalist = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0]);
                        }
                        // Besides the three settings the older method reads, this block also takes
                        // dialing codes, links and the mobile number length. Every listed column
                        // must exist in table 1, or the row indexer throws; the catch then returns
                        // the object with Panalist and any earlier fields already filled.
                        if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                        {
                            registerObj.ISQualityFollup = ds.Tables[1].Rows[0]["ISQUALITYFOLLOWUP"].ToBooleanSafe();
                            registerObj.PanelistCampaignID = ds.Tables[1].Rows[0]["PANELISTCAMPAIGNID"].ToIntSafe();
                            registerObj.LanguageId = ds.Tables[1].Rows[0]["LANGUAGEID"].ToIntSafe();
                            registerObj.ISDCode = ds.Tables[1].Rows[0]["ISDCode"].ToStringSafe();
                            registerObj.CountryCode = ds.Tables[1].Rows[0]["CountryCode"].ToStringSafe();
                            registerObj.FBLink = ds.Tables[1].Rows[0]["FBLink"].ToStringSafe();
                            registerObj.TandCLink = ds.Tables[1].Rows[0]["TandCLink"].ToStringSafe();
                            registerObj.PPLink = ds.Tables[1].Rows[0]["PPLink"].ToStringSafe();
                            registerObj.MobileNumberMaxLength = ds.Tables[1].Rows[0]["MobileNumberMaxLength"].ToIntSafe();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return registerObj;
        }
       
    }
}
