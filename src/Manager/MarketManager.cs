/*
 * Saves, looks up and deletes markets by combining the generic Save and Get of
 * BaseParentChildEntity<Market> with direct stored procedure calls through SqlHelper. The
 * constructor registers Country as a child entity before any inherited call runs. The save
 * wrappers set ExcludedFieldsForSave and AppendGetSetAfterProcName on the instance, then call
 * base.Save. The redemption save, delete and DataTable methods log any exception and return false
 * or an empty DataTable instead of throwing. The seed and search methods let exceptions propagate.
 */
using PMSBL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Data.SqlClient;
using PMSDAL;
using PMSLIB;




namespace PMSBL.Manager
{
    public class MarketManager : BaseParentChildEntity<Market>
    {
        /// <summary>
        /// Links the market's Country property, stored in column CountryID, to the ID field of the
        /// Country table. It is set here so the mapping exists before any inherited Get or Save on
        /// this instance.
        /// </summary>
        public MarketManager()
        {
            List<ChildEntityInfo> childEntityInfoList = new List<ChildEntityInfo>();
            childEntityInfoList.Add(new ChildEntityInfo
            {
                ParentProperty = new FieldMapping { EntityFieldName = "Country", DatabaseFieldName = "CountryID" },
                ChildProperty = new FieldMapping { EntityFieldName = "ID", DatabaseFieldName = "ID" },
                TableName = "Country"
            });

            this.ChildEntityInfoList = childEntityInfoList;
        }
        #region Save
        public bool SaveMarket(Market market)
        {
            // The redemption fields listed here (IncentiveThreshold, ConversionRate,
            // JoiningPoints, IncentiveThreshold2 and IncentiveThreshold3) are written by
            // MarketRedemptionSave through its own procedure instead.
            this.ExcludedFieldsForSave = new string[] { "Country.CountryName", "IncentiveThreshold", 
                "ConversionRate", "JoiningPoints", "HelpDeskEmailId", "IncentiveThreshold2", "IncentiveThreshold3" };

            this.AppendGetSetAfterProcName = true;
            Market result = base.Save(market, this.ExcludedFieldsForSave);
            // A null result, or a market that comes back with ID still 0, is reported as false.
            // Any other ID counts as saved.
            if (result == null || result.ID == 0)
            {
                return false;
            }
            return true;
        }

        public bool SaveMarketByID(Market market)
        {
            // Replaces the exclusion list SaveMarket sets, so the redemption fields SaveMarket
            // leaves out are not excluded here. The list persists on the instance until the next
            // save sets it again.
            this.ExcludedFieldsForSave = new string[] { "Market.MarketLanguage", "Market.Country" };

            this.AppendGetSetAfterProcName = true;
            Market result = base.Save(market, this.ExcludedFieldsForSave);
            if (result == null || result.ID == 0)
            {
                return false;
            }
            return true;
        }

        public bool MarketRedemptionSave(Market market)
        {
            // Stays false if ExecuteQuery throws, because the exception is logged and not
            // rethrown.
            bool result = false;
            // Passes only the redemption settings, the offline-incentive flag and the modification
            // stamp, keyed by @ID.
            SqlParameter[] parameter = {    new SqlParameter("@IncentiveThreshold",market.IncentiveThreshold),
                                            new SqlParameter("@ConversionRate",market.ConversionRate),
                                            new SqlParameter("@ID",market.ID),
                                            new SqlParameter("@ModifiedDate",market.ModifiedDate),
                                            new SqlParameter("@ModifiedBy",market.ModifiedBy),
                                            new SqlParameter("@JoiningPoints",market.JoiningPoints),
                                            new SqlParameter("@IncentiveThreshold2",market.IncentiveThreshold2),
                                            new SqlParameter("@IncentiveThreshold3",market.IncentiveThreshold3),
                                            new SqlParameter("@IsOfflineIncentivesOn",market.IsOfflineIncentivesOn)  };

            SqlCommand command = new SqlCommand("dbo.MarketRedemptionSave");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddRange(parameter);
            try
            {
                result = new SqlHelper().ExecuteQuery(command);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Takes column 0 as the key and column 1 as the value, by position. The column order of
        /// MarketIdNameGet therefore decides which part of each pair is the ID and which the name.
        /// </summary>
        public List<KeyValuePair<string, string>> GetSeedValue()
        {
            var markets = new List<KeyValuePair<string, string>>();

            SqlHelper helper = new SqlHelper();
            var dt = helper.GetDataTable("MarketIdNameGet", null);
            foreach (DataRow row in dt.Rows)
            {
                markets.Add(new KeyValuePair<string, string>(row[0].ToString(), row[1].ToString()));
            }
            return markets;
        }

        /// <summary>
        /// Fills the caller's command with the procedure name and type. It is passed on by ref to
        /// GetDataTableWithoutNullCommand, so the caller sees whatever command the helper leaves in
        /// outCommand.
        /// </summary>
        public List<KeyValuePair<string, string>> GetSeedValue(ref SqlCommand outCommand)
        {
            var markets = new List<KeyValuePair<string, string>>();
            SqlHelper helper = new SqlHelper();
            outCommand.CommandText = "MarketIdNameGet";
            outCommand.CommandType = CommandType.StoredProcedure;
            var dt = helper.GetDataTableWithoutNullCommand(ref outCommand);
            foreach (DataRow row in dt.Rows)
            {
                markets.Add(new KeyValuePair<string, string>(row[0].ToString(), row[1].ToString()));
            }
            return markets;
        }

        #region Search
        public List<Market> MarketSearchByName(string MarketName)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get("@MarketName", MarketName);
        }

        public List<Market> MarketSearchByCountryCode(string MarketName)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get("@CountryCode", MarketName);
        }
        public List<Market> MarketSearchByID(int ID)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get("@ID", ID);
        }

        public List<Market> MarketGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get(list);
        }
        public List<Market> MarketGet()
        {
            this.AppendGetSetAfterProcName = true;
            return Get();
        }

        public List<Market> MarketGet(Boolean MarktStyle)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get("@MarktStyle", MarktStyle);
        }

        /// <summary>
        /// Sends ID, modification stamp and IsActive to dbo.MarketDelete. The result is false both
        /// when ExecuteQuery returns false and when it throws.
        /// </summary>
        public bool MarketDelete(Market market)
        {
            bool result = false;
            SqlParameter[] parameter = {    new SqlParameter("@ID",market.ID),
                                            new SqlParameter("@ModifiedDate",market.ModifiedDate),
                                            new SqlParameter("@ModifiedBy",market.ModifiedBy),
                                            new SqlParameter("@IsActive",market.IsActive)  };

            SqlCommand command = new SqlCommand("dbo.MarketDelete");
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddRange(parameter);
            try
            {
                result = new SqlHelper().ExecuteQuery(command);
            }
            catch (Exception exp)
            {
                ExceptionLogger.Log(exp);
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Returns the empty DataTable created above if the call throws, so in that case callers
        /// get zero rows rather than null.
        /// </summary>
        public DataTable MarketSocial(int marketid)
        {
            DataTable dsSocial = new DataTable();
            try
            {

                SqlParameter sqlMarketId = new SqlParameter("@marketId", marketid);
                SqlCommand command = new SqlCommand("dbo.GetMarketsSocialInfo");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(sqlMarketId);

                dsSocial = new SqlHelper().GetDataTable(command);
                return dsSocial;
               
            }
            catch (Exception exp)
            {
                ExceptionLogger.Log(exp);
                return dsSocial;
            }
        }

        public DataTable MarketGoogleAnalytics(int marketid)
        {
            DataTable dsanalytic = new DataTable();
            try
            {

                SqlParameter sqlMarketId = new SqlParameter("@marketId", marketid);
                SqlCommand command = new SqlCommand("dbo.GetMarketsGoogleAnalytics");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(sqlMarketId);

                dsanalytic = new SqlHelper().GetDataTable(command);
                return dsanalytic;

            }
            catch (Exception exp)
            {
                // Logs through the Log extension with this class's type, whereas MarketSocial
                // calls ExceptionLogger.Log.
                exp.Log(MethodBase.GetCurrentMethod().DeclaringType);
                return dsanalytic;
            }
        }

        public DataTable Getthresholdvalue(string ID)
        {
            DataTable dsthreshold = new DataTable();
            try
            {

                SqlParameter sqlMarketId = new SqlParameter("@ID", ID);
                SqlCommand command = new SqlCommand("dbo.USP_Gettherholdvale");
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(sqlMarketId);

                dsthreshold = new SqlHelper().GetDataTable(command);
                return dsthreshold;

            }
            catch (Exception exp)
            {
                exp.Log(MethodBase.GetCurrentMethod().DeclaringType);
                return dsthreshold;
            }
        }

    }
    }
