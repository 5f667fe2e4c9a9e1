/*
 * Returns raw DataTables from two stored procedures: a filtered list of bids and the revisions of
 * one bid.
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
    public class DashBoardManager : BaseParentChildEntity<DashBoadEntity>
    {
        /// <summary>
        /// Each key becomes a parameter name through AddWithValue, which infers the SQL type from
        /// the .NET value of each entry. A null list throws before any query runs, and that
        /// exception is thrown on to the caller.
        /// </summary>
        public DataTable GetSearchList(List<KeyValuePair<string, object>> lst)
        {
            DataTable dt = new DataTable();
            try
            {
                SqlCommand cmd = new SqlCommand("spGetListofBids");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                foreach (KeyValuePair<string, object> obj in lst)
                {
                    cmd.Parameters.AddWithValue(obj.Key,obj.Value);
                }
                dt = new SqlHelper().GetDataTable(cmd);
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return dt;
        }


        public DataTable GetRevisions(int BidId) 
        {
            DataTable dt = new DataTable();
            try
            {
                SqlCommand cmd = new SqlCommand("spGetRevisions");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@Bidid", BidId);
                dt = new SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
    }
}
