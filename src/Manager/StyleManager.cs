/*
 * Reads, saves and deletes per-market header and footer style records and lists market themes.
 * Each does this through its own stored procedure call on a new PMSDAL.SqlHelper rather than the
 * inherited Get and Save. Error handling differs by method: the parameterless StyleGet logs and
 * rethrows, DeleteStyle and SaveStyle log and return false, and StyleGet(int) and MarketThemeGet
 * let exceptions reach the caller unlogged.
 */
#region NameSpaces

using System;
using System.Collections.Generic;

using PMSBL.Entity;

#endregion NameSpaces

namespace PMSBL.Manager
{
    public class StyleManager : BaseParentChildEntity<PSStyle>
    {
        #region Methods

        /// <summary>
        /// This method will fetch all Styles.
        /// </summary>
        /// <returns></returns>
        public List<PSStyle> StyleGet()
        {
            // Stays null when the result has no table or no rows, so an empty store gives null
            // rather than an empty list.
            List<PSStyle> lstStyle = null;
            try
            {
                var sqlcmd = new System.Data.SqlClient.SqlCommand("dbo.StyleGet");
                sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                System.Data.DataSet dsResult = h.GetDataSet(sqlcmd);

                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    lstStyle = dsResult.Tables[0].ConvertToList<PSStyle>();
                }
            }
            catch (Exception exception)
            {
                PMSLIB.ExceptionLogger.Log(exception);
                // A bare throw; rethrows the same exception with its stack trace once it has been
                // logged.
                throw;
            }
            return lstStyle;
        }

        /// <summary>
        /// Gets list of market theme
        /// </summary>
        /// <returns></returns>
        public List<Market> MarketThemeGet()
        {
            // No try/catch here: helper or conversion failures reach the caller.
            var sqlcmd = new System.Data.SqlClient.SqlCommand("dbo.MarketThemeGet");
            sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
            PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
            return h.GetDataTable(sqlcmd).ConvertToList<Market>();
        }

        /// <summary>
        /// This method will delete a Style
        /// </summary>
        /// <param name="MarketID"></param>
        /// <returns></returns>
        public bool DeleteStyle(string MarketID)
        {
            bool isDeleted = false;
            var list = new List<KeyValuePair<string, string>>();
            try
            {
                list.Add(new KeyValuePair<string, string>("MarketID", MarketID));
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                // The result table is ignored, so true means only that the call completed without
                // an exception.
                var result = h.GetDataTable("dbo.StyleDelete", list);
                isDeleted = true;
            }
            catch (Exception exception)
            {
                isDeleted = false;
                PMSLIB.ExceptionLogger.Log(exception);
            }
            return isDeleted;
        }

        /// <summary>
        /// This method will fetch list of Style.
        /// </summary>
        /// <returns></returns>
        public List<PSStyle> StyleGet(int MarketID)
        {
            // Uses the same dbo.StyleGet procedure as the parameterless overload, narrowed by
            // @MarketID. It converts the table directly, with no row-count or null check and no
            // exception handling.
            var parameter = new System.Data.SqlClient.SqlParameter[] {
                    new System.Data.SqlClient.SqlParameter("@MarketID", MarketID)
                    };
            var cmd = new System.Data.SqlClient.SqlCommand("dbo.StyleGet");
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.AddRange(parameter);
            PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
            return h.GetDataTable(cmd).ConvertToList<PSStyle>();
        }

        /// <summary>
        /// This method will save/update a Style
        /// </summary>
        /// <param name="_Style"></param>
        /// <returns></returns>
        public bool SaveStyle(PSStyle _Style)
        {
            try
            {
                // Only MarketID and the header and footer file paths are sent; other PSStyle
                // fields are not saved here.
                System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[] { new System.Data.SqlClient.SqlParameter("@MarketID", _Style.MarketID),
                       new System.Data.SqlClient.SqlParameter("@HeaderFilePath", _Style.HeaderFilePath),
                        new System.Data.SqlClient.SqlParameter("@FooterFilePath", _Style.FooterFilePath)
                        };
                System.Data.SqlClient.SqlCommand sqlcmd = new System.Data.SqlClient.SqlCommand("dbo.StyleSave");
                sqlcmd.CommandType = System.Data.CommandType.StoredProcedure;
                sqlcmd.Parameters.AddRange(parameter);
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                var dt = h.GetDataTable(sqlcmd);
                // Success requires at least one row back from dbo.StyleSave; an empty result and a
                // logged exception both return false.
                if (dt.Rows.Count > 0)
                {
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return false;
        }

        #endregion Methods
    }
}
