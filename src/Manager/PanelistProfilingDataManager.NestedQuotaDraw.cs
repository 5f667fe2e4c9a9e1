using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using PMSBL.Entity;
using PMSLIB;
using Microsoft.VisualBasic;

namespace PMSBL.Manager
{
    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {
        /// <summary>
        /// Walks the quota rows in order and ORs their matches together: each row adds only
        /// panelists not already picked by earlier rows. Each row's QlevelCount is overwritten with
        /// how many ids that row actually contributed, so the caller's quotaTable is changed.
        /// </summary>
        public List<int> DrawSamplePanelistsNested(DataTable quotaTable, List<QueryOutput> outputList, List<SamplingPanelists> overallPanelistIds, int sampleId, int samplesize)
        {
            SelectionCriteriaManager sm = new SelectionCriteriaManager();
            List<int> panelistIdList = new List<int>();
            List<ExpressionOutput> elementList;
           
            List<int> orIds = new List<int>();
            List<int> combinedIds = new List<int>();

            try
            {
                sm.AppendGetSetAfterProcName = true;
                var paramList = new List<KeyValuePair<string, object>>();
                paramList.Add(new KeyValuePair<string, object>("@SampleId", sampleId));

                List<SelectionCriteria> selectionCriteriaList = sm.Get(paramList);

                SelectionCriteria selectCriteria = new SelectionCriteria();
                if (selectionCriteriaList != null)
                {
                    if (selectionCriteriaList.Count > 0)
                    {
                        selectCriteria = selectionCriteriaList.FirstOrDefault();
                    }
                    // Runs only when the criteria query returns a list. With an empty list it runs
                    // on a new, blank SelectionCriteria.
                    GenerateFinalExpression(selectCriteria.CombinedFinalExpression);
                }

                // Panelist id 0 is excluded everywhere. The query is deferred and re-read on every
                // Intersect below.
                IEnumerable<int> samplePanelist = overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.PanelistId);
                DataColumn dc = quotaTable.Columns["QlevelCount"];
                foreach (DataRow row in quotaTable.Rows)//for every row in quotatable
                {
                    // Open-ended rows skip matching, so they leave combinedIds empty, record 0 in
                    // QlevelCount and add nothing to orIds.
                    combinedIds = new List<int>();


                    if (row["IsOpenEnded"].ToBooleanSafe() == false)// if the quota is not open ended
                    {
                        #region Get list of panelists for whom all quota criteria are meeting

                        elementList = new List<ExpressionOutput>();

                        int cindex = 1;
                        // Every column is tried, but the name checks below stop the bookkeeping
                        // columns quota, QlevelCount, OverallCount and Id from matching an answer
                        // text.
                        int ccount = row.Table.Columns.Count;
                        for (int i = 0; i < ccount; i++)
                        {
                            ExpressionOutput exOutput = new ExpressionOutput();

                            //Get List of all qus where answer is similar as in current column of row.
                            //Get the list of all panelist responses for that qus
                            IEnumerable<int> outputPanelistIds = outputList
                                .Where(qus => ((qus.AnswerText.ToStringSafe().Trim() == row[i].ToStringSafe().Trim()) && (row.Table.Columns[i].ColumnName.ToStringSafe().ToLower() != "quota") && (row.Table.Columns[i].ColumnName.ToStringSafe().ToLower() != "qlevelcount") && (row.Table.Columns[i].ColumnName.ToStringSafe().ToLower() != "overallcount") && (row.Table.Columns[i].ColumnName.ToStringSafe().ToLower() != "id")))
                            .Select(qus => qus.PanelistIds).ToList().FirstOrDefault();

                            //Since quota has only And conditions, we now will calculate intersection of those all lists
                            //This will find out all panelists who meets every criteria in the column
                            if (outputPanelistIds != null)
                            {


                                // Only panelists that are in the sampling pool are kept for this
                                // column.
                                IEnumerable<int> finalPanelistIds = outputPanelistIds.Intersect(samplePanelist);




                                // Element ids count up only for columns that matched, so they are
                                // 1-based positions among the matched columns, not column indexes.
                                exOutput.ElementId = cindex;
                                exOutput.PanelistIds = finalPanelistIds.ToList();
                                elementList.Add(exOutput);
                                cindex++;
                            }
                        }

                        #endregion

                        int innerQuotaCount = row[dc].ToIntSafe();
                       
                        //Get the combined result for all inner quotas columns
                        var millionStack = new Stack<List<int>>();
                        var combinedInnerIds = new List<int>();


                        // The stack never holds more than two lists: each new list is intersected
                        // with the running result, which is pushed back. For example, {1,2,3},
                        // {2,3} and {3,4} give {2,3} and then {3}. With only one matched column
                        // the stack never reaches two, and combinedInnerIds stays empty.
                        foreach (ExpressionOutput exOut in elementList)
                        
                        {
                            if (millionStack.Count != 2)
                            {
                                millionStack.Push(exOut.PanelistIds);

                                if (millionStack.Count == 2)
                                {
                                    var pops1 = millionStack.Pop();
                                    combinedInnerIds = millionStack.Pop().Intersect(pops1).ToList();
                                    millionStack.Push(combinedInnerIds);
                                }
                            }
                        }

                        int[] IdArray = combinedInnerIds.ToArray();



                        // An empty orIds means no earlier row has added anyone, so nothing needs
                        // to be excluded yet.
                        if (orIds.Count == 0)
                        {
                            combinedIds = new List<int>(IdArray);

                            //Find out panelist priority for respective quota column selecting required panelists on basis 
                            //of novelty to exploit full potential of panel supply.
                            if (combinedIds.Count >= innerQuotaCount)
                            {
                                combinedIds = GetPanelistByPriority(overallPanelistIds, combinedIds, innerQuotaCount);
                            }
                            orIds = new List<int>(combinedIds);
                        }
                        else
                        {
                            combinedIds = new List<int>(IdArray); ;

                            //Picking out Ids which are already found previously on
                            //bases of qus pool and also quota criteria when merging 
                            //two quota rows together (being || condition)
                            combinedIds = new List<int>(combinedIds.Except(orIds));

                            if (combinedIds.Count >= innerQuotaCount)
                            {
                                combinedIds = GetPanelistByPriority(overallPanelistIds, combinedIds, innerQuotaCount);
                            }
                            orIds = new List<int>(orIds.Union(combinedIds));
                        }
                    }

                    // Each row's contribution is capped at samplesize before its count is written
                    // back.
                    if (combinedIds.Count > samplesize)
                    {
                        combinedIds = combinedIds.GetRange(0, samplesize);
                        row[dc] = combinedIds.Count.ToIntSafe();
                    }
                    else
                    {
                        row[dc] = combinedIds.Count.ToIntSafe();
                    }
                    // The running union is cut to samplesize after every row. Later rows then only
                    // add ids that are not already in this trimmed list.
                    if (orIds.Count > samplesize)
                    {
                        orIds = orIds.GetRange(0, samplesize);
                        panelistIdList = orIds;
                    }
                    else
                    {
                        panelistIdList = new List<int>(orIds);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionLogger.Log(e);
                throw;
            }
            return panelistIdList;
        }



        /// <summary>
        /// Single-question variant that matches only the first column of each row. It changes
        /// overallPanelistIds in place by removing panelists whose bucket is not included.
        /// </summary>
        public List<int> GetPanelistforSingleQusNested(List<QueryOutput> outputList, DataTable quotaTable, int samplesize, List<SamplingPanelists> overallPanelistIds)
        {
            SelectionCriteriaManager sm = new SelectionCriteriaManager();
            List<int> panelistIdList = new List<int>();
            List<int> orPanelist = new List<int>();

            try
            {
                //When NotAsked Bucket should not be considered that time NotAsked Panelists has to be Removed Purpose--->Pending Panelists
                if (overallPanelistIds.Where(Qus1 => Qus1.PanelistId != 0 && Qus1.IsBucketIncluded == 0).ToList().Count() < overallPanelistIds.Count())
                {
                    List<SamplingPanelists> Excludepanelist = overallPanelistIds.Where(Qus1 => Qus1.PanelistId != 0 && Qus1.IsBucketIncluded == 0).ToList();

                    overallPanelistIds.RemoveAll(a => Excludepanelist.Exists(w => w.PanelistId == a.PanelistId));
                }
                IEnumerable<int> samplePanelist = overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.PanelistId);




                DataColumn dc = quotaTable.Columns["QlevelCount"];


                foreach (DataRow row in quotaTable.Rows)
                {
                    //Get List of all qus where answer is similar as in current column of row.
                    //Get the list of all panelist responses for that qus
                    IEnumerable<int> outputPanelistIds = outputList
                        .Where(qus => (qus.AnswerText.ToStringSafe().Trim() == row[0].ToStringSafe().Trim())).Select(qus => qus.PanelistIds).ToList().FirstOrDefault();

                    //Since quota has only And conditions, we now will calculate intersection of those all lists
                    //This will find out all panelists who meets every criteria in the column
                    IEnumerable<int> finalPanelistIds = (outputPanelistIds ?? Enumerable.Empty<int>()).Intersect(samplePanelist);


                    int innerQuotaCount = row[dc].ToIntSafe();
                    List<int> combinedIds = new List<int>(finalPanelistIds);

                    //Picking out Ids which are already found previously on
                    //bases of qus pool and also quota criteria when merging 
                    //two quota rows together (being || condition)
                    if (orPanelist.Count == 0)
                    {
                        // For the first row that adds anyone, a row below its quota keeps all of
                        // its candidates.
                        if (combinedIds.Count >= innerQuotaCount)
                        {
                            combinedIds = GetPanelistByPriority(overallPanelistIds, combinedIds, innerQuotaCount);
                            orPanelist = new List<int>(combinedIds);
                        }
                        else
                        {
                            orPanelist = new List<int>(combinedIds);
                        }
                    }
                    else
                    {
                        combinedIds = new List<int>(combinedIds.Except(orPanelist));

                        //Find out panelist priority for respective quota column selecting required panelists on basis 
                        //of novelty to exploit full potential of panel supply.
                        if (combinedIds.Count >= innerQuotaCount)
                        {
                            combinedIds = GetPanelistByPriority(overallPanelistIds, combinedIds, innerQuotaCount);
                        }
                        orPanelist = new List<int>(orPanelist.Union(combinedIds));
                    }
                }

                // The overall cap is applied once, after all rows, keeping the earliest ids in
                // union order.
                if (orPanelist.Count > samplesize)
                {
                    orPanelist = orPanelist.GetRange(0, samplesize);
                    panelistIdList = new List<int>(orPanelist);
                }
                else
                {
                    panelistIdList = new List<int>(orPanelist);
                }




            }
            catch (Exception e)
            {
                ExceptionLogger.Log(e);
                throw;
            }
            return panelistIdList;
        }



        /// <summary>
        /// Picks at most maxCount ids from findCommonIds, filling bucket by bucket in priority
        /// order and in random order inside each bucket. A panelist is never added twice, and the
        /// result is cut to maxCount at the end.
        /// </summary>
        public List<int> GetPanelistByPriority(List<SamplingPanelists> overallPanelistIds, List<int> findCommonIds, int maxCount)
        {
            List<int> panelistIdList = new List<int>();

            try
            {
                //Getting ordered integer values of bucket priority which should be considered in ordinal fashion 
                //while going with completely fresh panelists
                List<int> priorityIdArray = new List<int>(overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.BucketPriority));
                // Distinct keeps the order in which priorities first appear in overallPanelistIds;
                // the list is not sorted. So bucket order follows the input order, for example
                // priorities 2,1,2,3 give the order 2,1,3.
                priorityIdArray = priorityIdArray.Distinct().ToList();

                // Priority 0 is moved to the end so those panelists are taken only after every
                // ranked bucket. For example, 0,2,1 becomes 2,1,0.
                if (priorityIdArray.Contains(0))
                {
                    priorityIdArray.Remove(0);
                    priorityIdArray.Add(0);
                }



                foreach (int priObj in priorityIdArray)
                {



                    //Get the IDs in same priority from the CommonIds
                    IEnumerable<int> filteredIds = overallPanelistIds.Where(Ids => findCommonIds.Contains(Ids.PanelistId)).OrderBy(Ids => Ids.BucketPriority).Distinct().Where(Qus => Qus.PanelistId != 0 && Qus.BucketPriority == priObj).Select(Qus => Qus.PanelistId);

                    // The count is taken before shuffling. It decides between taking part of this
                    // bucket and taking all of it.
                    var iCountFiltered = filteredIds.Count();

                    // The check runs before this bucket is used, so a bucket is skipped only once
                    // an earlier one has already filled the list.
                    if (panelistIdList.Count >= maxCount)
                    {
                        break;
                    }




                    // Getting the count of filtered IDs and comparing it with required Qualcount.
                    IEnumerable<int> resultIds = filteredIds;
                    
                    // Ordering by a fresh Guid randomizes the order inside the bucket. The
                    // sequence is deferred, so each enumeration shuffles again and the result is
                    // only fixed when it is copied to a list.
                    resultIds = resultIds.OrderBy(a => Guid.NewGuid());


                    //If matchings have more panelists than required, get the required count
                    if (iCountFiltered > maxCount)
                    {
                        int indexcount = 0;
                        foreach (int iVal in resultIds)
                        {
                            if (indexcount > maxCount)
                            {
                                break;
                            }
                            else
                            {
                                if (!panelistIdList.Contains(iVal))
                                {
                                    panelistIdList.Add(iVal);
                                    indexcount++;
                                }
                            }
                        }


                    }
                    //Else take all the panelists from resultIds
                    else if (iCountFiltered <= maxCount)
                    {
                        List<int> tempresultIds = new List<int>(resultIds);
                        if (panelistIdList.Count > 0)
                        {
                            if (iCountFiltered > 0)
                            {
                                foreach (int iVal in tempresultIds)
                                {
                                    if (!panelistIdList.Contains(iVal))
                                    {
                                        panelistIdList.Add(iVal);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On the first bucket the whole shuffled set is taken. No duplicate
                            // check is needed because the list is still empty.
                            panelistIdList = tempresultIds.GetRange(0, iCountFiltered);
                        }



                    }
                }
                // Final cap: with maxCount 3 and buckets of 2 and 2, the list reaches 4 and is cut
                // back to the first 3.
                if (panelistIdList != null)
                {
                    if (panelistIdList.Count > maxCount)
                    {
                        panelistIdList = panelistIdList.GetRange(0, maxCount);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionLogger.Log(e);
                throw;
            }
            return panelistIdList;
        }

        /// <summary>
        /// Combines the matches of every row into one list and intersects it with the pool once.
        /// The quota applied is the Count of the last row.
        /// </summary>
        public List<int> GetPanelistforSingleQus_old(List<QueryOutput> outputList, DataTable quotaTable, int samplesize, List<SamplingPanelists> overallPanelistIds)
        {
            SelectionCriteriaManager sm = new SelectionCriteriaManager();
            List<int> panelistIdList = new List<int>();
            List<int> orPanelist = new List<int>();


            try
            {
                //When NotAsked Bucket should not be considered that time NotAsked Panelists has to be Removed Purpose--->Pending Panelists
                if (overallPanelistIds.Where(Qus1 => Qus1.PanelistId != 0 && Qus1.IsBucketIncluded == 0).ToList().Count() < overallPanelistIds.Count())
                {
                    List<SamplingPanelists> Excludepanelist = overallPanelistIds.Where(Qus1 => Qus1.PanelistId != 0 && Qus1.IsBucketIncluded == 0).ToList();

                    overallPanelistIds.RemoveAll(a => Excludepanelist.Exists(w => w.PanelistId == a.PanelistId));
                }
                IEnumerable<int> samplePanelist = overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.PanelistId);




                DataColumn dc = quotaTable.Columns["Count"];
                IEnumerable<int> totalRes = null;
                int innerQuotaCount = 0;

                foreach (DataRow row in quotaTable.Rows)
                {
                    //Get List of all qus where answer is similar as in current column of row.
                    //Get the list of all panelist responses for that qus
                    IEnumerable<int> outputPanelistIds = outputList
                        .Where(qus => (qus.AnswerText.ToStringSafe() == row[0].ToStringSafe())).Select(qus => qus.PanelistIds).ToList().FirstOrDefault();

                    // Concat keeps duplicates across rows. The Intersect below removes them.
                    if (totalRes == null)
                        totalRes = outputPanelistIds;
                    else
                        totalRes = totalRes.Concat(outputPanelistIds);

                    innerQuotaCount = row[dc].ToIntSafe();

                }

                //Since quota has only And conditions, we now will calculate intersection of those all lists
                //This will find out all panelists who meets every criteria in the column
                List<int> combinedIds = new List<int>(totalRes.Intersect(samplePanelist));

                //Picking out Ids which are already found previously on
                //bases of qus pool and also quota criteria when merging 
                //two quota rows together (being || condition)
                if (orPanelist.Count == 0)
                {
                    if (combinedIds.Count >= innerQuotaCount)
                    {
                        combinedIds = GetPanelistByPriority(overallPanelistIds, combinedIds, innerQuotaCount);
                        orPanelist = new List<int>(combinedIds);
                    }
                    else
                        orPanelist = new List<int>(combinedIds);
                }

                else
                {
                    combinedIds = new List<int>(combinedIds.Except(orPanelist));

                    //Find out panelist priority for respective quota column selecting required panelists on basis 
                    //of novelty to exploit full potential of panel supply.
                    if (combinedIds.Count >= innerQuotaCount)
                    {
                        combinedIds = GetPanelistByPriority(overallPanelistIds, combinedIds, innerQuotaCount);
                    }
                    orPanelist = new List<int>(orPanelist.Union(combinedIds));
                }


                if (orPanelist.Count > samplesize)
                {
                    orPanelist = orPanelist.GetRange(0, samplesize);
                    panelistIdList = new List<int>(orPanelist);
                }
                else
                {
                    panelistIdList = new List<int>(orPanelist);
                }




            }
            catch (Exception e)
            {
                ExceptionLogger.Log(e);
                throw;
            }
            return panelistIdList;
        }


        /// <summary>
        /// Same row-by-row OR merge as the nested variant, keyed on the Count column. Answer texts
        /// are compared untrimmed, and the pool is not filtered by bucket.
        /// </summary>
        public List<int> GetPanelistforSingleQus(List<QueryOutput> outputList, DataTable quotaTable, int samplesize, List<SamplingPanelists> overallPanelistIds)
        {
            SelectionCriteriaManager sm = new SelectionCriteriaManager();
            List<int> panelistIdList = new List<int>();
            List<int> orPanelist = new List<int>();


            try
            {



                IEnumerable<int> samplePanelist = overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.PanelistId);




                DataColumn dc = quotaTable.Columns["Count"];
                int innerQuotaCount = 0;

                foreach (DataRow row in quotaTable.Rows)
                {
                    //Get List of all qus where answer is similar as in current column of row.
                    //Get the list of all panelist responses for that qus
                    IEnumerable<int> outputPanelistIds = outputList
                        .Where(qus => (qus.AnswerText.ToStringSafe() == row[0].ToStringSafe())).Select(qus => qus.PanelistIds).ToList().FirstOrDefault();

                    //Since quota has only And conditions, we now will calculate intersection of those all lists
                    //This will find out all panelists who meets every criteria in the column
                    IEnumerable<int> finalPanelistIds = (outputPanelistIds ?? Enumerable.Empty<int>()).Intersect(samplePanelist);


                    // Each row uses its own Count as its quota.
                    innerQuotaCount = row[dc].ToIntSafe();
                    //Picking out Ids which are already found previously on
                    //bases of qus pool and also quota criteria when merging 
                    //two quota rows together (being || condition)
                    //check existing or Panelist or not
                    List<int> combinedIds = new List<int>(finalPanelistIds);
                    if (orPanelist.Count == 0)
                    {
                        if (combinedIds.Count >= innerQuotaCount)
                        {
                            combinedIds = GetPanelistByPriority(overallPanelistIds, combinedIds, innerQuotaCount);
                            orPanelist = new List<int>(combinedIds);
                        }
                        else
                            orPanelist = new List<int>(combinedIds);
                    }

                    else
                    {
                        // Ids picked by earlier rows are removed before ranking, so a row's quota
                        // is filled only with new panelists.
                        combinedIds = new List<int>(combinedIds.Except(orPanelist));

                        //Find out panelist priority for respective quota column selecting required panelists on basis 
                        //of novelty to exploit full potential of panel supply.
                        if (combinedIds.Count >= innerQuotaCount)
                        {
                            combinedIds = GetPanelistByPriority(overallPanelistIds, combinedIds, innerQuotaCount);
                        }
                        orPanelist = new List<int>(orPanelist.Union(combinedIds));
                    }
                }






                if (orPanelist.Count > samplesize)
                {
                    orPanelist = orPanelist.GetRange(0, samplesize);
                    panelistIdList = new List<int>(orPanelist);
                }
                else
                {
                    panelistIdList = new List<int>(orPanelist);
                }




            }
            catch (Exception e)
            {
                throw;
            }
            return panelistIdList;
        }



        /// <summary>
        /// Replaces each ElementN token in finalExpression with its ExpressionIdText in
        /// parentheses. For example, "(Element1 AND Element2)" becomes "( (a) AND (b) )" when
        /// element 1 has text a and element 2 has text b. An empty expOutputList returns "".
        /// </summary>
        public string CreateCompleteExpression(List<ExpressionOutput> expOutputList, string finalExpression)
        {
            string resultExpression = "";

            try
            {
                if (expOutputList.Count != 0)
                {
                    // Padding the parentheses makes each bracket a token of its own after
                    // splitting on spaces. Removing "Element" leaves the bare number to match
                    // against ElementId.
                    string[] elementArray = finalExpression.Replace("Element", "").Replace("(", "( ").Replace(")", " )").Split(' ');

                    for (int iTer = 0; iTer < elementArray.Length; iTer++)
                    {
                        // Only numeric tokens are treated as element ids. Operators and brackets
                        // pass through unchanged, and a number with no matching ElementId stays as
                        // it is.
                        if (elementArray[iTer] != "AND" && elementArray[iTer] != "OR" && elementArray[iTer] != "NOT" && Information.IsNumeric(elementArray[iTer]))
                        {
                            foreach (ExpressionOutput exOutput in expOutputList)
                            {
                                if (Convert.ToInt32(elementArray[iTer]) == exOutput.ElementId)
                                {
                                    elementArray[iTer] = elementArray[iTer].ToString().Replace(elementArray[iTer].ToString(), "(" + exOutput.ExpressionIdText + ")");
                                    break;
                                }
                            }
                        }
                    }

                    // Tokens are joined with single spaces. Runs of spaces in the input produce
                    // empty tokens, which come back as repeated spaces.
                    for (int iTer = 0; iTer < elementArray.Length; iTer++)
                    {
                        if (resultExpression == "")
                            resultExpression = elementArray[iTer].ToString();
                        else
                            resultExpression = resultExpression + " " + elementArray[iTer].ToString();
                    }

                }
            }
            catch (Exception e)
            {
                ExceptionLogger.Log(e);
                throw;
            }

            return resultExpression;
        }





    }
}
