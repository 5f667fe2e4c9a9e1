/*
 * Wraps two index-maintenance stored procedures: one computes reindexing data, and the other
 * reindexes a named table and index. Each returns its result as a DataTable. There is no error
 * handling, so database exceptions go straight to the caller.
 */
using System;
using System.Collections.Generic;
using PMSBL.Entity;
using System.Data;
using PMSDAL;
using System.Data.SqlClient;
using PMSLIB;

namespace PMSBL.Manager
{
    public class PerformanceManager
    {

        /// <summary>
        /// get the reindexing calculation.
        /// </summary>
        /// <returns></returns>
        public DataTable ReindexingcalculationGet()
        {
            SqlHelper helper = new SqlHelper();
            SqlCommand cmd = new SqlCommand("dbo.Reindexingcalculation");
            cmd.CommandType = CommandType.StoredProcedure;
            // Uses the default command timeout, unlike the 1800-second summary calls.
            return helper.GetDataTable(cmd);
          
        }

        /// <summary>
        /// reindex the given table index.
        /// </summary>
        /// <returns></returns>
        public DataTable Autoreindexing(string Tablename, string Index)
        {
            SqlHelper helper = new SqlHelper();
            SqlCommand cmd = new SqlCommand("dbo.Autoreindexing");
            cmd.CommandType = CommandType.StoredProcedure;
            // Table and index names are passed as parameters rather than joined into the command
            // text.
            SqlParameter[] param = { 
                                   new SqlParameter("@Tablename",Tablename), 
                                    new SqlParameter("@Index",Index),               

                               };
            cmd.Parameters.AddRange(param);
            return helper.GetDataTable(cmd);
        }
       
    }
    
}
