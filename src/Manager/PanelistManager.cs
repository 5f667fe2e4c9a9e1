/*
 * Data access for panelists: each public method wraps one stored procedure or one base-class
 * Get/Save call and maps the returned rows into Panelist entities, related entities, DataTables or
 * simple flags. The PanelistValidate family sends login details to dbo.PANELISTVERIFY and reads
 * either an error row or a panelist row. Other methods cover unsubscription, mobile and email
 * checks, survey lists with encrypted campaign links, archive jobs, upload comparison and web API
 * logins. Flags inherited from the base class (AppendGetSetAfterProcName,
 * ExcludedAllOneToManyFieldsForGet, ExcludedFieldsForSave) are set on the instance before Get or
 * Save and are not reset afterwards, so they carry over to later calls on the same object. Error
 * handling varies by method: many log through ExceptionLogger and return a default value, some
 * rethrow, and some have no handler at all.
 */
using DataAccess.UDT;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using PMSBL.Entity;
using PMSDAL;
using System.Xml.Linq;
using PMSBL.Entity.PSWebService;
using PMSLIB;
namespace PMSBL.Manager
{
    /// <summary>
    /// Typed to Panelist through BaseParentChildEntity, so the inherited Get, Save and
    /// ConvertToEntity calls produce and accept Panelist objects unless a method names another type
    /// explicitly.
    /// </summary>
    public class PanelistManager : BaseParentChildEntity<Panelist>
    {
        /// <summary>
        /// Sets up exclusions and a single child mapping once per instance. IsActive is left out of
        /// both save and get. The mapping links the entity property PanelistProfilingData, keyed by
        /// the parent's ID column, to rows in table PanelistProfilingData whose PanelistId column
        /// holds that ID. The child side has no entity field name, only the database column.
        /// </summary>
        public PanelistManager()
        {
            ExcludedFieldsForSave = new string[] { "IsActive" };
            ExcludedFieldsForGet = new string[] { "IsActive" };
            List<ChildEntityInfo> childEntityInfoList = new List<ChildEntityInfo>();
            childEntityInfoList.Add(new ChildEntityInfo { ParentProperty = new FieldMapping() { EntityFieldName = "PanelistProfilingData", DatabaseFieldName = "ID" },  ChildProperty = new FieldMapping() { EntityFieldName = null, DatabaseFieldName = "PanelistId" }, TableName = "PanelistProfilingData" });
            ChildEntityInfoList = childEntityInfoList;

        }

        /// <summary>
        /// Looks up panelists through the base Get with an Email and Password filter, and returns
        /// the list exactly as Get produces it.
        /// </summary>
        public List<Panelist> PanelistGetByIdPassword(String email, String pwd)
        {

            // Filter keys for the base Get are written without the "@" prefix. The lists passed
            // straight to SqlHelper.GetDataTable elsewhere in this class do use the prefix, so
            // keep each form with its own call path.
            List<KeyValuePair<String, Object>> parPanelist = new List<KeyValuePair<string, object>>();
            parPanelist.Add(new KeyValuePair<string, object>("Email", email));
            parPanelist.Add(new KeyValuePair<string, object>("Password", pwd));
            // Each method here that calls the base Get or Save sets this flag to true first, and
            // it stays true on the instance afterwards.
            AppendGetSetAfterProcName = true;
            return Get(parPanelist);
        }

        /// <summary>
        /// Runs dbo.PanelisChangePassword with the password and id as string parameters and returns
        /// whatever table the procedure yields. There is no handler here, so database errors reach
        /// the caller.
        /// </summary>
        public DataTable ChangePassword(String Password, String Id)
        {
            DataTable dt = new DataTable();

            List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();

            parPanelist.Add(new KeyValuePair<string, string>("@Password", Password));
            parPanelist.Add(new KeyValuePair<string, string>("@Id", Id));

            // This call replaces the empty table created above, so that placeholder is only the
            // value seen before the call returns.
            dt = new SqlHelper().GetDataTable("dbo.PanelisChangePassword", parPanelist);

            return dt;

        }

        /// <summary>
        /// Saves through the base Save with IsActive excluded and reports success as a bool. The
        /// result is true only when Save returns an entity whose ID is non-zero. For example, a
        /// returned ID of 57 gives true, while a returned ID of 0 or a null result gives false.
        /// </summary>
        public bool SavePanelist(Panelist panelist)
        {
            AppendGetSetAfterProcName = true;
            // This writes the instance property, so the same exclusion array stays in effect for
            // later saves on this object.
            ExcludedFieldsForSave = new string[] { "IsActive" };
            AppendGetSetAfterProcName = true;
            Panelist panelistobj = Save(panelist, ExcludedFieldsForSave);

            if (panelistobj != null)
            {
                if (panelistobj.ID != 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The parameter carries the same name as the inherited property and shadows it inside this
        /// method. The caller's array therefore goes to Save, and the instance's own
        /// ExcludedFieldsForSave is left unchanged. The success rule matches the other overload:
        /// non-null with a non-zero ID.
        /// </summary>
        public bool SavePanelist(Panelist panelist, string[] ExcludedFieldsForSave)
        {
            AppendGetSetAfterProcName = true;
            Panelist panelistobj = Save(panelist, ExcludedFieldsForSave);


            if (panelistobj != null)
            {
                if (panelistobj.ID != 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches through the base Get without filters. Whatever value
        /// ExcludedAllOneToManyFieldsForGet was last given on this instance still applies.
        /// </summary>
        public List<Panelist> PanelistGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }

        /// <summary>
        /// Filtered fetch. The child-exclusion flag is not touched here, so a previous
        /// PanelistValidate call (which sets it true) or PanelistGet(list, bool) call decides
        /// whether child collections are loaded.
        /// </summary>
        public List<Panelist> PanelistGet(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }
        public List<Panelist> PanelistGet(List<KeyValuePair<string, object>> list, bool isExcludeChild)
        {
            // Stored on the instance, so it also governs later calls to the other PanelistGet
            // overloads on this object until something sets it again.
            ExcludedAllOneToManyFieldsForGet = isExcludeChild;
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        /// <summary>
        /// Returns the base Save result directly, including a null or an entity with ID 0, and
        /// leaves the success check to the caller.
        /// </summary>
        public Panelist PanelistSave(Panelist Obj)
        {
            AppendGetSetAfterProcName = true;
            return Save(Obj);
        }

        /// <summary>
        /// Checks email and password against dbo.PANELISTVERIFY for a session. The session's
        /// DeviceId is sent when it is non-null; otherwise its IP is sent, so only one of the two
        /// ever reaches the procedure. There are three possible results: a Panelist that carries
        /// only ErrorMessage, a Panelist mapped from the first row, or null when the table has no
        /// rows.
        /// </summary>
        public Panelist PanelistValidate(String email, String pwd, PanelistSession panelistSessionObj)
        {
            Panelist panelistobj = null;

            AppendGetSetAfterProcName = true;
            // Set to true before the lookup and left true on the instance, which affects later
            // PanelistGet calls on the same object.
            ExcludedAllOneToManyFieldsForGet = true;

            List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();
            parPanelist.Add(new KeyValuePair<string, string>("@EMAIL", email));
            parPanelist.Add(new KeyValuePair<string, string>("@PASSWORD", pwd));
            parPanelist.Add(new KeyValuePair<string, string>("@SESSIONID", panelistSessionObj.PSessionId));
            if (panelistSessionObj.DeviceId != null)
            {
                parPanelist.Add(new KeyValuePair<string, string>("@DeviceId", panelistSessionObj.DeviceId));
            }
            else
            {
                parPanelist.Add(new KeyValuePair<string, string>("@IP", panelistSessionObj.IP));
            }

            DataTable dt = new SqlHelper().GetDataTable("dbo.PANELISTVERIFY", parPanelist);
            // The presence of an ErrorMessage column alone marks the result as a failure, whatever
            // other columns come back. Only the first row's message is copied into an otherwise
            // empty Panelist.
            if (dt.Columns["ErrorMessage"] != null)
            {
                panelistobj = new Panelist();
                panelistobj.ErrorMessage = dt.Rows[0]["ErrorMessage"].ToString();
                return panelistobj;
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                // Only the first row is mapped. Any extra rows the procedure returns are ignored.
                panelistobj = ConvertToEntity<Panelist>(dt.Rows[0], null, null);
            }
            return panelistobj;
        }

        /// <summary>
        /// Uses the same parameters and result rules as the email/password PanelistValidate. The
        /// only difference is that the table is read through SqlHelper.GetDataTablerussia instead
        /// of GetDataTable.
        /// </summary>
        public Panelist PanelistValidateRussia(String email, String pwd, PanelistSession panelistSessionObj)
        {
            Panelist panelistobj = null;

            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;

            List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();
            parPanelist.Add(new KeyValuePair<string, string>("@EMAIL", email));
            parPanelist.Add(new KeyValuePair<string, string>("@PASSWORD", pwd));
            parPanelist.Add(new KeyValuePair<string, string>("@SESSIONID", panelistSessionObj.PSessionId));
            if (panelistSessionObj.DeviceId != null)
            {
                parPanelist.Add(new KeyValuePair<string, string>("@DeviceId", panelistSessionObj.DeviceId));
            }
            else
            {
                parPanelist.Add(new KeyValuePair<string, string>("@IP", panelistSessionObj.IP));
            }

            DataTable dt = new SqlHelper().GetDataTablerussia("dbo.PANELISTVERIFY", parPanelist);
            if (dt.Columns["ErrorMessage"] != null)
            {
                panelistobj = new Panelist();
                panelistobj.ErrorMessage = dt.Rows[0]["ErrorMessage"].ToString();
                return panelistobj;
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                panelistobj = ConvertToEntity<Panelist>(dt.Rows[0], null, null);
            }
            return panelistobj;
        }
        /// <summary>
        /// Verification overload that also sends TwitterId and FacebookId. Email, password and both
        /// social ids are always added to the list, even when they keep their null defaults. How a
        /// null value becomes a procedure parameter is decided inside SqlHelper. The DeviceId-or-IP
        /// choice and the result handling match the other PanelistValidate overloads.
        /// </summary>
        public Panelist PanelistValidate(PanelistSession panelistSessionObj, string TwitterUserID = null, string FacebookUserID = null, string email = null, String pwd = null)
        {
            Panelist panelistobj = null;

            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;

            List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();
            parPanelist.Add(new KeyValuePair<string, string>("@EMAIL", email));
            parPanelist.Add(new KeyValuePair<string, string>("@PASSWORD", pwd));
            parPanelist.Add(new KeyValuePair<string, string>("@SESSIONID", panelistSessionObj.PSessionId));
            parPanelist.Add(new KeyValuePair<string, string>("@TwitterId", TwitterUserID));
            parPanelist.Add(new KeyValuePair<string, string>("@FacebookId", FacebookUserID));

            if (panelistSessionObj.DeviceId != null)
            {
                parPanelist.Add(new KeyValuePair<string, string>("@DeviceId", panelistSessionObj.DeviceId));
            }
            else
            {
                parPanelist.Add(new KeyValuePair<string, string>("@IP", panelistSessionObj.IP));
            }

            DataTable dt = new SqlHelper().GetDataTable("dbo.PANELISTVERIFY", parPanelist);
            if (dt.Columns["ErrorMessage"] != null)
            {
                panelistobj = new Panelist();
                panelistobj.ErrorMessage = dt.Rows[0]["ErrorMessage"].ToString();
                return panelistobj;
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                panelistobj = ConvertToEntity<Panelist>(dt.Rows[0], null, null);
            }
            return panelistobj;
        }

        /// <summary>
        /// Same parameters as the session-first PanelistValidate overload, read through
        /// SqlHelper.GetDataTablerussia; error-column and first-row handling are unchanged.
        /// </summary>
        public Panelist PanelistValidateRussia(PanelistSession panelistSessionObj, string TwitterUserID = null, string FacebookUserID = null, string email = null, String pwd = null)
        {
            Panelist panelistobj = null;

            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;

            List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();
            parPanelist.Add(new KeyValuePair<string, string>("@EMAIL", email));
            parPanelist.Add(new KeyValuePair<string, string>("@PASSWORD", pwd));
            parPanelist.Add(new KeyValuePair<string, string>("@SESSIONID", panelistSessionObj.PSessionId));
            parPanelist.Add(new KeyValuePair<string, string>("@TwitterId", TwitterUserID));
            parPanelist.Add(new KeyValuePair<string, string>("@FacebookId", FacebookUserID));

            if (panelistSessionObj.DeviceId != null)
            {
                parPanelist.Add(new KeyValuePair<string, string>("@DeviceId", panelistSessionObj.DeviceId));
            }
            else
            {
                parPanelist.Add(new KeyValuePair<string, string>("@IP", panelistSessionObj.IP));
            }

            DataTable dt = new SqlHelper().GetDataTablerussia("dbo.PANELISTVERIFY", parPanelist);
            if (dt.Columns["ErrorMessage"] != null)
            {
                panelistobj = new Panelist();
                panelistobj.ErrorMessage = dt.Rows[0]["ErrorMessage"].ToString();
                return panelistobj;
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                panelistobj = ConvertToEntity<Panelist>(dt.Rows[0], null, null);
            }
            return panelistobj;
        }
        /// <summary>
        /// A call that passes only email, password and session binds to the three-parameter
        /// overload above. C# prefers the candidate that needs no default values filled in. This
        /// overload is chosen only when TwitterUserID or FacebookUserID is supplied.
        /// </summary>
        public Panelist PanelistValidate(String email, String pwd, PanelistSession panelistSessionObj, string TwitterUserID = null, string FacebookUserID = null)
        {
            Panelist panelistobj = null;

            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;

            List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();
            parPanelist.Add(new KeyValuePair<string, string>("@EMAIL", email));
            parPanelist.Add(new KeyValuePair<string, string>("@PASSWORD", pwd));
            parPanelist.Add(new KeyValuePair<string, string>("@SESSIONID", panelistSessionObj.PSessionId));
            parPanelist.Add(new KeyValuePair<string, string>("@TwitterId", TwitterUserID));
            parPanelist.Add(new KeyValuePair<string, string>("@FacebookId", FacebookUserID));

            if (panelistSessionObj.DeviceId != null)
            {
                parPanelist.Add(new KeyValuePair<string, string>("@DeviceId", panelistSessionObj.DeviceId));
            }
            else
            {
                parPanelist.Add(new KeyValuePair<string, string>("@IP", panelistSessionObj.IP));
            }

            DataTable dt = new SqlHelper().GetDataTable("dbo.PANELISTVERIFY", parPanelist);
            if (dt.Columns["ErrorMessage"] != null)
            {
                panelistobj = new Panelist();
                panelistobj.ErrorMessage = dt.Rows[0]["ErrorMessage"].ToString();
                return panelistobj;
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                panelistobj = ConvertToEntity<Panelist>(dt.Rows[0], null, null);
            }
            return panelistobj;
        }

        /// <summary>
        /// Same PANELISTVERIFY flow as PanelistValidate, with two extra parameters that identify
        /// the app device. No social ids are sent.
        /// </summary>
        public Panelist PanelistValidateforMobileandDeskTopAPP(String email, String pwd, PanelistSession panelistSessionObj, int AppDeviceTypeID, string AppDeviceID)
        {
            Panelist panelistobj = null;

            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;

            List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();
            parPanelist.Add(new KeyValuePair<string, string>("@EMAIL", email));
            parPanelist.Add(new KeyValuePair<string, string>("@PASSWORD", pwd));
            parPanelist.Add(new KeyValuePair<string, string>("@SESSIONID", panelistSessionObj.PSessionId));

            if (panelistSessionObj.DeviceId != null)
            {
                parPanelist.Add(new KeyValuePair<string, string>("@DeviceId", panelistSessionObj.DeviceId));
            }
            else
            {
                parPanelist.Add(new KeyValuePair<string, string>("@IP", panelistSessionObj.IP));
            }
            // The parameter list holds only strings, so the integer device type is converted with
            // ToStringSafe before it is added.
            parPanelist.Add(new KeyValuePair<string, string>("@AppDeviceTypeID", AppDeviceTypeID.ToStringSafe()));
            parPanelist.Add(new KeyValuePair<string, string>("@AppDeviceID", AppDeviceID));

            DataTable dt = new SqlHelper().GetDataTable("dbo.PANELISTVERIFY", parPanelist);


            if (dt.Columns["ErrorMessage"] != null)
            {
                panelistobj = new Panelist();
                panelistobj.ErrorMessage = dt.Rows[0]["ErrorMessage"].ToString();
                return panelistobj;
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                panelistobj = ConvertToEntity<Panelist>(dt.Rows[0], null, null);
            }
            return panelistobj;
        }

        public DataTable PanelistValidateXmlString(String Username, String Password, String DeviceId)
        {

            List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();
            parPanelist.Add(new KeyValuePair<string, string>("@EMAIL", Username));
            parPanelist.Add(new KeyValuePair<string, string>("@PASSWORD", Password));
            parPanelist.Add(new KeyValuePair<string, string>("@SESSIONID", string.Empty));
            parPanelist.Add(new KeyValuePair<string, string>("@IP", DeviceId));

            return new SqlHelper().GetDataTable("dbo.PANELISTVERIFY", parPanelist);

        }

        /// <summary>
        /// Passes the two status values to dbo.ProjectStatusCountOnList. If an exception occurs, it
        /// is logged and the empty table created at the start is returned instead.
        /// </summary>
        public DataTable ProjectStatusCountOnProjectList(String ProjectStatusLive, String ProjectStatusCompleted)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parPanelist = new List<KeyValuePair<string, string>>();
                parPanelist.Add(new KeyValuePair<string, string>("@ProjectStatusLive", ProjectStatusLive));
                parPanelist.Add(new KeyValuePair<string, string>("@ProjectStatusCompleted", ProjectStatusCompleted));
                dt = new SqlHelper().GetDataTable("dbo.ProjectStatusCountOnList", parPanelist);

            }


            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);


            }
            return dt;
        }

        /// <summary>
        /// Activates a panelist campaign record through dbo.PANELISTACTIVATION. The first row of
        /// result set 0 becomes the Panelist, and the first row of result set 1 becomes the
        /// PanelistIncentive. Either one stays null when its set is missing or empty. There is no
        /// exception handler, so database errors propagate.
        /// </summary>
        public List<KeyValuePair<Panelist, PanelistIncentive>> PanelistActivate(string PanelistCampaignID, string mode, string IsDOI)
        {

            Panelist panelistobj = null;
            PanelistIncentive panelistincentiveobj = null;
            List<KeyValuePair<Panelist, PanelistIncentive>> Lstobjpanelist = new List<KeyValuePair<Panelist, PanelistIncentive>>();
            SqlCommand Proc = new SqlCommand("dbo.PANELISTACTIVATION");

            Proc.CommandType = CommandType.StoredProcedure;
            // The campaign id is passed through ToStringSafe before being bound with AddWithValue,
            // so the parameter is typed from a string value.
            Proc.Parameters.AddWithValue("@PanelistCampaignID", PanelistCampaignID.ToStringSafe());
            if (mode.ToStringSafe() != null)
            {
                Proc.Parameters.AddWithValue("@Mode", mode.ToStringSafe());
            }
            if (mode.ToStringSafe() != null)
            {
                Proc.Parameters.AddWithValue("@IsDOI", IsDOI);
            }
            DataSet ds = new SqlHelper().GetDataSet(Proc);

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                panelistobj = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0], null, null);

            }
            if (ds != null && ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
            {
                panelistincentiveobj = ConvertToEntity<PanelistIncentive>(ds.Tables[1].Rows[0], null, null);

            }
            // The pair is added even when both halves are null, so the returned list always holds
            // exactly one entry. Callers have to test Key and Value for null rather than check the
            // count.
            Lstobjpanelist.Add(new KeyValuePair<Panelist, PanelistIncentive>(panelistobj, panelistincentiveobj));

            return Lstobjpanelist;
        }

        /// <summary>
        /// Runs dbo.CheckQualityFollowup for one campaign record. It maps result set 0 to a
        /// Panelist and result set 1 to a Point, using the same missing-or-empty rule as
        /// PanelistActivate. When an exception is raised, it is logged and an empty list is
        /// returned, because the pair is only added after the data has been read.
        /// </summary>
        public List<KeyValuePair<Panelist, Point>> CheckQualityFollowup(int PanelistCampaignID)
        {
            DataSet ds = new DataSet();
            List<string> plstObjs = new List<string>();
            List<KeyValuePair<Panelist, Point>> Lstobjpanelist = new List<KeyValuePair<Panelist, Point>>();



            SqlParameter[] pc = 
            {
                new SqlParameter("@PanelistCampaignID",PanelistCampaignID)
                
            };
            SqlCommand Proc = new SqlCommand("dbo.CheckQualityFollowup");
            Proc.CommandType = CommandType.StoredProcedure;

            Proc.Parameters.AddRange(pc);
            try
            {


                Panelist panelistobj = null;
                Point pointobj = null;
                ds = new SqlHelper().GetDataSet(Proc);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    panelistobj = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0], null, null);

                }
                if (ds != null && ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                {
                    pointobj = ConvertToEntity<Point>(ds.Tables[1].Rows[0], null, null);

                }
                Lstobjpanelist.Add(new KeyValuePair<Panelist, Point>(panelistobj, pointobj));
                return Lstobjpanelist;
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return Lstobjpanelist;
        }

        /// <summary>
        /// Saves the unsubscription reason for panelist.ID and returns the scalar result of
        /// dbo.PanelistUnsubscribeSave as an int. On an exception it logs and returns 0. For
        /// example, a null scalar converts to 0, while a non-numeric string raises FormatException,
        /// which is logged and also gives 0.
        /// </summary>
        public int PanelistUnsubscribeSave(Panelist panelist)
        {

            int PanelistId = 0;
            SqlParameter[] pc = 
            {

                new SqlParameter("@ID",panelist.ID),
                new SqlParameter("@ReasonForUnsubscription",panelist.ReasonForUnsubscription),
                
            };
            SqlCommand Proc = new SqlCommand("dbo.PanelistUnsubscribeSave");
            Proc.CommandType = CommandType.StoredProcedure;

            Proc.Parameters.AddRange(pc);
            try
            {
                // Convert.ToInt32 of a null string returns 0, so an empty result is
                // indistinguishable from a failure.
                PanelistId = Convert.ToInt32(new SqlHelper().ExecuteScalar(Proc));

            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return PanelistId;

        }


        /// <summary>
        /// Runs dbo.PanelistUnsubscribe with the id, reason and UniqueID, and returns the helper's
        /// success flag. Any exception is logged and the method returns false.
        /// </summary>
        public Boolean PanelistUnsubscribe(int PanelistId, string ReasonForUnsubscription, string UniqueID)
        {

            Boolean Flag = false;
            SqlParameter[] pc = 
            {

                new SqlParameter("@ID",PanelistId),
                new SqlParameter("@ReasonForUnsubscription",ReasonForUnsubscription),
                new SqlParameter("@UniqueID",UniqueID),

                
            };
            SqlCommand Proc = new SqlCommand("dbo.PanelistUnsubscribe");
            Proc.CommandType = CommandType.StoredProcedure;

            Proc.Parameters.AddRange(pc);
            try
            {
                // ExecuteQuery yields a bool (it is assigned directly to bool variables elsewhere
                // in this class), so Convert.ToBoolean simply passes that value through.
                Flag = Convert.ToBoolean(new SqlHelper().ExecuteQuery(Proc));

            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return Flag;

        }

        public Boolean PanelistUnsubscribenew(int PanelistId, string reason = "")
        {

            Boolean Flag = false;
            SqlParameter[] pc = 
            {

                new SqlParameter("@ID",PanelistId),
                new SqlParameter("@Reason",reason),

                
            };
            SqlCommand Proc = new SqlCommand("dbo.PanelistUnsubscribenew");
            Proc.CommandType = CommandType.StoredProcedure;

            Proc.Parameters.AddRange(pc);
            try
            {
                Flag = Convert.ToBoolean(new SqlHelper().ExecuteQuery(Proc));

            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return Flag;

        }
        /// <summary>
        /// Runs SP_UPDATEPANELISTDATA with no parameters and no schema prefix. It returns the
        /// helper flag, or false after logging an exception.
        /// </summary>
        public Boolean UPDATEPANELISTDATA()
        {

            Boolean Flag = false;

            SqlCommand Proc = new SqlCommand("SP_UPDATEPANELISTDATA");
            Proc.CommandType = CommandType.StoredProcedure;
            try
            {
                Flag = Convert.ToBoolean(new SqlHelper().ExecuteQuery(Proc));

            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return Flag;

        }

        /// <summary>
        /// Returns the available-survey table from PanelistAvailableSurveyGet, which is called
        /// without a schema prefix. The id is sent as its decimal text. After a logged exception,
        /// an empty table is returned.
        /// </summary>
        public DataTable PanlistAvailableSurveyGet(int PanelistId)
        {
            DataTable dt = new DataTable();

            try
            {

                List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();

                Parameters.Add(new KeyValuePair<string, string>("@PanelistID", PanelistId.ToString()));

                dt = new SqlHelper().GetDataTable("PanelistAvailableSurveyGet", Parameters);
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }

        /// <summary>
        /// Passes a whole DataTable as one procedure parameter. SqlClient sends a DataTable value
        /// as a table-valued parameter, so its columns must match the table type the procedure
        /// declares. On a logged exception this method returns null, not an empty table.
        /// </summary>
        public DataTable PanelistStatusupdate(DataTable PanelistStatusTable)
        {
            DataTable dtSurveyCheck = null;
            try
            {
                SqlParameter[] parameters =
        {
            new SqlParameter("@PanelistStatusTable", PanelistStatusTable)
        };
                SqlCommand proc = new SqlCommand("dbo.PanelistStatusupdate");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.AddRange(parameters);
                dtSurveyCheck = new SqlHelper().GetDataTable(proc);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dtSurveyCheck;
        }
        public DataTable PanelistStatusupdateLog(DataTable PanelistStatusTable)
        {
            DataTable dtSurveyCheck = null;
            try
            {
                SqlParameter[] parameters =
        {
            new SqlParameter("@PanelistStatusTableLog", PanelistStatusTable)
        };
                SqlCommand proc = new SqlCommand("dbo.PanelistStatusupdate");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.AddRange(parameters);
                dtSurveyCheck = new SqlHelper().GetDataTable(proc);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dtSurveyCheck;
        }

        public DataTable indiacityname(int Cid)
        {
            DataTable dtSurveyCheck = null;

            try
            {
                SqlParameter[] parameters =
        {
            new SqlParameter("@campaignid", Cid)
        };
                SqlCommand proc = new SqlCommand("dbo.Indiacityname");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.AddRange(parameters);
                dtSurveyCheck = new SqlHelper().GetDataTable(proc);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dtSurveyCheck;
        }


        /// <summary>
        /// Reads the status that dbo.PanelistEmailVerify writes to its integer output parameter.
        /// The method returns 0 if the call throws, or if ToIntSafe yields 0 for the output value.
        /// </summary>
        public int PanelistEmailVerify(string email)
        {
            int EmailStatus = 0;
            try
            {
                SqlParameter outputEmailStatus = new SqlParameter("@EmailStatus", SqlDbType.Int);
                outputEmailStatus.Direction = ParameterDirection.Output;
                SqlCommand proc = new SqlCommand("dbo.PanelistEmailVerify");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@PanelistEmail", email));
                proc.Parameters.Add(outputEmailStatus);
                new SqlHelper().ExecuteQuery(proc);
                // Output values are only filled in once the command has executed, so this read has
                // to come after ExecuteQuery.
                EmailStatus = proc.Parameters["@EmailStatus"].Value.ToIntSafe();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return EmailStatus;
        }
        /// <summary>
        /// To check Mobile no is valid
        /// </summary>
        /// <param name="mobileno"></param>
        /// <returns></returns>
        public int PanelistmobileVerify(string mobileno)
        {
            // Mirrors PanelistEmailVerify: the status comes from the @MobileStatus output of
            // dbo.PanelistMobileVerify, and 0 is returned after a logged exception.
            int MobileStatus = 0;
            try
            {
                SqlParameter outputMobileStatus = new SqlParameter("@MobileStatus", SqlDbType.Int);
                outputMobileStatus.Direction = ParameterDirection.Output;
                SqlCommand proc = new SqlCommand("dbo.PanelistMobileVerify");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@PanelistMobile", mobileno));
                proc.Parameters.Add(outputMobileStatus);
                new SqlHelper().ExecuteQuery(proc);
                MobileStatus = proc.Parameters["@MobileStatus"].Value.ToIntSafe();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return MobileStatus;
        }
        /// <summary>
        /// Returns the survey-invitation table from dbo.InvitePanelistForSurveyGet for one
        /// panelist. After a logged exception, an empty table is returned.
        /// </summary>
        public DataTable InvitePanelistForSurveyGet(int PanelistId)
        {
            DataTable dt = new DataTable();

            try
            {

                List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();

                Parameters.Add(new KeyValuePair<string, string>("@PanelistID", PanelistId.ToString()));

                dt = new SqlHelper().GetDataTable("dbo.InvitePanelistForSurveyGet", Parameters);
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }

        /// <summary>
        /// Returns the scalar from dbo.GetIDForMobile and sets IsVerified from the procedure's bit
        /// output. The defaults "0" and false are what the caller gets when the call fails before
        /// those assignments.
        /// </summary>
        public string GetIdForMobile(int PanelistId, out bool IsVerified)
        {
            string PanMobileId = "0";
            IsVerified = false;
            try
            {
                SqlHelper sh = new SqlHelper();

                SqlParameter IsVerifiedOutPut = new SqlParameter("@IsVerified", SqlDbType.Bit);
                IsVerifiedOutPut.Direction = ParameterDirection.Output;
                IsVerifiedOutPut.Value = IsVerified;

                SqlCommand proc = new SqlCommand("dbo.GetIDForMobile");
                proc.CommandType = CommandType.StoredProcedure;

                proc.Parameters.Add(new SqlParameter("@PanelistID", PanelistId.ToString()));
                // The output parameter is added second, which is why it is read back as
                // Parameters[1]. Inserting a parameter before it would shift that index.
                proc.Parameters.Add(IsVerifiedOutPut);


                PanMobileId = sh.ExecuteScalar(proc);

                // Convert.ToBoolean throws InvalidCastException on DBNull. In that case the
                // exception is logged, IsVerified stays false, and the id already read at the
                // previous step is still returned.
                IsVerified = Convert.ToBoolean(proc.Parameters[1].Value);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return PanMobileId;
        }

        /// <summary>
        /// Stores the mobile number and its verified state for a panelist through dbo.MobileSave.
        /// It returns the helper flag, or false after a logged exception.
        /// </summary>
        public bool SaveMobile(string MobileNo, bool IsVerified, string PanelistId)
        {
            bool Flag = false;

            try
            {

                SqlCommand proc = new SqlCommand("dbo.MobileSave");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@PanelistID", PanelistId));
                proc.Parameters.Add(new SqlParameter("@IsVerified", IsVerified));
                proc.Parameters.Add(new SqlParameter("@MobileNo", MobileNo));

                Flag = new SqlHelper().ExecuteQuery(proc);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return Flag;
        }

        /// <summary>
        /// Records mobile verification tracking counts through dbo.uspsavemoverificationtracking.
        /// The parameter names are the procedure's own spellings and must stay as they are. The
        /// method returns false after a logged exception.
        /// </summary>
        public bool savetrackingmobileverification(string PanelistId, int codegen, int verify)
        {
            bool Flag = false;

            try
            {

                SqlCommand proc = new SqlCommand("dbo.uspsavemoverificationtracking");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@panelistid", PanelistId));
                proc.Parameters.Add(new SqlParameter("@codegenrated", codegen));
                proc.Parameters.Add(new SqlParameter("@veryfied", verify));

                Flag = new SqlHelper().ExecuteQuery(proc);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return Flag;
        }

        /// <summary>
        /// Returns the scalar from dbo.VerifyMobile as an int for a number and panelist. The result
        /// is 0 when the call throws, so a failure reads the same as a zero count.
        /// </summary>
        public int CheckDuplicateNo(string MobileNo, int PanelistId)
        {

            int dupcount = 0;
            try
            {

                SqlCommand proc = new SqlCommand("dbo.VerifyMobile");

                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@PanelistID", PanelistId));
                proc.Parameters.Add(new SqlParameter("@MobileNo", MobileNo));

                dupcount = new SqlHelper().ExecuteScalar(proc).ToIntSafe();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dupcount;
        }

        /// <summary>
        /// The string userID is converted with ToIntSafe before being bound. The scalar from
        /// dbo.PanelistSessionCheck is returned as an int, or 0 after a logged exception.
        /// </summary>
        public int CheckPanelistSessionID(string userID, string sessionID)
        {
            int flag = 0;

            try
            {

                SqlCommand proc = new SqlCommand("dbo.PanelistSessionCheck");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@PanelistID", userID.ToIntSafe()));
                proc.Parameters.Add(new SqlParameter("@SessionID", sessionID));
                flag = new SqlHelper().ExecuteScalar(proc).ToIntSafe();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return flag;


        }



        /// <summary>
        /// Looks up panelist details by email through dbo.spGetPanelistsDetailsforIMI. There is no
        /// handler, so database errors reach the caller.
        /// </summary>
        public DataTable GetPanelistsDetailsforIMI(String EmailID)
        {
            List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();
            Parameters.Add(new KeyValuePair<string, string>("@EmailID", EmailID));

            return new SqlHelper().GetDataTable("dbo.spGetPanelistsDetailsforIMI", Parameters);
        }

        /// <summary>
        /// Runs dbo.Dateoflastparticipationupdate with no parameters. It returns the helper flag,
        /// or false after a logged exception.
        /// </summary>
        public bool Dateoflastparticipationupdate()
        {
            bool flag = false;

            SqlCommand proc = new SqlCommand("dbo.Dateoflastparticipationupdate");
            proc.CommandType = CommandType.StoredProcedure;

            try
            {
                flag = Convert.ToBoolean(new SqlHelper().ExecuteQuery(proc));


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }

            return flag;
        }

        /// <summary>
        /// Runs dbo.panelistsurveydelete_unscreeneddata. It returns the helper flag, or false after
        /// a logged exception. The same pattern is repeated for the three archive methods that
        /// follow.
        /// </summary>
        public bool PanelistSurveydataarchive()
        {
            bool flag = false;
            SqlCommand proc = new SqlCommand("dbo.panelistsurveydelete_unscreeneddata");
            proc.CommandType = CommandType.StoredProcedure;

            try
            {
                flag = new SqlHelper().ExecuteQuery(proc);


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return flag;
        }

        /// <summary>
        /// Same pattern as PanelistSurveydataarchive, applied to
        /// dbo.panelistsurveyremindersdelete_unscreeneddata.
        /// </summary>
        public bool Panelistsurveyremindersarchive()
        {
            bool flag = false;
            SqlCommand proc = new SqlCommand("dbo.panelistsurveyremindersdelete_unscreeneddata");
            proc.CommandType = CommandType.StoredProcedure;

            try
            {
                flag = new SqlHelper().ExecuteQuery(proc);


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return flag;
        }

        /// <summary>
        /// Same pattern, applied to dbo.ReminderPanelistdelete_unscreeneddata. The duplicated
        /// assignment still leaves flag holding the helper's result.
        /// </summary>
        public bool ReminderPanelistarchive()
        {

            bool flag = false;
            SqlCommand proc = new SqlCommand("dbo.ReminderPanelistdelete_unscreeneddata");
            proc.CommandType = CommandType.StoredProcedure;

            try
            {
                flag = flag = new SqlHelper().ExecuteQuery(proc);


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return flag;
        }

        /// <summary>
        /// Same pattern, applied to dbo.Panelistemailcommuniquedelete_unscreeneddata.
        /// </summary>
        public bool Panelistemailcommuniquearchive()
        {

            bool flag = false;
            SqlCommand proc = new SqlCommand("dbo.Panelistemailcommuniquedelete_unscreeneddata");
            proc.CommandType = CommandType.StoredProcedure;

            try
            {
                flag = flag = new SqlHelper().ExecuteQuery(proc);


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);

            }
            return flag;
        }

        /// <summary>
        /// Merges two result sets from PanelistAvailableSurveyandProfilerGet into one table. When
        /// set 0 has rows, the method copies it and appends every row of set 1. Otherwise it
        /// returns a copy of set 1 alone. Before a set 1 row is used, its SurveyLink is rewritten
        /// to the base link plus "/Campaign/" plus an encrypted query. For example, ID 42 with base
        /// "&lt;base&gt;" becomes "&lt;base&gt;/Campaign/" followed by the encryption of
        /// "?ID=42_3". Set 0 rows are left unchanged.
        /// </summary>
        public DataTable PanlistAvailableSurveyandProfilerGet(int PanelistId)
        {
            DataTable dt = new DataTable();
            DataSet dset = new DataSet();
            string surveyLink = string.Empty, strEncryptSurveyLink = string.Empty, SiteUrl = string.Empty;

            try
            {
                SqlCommand Proc = new SqlCommand();
                Proc.CommandText = "PanelistAvailableSurveyandProfilerGet";
                Proc.CommandType = CommandType.StoredProcedure;
                Proc.Parameters.AddWithValue("@PanelistID", PanelistId.ToString());

                dset = new SqlHelper().GetDataSet(Proc);

                if (dset != null && dset.Tables.Count > 0)
                {
                    if (dset.Tables[0] != null && dset.Tables[0].Rows.Count > 0)
                    {

                        // The copy detaches the result from the DataSet, so adding rows to it
                        // leaves set 0 untouched.
                        dt = dset.Tables[0].Copy();

                        if (dset.Tables[1] != null && dset.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow row in dset.Tables[1].Rows)
                            {
                                // The plain query is "?ID=" plus the row's ID (via ToIntSafe) plus
                                // the fixed suffix "_3". EncryptedQueryString.Encrypt then turns
                                // it into the token that follows "/Campaign/".
                                strEncryptSurveyLink = "?ID=" + row["ID"].ToIntSafe().ToString() + "_3";
                                strEncryptSurveyLink = EncryptedQueryString.Encrypt(strEncryptSurveyLink);

                                surveyLink = row["SurveyLink"].ToStringSafe() + "/Campaign/" + strEncryptSurveyLink;


                                row["SurveyLink"] = surveyLink;
                                // Rows are added by position through ItemArray. Set 1 therefore
                                // has to return the same number of columns, in the same order, as
                                // set 0.
                                dt.Rows.Add(row.ItemArray);
                            }
                        }
                    }
                    else
                    {
                        if (dset.Tables[1] != null && dset.Tables[1].Rows.Count > 0)
                        {
                            foreach (DataRow row1 in dset.Tables[1].Rows)
                            {
                                strEncryptSurveyLink = "?ID=" + row1["ID"].ToIntSafe().ToString() + "_3";
                                strEncryptSurveyLink = EncryptedQueryString.Encrypt(strEncryptSurveyLink);

                                surveyLink = row1["SurveyLink"].ToStringSafe() + "/Campaign/" + strEncryptSurveyLink;


                                row1["SurveyLink"] = surveyLink;
                            }
                            // The copy is taken after the loop, so it already contains the
                            // rewritten SurveyLink values.
                            dt = dset.Tables[1].Copy();
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }

        /// <summary>
        /// Saves an unsubscription reason id and optional free text for a panelist through
        /// dbo.PanelistunsubscribeReasonssave. The text defaults to an empty string. The method
        /// returns false after a logged exception.
        /// </summary>
        public bool Panelistunsubscribereasonssave(int Panelistid, int ReasonId, string reason = "")
        {
            bool b = false;
            try
            {
                SqlCommand proc = new SqlCommand("dbo.PanelistunsubscribeReasonssave");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@PanelistID", Panelistid));
                proc.Parameters.Add(new SqlParameter("@ReasonID", ReasonId));
                proc.Parameters.Add(new SqlParameter("@Reason", reason));
                b = new SqlHelper().ExecuteQuery(proc);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return b;
        }

        #region WebAPI  

        /// <summary>
        /// Web API login through dbo.PanelistValidateforMobileandDeskTopAPP. This procedure returns
        /// app settings in set 0 and the panelist (or an error) in set 1. Unless there are at least
        /// two sets and set 1 has rows, the method returns null and leaves PSWSLoginObj unchanged.
        /// An ErrorMessage column in set 1 yields an error-only Panelist without touching
        /// PSWSLoginObj. There is no handler, so database errors propagate.
        /// </summary>
        public Panelist PanelistValidateforWebAPI(String email, String pwd, PanelistSession panelistSessionObj, int AppDeviceTypeID, string AppDeviceID, ref WebAPIPanelistLogin PSWSLoginObj)
        {
            Panelist panelistobj = null;

            AppendGetSetAfterProcName = true;
            ExcludedAllOneToManyFieldsForGet = true;
            SqlHelper sql = new SqlHelper();
            SqlCommand ProcBook = new SqlCommand();
            ProcBook.CommandType = CommandType.StoredProcedure;
            ProcBook.CommandText = "dbo.PanelistValidateforMobileandDeskTopAPP";

            SqlParameter[] parameterBook = {


                new SqlParameter("@EMAIL",email), 
                new SqlParameter("@PASSWORD",pwd), 
                new SqlParameter("@SESSIONID",panelistSessionObj.PSessionId), 
                new SqlParameter("@DeviceId",panelistSessionObj.DeviceId), 
                new SqlParameter("@AppDeviceTypeID",AppDeviceTypeID.ToStringSafe()), 
                new SqlParameter("@AppDeviceID",AppDeviceID.ToStringSafe()), 
                
                    
                            };

            ProcBook.Parameters.AddRange(parameterBook);
            DataSet ds = sql.GetDataSet(ProcBook);


            if (ds != null && ds.Tables.Count > 1 && ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
            {
                if (ds.Tables[1].Columns["ErrorMessage"] != null)
                {
                    panelistobj = new Panelist();
                    panelistobj.ErrorMessage = ds.Tables[1].Rows[0]["ErrorMessage"].ToString();
                    return panelistobj;
                }
                panelistobj = ConvertToEntity<Panelist>(ds.Tables[1].Rows[0], null, null);
                // PSWSLoginObj is replaced with a new object only when set 0 has a row. Otherwise
                // the caller's reference is left as it was passed in.
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    PSWSLoginObj = new WebAPIPanelistLogin();
                    PSWSLoginObj.ISDCode = ds.Tables[0].Rows[0]["ISDCode"].ToStringSafe();
                    PSWSLoginObj.CountryCode = ds.Tables[0].Rows[0]["CountryCode"].ToStringSafe();
                    PSWSLoginObj.TandCLink = ds.Tables[0].Rows[0]["TandCLink"].ToStringSafe();
                    PSWSLoginObj.PPLink = ds.Tables[0].Rows[0]["PPLink"].ToStringSafe();
                    PSWSLoginObj.FBLink = ds.Tables[0].Rows[0]["FBLink"].ToStringSafe();
                    PSWSLoginObj.MobileNumberMaxLength = ds.Tables[0].Rows[0]["MobileNumberMaxLength"].ToIntSafe();
                }


            }
            return panelistobj;
        }

        public Panelist PanelistValidateSocialMediaLogin(PanelistSession panelistSessionObj, ref WebAPIPanelistLogin PSWSLoginObj, String SocialPlugInUserID = null, string SocialPlugInId = null, string email = null, String pwd = null, string DeviceId = null, string AppDeviceTypeID = null, string AppDeviceID = null)
        {
            Panelist panelistobj = null;
            SqlHelper sql = new SqlHelper();
            SqlCommand ProcBook = new SqlCommand("dbo.PanelistSocialLoginVerify");

            ProcBook.CommandType = CommandType.StoredProcedure;
            SqlParameter[] parameterBook = {


                new SqlParameter("@EMAIL",email), 
                new SqlParameter("@PASSWORD",pwd), 
                new SqlParameter("@SESSIONID",panelistSessionObj.PSessionId), 
                new SqlParameter("@SocialPlugInUserID",SocialPlugInUserID), 
                new SqlParameter("@SocialPlugInId",SocialPlugInId), 
                new SqlParameter("@DeviceId",panelistSessionObj.DeviceId), 
                new SqlParameter("@AppDeviceTypeID",AppDeviceTypeID.ToStringSafe()), 
                new SqlParameter("@AppDeviceID",AppDeviceID.ToStringSafe()), 
                    
                            };

            ProcBook.Parameters.AddRange(parameterBook);
            DataSet ds = sql.GetDataSet(ProcBook);


            // An ErrorMessage column in set 0 ends the call with an error-only Panelist. In that
            // case the settings in set 1 are not read and PSWSLoginObj keeps its incoming value.
            if (ds.Tables[0].Columns["ErrorMessage"] != null)
            {
                panelistobj = new Panelist();
                panelistobj.ErrorMessage = ds.Tables[0].Rows[0]["ErrorMessage"].ToString();
                return panelistobj;
            }
            if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                panelistobj = ConvertToEntity<Panelist>(ds.Tables[0].Rows[0], null, null);
            }
            // Settings from set 1 are copied even when set 0 had no rows, so the method can return
            // null while still replacing PSWSLoginObj.
            if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
            {
                PSWSLoginObj = new WebAPIPanelistLogin();

                PSWSLoginObj.ISDCode = ds.Tables[1].Rows[0]["ISDCode"].ToStringSafe();
                PSWSLoginObj.CountryCode = ds.Tables[1].Rows[0]["CountryCode"].ToStringSafe();
                PSWSLoginObj.TandCLink = ds.Tables[1].Rows[0]["TandCLink"].ToStringSafe();
                PSWSLoginObj.PPLink = ds.Tables[1].Rows[0]["PPLink"].ToStringSafe();
                PSWSLoginObj.FBLink = ds.Tables[1].Rows[0]["FBLink"].ToStringSafe();
                PSWSLoginObj.MobileNumberMaxLength = ds.Tables[1].Rows[0]["MobileNumberMaxLength"].ToIntSafe();
            }

            return panelistobj;
        }

        /// <summary>
        /// Lists a panelist's campaigns for mobile clients. Each row's CampaignURL gets the same
        /// encrypted "/Campaign/" link built from PanelistCampaignId, and PercentageOfComplete is
        /// computed per row. An overall percentage across all rows is returned through the ref
        /// argument. When no rows come back, an empty list is returned and overallPercentage is not
        /// changed. Exceptions are rethrown to the caller.
        /// </summary>
        public List<CampaignFeaturesRatioforMobile> GetCampaignInfoByPanelist(string panelistId, ref int overallPercentage)
        {
            List<CampaignFeaturesRatioforMobile> Lst = new List<CampaignFeaturesRatioforMobile>();


            try
            {
                SqlCommand proc = new SqlCommand("GetCampaignInfoBypanelist");
                SqlParameter pid = new SqlParameter("@PanelistID", SqlDbType.Int);
                proc.CommandType = CommandType.StoredProcedure;
                pid.Value = panelistId.ToIntSafe();
                proc.Parameters.Add(pid);
                string surveyLink = string.Empty, strEncryptSurveyLink = string.Empty, SiteUrl = string.Empty;

                SqlHelper sql = new SqlHelper();
                int totalfeatures = 0;
                int featuresfilled = 0;
                DataTable dt = sql.GetDataTable(proc);



                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        strEncryptSurveyLink = "?ID=" + row["PanelistCampaignId"].ToIntSafe().ToString() + "_3";
                        strEncryptSurveyLink = EncryptedQueryString.Encrypt(strEncryptSurveyLink);

                        surveyLink = row["CampaignURL"].ToStringSafe() + "/Campaign/" + strEncryptSurveyLink;


                        row["CampaignURL"] = surveyLink;
                        // Integer percentage, truncated, and "0" when TotalFeatures is 0 so there
                        // is no division by zero. For example, 3 filled of 4 gives "75", and 1 of
                        // 6 gives "16".
                        row["PercentageOfComplete"] = row["TotalFeatures"].ToIntSafe() == 0 ? "0" : ((row["FeaturesFilled"].ToIntSafe() * 100) / row["TotalFeatures"].ToIntSafe()).ToStringSafe();

                        totalfeatures = totalfeatures + row["TotalFeatures"].ToIntSafe();
                        featuresfilled = featuresfilled + row["FeaturesFilled"].ToIntSafe();
                    }
                    // The overall figure is computed from the summed counts, not by averaging the
                    // per-row percentages. With the rows 3/4 and 1/6, the sums are 4 of 10, so the
                    // result is 40, not (75+16)/2.
                    overallPercentage = totalfeatures == 0 ? 0 : (featuresfilled * 100) / totalfeatures;
                    // The two count columns are dropped before conversion, so only the remaining
                    // columns, including the rewritten URL and percentage, reach
                    // CampaignFeaturesRatioforMobile.
                    dt.Columns.Remove("TotalFeatures");
                    dt.Columns.Remove("FeaturesFilled");
                    Lst = dt.ConvertToList<PMSBL.Entity.PSWebService.CampaignFeaturesRatioforMobile>();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Lst;
        }


        /// <summary>
        /// Converts the string id with ToIntSafe and returns the table from
        /// dbo.GetRewardPartnersforMobileApp. There is no handler, so errors propagate.
        /// </summary>
        public DataTable GetPanelistGeneralRewards(string PanelistId)
        {
            DataTable dt = new DataTable();
            SqlCommand proc = new SqlCommand("dbo.GetRewardPartnersforMobileApp");

            proc.CommandType = CommandType.StoredProcedure;
            proc.Parameters.AddWithValue("@PanelistId", PanelistId.ToIntSafe());


            return new SqlHelper().GetDataTable(proc);


        }
        /// <summary>
        /// Returns the scalar string that getCampaignXml yields for a campaign id. There is no
        /// handler, so errors propagate.
        /// </summary>
        public string GetCampaignXml(int campaignid)
        {

            SqlCommand proc = new SqlCommand("getCampaignXml");

            proc.CommandType = CommandType.StoredProcedure;
            proc.Parameters.AddWithValue("@ID", campaignid);


            return new SqlHelper().ExecuteScalar(proc);


        }
        /// <summary>
        /// Runs dbo.GetHelpdeskMailForContactUs and returns its data set. The two varchar(4000)
        /// output values are copied into the ref arguments only after execution. If anything
        /// throws, the exception is rethrown and both ref arguments keep their incoming values.
        /// </summary>
        public DataSet GetHelpdeskMailForContactUs(int PanelistId, ref string HelpDeskEmailId, ref string ErrorMessage)
        {
            DataSet ds = new DataSet();


            try
            {

                SqlCommand proc = new SqlCommand("dbo.GetHelpdeskMailForContactUs");

                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.AddWithValue("@PanelistId", PanelistId);

                SqlParameter outputHelpDeskEmailId = new SqlParameter("@HelpDeskEmailId", SqlDbType.VarChar, 4000);
                outputHelpDeskEmailId.Direction = ParameterDirection.Output;

                SqlParameter outputErrorMessage = new SqlParameter("@ErrorMessage", SqlDbType.VarChar, 4000);
                outputErrorMessage.Direction = ParameterDirection.Output;

                proc.Parameters.Add(outputHelpDeskEmailId);
                proc.Parameters.Add(outputErrorMessage);
                ds = new SqlHelper().GetDataSet(proc);

                HelpDeskEmailId = outputHelpDeskEmailId.Value.ToStringSafe();
                ErrorMessage = outputErrorMessage.Value.ToStringSafe();

            }

            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        public string MobileVerification(int PanelistId, string MobileNo, ref string errorMessage)
        {
            string result;

            try
            {


                SqlCommand proc = new SqlCommand("MobileVerification");

                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.AddWithValue("@PanelistId", PanelistId);
                proc.Parameters.AddWithValue("@MobileNumber", MobileNo);

                SqlParameter outputMobileNoFlag = new SqlParameter("@ErrorMessage", SqlDbType.VarChar, 250);
                outputMobileNoFlag.Direction = ParameterDirection.Output;

                proc.Parameters.Add(outputMobileNoFlag);
                result = new SqlHelper().ExecuteScalar(proc).ToStringSafe();


                errorMessage = outputMobileNoFlag.Value.ToStringSafe();

            }

            catch (Exception ex)
            {
                throw ex;
            }
            return result;

        }
        public bool SaveMobileforMobileApp(int PanelistId, string MobileNo, bool IsVerified, ref string ErrorMessage)
        {
            bool Flag = false;

            try
            {
                SqlCommand proc = new SqlCommand("dbo.MobileSaveforMobileApp");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@PanelistID", PanelistId));
                proc.Parameters.Add(new SqlParameter("@IsVerified", IsVerified));
                proc.Parameters.Add(new SqlParameter("@MobileNo", MobileNo));

                SqlParameter intErrorMessage = new SqlParameter("@ErrorMessage", SqlDbType.VarChar, 50);
                intErrorMessage.Direction = ParameterDirection.Output;
                proc.Parameters.Add(intErrorMessage);

                Flag = new SqlHelper().ExecuteQuery(proc);

                ErrorMessage = intErrorMessage.Value.ToStringSafe();

            }

            catch (Exception ex)
            {
                throw ex;
            }

            return Flag;
        }

        /// <summary>
        /// Returns the survey table from spWebAPIGetPanelistSurvey for a panelist, device type and
        /// notification id, all passed as strings. After a logged exception the method returns an
        /// empty table.
        /// </summary>
        public DataTable PanlistSurveyGetWebAPI(int PanelistId, string AppDeviceTypeID, string NotificationID)
        {
            DataTable dt = new DataTable();

            try
            {

                List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();

                Parameters.Add(new KeyValuePair<string, string>("@PanelistID", PanelistId.ToString()));
                Parameters.Add(new KeyValuePair<string, string>("@AppDeviceTypeID", AppDeviceTypeID));
                Parameters.Add(new KeyValuePair<string, string>("@NotificationID", NotificationID));

                dt = new SqlHelper().GetDataTable("spWebAPIGetPanelistSurvey", Parameters);
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }

        #endregion

        /// <summary>
        /// Returns the rows produced by spGetDOIReminderMails, which takes no parameters, or an
        /// empty table after a logged exception.
        /// </summary>
        public DataTable Doireminderpanelists()
        {
            DataTable dtReminderPanelist = new DataTable();


            try
            {
                SqlHelper sqlhelper = new SqlHelper();

                SqlCommand proc = new SqlCommand("spGetDOIReminderMails");
                proc.CommandType = CommandType.StoredProcedure;

                dtReminderPanelist = sqlhelper.GetDataTable(proc);

            }


            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return dtReminderPanelist;

        }




        /// <summary>
        /// Returns the rows produced by spGetSOIFailedMails, which takes no parameters, or an empty
        /// table after a logged exception.
        /// </summary>
        public DataTable GetSOIFailedMails()
        {
            DataTable dtGetSOIFailedMails = new DataTable();


            try
            {
                SqlHelper sqlhelper = new SqlHelper();

                SqlCommand proc = new SqlCommand("spGetSOIFailedMails");
                proc.CommandType = CommandType.StoredProcedure;

                dtGetSOIFailedMails = sqlhelper.GetDataTable(proc);

            }


            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return dtGetSOIFailedMails;

        }

        /// <summary>
        /// Looks up panelist rows by email through spgetPanelistbyemail. After a logged exception
        /// the method returns an empty table.
        /// </summary>
        public DataTable getPanelistbyEmail(string email)
        {
            DataTable dtgetPanelistbyEmail = new DataTable();


            try
            {
                SqlCommand proc = new SqlCommand("spgetPanelistbyemail");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.AddWithValue("@Email", email);

                dtgetPanelistbyEmail = new SqlHelper().GetDataTable(proc);
            }


            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return dtgetPanelistbyEmail;

        }
        /// <summary>
        /// Sends email and OTP to dbo.sp_VerifyOtp and returns its table as produced. The caller
        /// interprets the rows. After a logged exception an empty table is returned.
        /// </summary>
        public DataTable verifyOtp(string email, string otp)
        {
            DataTable dtverifyotp = new DataTable();


            try
            {
                SqlCommand proc = new SqlCommand("dbo.sp_VerifyOtp");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.AddWithValue("@Email", email);
                proc.Parameters.AddWithValue("@OTP", otp);

                dtverifyotp = new SqlHelper().GetDataTable(proc);
            }


            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return dtverifyotp;

        }

        /// <summary>
        /// Sends the uploaded rows and the chosen column list as two table-valued parameters to
        /// dbo.spCompareUploadedData_test. The structure of each DataTable must match the table
        /// type the procedure declares. After a logged exception an empty table is returned.
        /// </summary>
        public DataTable ComparePanelist(DataTable dt, DataTable dtSelectedColumns)
        {
            DataTable dtComapreData = new DataTable();
            try
            {
                SqlHelper sqlhelper = new SqlHelper();
                SqlCommand cmd = new SqlCommand("dbo.spCompareUploadedData_test");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@CustomeTable", dt));
                cmd.Parameters.Add(new SqlParameter("@SelectedColumn", dtSelectedColumns));
                dtComapreData = sqlhelper.GetDataTable(cmd);
            }


            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return dtComapreData;
        }
        /// <summary>
        /// Passes the external panelist rows as one table-valued parameter to
        /// dbo.spSaveExternalPanelist and returns the helper flag. Exceptions are rethrown rather
        /// than logged.
        /// </summary>
        public bool SaveExternalPanelist(DataTable dt)
        {
            bool Flag = false;

            try
            {

                SqlCommand proc = new SqlCommand("dbo.spSaveExternalPanelist");
                proc.CommandType = CommandType.StoredProcedure;
                proc.Parameters.Add(new SqlParameter("@tblExternalPanlst", dt));
                Flag = new SqlHelper().ExecuteQuery(proc);

            }
            catch (Exception Ex)
            {
                throw Ex;
            }

            return Flag;
        }


        /// <summary>
        /// Returns every result set from dbo.spGetSpecialtyandSubSpecialty as one DataSet. After a
        /// logged exception an empty DataSet is returned.
        /// </summary>
        public DataSet GetSpecialtyandSubSpecialty()
        {
            DataSet dtSpecialtyandSubSpecialty = new DataSet();
            try
            {
                SqlHelper sqlhelper = new SqlHelper();
                SqlCommand cmd = new SqlCommand("dbo.spGetSpecialtyandSubSpecialty");
                cmd.CommandType = CommandType.StoredProcedure;
                dtSpecialtyandSubSpecialty = sqlhelper.GetDataSet(cmd);
            }


            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return dtSpecialtyandSubSpecialty;
        }
    }

}
