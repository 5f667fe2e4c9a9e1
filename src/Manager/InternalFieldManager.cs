/*
 * Lists internal field records through the base Get, and loads either the answer choices for a
 * question or the text/value pairs for a question within a sample from stored procedures. The two
 * hand-built reads follow one pattern: a stored-procedure SqlCommand runs through
 * SqlHelper.GetDataSet, each row of the first table is mapped with null columns replaced by 0 or
 * an empty string, and any exception is logged and rethrown. The Get wrappers set
 * AppendGetSetAfterProcName on each call, so the instance flag is known before the base call.
 */
using System;
using System.Collections.Generic;
using PMSBL.Entity;
using System.Data;
using System.Data.SqlClient;
using PMSDAL;
using PMSLIB;

namespace PMSBL.Manager
{
    public class InternalFieldManager : BaseParentChildEntity<InternalFields>
    {
        public InternalFieldManager()
        {
        }

        public List<InternalFields> InternalFieldsGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }

        public List<InternalFields> InternalFieldsGet(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        /// <summary>
        /// Turns each row of the first table from dbo.AnswerChoiceForInternalQusGet into an
        /// AnswerChoice, taking its ID and Text columns.
        /// </summary>
        public List<AnswerChoice> AnswerChoicebyQusIdGet(int Questionid)
        {
            var obj = new List<AnswerChoice>();
            var ds = new DataSet();
            try
            {
                // SQL Server matches stored-procedure parameters by name, so this name has to
                // match the one the procedure declares.
                var parameters = new SqlParameter[] {
                                                      new SqlParameter("@QuesionId", Questionid)
                                                    };
                var cmd = new SqlCommand("dbo.AnswerChoiceForInternalQusGet");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);

                ds = new SqlHelper().GetDataSet(cmd);
                // A null DataSet, or one with no tables, yields an empty list rather than null.
                if (ds != null && ds.Tables.Count>0)
                {
                    AnswerChoice item;
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        item = new AnswerChoice();

                        if (!dr.IsNull("ID"))
                            item.ID = Convert.ToInt32(dr["ID"]);
                        else
                            item.ID = 0;

                        if (!dr.IsNull("Text"))
                            item.AnswerChoiceText = dr["Text"].ToStringSafe();
                        else
                            item.AnswerChoiceText = "";                       

                        obj.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return obj;
        }

        /// <summary>
        /// Returns the dbo.InternalAnswerChoiceGet rows for a question within a sample as
        /// text/value string pairs, in the row order of the first table.
        /// </summary>
        public List<TextValueItem> TextVaueItemGet(int QuestionID, int SampleID)
        {
            var ds = new DataSet();
            var obj = new List<TextValueItem>();
            string strActionHtml = string.Empty;
            try
            {                
                var parameters = new SqlParameter[] {                        
                                                        new SqlParameter("@QuestionID", QuestionID),
                                                        new SqlParameter("@SampleID", SampleID)
                                                        };
                var cmd = new SqlCommand("dbo.InternalAnswerChoiceGet");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);

                ds = new SqlHelper().GetDataSet(cmd);
                if (ds != null && ds.Tables.Count > 0)
                {
                    TextValueItem item;
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        item = new TextValueItem();
                        if (!dr.IsNull("Text"))
                            item.Text = Convert.ToString(dr["Text"]);
                        else
                            item.Text = "";
                        // Value is read as a string even when the column is numeric, so a 5
                        // arrives as "5" and a null arrives as "".
                        if (!dr.IsNull("Value"))
                            item.Value = Convert.ToString(dr["Value"]);
                        else
                            item.Value = "";

                        obj.Add(item);
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return obj;
        }
    }

}
