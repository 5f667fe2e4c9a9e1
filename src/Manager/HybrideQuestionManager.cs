/*
 * Reads, saves and deletes question records and the featured-question list by calling stored
 * procedures, either through SqlHelper or through the base class's generic Get and Save. The list
 * and save wrappers set AppendGetSetAfterProcName on the instance before each base call, so a
 * value left by an earlier call does not carry over. The hand-built calls put a SqlParameter array
 * on a stored-procedure SqlCommand and turn the first returned table into entities or a flag. The
 * relation check and the delete log errors and return false, while the featured-question read and
 * the status update log errors and rethrow them.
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
    public class HybrideQuestionManager : BaseParentChildEntity<HybrideQuestion>
    {
        public HybrideQuestionManager()
        {
        }

        /// <summary>
        /// Returns every record through the base Get with no filter, after setting the flag.
        /// </summary>
        public List<HybrideQuestion> HybrideQuestionGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }

        /// <summary>
        /// Same as the unfiltered read, but the base Get receives the key/value pairs as filters.
        /// </summary>
        public List<HybrideQuestion> HybrideQuestionGet(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        /// <summary>
        /// Saves through the base Save and returns its result, which may be null.
        /// </summary>
        public HybrideQuestion HybrideQuestionSave(HybrideQuestion obj)
        {
            AppendGetSetAfterProcName = true;
            var QuesObj = new HybrideQuestion();
            QuesObj = Save(obj);
            if (QuesObj != null)
            {
                var QId = QuesObj.ID;
            }
            return QuesObj;
        }

        /// <summary>
        /// Asks dbo.HybridQuestioRelationCheck whether the question has relations, and takes the
        /// answer from the first column of the first row.
        /// </summary>
        public bool CheckHybridQuestioRelation(int QuestionId)
        {
            var result = false;
            var dt = new DataTable();
            var RelationStatus = new List<KeyValuePair<string, string>>();
            try
            {
                var parameters = new SqlParameter[] {                        
                                                        new SqlParameter("@ID", QuestionId)
                                                        };
                var cmd = new SqlCommand("dbo.HybridQuestioRelationCheck");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);

                dt = new SqlHelper().GetDataTable(cmd);
                // No table or no rows leaves the result false. A DBNull in that cell makes
                // Convert.ToBoolean throw, and the catch also turns that into false.
                if (dt != null && dt.Rows.Count > 0)
                {
                    result = Convert.ToBoolean(dt.Rows[0][0]);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a connection error, reads as false, so a false result
                // can mean no relation or a logged error.
                result = false;
                ExceptionLogger.Log(ex);
            }
            return result;
        }

        public bool HybrideQuestionDelete(int QuestionId)
        {
            var result = false;
            var StatusParameters = new List<KeyValuePair<string, string>>();
            try
            {
                // The ID is passed as a string pair to the SqlHelper overload that takes a
                // procedure name and a parameter list.
                StatusParameters.Add(new KeyValuePair<string, string>("ID", QuestionId.ToString()));
                new SqlHelper().GetDataTable("dbo.HybrideQuestionDelete", StatusParameters);
                // True means only that the procedure ran without throwing; no row count is
                // checked.
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                ExceptionLogger.Log(ex);
            }
            return result;
        }

        /// <summary>
        /// The default arguments 0 and empty strings are still sent as parameters, so any filtering
        /// on them is done by dbo.FeaturedQuestionGet.
        /// </summary>
        public GridOutput FeaturedQuestionGet(int Id = 0, string QuestionName = "", string QuestionCategory = "")
        {
            var DsGrid = new DataSet();
            var ListGridCol = new List<FeaturedManagement>();
            string strActionHtml = string.Empty;
            GridOutput gopGridOP = new GridOutput();
            var grid = new FeaturedManagement ();
            int TBCount;
            TBCount = 0;
            var parameters = new SqlParameter[] {                        
                                                        new SqlParameter("@ID", Id),
                                                        new SqlParameter("@QuestionName", QuestionName),
                                                        new SqlParameter("@QuestionCategory", QuestionCategory)
                                                        };
            var cmd = new SqlCommand("dbo.FeaturedQuestionGet");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(parameters);


            try
            {
                // CommandTimeout is in seconds, so 20000 lets the procedure run for about 5.5
                // hours before the client stops waiting.
                cmd.CommandTimeout = 20000;
                DsGrid = new SqlHelper().GetDataSet(cmd);

                if (DsGrid != null && DsGrid.Tables.Count > 0)
                {
                    // Only the first table is read. Null columns fall back to 0, an empty string
                    // or false, so every row yields one FeaturedManagement.
                    foreach (DataRow dr in DsGrid.Tables[0].Rows)
                    {
                        grid = new FeaturedManagement();
                        if (!dr.IsNull("ID"))
                            grid.ID = Convert.ToInt32(dr["ID"]);
                        else
                            grid.ID = 0;

                        if (!dr.IsNull("QuestionName"))
                            grid.QuestionName = Convert.ToString(dr["QuestionName"]);
                        else
                            grid.QuestionName = "";

                        if (!dr.IsNull("QuestionCategory"))
                            grid.QuestionCategory = Convert.ToString(dr["QuestionCategory"]);
                        else
                            grid.QuestionCategory = "";

                        if (!dr.IsNull("IsEnabled"))
                            grid.IsEnabled = Convert.ToBoolean(dr["IsEnabled"]);
                        else
                            grid.IsEnabled = false ;


                        ListGridCol.Add(grid);
                    }
                }
                gopGridOP.GridList = ListGridCol;
                // TBCount keeps its initial 0 here, so GridCount is 0 however many rows come back.
                gopGridOP.GridCount = TBCount;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return gopGridOP;
        }

        /// <summary>
        /// Sets a featured question's enabled flag through dbo.UpdateFeaturedQuestionStatus and
        /// reports the Status value the procedure returns.
        /// </summary>
        public bool UpdateFeaturedQuestionStatus(int Id, string QuestionCategory, bool IsEnabled)
        {
            var ds = new DataSet();
            var result = false;
            var status = string.Empty;
            var parameters = new SqlParameter[] {                        
                                                        new SqlParameter("@ID", Id),
                                                        new SqlParameter("@QuestionCategory", QuestionCategory),
                                                        new SqlParameter("@IsEnabled", IsEnabled)
                                                        };
            var cmd = new SqlCommand("dbo.UpdateFeaturedQuestionStatus");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(parameters);
            try
            {
                ds = new SqlHelper().GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Each row overwrites status, so with several rows the last one decides. A
                    // missing Status column throws, and the catch rethrows it.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {

                        status = dr["Status"].ToStringSafe();
                    }

                }
                // The comparison is exact and case-sensitive: "true" gives true, while "True", "1"
                // or no rows at all give false.
                if (status == "true")
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return result;
        }
    }
}
