/*
 * Reads language data either through the generic Get of BaseParentChildEntity<Language> or by
 * running stored procedures directly through SqlHelper. Each Get wrapper sets
 * AppendGetSetAfterProcName to true before delegating to the base class. The market-based methods
 * bind @MarketId, plus @ParentId for static pages, to a stored procedure command. They then fetch
 * a DataTable and flatten each row into a name/value pair. When no rows come back, those lists are
 * returned empty, not null.
 */
using System.Collections.Generic;
using PMSBL.Entity;
using System.Data.SqlClient;
using System.Data;
using PMSDAL;


namespace PMSBL.Manager
{
    /// <summary>
    /// The empty constructor registers no child entity info, unlike MarketManager, so the base Get
    /// maps only Language's own fields.
    /// </summary>
    public class LanguageManager : BaseParentChildEntity<Language>
    {
        public LanguageManager() { }

        #region Get

        /// <summary>
        /// The parameterless overload passes no filters. It returns whatever base.Get yields with
        /// the flag set to true.
        /// </summary>
        public List<Language> GetLanguage()
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get();
        }

        /// <summary>
        /// Same as GetLanguage(), but it forwards the name/value pairs in list to base.Get.
        /// </summary>
        public List<Language> GetLanguage(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get(list);
        }
        /// <summary>
        /// Each pair is LanguageName mapped to LanguageCulture. GetLanguageByMarketId calls the
        /// same procedure but pairs the name with the row ID instead.
        /// </summary>
        public List<KeyValuePair<string, string>> GetLanguageCultureByMarketId(byte marketID)
        {
            var languageLCIDList = new List<KeyValuePair<string, string>>();
            SqlParameter[] parameter = {   
                                         new SqlParameter("@MarketId",marketID),
                                };
            SqlCommand command = new SqlCommand("dbo.GetLanguageByMarketId");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddRange(parameter);
            SqlHelper helper = new SqlHelper();
            DataTable result = helper.GetDataTable(command);
            result = helper.GetDataTable(command);

            // A null table or zero rows skips the loop and returns the empty list.
            if (result != null && result.Rows.Count > 0)
            {
                foreach (DataRow row in result.Rows)
                {
                    // Duplicate language names stay as separate pairs, because a List is built
                    // rather than a dictionary.
                    languageLCIDList.Add(new KeyValuePair<string, string>(row["LanguageName"].ToString(), row["LanguageCulture"].ToString()));
                }
            }
            return languageLCIDList;

        }

        /// <summary>
        /// The value of each pair is the row's ID as a string, so a row with ID 3 gives the
        /// language name paired with "3".
        /// </summary>
        public List<KeyValuePair<string, string>> GetLanguageByMarketId(byte marketID)
        {
            var languageLCIDList = new List<KeyValuePair<string, string>>();
            SqlParameter[] parameter = {   
                                         new SqlParameter("@MarketId",marketID),
                                };
            SqlCommand command = new SqlCommand("dbo.GetLanguageByMarketId");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddRange(parameter);
            SqlHelper helper = new SqlHelper();
            DataTable result = helper.GetDataTable(command);
            result = helper.GetDataTable(command);

            if (result != null && result.Rows.Count > 0)
            {
                foreach (DataRow row in result.Rows)
                {
                    languageLCIDList.Add(new KeyValuePair<string, string>(row["LanguageName"].ToString(), row["ID"].ToString()));
                }
            }
            return languageLCIDList;
        }
        public List<KeyValuePair<string, string>> GetLanguageByStaticPages(byte marketID,int ParentId)
        {
            var languageLCIDList = new List<KeyValuePair<string, string>>();
            SqlParameter[] parameter = {   
                                         new SqlParameter("@MarketId",marketID),
                                         new SqlParameter("@ParentId",ParentId)
                                };
            SqlCommand command = new SqlCommand("dbo.GetLanguageByStaticPages");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddRange(parameter);
            SqlHelper helper = new SqlHelper();
            DataTable result = helper.GetDataTable(command);
            result = helper.GetDataTable(command);

            if (result != null && result.Rows.Count > 0)
            {
                foreach (DataRow row in result.Rows)
                {
                    languageLCIDList.Add(new KeyValuePair<string, string>(row["LanguageName"].ToString(), row["ID"].ToString()));
                }
            }
            return languageLCIDList;
        }



        /// <summary>
        /// Takes an int market ID, unlike the byte overloads above. It returns the DataTable from
        /// dbo.LanguageByMarketGet unmapped, so callers read its columns themselves.
        /// </summary>
        public DataTable GetLanguageByMarketIdPS(int marketID)
        {
            SqlParameter[] parameter = {   
                                         new SqlParameter("@MarketId",marketID),
                                };
            SqlCommand command = new SqlCommand("dbo.LanguageByMarketGet");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddRange(parameter);
            SqlHelper helper = new SqlHelper();
            DataTable result = helper.GetDataTable(command);
            return result = helper.GetDataTable(command); ;
          }
    


        #endregion
    }
}
