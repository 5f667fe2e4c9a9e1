/*
 * Reads languages, per-market language lists and latest-news text, and saves latest news for a
 * market and language, all through stored procedures called via SqlHelper or the base Get. The two
 * per-market overloads, GetLanguage(int) and GetLanguages, call the same procedure and depend on
 * it returning two tables: the languages first, then a row that holds IdForMobile. Error handling
 * differs by method: the DataTable reads and the news save log errors and return an empty table or
 * false, while the per-market language reads log and rethrow. Dispose holds no resources, so a
 * using block around an instance only limits its scope.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class MarketLanguageManager : BaseParentChildEntity<MarketLanguage>, IDisposable
    {
        public MarketLanguageManager()
        {

        }

        public List<MarketLanguage> GetLanguage()
        {
            AppendGetSetAfterProcName = true;
            return Get(); ;
        }

        /// <summary>
        /// Returns the LanguageByMarketGet table as it comes back. On an exception the empty
        /// DataTable created at the start is returned instead, so an empty result can mean an
        /// error.
        /// </summary>
        public DataTable LanguageByMarketGet()
        {
            DataTable dTable = new DataTable();
            try
            {
                var cmd = new SqlCommand("LanguageByMarketGet");
                cmd.CommandType = CommandType.StoredProcedure;
                dTable = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return dTable;
        }

        public List<MarketLanguage> GetLanguage(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        /// <summary>
        /// The key is IdForMobile and the value is a list of (ID, LanguageName) string pairs. When
        /// IdForMobile is empty, the key is empty and the value is null, so callers must check the
        /// value for null.
        /// </summary>
        public KeyValuePair<string, List<KeyValuePair<string, string>>> GetLanguage(int MarketId)
        {
            var IdForMobile = string.Empty;
            KeyValuePair<string, List<KeyValuePair<string, string>>> obj = new KeyValuePair<string, List<KeyValuePair<string, string>>>(IdForMobile, null);
            try
            {
                var cmd = new SqlCommand("dbo.GetLanguageByMarketPB");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@MarketId", MarketId));
                DataSet ds = new SqlHelper().GetDataSet(cmd);

                // Tables[1] throws when fewer than two tables come back instead of yielding null,
                // and an empty second table makes Rows[0] throw; both errors are logged and
                // rethrown.
                if (ds != null && ds.Tables[0] != null && ds.Tables[1] != null)
                {
                    IdForMobile = ds.Tables[1].Rows[0]["IdForMobile"].ToStringSafe();
                    if (!string.IsNullOrEmpty(IdForMobile))
                    {
                        obj = new KeyValuePair<string, List<KeyValuePair<string, string>>>(IdForMobile, new List<KeyValuePair<string, string>>());

                        // Pairs are added in the row order of the first table, with both the ID
                        // and the name as strings.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            obj.Value.Add(new KeyValuePair<string, string>(dr["ID"].ToStringSafe(), dr["LanguageName"].ToStringSafe()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return obj;
        }


        /// <summary>
        /// Uses the same procedure and the same rules as GetLanguage(int), but turns the first
        /// table into Language entities through ConvertToList instead of string pairs.
        /// </summary>
        public KeyValuePair<string, List<Language>> GetLanguages(int MarketId)
        {
            var IdForMobile = string.Empty;
            KeyValuePair<string, List<Language>> obj = new KeyValuePair<string, List<Language>>(IdForMobile, null);
            try
            {
                var cmd = new SqlCommand("dbo.GetLanguageByMarketPB");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@MarketId", MarketId));
                DataSet ds = new SqlHelper().GetDataSet(cmd);

                if (ds != null && ds.Tables[0] != null && ds.Tables[1] != null)
                {
                    IdForMobile = ds.Tables[1].Rows[0]["IdForMobile"].ToStringSafe();
                    if (!string.IsNullOrEmpty(IdForMobile))
                    {
                        obj = new KeyValuePair<string, List<Language>>(IdForMobile, ds.Tables[0].ConvertToList<PMSBL.Entity.Language>());
                    }
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return obj;
        }


        /// <summary>
        /// Returns the result of SqlHelper.ExecuteQuery. On an exception it logs the error with
        /// this class as the source and returns false.
        /// </summary>
        public bool MarketLatestNewsSave(int LanguageId, int MarketId, string LatestNews)
        {
            bool retvalue = false;
            var parameters = new SqlParameter[] {
                                                        new SqlParameter("@MarketId", MarketId)
                                                       ,new SqlParameter("@LanguageId", LanguageId)
                                                       ,new SqlParameter("@LatestNews", LatestNews)
                                                        };
            var cmd = new SqlCommand("dbo.MarketLatestnewsSave");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(parameters);
            try
            {
                retvalue = new SqlHelper().ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                // GetCurrentMethod().DeclaringType resolves to MarketLanguageManager, which is
                // passed as the logging source.
                MyExtensionMethods.Log(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return retvalue;
        }

        /// <summary>
        /// Reads the latest news for one market and language; as with the other DataTable reads
        /// here, an error yields the empty table.
        /// </summary>
        public DataTable LatestNewsByMarketGet(int MarketId, int LanguageId)
        {
            DataTable dTable = new DataTable();
            try
            {
                var parameters = new SqlParameter[] {
                                                        new SqlParameter("@MarketId", MarketId)
                                                       ,new SqlParameter("@LanguageId", LanguageId)
                                                    };
                var cmd = new SqlCommand("LatestNewsByMarketGet");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                dTable = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                MyExtensionMethods.Log(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dTable;
        }

        /// <summary>
        /// Runs GetLanguageByMarket for one market and returns its table, or the empty table after
        /// logging an error.
        /// </summary>
        public DataTable GetLanguageByMarket(int MarketId)
        {
            DataTable dTable = new DataTable();
            try
            {
                var parameters = new SqlParameter[] {
                                                       new SqlParameter("@MarketId", MarketId)
                                                    };
                var cmd = new SqlCommand("GetLanguageByMarket");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                dTable = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                MyExtensionMethods.Log(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dTable;
        }
        public void Dispose()
        {
        }
    }
}
