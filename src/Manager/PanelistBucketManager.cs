/*
 * Loads panelist-to-bucket rows for a set of panelist IDs, regroups them into one record per
 * bucket, and saves single bucket records through the base Save. PanelistIntBucketGet turns the
 * IDs into a string with PanelistProfilingDataManager, runs dbo.PanelistBucketGetByPanelistIds and
 * returns one flat record per row. PanelistBucketGet(int[]) then walks every bucket from
 * BucketsManager and collects the matching panelist IDs into PanelistIdArr. Errors in both reads
 * are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;
using System.Linq;
using PMSLIB;

namespace PMSBL.Manager
{
    public class PanelistBucketManager : BaseParentChildEntity<PanelistBucket>
    {
        public PanelistBucketManager()
        {

        }

        public List<PanelistBucket> PanelistBucketGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }

        public List<PanelistBucket> PanelistBucketGet(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        /// <summary>
        /// Grouping example: take rows written as (bucket ID, name, panelist) of (1,"A",10),
        /// (1,"A",11) and (2,"B",12), and buckets 1 "A", 2 "B" and 3 "C". The result is A with [10,
        /// 11] and B with [12]; C has no panelists and is left out. The output follows the order of
        /// BucketsGet.
        /// </summary>
        public List<PanelistBucket> PanelistBucketGet(int[] PanelistIDs)
        {
            BucketsManager BucketObj = new BucketsManager();
            List<PanelistBucket> objoutput = new List<PanelistBucket>();
            try
            {
                PanelistBucket pbObject;
                List<PanelistBucket> pbList = PanelistIntBucketGet(PanelistIDs);
                if (pbList != null)
                {
                    List<Buckets> bucketsList = BucketObj.BucketsGet();
                    if (bucketsList != null)
                    {
                        foreach (Buckets bucketObj in bucketsList)
                        {
                            pbObject = new PanelistBucket();
                            // A row counts for a bucket only when both its name and its ID match,
                            // so a row whose name differs from the bucket's current name is
                            // dropped. The query is deferred, so it runs twice: once for Count and
                            // once for ToArray.
                            var tempPB = from panelistBucket in pbList
                                         where panelistBucket.BucketName == bucketObj.BucketName && panelistBucket.BucketId == bucketObj.ID
                                         select panelistBucket.PanelistId;
                            if (tempPB.Count() > 0)
                            {
                                // Convert.ToByte throws an OverflowException for a bucket ID above
                                // 255, and the catch logs and rethrows it.
                                pbObject.BucketId = Convert.ToByte(bucketObj.ID);
                                pbObject.BucketName = bucketObj.BucketName;
                                pbObject.PanelistIdArr = tempPB.ToArray();
                                objoutput.Add(pbObject);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return objoutput;
        }

        public List<PanelistBucket> PanelistIntBucketGet(int[] PanelistIDs)
        {
            string CSVPanelistIDs = string.Empty;
            PanelistProfilingDataManager ppdMapper = new PanelistProfilingDataManager();
            DataSet PBDS = new DataSet();
            List<PanelistBucket> pbList = new List<PanelistBucket>();
            try
            {
                CSVPanelistIDs = ppdMapper.GetIntPanelistIdstoString(PanelistIDs);
                // An empty string from the conversion skips the database call, and the method
                // returns an empty list.
                if (CSVPanelistIDs != "")
                {
                    PanelistBucket pbObject;

                    var parameters = new SqlParameter[] {                        
                                                        new SqlParameter("@PanelistIds", CSVPanelistIDs)
                                                        };
                    var cmd = new SqlCommand("dbo.PanelistBucketGetByPanelistIds");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(parameters);

                    PBDS = new SqlHelper().GetDataSet(cmd);
                    if (PBDS != null && PBDS.Tables.Count > 0)
                    {
                        foreach (DataRow dr in PBDS.Tables[0].Rows)
                        {
                            pbObject = new PanelistBucket();
                            // Null columns become 0 or an empty string, so each row yields exactly
                            // one record.
                            if (!dr.IsNull("ID"))
                                pbObject.ID = Convert.ToInt32(dr["ID"]);
                            else
                                pbObject.ID = 0;

                            if (!dr.IsNull("BucketId"))
                                pbObject.BucketId = Convert.ToByte(dr["BucketId"]);
                            else
                                pbObject.BucketId = 0;

                            if (!dr.IsNull("BucketName"))
                                pbObject.BucketName = dr["BucketName"].ToString();
                            else
                                pbObject.BucketName = "";

                            if (!dr.IsNull("PanelistId"))
                                pbObject.PanelistId = Convert.ToInt32(dr["PanelistId"]);
                            else
                                pbObject.PanelistId = 0;

                            pbList.Add(pbObject);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return pbList;
        }

        public PanelistBucket PanelistBucketSave(PanelistBucket Obj)
        {
            AppendGetSetAfterProcName = true;
            // The exclusion list is stored in the instance property as well as passed to Save, so
            // it stays set for later calls on this object. It covers the audit fields and
            // PanelistIdArr, the array that the grouping read fills.
            ExcludedFieldsForSave = new string[] { "CreatedDate", "ModifiedDate", "CreatedBy", "ModifiedBy", "IsActive", "PanelistIdArr" };

            var PanelistBucketobj = new PanelistBucket();
            PanelistBucketobj = Save(Obj, ExcludedFieldsForSave);

            if (PanelistBucketobj != null)
            {
                var qId = PanelistBucketobj.ID;
            }
            return PanelistBucketobj;
        }



    }
}
