/*
 * Reads and writes campaign theme data through stored procedures. Each method builds its own
 * SqlCommand and hands it to a new SqlHelper. For reads, any returned rows are mapped into
 * CampaignTheme objects with ConvertToList. No state is shared between calls, and methods that
 * return a list give an empty list, not null, when no rows come back. The read methods log an
 * exception with ExceptionLogger and rethrow it, while save, update, delete, insert and the two
 * default lookups log it and return 0, false or nothing, so their callers see no exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;

namespace PMSBL.Manager
{
    /// <summary>
    /// None of the methods use members of the BaseParentChildEntity base; each works on
    /// CampaignTheme rows through SqlHelper directly.
    /// </summary>
    public class CampaignThemeManager : BaseParentChildEntity<Language>
    {

        public List<CampaignTheme> GetCampaignTheme(int LanguageId)
        {
            try
            {
                List<CampaignTheme> lstCampaignTheme = new List<CampaignTheme>();
                SqlParameter[] parameters = new SqlParameter[1]{
                                       new SqlParameter("@LanguageId", LanguageId)};

                
                SqlCommand cmd = new SqlCommand("dbo.CampaignThemeGet");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                SqlHelper helper = new SqlHelper();
                DataTable dt = helper.GetDataTable(cmd);
                dt = helper.GetDataTable(cmd);
                // The list starts empty and is replaced only when a table with at least one row
                // comes back, which is why callers never get null here.
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstCampaignTheme = dt.ConvertToList<CampaignTheme>();
                }
                return lstCampaignTheme;
            }
            catch (Exception ex)
            {
                // Logging before the bare throw keeps the original stack trace intact for the
                // caller.
                ExceptionLogger.Log(ex);
                throw;
            }
        }

        public List<CampaignTheme> GetCampaignTheme(int LanguageId, int Type)
        {
            try
            {
                List<CampaignTheme> lstCampaignTheme = new List<CampaignTheme>();
                SqlCommand cmd = new SqlCommand("dbo.CampaignThemeGet");
                cmd.Parameters.Add(new SqlParameter("@LanguageId", LanguageId));
                cmd.Parameters.Add(new SqlParameter("@Type", Type));
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper helper = new SqlHelper();
                DataTable dt = helper.GetDataTable(cmd);
                dt = helper.GetDataTable(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstCampaignTheme = dt.ConvertToList<CampaignTheme>();
                }
                return lstCampaignTheme;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Always sends all three parameters, so a CampaignId of 0 reaches the procedure as the
        /// value 0 rather than being left out.
        /// </summary>
        public List<CampaignTheme> GetCampaignTheme(int LanguageId, int Type, int CampaignId = 0)
        {
            try
            {
                List<CampaignTheme> lstCampaignTheme = new List<CampaignTheme>();
                SqlCommand cmd = new SqlCommand("dbo.CampaignThemeGet");
                cmd.Parameters.Add(new SqlParameter("@LanguageId", LanguageId));
                cmd.Parameters.Add(new SqlParameter("@Type", Type));
                cmd.Parameters.Add(new SqlParameter("@CampaignId", CampaignId));
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper helper = new SqlHelper();
                DataTable dt = helper.GetDataTable(cmd);
                dt = helper.GetDataTable(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstCampaignTheme = dt.ConvertToList<CampaignTheme>();
                }
                return lstCampaignTheme;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }


        public List<CampaignTheme> GetThemeForCampaign(int LanguageId, int Type, int CampaignId)
        {
            try
            {
                List<CampaignTheme> lstCampaignTheme = new List<CampaignTheme>();
                SqlCommand cmd = new SqlCommand("dbo.CampaignThemeGet");
                cmd.Parameters.Add(new SqlParameter("@LanguageId", LanguageId));
                cmd.Parameters.Add(new SqlParameter("@Type", Type));
                cmd.Parameters.Add(new SqlParameter("@CampaignId", CampaignId));
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper helper = new SqlHelper();
                DataTable dt = helper.GetDataTable(cmd);
                dt = helper.GetDataTable(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstCampaignTheme = dt.ConvertToList<CampaignTheme>();
                }
                return lstCampaignTheme;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }
        /// <summary>
        /// Uses a separate procedure, dbo.PreScreenerThemeGet, filtered by market and language
        /// instead of campaign, and maps its rows into the same CampaignTheme list.
        /// </summary>
        public List<CampaignTheme> GetThemeForPreScreener(int marketId, int languageId)
        {
            try
            {
                List<CampaignTheme> lstCampaignTheme = new List<CampaignTheme>();
                SqlCommand cmd = new SqlCommand("dbo.PreScreenerThemeGet");
                cmd.Parameters.Add(new SqlParameter("@MarketId", marketId));
                cmd.Parameters.Add(new SqlParameter("@LanguageId", languageId));
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper helper = new SqlHelper();
                DataTable dt = helper.GetDataTable(cmd);
                dt = helper.GetDataTable(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstCampaignTheme = dt.ConvertToList<CampaignTheme>();
                }
                return lstCampaignTheme;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }

        public List<CampaignTheme> GetThemeForCampaignWithDefault(int? ThemeId,int LanguageId, int Type, int CampaignId)
        {
            try
            {
                List<CampaignTheme> lstCampaignTheme = new List<CampaignTheme>();
                SqlCommand cmd = new SqlCommand("dbo.DefaultCampaignThemeGet");

                // The outer null test is needed because, for an int?, null != 0 evaluates to true,
                // so the inner check alone would add @Id with a null value.
                if (ThemeId != null)
                {
                    if (ThemeId != 0)
                    {
                        cmd.Parameters.Add(new SqlParameter("@Id", ThemeId));
                    }
                }

                if (LanguageId != 0)
                {
                    cmd.Parameters.Add(new SqlParameter("@LanguageId", LanguageId));
                }

                if (Type != 0)
                {
                    cmd.Parameters.Add(new SqlParameter("@Type", Type));
                }

                
                if (CampaignId != 0)
                {
                    cmd.Parameters.Add(new SqlParameter("@CampaignId", CampaignId));
                }
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper helper = new SqlHelper();
                DataTable dt = helper.GetDataTable(cmd);
                dt = helper.GetDataTable(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstCampaignTheme = dt.ConvertToList<CampaignTheme>();
                }
                return lstCampaignTheme;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }

        public int SaveCampaignTheme(CampaignTheme CampaignTheme)
        {
            int Result = 0;
            try
            {
                SqlParameter[] parameters = new SqlParameter[8]{                    
                                    new SqlParameter("@ThemeId",CampaignTheme.ThemeId),
                                    new SqlParameter("@Type",CampaignTheme.Type),
                                    new SqlParameter("@LanguageId",CampaignTheme.LanguageId),
                                    new SqlParameter("@ThemeURL",CampaignTheme.ThemeURL),
                                    new SqlParameter("@ThemeName",CampaignTheme.ThemeName),
                                    new SqlParameter("@IsDefault",CampaignTheme.IsDefault),
                                    new SqlParameter("@CreatedBy",CampaignTheme.CreatedBy),
                                    new SqlParameter("@ModifiedBy",CampaignTheme.ModifiedBy)
                                    };
                // retParam is kept in a local so its Value can be read after execution;
                // Parameters.Add stores this same object, so the procedure's output lands on it.
                SqlParameter retParam = new SqlParameter("@Return", SqlDbType.Int);
                retParam.Direction = ParameterDirection.Output;
                retParam.ParameterName = "@Return";
                SqlCommand cmd = new SqlCommand("dbo.CampaignThemeSave");
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(retParam);
                cmd.Parameters.AddRange(parameters);
                SqlHelper helper = new SqlHelper();
                helper.ExecuteQuery(cmd);
                Result = Convert.ToInt32(retParam.Value.ToIntSafe());

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return Result;
        }

        /// <summary>
        /// Writes the four HTML fragments of the theme identified by ThemeId through
        /// dbo.CampaignThemeUpdate. Nothing is returned, and exceptions are logged and not
        /// rethrown, so a failed update gives the caller no signal.
        /// </summary>
        public void UpdateCampaignTheme(CampaignTheme CampaignTh)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[5]{
                                    new SqlParameter("@ThemeID",CampaignTh.ThemeId),
                                    new SqlParameter("@HeaderHtml",CampaignTh.HeaderHTML),
                                    new SqlParameter("@RightbarHtml",CampaignTh.RightbarHTML),
                                    new SqlParameter("@LeftbarHtml",CampaignTh.LefttbarHTML),
                                    new SqlParameter("@FooterHtml",CampaignTh.FooterHTML)
                                    };
                SqlCommand cmd = new SqlCommand("dbo.CampaignThemeUpdate");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                SqlHelper helper = new SqlHelper();
                helper.ExecuteQuery(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// The passed CampaignTheme only carries search values for the four filter parameters. The
        /// three text parameters are declared VarChar(50), so longer values are cut to 50
        /// characters when sent. A null argument throws, and the exception is logged and rethrown.
        /// </summary>
        public List<CampaignTheme> GetAllCampaignTheme(CampaignTheme campaignTheme)
        {
            try
            {
                DataTable dtTheme = null;
                List<CampaignTheme> lstTheme = new List<CampaignTheme>();
                SqlParameter[] parameters = new SqlParameter[4]
                    {
                        new SqlParameter("@ThemeID",SqlDbType.Int){Value=campaignTheme.ThemeId},
                        new SqlParameter("@ThemeName", SqlDbType.VarChar, 50){Value=campaignTheme.ThemeName},
                        new SqlParameter("@LanguageName", SqlDbType.VarChar, 50){Value=campaignTheme.LanguageName},
                        new SqlParameter("@ThemeNameWithID", SqlDbType.VarChar, 50){Value=campaignTheme.ThemeNameWithID}
                    };
                SqlCommand cmdGetAllCampaignTheme = new SqlCommand("dbo.GetAllCampaignTheme");
                cmdGetAllCampaignTheme.CommandType = CommandType.StoredProcedure;
                cmdGetAllCampaignTheme.Parameters.AddRange(parameters);
                dtTheme = new SqlHelper().GetDataTable(cmdGetAllCampaignTheme);
                if (dtTheme != null && dtTheme.Rows.Count > 0)
                {
                    lstTheme = dtTheme.ConvertToList<CampaignTheme>();
                }
                return lstTheme;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

        }

        /// <summary>
        /// Each filter pair becomes one parameter, with its key used verbatim as the parameter
        /// name, so keys must match the names dbo.GetActiveTheme declares. An empty list runs the
        /// procedure with no parameters; a null list throws in the foreach, and the exception is
        /// logged and rethrown.
        /// </summary>
        public List<CampaignTheme> GetActiveTheme(List<KeyValuePair<string, object>> filterList)
        {
            DataTable dtTheme = null;

            try
            {
                List<CampaignTheme> lstTheme = new List<CampaignTheme>();
                SqlCommand cmdGetActiveTheme = new SqlCommand("dbo.GetActiveTheme");
                cmdGetActiveTheme.CommandType = CommandType.StoredProcedure;
                SqlHelper obj = new SqlHelper();
                foreach (KeyValuePair<string, object> filter in filterList)
                {
                    cmdGetActiveTheme.Parameters.Add(new SqlParameter(filter.Key, filter.Value));
                }
                dtTheme = obj.GetDataTable(cmdGetActiveTheme);
                if (dtTheme != null && dtTheme.Rows.Count > 0)
                {
                    lstTheme = dtTheme.ConvertToList<CampaignTheme>();
                }

                return lstTheme;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Exceptions from the delete are logged and swallowed, so the caller cannot tell whether
        /// dbo.CampaignThemeDelete actually ran.
        /// </summary>
        public void DeleteCampaignTheme(int? ThemeID)
        {
            try
            {
                SqlParameter[] parameters = new SqlParameter[1]
                    {
                        new SqlParameter("@ThemeID",SqlDbType.Int){Value=ThemeID}
                    };
                SqlCommand cmd = new SqlCommand("dbo.CampaignThemeDelete");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                SqlHelper helper = new SqlHelper();
                helper.ExecuteQuery(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

        }

        public bool InsertCampaignTheme(int? ThemeId, int CampaignId, int CreatedBy, int ModifiedBy)
        {
            bool Result = false;
            // A ThemeId of 0 becomes null before binding, so 0 and null reach the procedure the
            // same way.
            if (ThemeId == 0)
            {
                ThemeId = null;
            }
            try
            {
                SqlHelper helper = new SqlHelper();
                SqlCommand cmd = new SqlCommand("dbo.CampaignThemeInsert");
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter[] parameters = new SqlParameter[4]
                        { 
                            new SqlParameter("@ThemeId", ThemeId),
                            new SqlParameter("@CampaignId", CampaignId),
                            new SqlParameter("@CreatedBy",CreatedBy ),
                            new SqlParameter("@ModifiedBy", ModifiedBy)
                        };
                SqlParameter retParam = new SqlParameter("@Return", SqlDbType.Bit);
                retParam.Direction = ParameterDirection.Output;
                retParam.ParameterName = "@Return";
                cmd.Parameters.Add(retParam);
                cmd.Parameters.AddRange(parameters); 
                helper.ExecuteQuery(cmd);

                Result = Convert.ToBoolean(retParam.Value);
                
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return Result;
        }

        /// <summary>
        /// Unlike the list methods, this returns the DataTable from dbo.GetCampaignWithTheme
        /// exactly as SqlHelper gives it, with no row check or mapping. Filter pairs are bound the
        /// same way as in GetActiveTheme.
        /// </summary>
        public DataTable GetCampaignWithTheme(List<KeyValuePair<string, object>> filterList)
        {
            DataTable dt = null;
            try
            {
                SqlCommand cmd = new SqlCommand("dbo.GetCampaignWithTheme");
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper obj = new SqlHelper();
                foreach (KeyValuePair<string, object> filter in filterList)
                {
                    cmd.Parameters.Add(new SqlParameter(filter.Key, filter.Value));
                }
                dt = obj.GetDataTable(cmd);


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Reads the ThemeId column of the first row of the first table returned by
        /// dbo.GetDefaultTheme and ignores any further rows. No table, no rows, or an exception
        /// (which is logged) leaves the result at 0.
        /// </summary>
        public int GetDefaultThemeId(int MarketId,int campaigntypeid)
        {
            int Result = 0;
            try
            {
                SqlParameter[] parameters = new SqlParameter[2]
                                        {
                                            new SqlParameter("@MarketId",SqlDbType.Int){Value=MarketId}
                                            ,new SqlParameter("@campaigntypeid",SqlDbType.Int){Value=campaigntypeid}
                                         };
                SqlCommand cmd = new SqlCommand("dbo.GetDefaultTheme");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                SqlHelper helper = new SqlHelper();
                DataSet ds = helper.GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count >0)
                {
                    Result = ds.Tables[0].Rows[0]["ThemeId"].ToIntSafe();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return Result;
        }

        public int GetDefaultLanguageForCampaign(int Type,int CampaignID)
        {
            int Result = 0;
            try
            {
                SqlParameter[] parameters = new SqlParameter[2]
                                        {
                                             new SqlParameter("@CampaignId",CampaignID),
                                             new SqlParameter("@Type",Type)
                                         };
                SqlParameter retParam = new SqlParameter("@DefaultLangForTheme", SqlDbType.Int);
                retParam.Direction = ParameterDirection.Output;
                retParam.ParameterName = "@DefaultLangForTheme";
                SqlCommand cmd = new SqlCommand("dbo.GetDefaultLanguageForCampaignByMarket");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(retParam);
                cmd.Parameters.AddRange(parameters);
                SqlHelper helper = new SqlHelper();
                helper.ExecuteScalar(cmd);
                
                Result = Convert.ToInt32(retParam.Value.ToIntSafe());
                
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return Result;
        }

        /// <summary>
        /// Fetches preview theme rows from dbo.GetPerviewForTempTheme, sending all three arguments
        /// as given, including a ThemeId of 0.
        /// </summary>
        public List<CampaignTheme> GetThemeForTemPreviewCampaign(int ThemeId, int LanguageId, int type)
        {
            try
            {
                List<CampaignTheme> lstCampaignTheme = new List<CampaignTheme>();
                SqlCommand cmd = new SqlCommand("dbo.GetPerviewForTempTheme");
                cmd.Parameters.Add(new SqlParameter("@ThemeId", ThemeId));
                cmd.Parameters.Add(new SqlParameter("@LanguageId", LanguageId));
                cmd.Parameters.Add(new SqlParameter("@Type", type));
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper helper = new SqlHelper();
                DataTable dt = helper.GetDataTable(cmd);
                dt = helper.GetDataTable(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    lstCampaignTheme = dt.ConvertToList<CampaignTheme>();
                }
                return lstCampaignTheme;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }
    }
}
