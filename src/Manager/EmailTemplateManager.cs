/*
 * Reads and writes e-mail templates, template categories, sample and campaign links and sent-mail
 * records through SQL Server stored procedures, and writes template bodies to .html files under a
 * folder taken from configuration. Plain template reads and saves go through the inherited Get and
 * Save, each preceded by setting AppendGetSetAfterProcName on the instance. The other methods
 * build a StoredProcedure SqlCommand by hand and run it through a new SqlHelper. Database methods
 * that call SqlHelper directly catch every exception in their try block, log it with
 * PMSLIB.ExceptionLogger and return a fallback (null list, empty table or false), while the file
 * methods log and rethrow.
 */
using PMSDAL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
namespace PMSBL.Manager
{
    /// <summary>
    /// Get, Save, ConvertToEntityList and the AppendGetSetAfterProcName flag come from
    /// BaseParentChildEntity typed to Entity.EmailTemplate. The only instance state used here is
    /// that inherited flag, so an instance can serve many unrelated calls one after another.
    /// </summary>
    public class EmailTemplateManager : BaseParentChildEntity<Entity.EmailTemplate>, IDisposable
    {
        /// <summary>
        /// Does no setup. Each hand-built query creates its own SqlHelper when it runs, so nothing
        /// is opened or held between calls.
        /// </summary>
        public EmailTemplateManager()
        {
        }

        /// <summary>
        /// Returns whatever the inherited Get yields with no filter. The flag is set on the
        /// instance just before the inherited call and is never reset in this class, so it stays
        /// true for later calls on the same object.
        /// </summary>
        public List<Entity.EmailTemplate> GetEmailTemplate()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }

        public List<Entity.EmailTemplate> GetEmailTemplateCategoryWise(string category)
        {
            AppendGetSetAfterProcName = true;
            return Get("@Category", category);
        }
        public List<Entity.EmailTemplate> GetEmailTemplateCategoryandMarketWise(string category, int? Market = null)
        {
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            var p1 = new KeyValuePair<string, object>("@Category", category);
            parameters.Add(p1);
            // Market.Value is read only inside this check, so a null Market never throws here and
            // is simply left out of the call.
            if (Market!=null)
            {
                var p2 = new KeyValuePair<string, object>("@Market", Market.Value);
                parameters.Add(p2);
            }
            
            AppendGetSetAfterProcName = true;
            return Get(parameters, "EmailTemplate");
        }
        public List<Entity.EmailTemplate> GetEmailTemplateMarketWise(int Market)
        {
            AppendGetSetAfterProcName = true;
            return Get("@Market", Market);
        }
        public List<Entity.EmailTemplate> GetEmailTemplateCategorySampleWise(int ProjectId = 0, int Sampleid = 0)
        {
            DataSet ds = null;
            List<Entity.EmailTemplate> SampleEmail = null;
            try
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.EmailtemplateBySampleget");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
                // The array length must match the number of parameters filled in below. A third
                // assignment without enlarging it would throw IndexOutOfRangeException, which the
                // catch would turn into a null result.
                System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[2];
                parameters[0] = new System.Data.SqlClient.SqlParameter("@ProjectId", ProjectId);
                parameters[1] = new System.Data.SqlClient.SqlParameter("@SampleId", Sampleid);
                cmd.Parameters.AddRange(parameters);
                ds = sqlHelper.GetDataSet(cmd);
                // The checks run in this order because each one guards the next. The null check
                // protects Tables, the count check protects Tables[0], and the row check keeps an
                // empty table from producing a list. Only the first table is mapped, even if the
                // procedure returns more than one.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    SampleEmail = ConvertToEntityList<Entity.EmailTemplate>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                // Logging and swallowing here makes any SQL or mapping error look the same to the
                // caller as "no rows": both return null.
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return SampleEmail;
        }
        public List<Entity.EmailTemplate> GetEmailTemplateCategoryCampaignWise(int CampaignId = 0)
        {
            DataSet ds = null;
            List<Entity.EmailTemplate> SampleEmail = null;
            try
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.EmailtemplateByCampaignget");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
                // A single-element array holds the one campaign parameter. Its size must change
                // together with the assignments below.
                System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[1];
                parameters[0] = new System.Data.SqlClient.SqlParameter("@CampaignId", CampaignId);
                cmd.Parameters.AddRange(parameters);
                ds = sqlHelper.GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    SampleEmail = ConvertToEntityList<Entity.EmailTemplate>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return SampleEmail;
        }
        public List<Entity.EmailTemplate> GetEmailTemplateCategoryMarketWise(string category, int Marketid = 0)
        {
            DataSet ds = null;
            List<Entity.EmailTemplate> SampleEmail = null;
            try
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.EmailTemplateGetMarketwise");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
                System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[2];
                parameters[0] = new System.Data.SqlClient.SqlParameter("@Category", category);
                parameters[1] = new System.Data.SqlClient.SqlParameter("@Marketid", Marketid);
                cmd.Parameters.AddRange(parameters);
                ds = sqlHelper.GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    SampleEmail = ConvertToEntityList<Entity.EmailTemplate>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return SampleEmail;
        }


        /// <summary>
        /// Sends caller-supplied parameters straight to dbo.GetEmailTemplateForRedemption. Each
        /// pair's Key becomes the SqlParameter name and its Value the value, so the keys must match
        /// the names the procedure declares. Example: a list with two pairs produces a command with
        /// exactly those two parameters, in list order.
        /// </summary>
        public List<Entity.EmailTemplate> GetEmailTemplateForRedemption(List<KeyValuePair<string, object>> list)
        {
            DataSet ds = null;
            List<Entity.EmailTemplate> SampleEmail = null;
            try
            {
             
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.GetEmailTemplateForRedemption");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
               
                // A null list throws inside the try, so it is logged and the method returns null.
                // An empty list runs the procedure with no parameters at all.
                foreach (var para in list)
                {
                    cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter(para.Key, para.Value));
                }
                ds = sqlHelper.GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    SampleEmail = ConvertToEntityList<Entity.EmailTemplate>(ds.Tables[0]);
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return SampleEmail;
        }



        public DataTable GetEmailtemplatePointsExpiry(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                // Unlike the dbo.-qualified procedure names elsewhere in this class, this one and
                // its suffixed siblings have no schema prefix.
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_Expiry");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        public DataTable GetEmailtemplatePointsExpirynew(int MarketId)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_Expirynew");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@MarketId",MarketId)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        public DataTable GetEmailtemplatePointsExpiryIndia(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryIndia");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }


        /// <summary>
        /// Identical flow using GetEmailTemplateForPoints_ExpiryArgentina. A change to the shared
        /// pattern, such as its error handling, has to be repeated in each of these copies by hand.
        /// </summary>
        public DataTable GetEmailtemplatePointsExpiryArgentina(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryArgentina");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        /// <summary>
        /// Runs GetEmailTemplateForPoints_ExpiryBrazil. Only the procedure name differs from the
        /// unsuffixed method, so the caller selects the procedure by choosing which method to call.
        /// </summary>
        public DataTable GetEmailtemplatePointsExpiryBrazil(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryBrazil");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }


        public DataTable GetEmailtemplatePointsExpiryChina(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryChina");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        public DataTable GetEmailtemplatePointsExpiryIndonesia(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryIndonesia");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        public DataTable GetEmailtemplatePointsExpiryMexico(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryMexico");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        public DataTable GetEmailtemplatePointsExpiryPH(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryPH");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        /// <summary>
        /// Runs GetEmailTemplateForPoints_ExpiryPL. The result is returned as a raw DataTable, or
        /// an empty one when an exception is caught.
        /// </summary>
        public DataTable GetEmailtemplatePointsExpiryPL(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryPL");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryRussia(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryRussia");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpirySK(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpirySK");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpirySA(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpirySA");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryTA(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryTA");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryTR(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryTR");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryCO(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryCO");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryCL(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryCL");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryTH(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryTH");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryNG(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryNG");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpirySG(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpirySG");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryAU(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryAU");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        public DataTable GetEmailtemplatePointsExpiryNZ(string key)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("GetEmailTemplateForPoints_ExpiryNZ");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                    new System.Data.SqlClient.SqlParameter("@Key",key)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }
        /// <summary>
        /// Forwards an arbitrary list of name/value pairs to the inherited Get. The ID-based
        /// GenerateEmailTemplate overloads call it with a single ("ID", templateid) pair to fetch
        /// one template.
        /// </summary>
        public List<Entity.EmailTemplate> GetEmailTemplate(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }



        /// <summary>
        /// Saves through the inherited Save and reports success only when it returns an entity with
        /// a non-zero ID. Example: Save returning null, or an entity whose ID is 0, gives false,
        /// while an entity with ID 17 gives true. Exceptions from Save are not caught here and
        /// reach the caller.
        /// </summary>
        public bool EmailTemplateSave(Entity.EmailTemplate template)
        {
            AppendGetSetAfterProcName = true;
            Entity.EmailTemplate entity = Save(template);

            if (entity == null || entity.ID == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs dbo.EmailTemplateDelete with the id passed as a string pair, so TemplateId 42
        /// becomes ("ID", "42"). Success only means nothing threw: the returned table is never
        /// inspected. A call that removes no rows but does not throw therefore still returns true.
        /// </summary>
        public bool EmailTemplateDelete(int TemplateId)
        {
            bool result = false;
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            try
            {
                parameters.Add(new KeyValuePair<string, string>("ID", TemplateId.ToString()));
                SqlHelper DU = new SqlHelper();
                DataTable dt = DU.GetDataTable("dbo.EmailTemplateDelete", parameters);

                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return result;
        }
        /// <summary>
        /// Fetches one template by ID and writes its Content to an .html file named after
        /// TemplateName with spaces removed, under the htmlfile folder of the filepath app setting.
        /// Example: filepath D:\site and TemplateName "Order Confirm" build
        /// D:\site\htmlfile\\OrderConfirm.html, because a separator is appended again before the
        /// name. The method returns true or throws; it never returns false.
        /// </summary>
        public bool GenerateEmailTemplate(int templateid)
        {
            // If the filepath setting is missing, AppSettings yields null and the concatenation
            // below treats it as empty. The path then starts at \htmlfile\ instead of inside a
            // configured folder.
            string strPath = ConfigurationManager.AppSettings["filepath"];
            string strPath1 = string.Empty;
            try
            {

                strPath = strPath + "\\htmlfile\\";

                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                parameters.Add(new KeyValuePair<string, object>("ID", templateid));
                // If no template has this ID, FirstOrDefault gives null and the next line throws
                // when reading TemplateName. That error is logged and rethrown like any other.
                PMSBL.Entity.EmailTemplate obj = GetEmailTemplate(parameters).FirstOrDefault();
                // Replace removes ordinary spaces anywhere in the name. Trim then strips any
                // remaining leading or trailing whitespace, such as tabs.
                strPath = strPath + '\\' + obj.TemplateName.Replace(" ", "").Trim() + ".html";
                FileInfo fi = new FileInfo(strPath);
                // Both branches leave the file holding exactly the template's current Content. An
                // existing file is deleted first and then written again.
                if (!fi.Exists)
                {
                    File.WriteAllText(strPath, obj.Content.ToString());
                    File.Move(strPath, strPath);
                }
                else
                {
                    fi.Delete();
                    File.WriteAllText(strPath, obj.Content.ToString());
                    File.Move(strPath, strPath);
                }
            

                return true;
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                // A bare throw rethrows the caught exception with its original stack trace, so
                // callers see the real failure point after it has been logged.
                throw;
            }

        }



        /// <summary>
        /// Same as the ID-based overload, except that the file name is the caller's guid string
        /// used verbatim, with no space removal. One template can therefore be written under
        /// several different names. The guid is not validated, so any string passed in becomes the
        /// file name.
        /// </summary>
        public bool GenerateEmailTemplate(int templateid,string guid)
        {
            string strPath = ConfigurationManager.AppSettings["filepath"];
            string strPath1 = string.Empty;
            try
            {

                strPath = strPath + "\\htmlfile\\";

                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                parameters.Add(new KeyValuePair<string, object>("ID", templateid));
                PMSBL.Entity.EmailTemplate obj = GetEmailTemplate(parameters).FirstOrDefault();
                strPath = strPath + '\\' + guid + ".html";
                FileInfo fi = new FileInfo(strPath);
                if (!fi.Exists)
                {
                    File.WriteAllText(strPath, obj.Content.ToString());
                    File.Move(strPath, strPath);
                }
                else
                {
                    fi.Delete();
                    File.WriteAllText(strPath, obj.Content.ToString());
                    File.Move(strPath, strPath);
                }


                return true;
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }

        }

        /// <summary>
        /// Writes caller-supplied Content to &lt;filepath&gt;\htmlfile\\&lt;guid&gt;.html with no
        /// database lookup. Only configuration or file-system errors can arise, and they are logged
        /// and rethrown.
        /// </summary>
        public bool GenerateEmailTemplate(string guid,string Content )
        {
            string strPath = ConfigurationManager.AppSettings["filepath"];
            string strPath1 = string.Empty;
            try
            {

                strPath = strPath + "\\htmlfile\\";

                
                strPath = strPath + '\\' + guid + ".html";
                FileInfo fi = new FileInfo(strPath);
                if (!fi.Exists)
                {
                    File.WriteAllText(strPath, Content);
                    File.Move(strPath, strPath);
                }
                else
                {
                    fi.Delete();
                    File.WriteAllText(strPath, Content);
                    File.Move(strPath, strPath);
                }


                return true;
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }

        }

        /// <summary>
        /// Deletes &lt;filepath&gt;\htmlfile\&lt;name&gt;.html and returns whether a file was found
        /// to delete. The name is normalised the same way as in the ID-based generator, with spaces
        /// removed and then trimmed. Here the name directly follows the folder's trailing
        /// separator, with no extra one added. A null templateName throws on Replace, which is
        /// logged and rethrown.
        /// </summary>
        public bool DeleteGeneratedTemplate(string templateName)
        {
            string strPath = ConfigurationManager.AppSettings["filepath"];
            string strPath1 = string.Empty;

            try
            {
                strPath = strPath + "\\htmlfile\\";
                strPath = strPath + templateName.Replace(" ", "").Trim() + ".html";
                FileInfo fi = new FileInfo(strPath);
                if (fi.Exists)
                {
                    fi.Delete();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns all categories from dbo.EmailTemplateCategoryGet as a raw table. The command
        /// carries no parameters, and an empty table is returned if the call throws.
        /// </summary>
        public DataTable EmailTemplateCategoryGet()
        {

            DataTable dt = new DataTable();
            try
            {

                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.EmailTemplateCategoryGet");

                cmd.CommandType = CommandType.StoredProcedure;

                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        /// <summary>
        /// Returns the table from dbo.GetPortalName unchanged. Like the category list, it takes no
        /// parameters and falls back to an empty table on error.
        /// </summary>
        public DataTable GetPortalName()
        {

            DataTable dt = new DataTable();
            try
            {

                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.GetPortalName");

                cmd.CommandType = CommandType.StoredProcedure;

                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }




        /// <summary>
        /// Saves a category through dbo.EmailTemplateCategorySave and compares the scalar result,
        /// as a string, with "0". Because ItemId starts as "0", an exception during execution also
        /// yields false. Any other returned string, for example "12", yields true. The command is
        /// built before the try, so only the SqlHelper construction and its execution are guarded.
        /// </summary>
        public bool EmailTemplateCategorySave(int id, string category)
        {
            string ItemId = "0";

            SqlParameter[] sqlParamsItem =  
                                {
                                          new SqlParameter("@ID",id),
                                          new SqlParameter("@Category",category),
                                };
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("dbo.EmailTemplateCategorySave");
            command.CommandType = CommandType.StoredProcedure;


            command.Parameters.AddRange(sqlParamsItem);
            try
            {
                SqlHelper DU = new SqlHelper();
                ItemId = DU.ExecuteScalar(command);

            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return ItemId == "0" ? false : true;
        }
        /// <summary>
        /// The body is empty because the class holds nothing of its own to release. Disposing an
        /// instance, or wrapping it in a using block, has no effect beyond calling this method.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Deletes a category through dbo.EmailTemplateCategoryDelete and returns the boolean from
        /// ExecuteQuery. Since retVal starts as false, a caught exception also gives false.
        /// </summary>
        public bool DeleteCategory(int id)
        {
            bool retVal = false;


            SqlParameter[] sqlParamsItem =  
                                {
                                          new SqlParameter("@ID",id),
                                };
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("dbo.EmailTemplateCategoryDelete");
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.AddRange(sqlParamsItem);
            try
            {
                SqlHelper DU = new SqlHelper();
                retVal = DU.ExecuteQuery(command);

            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Links a template to a sample through dbo.SampleEmailTemplateSave. The scalar result is
        /// discarded and errors are only logged, so the void return gives the caller no sign of
        /// success or failure.
        /// </summary>
        public void SampleEmailTemplateSave(int sampleid, int templateid)
        {


            SqlParameter[] sqlParamsItem =  
                                {
                                          new SqlParameter("@SampleId",sampleid),
                                          new SqlParameter("@TemplateId",templateid),
                                };
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand("dbo.SampleEmailTemplateSave");
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.AddRange(sqlParamsItem);
            try
            {
                SqlHelper DU = new SqlHelper();
                DU.ExecuteScalar(command);

            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
        }

        public DataTable GetEmailtemplateSampleWise(int Sampleid)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.EmailTemplateSampleGet");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                     new System.Data.SqlClient.SqlParameter("@Sampleid",Sampleid)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        public DataTable GetSentEmailSampleWise(int Sampleid)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.Sp_SentMailsForSampleGet");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                     new System.Data.SqlClient.SqlParameter("@sampleid",Sampleid)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        public DataTable GetSentEmailsViaCampaignID(int Campaignid)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("dbo.Sp_SentMailsForCampaignGet");

                cmd.CommandType = CommandType.StoredProcedure;
                System.Data.SqlClient.SqlParameter[] sqlParms = new System.Data.SqlClient.SqlParameter[]{
                     new System.Data.SqlClient.SqlParameter("@CampaignID",Campaignid)
         };

                cmd.Parameters.AddRange(sqlParms);
                SqlHelper du3 = new SqlHelper();
                dt = du3.GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dt;
        }

        
    }
}
