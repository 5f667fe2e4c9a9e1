/*
 * Draws quota-based panelist samples and saves profiling answers. A sample's selection criteria
 * are loaded, and GenerateFinalExpression turns them into a final expression.
 * ValidateFinalExpression then evaluates that expression against per-answer panelist lists.
 * GetCombinationTabel builds one row per combination of answers across questions, with a target
 * Count derived from the quota fractions of QuotaPercentage. DrawSamplePanelists walks such a
 * table row by row, reading every column except the last as an answer, and collects panelists into
 * a bucket trimmed to the sample size. PanelistMyProfileSave sends profiling rows to a stored
 * procedure as a table-valued parameter.
 */
namespace PMSBL.Manager
{
    using PMSBL.Entity;
    using PMSDAL;
    using PMSLIB;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {
        /// <summary>
        /// Returns the ids of panelists whose answers satisfy the sample's final expression. Any
        /// exception is logged and rethrown.
        /// </summary>
        public int[] GetOverAllCountByQuota(List<QueryOutput> outputList, int sampleId)
        {
            SelectionCriteriaManager manager = new SelectionCriteriaManager();
            List<KeyValuePair<string, object>> parameterList;
            SelectionCriteria finalExpressionInfo = new SelectionCriteria();
            string finalExpression = string.Empty;
            // Starts as a zero-filled array with one slot per output. It is returned unchanged
            // when the criteria lookup yields null.
            int[] panelistIds = new int[outputList.Count];

            try
            {
                parameterList = new List<KeyValuePair<string, object>>();
                parameterList.Add(new KeyValuePair<string, object>("@SampleId", sampleId));
                List<SelectionCriteria> getFinalExpressionInfo = manager.SelectionCriteriaGet(parameterList);
                if (getFinalExpressionInfo != null)
                {
                    // An empty criteria list keeps the freshly constructed SelectionCriteria, so
                    // GenerateFinalExpression receives that object's default
                    // CombinedFinalExpression.
                    if (getFinalExpressionInfo.Count > 0)
                        finalExpressionInfo = getFinalExpressionInfo.FirstOrDefault();
                    finalExpression = this.GenerateFinalExpression(finalExpressionInfo.CombinedFinalExpression);
                    if (outputList != null)
                    {
                        // The query outputs become expression elements, and
                        // ValidateFinalExpression evaluates the final expression over them to give
                        // the matching panelist ids.
                        List<ExpressionOutput> expressionList = this.BindExpressionTableforQuota(outputList);
                        panelistIds = this.ValidateFinalExpression(finalExpression, expressionList);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return panelistIds;
        }




        /// <summary>
        /// Copies each PanelistId into an int array through Convert.ToInt32, keeping list order; an
        /// empty list gives an empty array.
        /// </summary>
        public int[] GetIntRepondentListbySamplingPanelists(List<SamplingPanelists> objlist)
        {
            int[] array = new int[objlist.Count];
            int i = 0;
            foreach (var item in objlist)
            {
                array[i] = Convert.ToInt32(item.PanelistId);
                i++;
            }
            return array;
        }


        /// <summary>
        /// Returns the helper's result. It returns false when the list is null, or when an
        /// exception occurs, which is logged and not rethrown. An empty but non-null list still
        /// runs the procedure with an empty table.
        /// </summary>
        public bool PanelistMyProfileSave(List<PanelistProfilingData> panelistProfileList, List<KeyValuePair<string, object>> parameterList)
        {
            bool ReturnType = false;

            // Rows.Add below fills cells by position, so this column order and the order of its
            // arguments must change together.
            DataTable dtHeaderData = new DataTable();
            dtHeaderData.Columns.Add("ID", typeof(int));
            dtHeaderData.Columns.Add("PanelistId", typeof(int));
            dtHeaderData.Columns.Add("QuestionId", typeof(short));
            dtHeaderData.Columns.Add("Answer", typeof(string));
            dtHeaderData.Columns.Add("CreatedBy", typeof(short));
            dtHeaderData.Columns.Add("CreatedDate", typeof(DateTime));
            dtHeaderData.Columns.Add("ModifiedBy", typeof(short));
            dtHeaderData.Columns.Add("ModifiedDate", typeof(DateTime));

            try
            {
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {
                        foreach (PanelistProfilingData trans in panelistProfileList)
                        {
                            dtHeaderData.Rows.Add(
                                trans.ID,
                                trans.PanelistId,
                                trans.QuestionId,
                                trans.Answer,
                                trans.CreatedBy,
                                trans.CreatedDate.ToDateTimeSafe(),
                                trans.ModifiedBy,
                                trans.ModifiedDate.ToDateTimeSafe()
                                );
                        }
                    }

                    // SqlDbType.Structured is what lets a DataTable be passed as a table-valued
                    // parameter.
                    SqlParameter[] param = new SqlParameter[1] { new SqlParameter("@PanelistProfilingData", dtHeaderData) };
                    param[0].SqlDbType = SqlDbType.Structured;

                    SqlCommand cmd = new SqlCommand("dbo.PanelistMyProfilingDataSave");

                    // 1800 seconds, so the procedure may run for up to 30 minutes before the
                    // command times out.
                    cmd.CommandTimeout = 1800;

                    // Each caller-supplied pair becomes a parameter named by its key. These are
                    // added before the table parameter.
                    foreach (KeyValuePair<string, object> param1 in parameterList)
                    {
                        cmd.Parameters.Add(new SqlParameter(param1.Key, param1.Value));
                    }

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);
                    SqlHelper helper = new SqlHelper();
                    ReturnType = helper.ExecuteQuery(cmd);

                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return ReturnType;
        }





        /// <summary>
        /// Builds the quota grid. There is one string column per expression, titled with its
        /// question's text, followed by a Count column. Each row holds one combination of answers,
        /// one answer per QuestionId group. Count is the product of the matched quota fractions
        /// times samplesizeneeded. Any exception is logged and rethrown.
        /// </summary>
        public DataTable GetCombinationTabel(List<QueryOutput> questionList, List<ExpressionOutput> expList, DataTable quotaTable, int samplesizeneeded)
        {
            DataTable ReturnValueDt = new DataTable();
            try
            {
                if (expList != null && questionList != null)
                {
                    ReturnValueDt = new DataTable();
                    List<string> ColumnTitles = new List<string>();
                    foreach (ExpressionOutput expObj in expList)
                    {
                        // The title comes from the first question with the expression's
                        // QuestionId. Titles must be distinct, because DataTable column names must
                        // be unique.
                        string ColumnsName = questionList.Where(temp => temp.QuestionId == Convert.ToInt32(expObj.QuestionId)).Select(temp => temp.QuestionText).FirstOrDefault().ToString();
                        ReturnValueDt.Columns.Add(ColumnsName, typeof(string));
                        ColumnTitles.Add(ColumnsName);
                    }

                    ReturnValueDt.Columns.Add("Count", typeof(string));

                    // Answers are grouped by QuestionId, and CartesianProduct over the groups
                    // yields each combination as a sequence of answers.
                    var options = questionList.Select(temp1 => new QuestionAnswer<int, string>(temp1.QuestionId, temp1.AnswerText)).ToList().GroupBy(t => t.QuestionId).CartesianProduct();
                    string text = string.Empty;
                    foreach (IEnumerable<QuestionAnswer<int, string>> option in options)
                    {
                        // Answers are joined with '#' and split back into cells, so an answer text
                        // that contains '#' fills more than one cell.
                        text = string.Join("#", option.Select(x => x.AnswerText));
                        foreach (string t in new string[] { text })
                        {
                            string[] _values = t.Split('#');
                            DataRow helperDataRow = ReturnValueDt.NewRow();

                            // Cells are filled by position, so the i-th answer of a combination
                            // lands in the i-th column, whichever expression that column was
                            // titled from.
                            for (int i = 0; i < _values.Length; i++)
                            {
                                helperDataRow[i] = _values[i];
                            }

                            ReturnValueDt.Rows.Add(helperDataRow);
                        }

                    }

                    // Quota fractions are matched to cells by answer text alone, so identical
                    // texts under different questions share the first matching quota row.
                    List<QuestionQuota> questionQuotaList = QuotaPercentage(quotaTable);
                    decimal questionQuotaPercentage = 0.0M;
                    DataColumn dtColumn = ReturnValueDt.Columns["Count"];
                    foreach (DataRow row in ReturnValueDt.Rows)
                    {

                        int cellCount = row.Table.Columns.Count;
                        questionQuotaPercentage = 0M;
                        // Stops one short of the column count so that the last column, Count, is
                        // not read as an answer.
                        for (int i = 0; i < cellCount - 1; i++)
                        {
                            decimal tempQuestQuotaPerc = (questionQuotaList.Where(temp1 => temp1.AnswerText == row[i].ToStringSafe()).Select(temp1 => temp1.Percentage).FirstOrDefault()).ToDecimalSafe();

                            // A zero means no quota row matched this answer text, since
                            // FirstOrDefault gives 0. Such an answer does not scale the count.
                            if (tempQuestQuotaPerc == 0)
                            {
                                continue;
                            }
                            if (questionQuotaPercentage == 0)
                            {
                                questionQuotaPercentage = tempQuestQuotaPerc.ToDecimalSafe();
                            }
                            else
                            {
                                questionQuotaPercentage = questionQuotaPercentage * tempQuestQuotaPerc.ToDecimalSafe();
                            }
                        }

                        // For example, answers matched at 0.40 and 0.50 with samplesizeneeded 200
                        // give 0.40 × 0.50 × 200 = 40.
                        if (questionQuotaPercentage != 0)
                        {
                            row[dtColumn] = Math.Round(questionQuotaPercentage * samplesizeneeded.ToDecimalSafe());
                        }
                        else
                        {
                            // With no quota matched in the row, the whole sample size becomes the
                            // row's target. Math.Round on a decimal rounds midpoints to even, so
                            // 2.5 becomes 2.
                            row[dtColumn] = Math.Round(samplesizeneeded.ToDecimalSafe());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return ReturnValueDt;
        }


        /// <summary>
        /// Turns each row of the quota table into an answer text (the Options column) and a
        /// fraction (the Quota column). A null table gives an empty list. Any exception is logged
        /// and rethrown.
        /// </summary>
        public List<QuestionQuota> QuotaPercentage(DataTable quotaTable)
        {
            List<QuestionQuota> questionQuotaList = new List<QuestionQuota>();
            try
            {
                if (quotaTable != null)
                {
                    QuestionQuota questionQuota;
                    DataColumn dtAnswerText = quotaTable.Columns["Options"];
                    DataColumn dtQuota = quotaTable.Columns["Quota"];

                    foreach (DataRow row in quotaTable.Rows)
                    {
                        questionQuota = new QuestionQuota();

                        decimal quotaPercentage = row[dtQuota].ToDecimalSafe();

                        // A positive percentage becomes a fraction, so 25 becomes 0.25. A zero or
                        // negative value becomes 1, a factor that leaves a product unchanged.
                        if (quotaPercentage > 0.0M)
                        {
                            quotaPercentage = quotaPercentage / 100;
                        }
                        else
                        {
                            quotaPercentage = 1;
                        }
                        questionQuota.AnswerText = row[dtAnswerText].ToString();
                        questionQuota.Percentage = quotaPercentage;
                        questionQuotaList.Add(questionQuota);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return questionQuotaList;
        }


        /// <summary>
        /// For each quota row, finds the candidates matching that row's answers under the final
        /// expression. The first contributing row may fill the bucket up to its Count. Each later
        /// row adds up to its Count of panelists not already in the bucket. The bucket is finally
        /// cut to samplesize.
        /// </summary>
        public List<int> DrawSamplePanelists(DataTable quotaTable, List<QueryOutput> outputList, List<SamplingPanelists> overallPanelistIds, int sampleId, int samplesize)
        {
            SelectionCriteriaManager manager = new SelectionCriteriaManager();
            List<int> ConsolidatedPanlistIds = new List<int>();
            List<ExpressionOutput> expressionList;
            List<int> temp_bucketIds = new List<int>();
            string finalExpression = string.Empty;

            try
            {
                manager.AppendGetSetAfterProcName = true;
                List<KeyValuePair<string, object>> parameterList = new List<KeyValuePair<string, object>>();
                parameterList.Add(new KeyValuePair<string, object>("@SampleId", sampleId));
                List<SelectionCriteria> getFinalExpressionInfo = manager.Get(parameterList);
                SelectionCriteria finalExpressionInfo = new SelectionCriteria();
                if (getFinalExpressionInfo != null)
                {
                    if (getFinalExpressionInfo.Count > 0)
                        finalExpressionInfo = getFinalExpressionInfo.FirstOrDefault();
                    finalExpression = this.GenerateFinalExpression(finalExpressionInfo.CombinedFinalExpression);
                }
                // This is a deferred query of the non-zero PanelistIds. It is re-evaluated each
                // time Intersect consumes it.
                IEnumerable<int> temp_amrpats = overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.PanelistId);

                DataColumn ColumnCount = quotaTable.Columns["Count"];

                foreach (DataRow row in quotaTable.Rows)
                {
                    expressionList = new List<ExpressionOutput>();
                    ExpressionOutput expressionObj;
                    // Element ids restart at 1 for each row and follow column order.
                    int iElementsId = 1;
                    int cellCount = row.Table.Columns.Count;
                    for (int i = 0; i < cellCount - 1; i++)
                    {

                        expressionObj = new ExpressionOutput();
                        // Takes the panelist list of the first output whose trimmed answer text
                        // equals the cell, limited below to the candidate pool.
                        IEnumerable<int> panelistQusWise = (outputList.Where(qus => qus.AnswerText.Trim() == row[i].ToStringSafe().Trim()).Select(qus => qus.PanelistIds).ToList()).FirstOrDefault();
                        IEnumerable<int> TempList;

                        if (panelistQusWise != null)
                        {
                            TempList = (panelistQusWise.Intersect(temp_amrpats));

                            expressionObj.ElementId = iElementsId;
                            expressionObj.PanelistIds = new List<int>(TempList);
                            expressionList.Add(expressionObj);
                            iElementsId++;
                        }
                        else
                        {
                            // A cell with no matching output still gets an element, with an empty
                            // list, so the element numbering stays aligned with the columns.
                            expressionObj.ElementId = iElementsId;
                            expressionObj.PanelistIds = new List<int>();
                            expressionList.Add(expressionObj);
                            iElementsId++;
                        }
                    }

                    int Count = row[ColumnCount].ToIntSafe();
                    int[] QuotaWisePanlistIds = ValidateFinalExpression(finalExpression, expressionList);
                    // This branch also runs for a later row if every earlier row contributed
                    // nothing. With Count 10 and 25 matches, GetPanelistByPriority is asked for
                    // 10; with only 6 matches, all 6 are taken.
                    if (temp_bucketIds.Count == 0)
                    {
                        List<int> panelistIds = new List<int>(QuotaWisePanlistIds);
                        if (panelistIds.Count >= Count)
                        {
                            panelistIds = GetPanelistByPriority(overallPanelistIds, panelistIds, Count);
                            temp_bucketIds = new List<int>(panelistIds);
                        }
                        else
                        {
                            temp_bucketIds = new List<int>(panelistIds);
                        }
                    }
                    else
                    {
                        List<int> panelistIds = new List<int>(QuotaWisePanlistIds);
                        // Drops panelists already in the bucket, so a panelist who fits several
                        // rows is counted against only one row's Count.
                        panelistIds = new List<int>(panelistIds.Except(temp_bucketIds));

                        // When fewer than Count new panelists remain, all of them are added
                        // without prioritising.
                        if (panelistIds.Count >= Count)
                        {
                            panelistIds = GetPanelistByPriority(overallPanelistIds, panelistIds, Count);
                        }

                        // Union keeps the existing ids first and appends new ones, so earlier rows
                        // take precedence when the bucket is trimmed.
                        temp_bucketIds = new List<int>(temp_bucketIds.Union(panelistIds));
                    }

                }


                // Keeps the earliest ids. A bucket of 120 with samplesize 100 keeps the first 100.
                if (temp_bucketIds.Count > samplesize)
                {
                    temp_bucketIds = temp_bucketIds.GetRange(0, samplesize);
                    ConsolidatedPanlistIds = temp_bucketIds;
                }
                else
                {
                    ConsolidatedPanlistIds = new List<int>(temp_bucketIds);
                }

            }
            catch (Exception)
            {
                // Rethrown as is; this method does not log the exception.
                throw;
            }




            return ConsolidatedPanlistIds;
        }


        /// <summary>
        /// Resolves the final expression and candidate pool as DrawSamplePanelists does, but forms
        /// the result differently. Elements from every quota row go into one list, and the last
        /// row's Count is used. All element ids are concatenated rather than passed through
        /// ValidateFinalExpression. Any exception is logged and rethrown.
        /// </summary>
        public List<int> DrawSamplePanelists_old(DataTable quotaTable, List<QueryOutput> outputList, List<SamplingPanelists> overallPanelistIds, int sampleId, int samplesize)
        {
            SelectionCriteriaManager manager = new SelectionCriteriaManager();
            List<int> ConsolidatedPanlistIds = new List<int>();
            List<ExpressionOutput> expressionList = null;
            List<int> temp_bucketIds = new List<int>();
            string finalExpression = string.Empty;

            try
            {
                manager.AppendGetSetAfterProcName = true;
                List<KeyValuePair<string, object>> parameterList = new List<KeyValuePair<string, object>>();
                parameterList.Add(new KeyValuePair<string, object>("@SampleId", sampleId));
                List<SelectionCriteria> getFinalExpressionInfo = manager.Get(parameterList);
                SelectionCriteria finalExpressionInfo = new SelectionCriteria();
                if (getFinalExpressionInfo != null)
                {
                    if (getFinalExpressionInfo.Count > 0)
                        finalExpressionInfo = getFinalExpressionInfo.FirstOrDefault();
                    finalExpression = this.GenerateFinalExpression(finalExpressionInfo.CombinedFinalExpression);
                }
                // Panelists with a non-zero id and IsBucketIncluded equal to 0.
                List<SamplingPanelists> Excludepanelist = (from pat in overallPanelistIds
                                                           where pat.PanelistId != 0 && pat.IsBucketIncluded == 0
                                                           select pat).ToList();
                IEnumerable<int> temp_amrpats;
                // Removal happens on the caller's own list, which is later passed to
                // GetPanelistByPriority. It is skipped when every entry qualifies. For example,
                // with 10 entries of which 3 are flagged 0, those 3 are removed; with all 10
                // flagged, none are.
                if (Excludepanelist.Count() < overallPanelistIds.Count())
                {
                    overallPanelistIds.RemoveAll(a => Excludepanelist.ToList().Exists(w => w.PanelistId == a.PanelistId));

                    temp_amrpats = overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.PanelistId);
                }
                else
                    temp_amrpats = overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.PanelistId);

                DataColumn ColumnCount = quotaTable.Columns["Count"];
                int Count = 0;
                // A single list spans all rows, and element ids restart at 1 for each row, so ids
                // repeat across rows.
                expressionList = new List<ExpressionOutput>();
                foreach (DataRow row in quotaTable.Rows)
                {
                    ExpressionOutput expressionObj;
                    int iElementsId = 1;
                    int cellCount = row.Table.Columns.Count;
                    for (int i = 0; i < cellCount - 1; i++)
                    {

                        expressionObj = new ExpressionOutput();
                        IEnumerable<int> panelistQusWise = (outputList.Where(qus => qus.AnswerText.ToStringSafe().Trim() == row[i].ToStringSafe().Trim()).Select(qus => qus.PanelistIds).ToList()).FirstOrDefault();
                        IEnumerable<int> TempList;

                        if (panelistQusWise != null)
                        {
                            TempList = (panelistQusWise.Intersect(temp_amrpats));

                            expressionObj.ElementId = iElementsId;
                            expressionObj.PanelistIds = new List<int>(TempList);
                            expressionList.Add(expressionObj);
                            iElementsId++;
                        }
                        else
                        {
                            expressionObj.ElementId = iElementsId;
                            expressionObj.PanelistIds = new List<int>();
                            expressionList.Add(expressionObj);
                            iElementsId++;
                        }
                    }

                    // Overwritten on every row, so only the last row's Count reaches the
                    // comparison below.
                    Count = row[ColumnCount].ToIntSafe();
                }



                // A panelist listed under several answers appears once for each, and those repeats
                // count toward the comparison with Count.
                List<int> alreadyAdded = new List<int>();
                foreach (var qq in expressionList)
                    alreadyAdded.AddRange(qq.PanelistIds);
                int[] QuotaWisePanlistIds = alreadyAdded.ToArray();
                if (temp_bucketIds.Count == 0)
                {
                    List<int> panelistIds = new List<int>(QuotaWisePanlistIds);
                    if (panelistIds.Count >= Count)
                    {
                        panelistIds = GetPanelistByPriority(overallPanelistIds, panelistIds, Count);
                        temp_bucketIds = new List<int>(panelistIds);
                    }
                    else
                    {
                        temp_bucketIds = new List<int>(panelistIds);
                    }
                }
                else
                {
                    List<int> panelistIds = new List<int>(QuotaWisePanlistIds);
                    panelistIds = new List<int>(panelistIds.Except(temp_bucketIds));

                    if (panelistIds.Count >= Count)
                    {
                        panelistIds = GetPanelistByPriority(overallPanelistIds, panelistIds, Count);
                    }

                    temp_bucketIds = new List<int>(temp_bucketIds.Union(panelistIds));
                }

                // Keeps the first samplesize ids, in the order the concatenation produced.
                if (temp_bucketIds.Count > samplesize)
                {
                    temp_bucketIds = temp_bucketIds.GetRange(0, samplesize);
                    ConsolidatedPanlistIds = temp_bucketIds;
                }
                else
                {
                    ConsolidatedPanlistIds = new List<int>(temp_bucketIds);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return ConsolidatedPanlistIds;
        }
    }

}
