/*
 * Reads and writes bucket records through stored procedures, building a SqlCommand and a new
 * SqlHelper for each call. The two save methods copy a bucket's BucketTableList into a ten-column
 * DataTable and send it as one table-valued parameter. They differ only in the procedure they
 * call. The read methods either pass the result table to the inherited ConvertToEntityList or
 * return it raw. Every method except BucketsAllGet and Dispose catches exceptions, logs them and
 * returns false, an empty list or an empty table instead of throwing.
 */
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class BucketsManager : BaseParentChildEntity<PMSBL.Entity.Buckets>, IDisposable
    {
        /// <summary>
        /// Sets AppendGetSetAfterProcName and then passes bList unchanged to the inherited Get.
        /// Nothing is caught here, so any exception from Get reaches the caller.
        /// </summary>
        public List<Buckets> BucketsAllGet(List<KeyValuePair<string, object>> bList)
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get(bList);
        }

        /// <summary>
        /// Sends every BucketTable of bucket to dbo.BucketsSave in a single call and returns the
        /// helper's result, or false if anything threw.
        /// </summary>
        public bool BucketSave(Buckets bucket)
        {
            // Rows.Add below fills values by position, so this column order must match the order
            // of arguments there. Reordering only one side shifts values into the wrong columns.
            DataTable bucketTables = new DataTable();
            bucketTables.Columns.Add("ID", typeof(int));
            bucketTables.Columns.Add("BucketName", typeof(string));
            bucketTables.Columns.Add("Criteria", typeof(string));
            bucketTables.Columns.Add("IsIncluded", typeof(bool));
            bucketTables.Columns.Add("IsActive", typeof(bool));
            bucketTables.Columns.Add("Priority", typeof(short));
            bucketTables.Columns.Add("CreatedBy", typeof(short));
            bucketTables.Columns.Add("CreatedDate", typeof(DateTime));
            bucketTables.Columns.Add("ModifiedBy", typeof(short));
            bucketTables.Columns.Add("ModifiedDate", typeof(DateTime));
            
            bool isUpdated = false;
            try
            {
                
                // A null bucket is not rejected, and the empty table is still sent to the
                // procedure. A non-null bucket whose BucketTableList is null throws in the
                // foreach, and the catch turns that into a false return.
                if (bucket!= null)
                {
                    foreach (BucketTable BT in bucket.BucketTableList)
                    {
                        bucketTables.Rows.Add(BT.ID, BT.BucketName, BT.Criteria, BT.IsIncluded, BT.IsActive, BT.Priority, BT.CreatedBy, BT.CreatedDate, BT.ModifiedBy, BT.ModifiedDate);
                    }
                } 
                SqlParameter[] param = new SqlParameter[1];
                // A DataTable value makes ADO.NET send this as a structured table-valued
                // parameter, so all rows go in one round trip.
                param[0] = new SqlParameter("@BucketTable", bucketTables);
                
                var cmd = new SqlCommand("dbo.BucketsSave");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                // isUpdated is only assigned here, so an exception before or inside ExecuteQuery
                // leaves it false.
                isUpdated = new SqlHelper().ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return isUpdated;
        }

        /// <summary>
        /// Returns all buckets from dbo.BucketsGet as entities. No rows and a caught exception both
        /// give the empty listBucket, so callers cannot tell them apart.
        /// </summary>
        public List<Buckets> BucketsGet()
        {
            DataTable dt = new DataTable();
            List<PMSBL.Entity.Buckets> listBucket = new List<PMSBL.Entity.Buckets>();
            try
            {
                var cmd = new SqlCommand("dbo.BucketsGet");
                cmd.CommandType = CommandType.StoredProcedure;
                dt = new SqlHelper().GetDataTable(cmd);
                
                if (dt.Rows.Count > 0)
                {
                   return ConvertToEntityList<PMSBL.Entity.Buckets>(dt, null);
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return listBucket;
        }

        public List<Buckets> BucketsGetbyBucketGroupID(int BucketGroupID)
        {

            DataTable dt = new DataTable();
            List<PMSBL.Entity.Buckets> listBucket = new List<PMSBL.Entity.Buckets>();
            SqlParameter[] param = new SqlParameter[1];
            param[0] = new SqlParameter("@BucketGroupID", BucketGroupID);

            try
            {
                var cmd = new SqlCommand("dbo.BucketsGetbyBucketGroupID");
                cmd.Parameters.AddRange(param);

                cmd.CommandType = CommandType.StoredProcedure;
                dt = new SqlHelper().GetDataTable(cmd);
                if (dt.Rows.Count > 0)
                {
                    return ConvertToEntityList<PMSBL.Entity.Buckets>(dt, null);
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return listBucket;
        }

        /// <summary>
        /// Returns the procedure's rows as a raw DataTable. On failure it returns the table created
        /// above, which has no columns or rows.
        /// </summary>
        public DataTable BucketGroupGet()
        {
                DataTable dt = new DataTable();
                
                try
                {
                    var cmd = new SqlCommand("dbo.BucketGroupGet");
                    cmd.CommandType = CommandType.StoredProcedure;
                    dt = new SqlHelper().GetDataTable(cmd);
                }
                catch (Exception ex)
                {
                    PMSLIB.ExceptionLogger.Log(ex);
                }
                return dt;
            
        }

        #region Dispose
        public void Dispose()
        {

        }

        #endregion Dispose




        /// <summary>
        /// Builds the same table and handles errors the same way as BucketSave, but writes through
        /// dbo.BucketsNewSave. Its column list is declared separately, so a change in one method
        /// does not carry over to the other.
        /// </summary>
        public bool BucketNewSave(Buckets bucket)
        {
            DataTable bucketTables = new DataTable();
            bucketTables.Columns.Add("ID", typeof(int));
            bucketTables.Columns.Add("BucketName", typeof(string));
            bucketTables.Columns.Add("Criteria", typeof(string));
            bucketTables.Columns.Add("IsIncluded", typeof(bool));
            bucketTables.Columns.Add("IsActive", typeof(bool));
            bucketTables.Columns.Add("Priority", typeof(short));
            bucketTables.Columns.Add("CreatedBy", typeof(short));
            bucketTables.Columns.Add("CreatedDate", typeof(DateTime));
            bucketTables.Columns.Add("ModifiedBy", typeof(short));
            bucketTables.Columns.Add("ModifiedDate", typeof(DateTime));

            bool isUpdated = false;
            try
            {

                if (bucket != null)
                {
                    foreach (BucketTable BT in bucket.BucketTableList)
                    {
                        bucketTables.Rows.Add(BT.ID, BT.BucketName, BT.Criteria, BT.IsIncluded, BT.IsActive, BT.Priority, BT.CreatedBy, BT.CreatedDate, BT.ModifiedBy, BT.ModifiedDate);
                    }
                }
                SqlParameter[] param = new SqlParameter[1];
                param[0] = new SqlParameter("@BucketTable", bucketTables);

                var cmd = new SqlCommand("dbo.BucketsNewSave");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                isUpdated = new SqlHelper().ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return isUpdated;
        }
    }
}
