/*
 * Provides client data access, partly through the generic Get and Save of BaseParentChildEntity
 * and partly through direct SqlHelper calls to stored procedures. The base-class paths set
 * AppendGetSetAfterProcName to true before each call. The direct paths build their own commands or
 * name-value lists and either turn rows into string pairs or return raw tables. ClientBindGrid and
 * DeleteClient log exceptions and return an empty table or 0; the other methods let exceptions
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSDAL;
using PMSBL.Entity;
using PMSLIB;
namespace PMSBL.Manager
{
    public class ClientManager : BaseParentChildEntity<Client>, IDisposable
    {
        public List<Client> ClientGet(Client client)
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get("MarketId", client.MarketId);
        }
        public List<KeyValuePair<string, string>> GetSeedValue(int marketID)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            list.Add(new KeyValuePair<string, string>("@MarketId", marketID.ToString()));
            List<KeyValuePair<string, string>> lstkeyvalue = new List<KeyValuePair<string, string>>();
            foreach (DataRow row in new SqlHelper().GetDataTable("ClientGetSeedValues", list).Rows)
            {
                lstkeyvalue.Add(new KeyValuePair<string, string>(row[0].ToString(), row[1].ToString()));
            }
            return lstkeyvalue;
        }
        public List<Client> ClientGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get(list);
        }
        /// <summary>
        /// Uses the same row-to-pair mapping as GetSeedValue, passing null in place of a parameter
        /// list.
        /// </summary>
        public List<KeyValuePair<string, string>> ClientIDNameBind()
        {
            List<KeyValuePair<string, string>> lstkeyvalue = new List<KeyValuePair<string, string>>();

            foreach (DataRow row in new SqlHelper().GetDataTable("ClientIDNameGet", null).Rows)
            {
                lstkeyvalue.Add(new KeyValuePair<string, string>(row[0].ToString(), row[1].ToString()));
            }
            return lstkeyvalue;
        }
        /// <summary>
        /// Returns 0 when the base Save yields null or an entity whose ID is 0, so 0 means nothing
        /// was saved.
        /// </summary>
        public int ClientAdd(Client client)
        {
            this.AppendGetSetAfterProcName = true;
            Client savedClient = base.Save(client);
            if (savedClient == null || savedClient.ID == 0)
                return 0;
            // Returns the saved ID as an int.
            return Convert.ToInt32(savedClient.ID);
        }
        public DataTable ClientBindGrid()
        {
            // If the query throws, the error is logged and the empty table created here is what
            // gets returned.
            DataTable dt = new DataTable();
            try
            {
                SqlHelper obj = new SqlHelper();
                SqlCommand cmd = new SqlCommand();
                cmd = new SqlCommand("dbo.ClientGetNew");
                cmd.CommandType = CommandType.StoredProcedure;
                dt = obj.GetDataTable(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }
        /// <summary>
        /// The scalar is converted with Convert.ToInt16, so a value outside -32768 to 32767, or one
        /// that cannot be parsed, throws; the exception is logged and 0 is returned.
        /// </summary>
        public int DeleteClient(int ClientId)
        {
            SqlHelper obj = new SqlHelper();
            SqlCommand cmd = new SqlCommand();
            int result = 0;
            try
            {
                cmd = new SqlCommand("dbo.ClientDelete");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ID", ClientId);
                // This runs the delete procedure once and keeps its result for the return statement below.
                result = Convert.ToInt16(obj.ExecuteScalar(cmd));
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return result;
        }
        /// <summary>
        /// The manager holds no resources of its own, so Dispose has no work to do; implementing
        /// IDisposable lets callers wrap the manager in a using statement.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
