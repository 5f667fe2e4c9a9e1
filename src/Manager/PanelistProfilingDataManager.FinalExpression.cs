/*
 * Turns profiling query rows into quota tables, per-answer panelist picks and numbered expression
 * elements, then evaluates a user formula over those elements into panelist ids. GenerateDatatable
 * (or GenerateDatatableNested) lays out one quota row per QueryOutput. GenerateOutPutList reads a
 * table with the same columns, finds each row's QueryOutput and has GetPanelistByPercent fill its
 * PanelistQuotaIds from the overall pool. BindExpressionTableforQuota groups the QueryOutputs by
 * question into elements numbered from 1, and ValidateFinalExpression turns those numbers into
 * letters with Number2String so the evaluator can look up each element's ids. State is shared only
 * through the QueryOutput objects changed in place, and the methods with a try block log any
 * exception and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PMSDAL;
using PMSDAL.TableAdapters;
using PMSBL.Entity;
using Microsoft.VisualBasic;
using PMSLIB;
namespace PMSBL.Manager
{
    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {
        /// <summary>
        /// Groups the rows into numbered elements, one per run of consecutive rows that share
        /// QuestionId and Questioncategory, so rows of one question must be adjacent; a question
        /// that shows up again later starts another element. Each element joins its rows with OR in
        /// a readable form and an id form. Null or empty input gives an empty list. Example:
        /// multi-choice rows Q5 = Male and Q5 = Female, then number row Q7 &gt; 30, give element 1
        /// with ExpressionIdText "Q5 = A$Male OR Q5 = A$Female" and element 2 with "Q7 &gt; A$30".
        /// </summary>
        public List<ExpressionOutput> BindExpressionTableforQuota(List<QueryOutput> outputList)
        {
            DataTable dbexpressionTable = new DataTable();
            List<ExpressionOutput> queryOutputList = new List<ExpressionOutput>();
            ExpressionEvaluator objExpressionEvaluator = new ExpressionEvaluator();
            // One OperatorManager serves the question-type lookup for every row.
            OperatorManager objOperatorManager = new OperatorManager();
            try
            {
                if (outputList != null)
                {
                    if (outputList.Count > 0)
                    {
                        // The group key starts from the first row, so the first row joins the
                        // first group instead of closing an empty one.
                        string qusID = outputList.FirstOrDefault().QuestionId.ToString();
                        string QusCategory = outputList.FirstOrDefault().Questioncategory;
                        string AnsID = outputList.FirstOrDefault().AnswerText.ToString();
                        string textExpression = string.Empty;
                        string textExpressionID = string.Empty;
                        string query = string.Empty;
                        // ElementId of the group being built. It goes up by one each time a group
                        // is closed, so elements come out numbered 1, 2, 3 in list order, the same
                        // numbers ValidateFinalExpression later turns into letters.
                        int count = 1;
                        // Panelist ids of the current group, appended from each row's
                        // PanelistQuotaIds without removing repeats, so an id found in two rows is
                        // listed and counted twice.
                        List<int> AllPanelstIds = new List<int>();
                        foreach (QueryOutput row in outputList)
                        {
                            if (row.QuestionId.ToString().Trim() == qusID && 
                                row.Questioncategory.Trim() == QusCategory)
                            {
                                if (textExpression == "")
                                {
                                    // Readable form, e.g. "Age > 30"; later rows of the same group
                                    // are appended after " OR ".
                                    textExpression = row.QuestionText.ToString() + " " + row.OperatorText + " " + row.AnswerText;
                                }
                                else
                                {
                                    textExpression = textExpression + " OR " + row.QuestionText.ToString() + " " + row.OperatorText + " " + row.AnswerText;
                                }
                                string values = string.Empty;
                                // The operator lookup is filtered by QuestionId only; the first
                                // Operator returned supplies the question type that decides which
                                // answer field goes into the id form.
                                List<KeyValuePair<string, object>> filter = new List<KeyValuePair<string, object>>();
                                filter.Add(new KeyValuePair<string, object>("QuestionId", row.QuestionId));
                                List<Operator> objOperator = objOperatorManager.OperatorGet(filter);
                                // The fill checks carry no answer, so their id form ends in a bare
                                // "A$".
                                if (row.OperatorText == "Is filled" || row.OperatorText == "Is not filled")
                                {
                                    values = "";
                                }
                                else if (row.OperatorText == "=" || row.OperatorText == "!=")
                                {
                                    if (objOperator != null)
                                    {
                                        // Multi-choice, number and open-end questions put
                                        // AnswerText into the id form; country, state and city
                                        // questions put AnswerId instead. Any other type leaves
                                        // the value empty.
                                        switch (objOperator.FirstOrDefault().QuestionTypeID)
                                        {
                                            case (int)QuestionType.MultiChoiceMultiSelect:
                                            case (int)QuestionType.MultiChoiceSingleSelect:
                                                values = row.AnswerText.ToString();
                                                break;
                                            case (int)QuestionType.Number:
                                                values = row.AnswerText;
                                                break;
                                            case (int)QuestionType.OpenEnd:
                                                values = row.AnswerText;
                                                break;
                                            case (int)QuestionType.Country:
                                            case (int)QuestionType.State:
                                            case (int)QuestionType.City:
                                                values = row.AnswerId.ToString();
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Makes the same type-based choice as the equality branch, so
                                    // every operator other than the fill checks yields the same
                                    // value.
                                    if (objOperator != null)
                                    {
                                        switch (objOperator.FirstOrDefault().QuestionTypeID)
                                        {
                                            case (int)QuestionType.MultiChoiceMultiSelect:
                                            case (int)QuestionType.MultiChoiceSingleSelect:
                                                values = row.AnswerText.ToString();
                                                break;
                                            case (int)QuestionType.Number:
                                                values = row.AnswerText;
                                                break;
                                            case (int)QuestionType.OpenEnd:
                                                values = row.AnswerText;
                                                break;
                                            case (int)QuestionType.Country:
                                            case (int)QuestionType.State:
                                            case (int)QuestionType.City:
                                                values = row.AnswerId.ToString();
                                                break;
                                        }
                                    }
                                }
                                if (textExpressionID == "")
                                {
                                    // Id form, e.g. "Q7 > A$30" for a number question, or "Q12 =
                                    // A$45" for a city question whose AnswerId is 45.
                                    textExpressionID = "Q" + row.QuestionId.ToString() + " " + row.OperatorText + " A$" + values;
                                }
                                else
                                {
                                    textExpressionID = textExpressionID + " OR" + " Q" + row.QuestionId.ToString() + " " + row.OperatorText + " A$" + values;
                                }
                                // Rows without PanelistQuotaIds add no ids, so they do not raise
                                // the element's PanelistCount.
                                if (row.PanelistQuotaIds != null)
                                {
                                    foreach (int id in row.PanelistQuotaIds)
                                    {
                                        AllPanelstIds.Add(id);
                                    }
                                }
                                string qusCat = row.Questioncategory;
                            }
                            else
                            {
                                // A change of question or category closes the group built so far
                                // and emits it under its current ElementId before this row starts
                                // the next group.
                                if (textExpression != string.Empty)
                                {
                                    ExpressionOutput objExpression = new ExpressionOutput();
                                    objExpression.ElementId = count;
                                    objExpression.ExpressionText = textExpression;
                                    objExpression.PanelistIds = AllPanelstIds;
                                    // QuestionId and Questioncategory come from the key of the
                                    // group being closed, not from the row that closed it.
                                    objExpression.QuestionId = qusID;
                                    objExpression.PanelistCount = AllPanelstIds.Count;
                                    objExpression.ExpressionIdText = textExpressionID;
                                    objExpression.Questioncategory = QusCategory;
                                    queryOutputList.Add(objExpression);
                                }
                                // Resets all group state so the current row becomes the first
                                // entry of the next element; the steps below repeat the first-row
                                // handling above.
                                textExpression = "";
                                textExpressionID = "";
                                count = count + 1;
                                AllPanelstIds = new List<int>();
                                // The closing row's question and category become the new key,
                                // trimmed so they compare with the trimmed values of later rows.
                                qusID = row.QuestionId.ToString().Trim();
                                QusCategory = row.Questioncategory.Trim();
                                if (textExpression == "")
                                {
                                    textExpression = row.QuestionText.ToString() + " " + row.OperatorText + " " + row.AnswerText;
                                }
                                else
                                {
                                    textExpression = textExpression + " OR " + row.QuestionText.ToString() + " " + row.OperatorText + " " + row.AnswerText;
                                }
                                string values = string.Empty;
                                List<KeyValuePair<string, object>> filter = new List<KeyValuePair<string, object>>();
                                filter.Add(new KeyValuePair<string, object>("QuestionId", row.QuestionId));
                                List<Operator> objOperator = objOperatorManager.OperatorGet(filter);
                                if (row.OperatorText == "Is filled" || row.OperatorText == "Is not filled")
                                {
                                    values = "";
                                }
                                else if (row.OperatorText == "=" || row.OperatorText == "!=")
                                {
                                    if (objOperator != null)
                                    {
                                        switch (objOperator.FirstOrDefault().QuestionTypeID)
                                        {
                                            case (int)QuestionType.MultiChoiceMultiSelect:
                                            case (int)QuestionType.MultiChoiceSingleSelect:
                                                values = row.AnswerText.ToString();
                                                break;
                                            case (int)QuestionType.Number:
                                                values = row.AnswerText;
                                                break;
                                            case (int)QuestionType.OpenEnd:
                                                values = row.AnswerText;
                                                break;
                                            case (int)QuestionType.Country:
                                            case (int)QuestionType.State:
                                            case (int)QuestionType.City:
                                                values = row.AnswerId.ToString();
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (objOperator != null)
                                    {
                                        switch (objOperator.FirstOrDefault().QuestionTypeID)
                                        {
                                            case (int)QuestionType.MultiChoiceMultiSelect:
                                            case (int)QuestionType.MultiChoiceSingleSelect:
                                                values = row.AnswerText.ToString();
                                                break;
                                            case (int)QuestionType.Number:
                                                values = row.AnswerText;
                                                break;
                                            case (int)QuestionType.OpenEnd:
                                                values = row.AnswerText;
                                                break;
                                            case (int)QuestionType.Country:
                                            case (int)QuestionType.State:
                                            case (int)QuestionType.City:
                                                values = row.AnswerId.ToString();
                                                break;
                                        }
                                    }
                                }
                                if (textExpressionID == "")
                                {
                                    textExpressionID = "Q" + row.QuestionId.ToString() + " " + row.OperatorText + " A$" + values;
                                }
                                else
                                {
                                    textExpressionID = textExpressionID + " OR" + " Q" + row.QuestionId.ToString() + " " + row.OperatorText + " A$" + values;
                                }
                                if (row.PanelistQuotaIds != null)
                                {
                                    foreach (int id in row.PanelistQuotaIds)
                                    {
                                        AllPanelstIds.Add(id);
                                    }
                                }
                            }

                        }
                        // The last group is never closed by a following row, so it is emitted
                        // after the loop.
                        if (textExpression != string.Empty)
                        {
                            ExpressionOutput objExpression = new ExpressionOutput();
                            objExpression.ElementId = count;
                            objExpression.ExpressionText = textExpression;
                            objExpression.PanelistIds = AllPanelstIds;
                            objExpression.PanelistCount = AllPanelstIds.Count;
                            objExpression.QuestionId = qusID;
                            objExpression.ExpressionIdText = textExpressionID;
                            objExpression.Questioncategory = QusCategory;
                            queryOutputList.Add(objExpression);
                        }
                    }
                }
                else
                    queryOutputList = new List<ExpressionOutput>();
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown unchanged, so callers still see the
                // original failure.
                ExceptionLogger.Log(ex);
                throw;
            }

            return queryOutputList;
        }
        /// <summary>
        /// Evaluates a formula over element numbers, written with AND, OR and NOT, against the
        /// elements from BindExpressionTableforQuota and returns panelist ids. The result starts as
        /// a one-item array holding 0, and that array is what comes back when outputList is null or
        /// a single named element is not found.
        /// </summary>
        public int[] ValidateFinalExpression(string txtExpression, List<ExpressionOutput> outputList)
        {

            string originalExpression = string.Empty;
            ExpressionEvaluator objExpressionEvaluator = new ExpressionEvaluator();
            Int32[] intExpression = new Int32[1];
            try
            {
                // "Element1 AND (Element2 OR Element3)" becomes "1 AND ( 2 OR 3 )"; the spaces
                // added around each parenthesis let Split give it its own token.
                originalExpression = txtExpression.Replace("Element", "").Replace("(", "( ").Replace(")", " )");
                string[] splittedTxt = originalExpression.Split(' ');
                string tempString = "";
                for (int index = 0; index < splittedTxt.Length; index++)
                {
                    if (!(splittedTxt[index] == "AND" || splittedTxt[index] == "OR" || splittedTxt[index] == "NOT") && Microsoft.VisualBasic.Information.IsNumeric(splittedTxt[index]))
                    {
                        // Numbers become letters, 1 to "A" and 2 to "B", so each operand is a
                        // single character once the tokens are joined.
                        splittedTxt[index] = Number2String(Convert.ToInt32(splittedTxt[index].ToString()), true);
                    }
                    if (Microsoft.VisualBasic.Information.IsNumeric(splittedTxt[index]))
                    {
                        splittedTxt[index] = Number2String(Convert.ToInt32(splittedTxt[index].ToString()), true);
                    }
                    // Tokens are joined with no separator, so the example becomes "AAND(BORC)".
                    if (tempString == "")
                    {
                        tempString = splittedTxt[index];
                    }
                    else
                    {
                        tempString = tempString + splittedTxt[index];
                    }
                }
                originalExpression = tempString;
                // Word operators become symbols, turning "AAND(BORC)" into "A&&(B||C)"; NOT is
                // mapped to "!=".
                originalExpression = originalExpression.Replace("AND", "&&").Replace("OR", "||").Replace("NOT", "!=");
                // Without any operator nothing is evaluated, and the method returns the panelist
                // ids of the single element named.
                if (originalExpression.Contains("&&") || originalExpression.Contains("||") || originalExpression.Contains("!="))
                {
                    if (originalExpression.Contains("&&") || originalExpression.Contains("||") || originalExpression.Contains("!="))
                        originalExpression = ("(" + originalExpression + ")");
                    var tokenList = objExpressionEvaluator.Postfix(originalExpression);
                    var dict = new Dictionary<string, object>();
                    if (outputList != null)
                    {
                        foreach (ExpressionOutput output in outputList)
                        {
                            // Keys come from the same Number2String call as the formula tokens, so
                            // element 2's ids are stored under "B" and match the "B" token. A
                            // repeated ElementId makes Add throw, and that is logged and rethrown.
                            dict.Add(Number2String(Convert.ToInt32(output.ElementId), true), this.GetIntRepondentList(output.PanelistIds));
                        }
                        // The evaluator's result is cast to int[], so it must be an int array for
                        // this token list and dictionary or the cast throws.
                        intExpression = (int[])objExpressionEvaluator.Evaluate(tokenList, dict);
                    }
                }
                else if (outputList != null)
                {
                    // Without an operator the formula names one element, e.g. "Element2" becomes
                    // "B". Parentheses are stripped before it is compared with each element's
                    // letter.
                    ExpressionOutput singleOutput = outputList.FirstOrDefault(output => Number2String(Convert.ToInt32(output.ElementId), true) == originalExpression.Replace("(", "").Replace(")", ""));
                    if (singleOutput != null)
                        intExpression = this.GetIntRepondentList(singleOutput.PanelistIds);
                }
                // Returns whichever array was set last: the evaluator's result, the single
                // element's ids, or the initial one-item array.
                return intExpression;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
        }
        /// <summary>
        /// Adds number - 1 to the code of 'A', or of 'a' when isCaps is false, so 1 gives "A", 2
        /// gives "B", and 1 to 26 cover A to Z.
        /// </summary>
        public string Number2String(int number, bool isCaps)
        {
            char c = (char)((isCaps ? 65 : 97) + (number - 1));
            return c.ToString();
        }

        /// <summary>
        /// Copies the list into a new array of the same length and order; a null list throws.
        /// </summary>
        public int[] GetIntRepondentList(List<int> objlist)
        {
            int[] arrInt = new int[objlist.Count];
            objlist.CopyTo(arrInt);
            return arrInt;

        }
        /// <summary>
        /// Copies the array into a new list, keeping the order.
        /// </summary>
        protected List<int> GetListRepondent(int[] objlist)
        {
            List<int> lstInt = new List<int>();
            for (int i = 0; i < objlist.Length; i++)
            {
                lstInt.Add(objlist[i]);
            }

            return lstInt;
        }
        /// <summary>
        /// For each row of dtTemp, finds the matching QueryOutput in listTemp and sets its quota
        /// panelist lists and QuotaPersent in place. It returns listTemp itself, so the caller's
        /// objects are changed. An empty dtTemp leaves every item untouched.
        /// </summary>
        public List<QueryOutput> GenerateOutPutList(DataTable dtTemp, List<QueryOutput> listTemp, int sizeneeded, List<SamplingPanelists> OverallPanelistids, List<ExpressionOutput> expressionList, DataTable dtExpression,int sampleId)
        {
            try
            {
                if (dtTemp.Rows.Count > 0 && dtTemp.Rows.Count > 0)
                {
                    // These column names must exist in dtTemp; they are the ones GenerateDatatable
                    // creates.
                    DataColumn AnsText = dtTemp.Columns["Options"];
                    DataColumn ID = dtTemp.Columns["ID"];
                    DataColumn QusId = dtTemp.Columns["QuestionId"];
                    DataColumn PanelistCounts = dtTemp.Columns["Count"];
                    DataColumn Quota = dtTemp.Columns["Quota"];
                    DataColumn IsOpenEnded = dtTemp.Columns["IsOpenEnded"];
                    List<int> listString = new List<int>();
                    List<int> dtValue = new List<int>();
                    PanelistQueryOutput objPanelistOutput = new PanelistQueryOutput();
                    // Open-ended rows take 100 percent of sizeneeded instead of their Quota value.
                    int percent = 100;
                    QueryOutput oneOutput;
                    foreach (DataRow rowObj in dtTemp.Rows)
                    {
                        oneOutput = new QueryOutput();
                        // Matches on QuestionId, answer text and panelist count; the Count column,
                        // which GenerateDatatable fills from PanelistIds.Count, must equal the
                        // item's current count. If no item matches, oneOutput is null and the
                        // calls below throw, which is logged and rethrown.
                        oneOutput = listTemp.Find(Qus => Qus.QuestionId == Convert.ToInt32(rowObj[QusId]) && Qus.AnswerText.ToStringSafe() == rowObj[AnsText].ToStringSafe() && Qus.PanelistIds.Count == Convert.ToInt32(rowObj[PanelistCounts]));
                        if (Convert.ToBoolean(rowObj[IsOpenEnded]))
                        {
                            objPanelistOutput = GetPanelistByPercent(oneOutput.PanelistIds, oneOutput.QuestionId, Convert.ToBoolean(rowObj[IsOpenEnded]), Convert.ToInt32(percent), sizeneeded, OverallPanelistids, expressionList, dtExpression,sampleId);
                        }
                        else
                        {
                            // Quota is a string column, parsed here as a whole-number percentage:
                            // "40" with sizeneeded 200 targets 80 panelists.
                            objPanelistOutput = GetPanelistByPercent(oneOutput.PanelistIds, oneOutput.QuestionId, Convert.ToBoolean(rowObj[IsOpenEnded]), Convert.ToInt32(rowObj[Quota]), sizeneeded, OverallPanelistids, expressionList, dtExpression,sampleId);
                        }
                        if (objPanelistOutput != null)
                        {
                            // Only a non-null pick replaces the item's lists; otherwise any
                            // earlier values stay.
                            oneOutput.PanelistQuotaIds = objPanelistOutput.PanelistQuotaIds;
                            oneOutput.AllPanelistQuotaIds = objPanelistOutput.AllPanelistQuotaIds;
                        }
                        // QuotaPersent stores the row's Quota even for open-ended rows that were
                        // sized at 100 percent.
                        oneOutput.QuotaPersent = Convert.ToInt32(rowObj[Quota]);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return listTemp;

        }
        /// <summary>
        /// Builds one quota row per QueryOutput. When Listquota has entries, Quota and QlevelCount
        /// come from the matching entry, and items without a match get no row; otherwise they come
        /// from QuotaPersent and the number of PanelistQuotaIds. An empty list gives an empty table
        /// with no columns.
        /// </summary>
        public DataTable GenerateDatatable(List<QueryOutput> queryOutputList, int overallCount, List<SelectionCriteriaQuotaDistribution> Listquota = null)
        {
            DataTable completeTable = new DataTable();
            try
            {
                if (queryOutputList.Count > 0)
                {
                    completeTable = new DataTable();
                    DataColumn dc = new DataColumn("ID", typeof(Int32));
                    // ID numbers the rows 1, 2, 3; rows are added with null in this slot so the
                    // table fills it in.
                    dc.AutoIncrement = true;
                    dc.AutoIncrementSeed = 1;
                    dc.AutoIncrementStep = 1;
                    completeTable.Columns.Add(dc);
                    completeTable.Columns.Add("Criteria", typeof(string));
                    completeTable.Columns.Add("QuestionId", typeof(Int32));
                    completeTable.Columns.Add("Options", typeof(string));
                    completeTable.Columns.Add("AnswerChoiceId", typeof(Int32));
                    completeTable.Columns.Add("Quota", typeof(string));
                    completeTable.Columns.Add("Count", typeof(int));
                    completeTable.Columns.Add("QlevelCount", typeof(decimal));
                    completeTable.Columns.Add("OverallCount", typeof(decimal));
                    completeTable.Columns.Add("IsOpenEnded", typeof(bool));

                    foreach (var outputObj in queryOutputList)
                    {
                        bool isOpenEnded = false;
                        // The first test that matches wins. A lone item is always open-ended. An
                        // answer with AnswerId 0 and non-empty text without a hyphen, outside the
                        // "Internal Fields" category (compared case-insensitively), is open-ended;
                        // the same kind of answer with a hyphen inside that category is not.
                        // Otherwise a question with only one item in the list is open-ended and
                        // one with several is not: Q5 with AnswerIds 3 and 4 gives false for both
                        // rows.
                        if (queryOutputList.Count == 1)
                        {
                            isOpenEnded = true;
                        }
                        else if (outputObj.AnswerId == 0 && !outputObj.AnswerText.ToStringSafe().Contains('-') && outputObj.QuestioncategoryText.ToLower() != "Internal Fields".ToLower() && outputObj.AnswerText.ToStringSafe() != string.Empty)
                        {
                            isOpenEnded = true;

                        }
                        else if (outputObj.AnswerText.ToStringSafe().Contains('-') && outputObj.QuestioncategoryText.ToLower() == "Internal Fields".ToLower() && outputObj.AnswerId == 0 && outputObj.AnswerText.ToStringSafe() != string.Empty)
                        {
                            isOpenEnded = false;
                        }
                        else if (queryOutputList.Where(qus => qus.QuestionId == outputObj.QuestionId).Select(qus => qus.AnswerId).Count() <= 1)
                        {
                            isOpenEnded = true;
                        }
                        else
                            isOpenEnded = false;

                        // Without a quota list, QlevelCount is the number of panelists already
                        // picked for this answer.
                        int totalCount;
                        if (outputObj.PanelistQuotaIds != null)
                        {
                            totalCount = outputObj.PanelistQuotaIds.Count;
                        }
                        else
                        {
                            totalCount = 0;
                        }
                        // Count column: panelists matching the answer, 0 when there is no id list.
                        int panelistsAvailable;
                        if (outputObj.PanelistIds != null)
                            panelistsAvailable = outputObj.PanelistIds.Count;
                        else
                            panelistsAvailable = 0;
                        if (isOpenEnded)
                        {
                            panelistsAvailable = outputObj.PanelistIds.Count;
                        }
                        if (Listquota != null && Listquota.Count > 0)
                        {
                            // Finds the quota entry by question and answer choice id. Answers with
                            // AnswerId 0 are matched by answer text instead, and that result
                            // replaces this one.
                            var getQuota = Listquota.Where(lt => lt.QuestionID == outputObj.QuestionId && lt.AnswerChoiceID == outputObj.AnswerId).Select(lt => new { lt.Quota, lt.Counts }).FirstOrDefault();
                            if (outputObj.AnswerId == 0)
                            {
                                getQuota = Listquota.Where(lt => lt.QuestionID == outputObj.QuestionId && lt.AnswerChoiceText == outputObj.AnswerText).Select(lt => new { lt.Quota, lt.Counts }).FirstOrDefault();
                            }
                            // An item with no matching quota entry gets no row, so the table can
                            // have fewer rows than the list.
                            if (getQuota != null)
                            {
                                // The entry's Quota is converted to an integer before it goes into
                                // the string column, and QlevelCount takes the entry's Counts.
                                completeTable.Rows.Add(null, outputObj.QuestionText, outputObj.QuestionId, outputObj.AnswerText.ToStringSafe(), outputObj.AnswerId, Convert.ToInt32( getQuota.Quota), panelistsAvailable, getQuota.Counts.ToIntSafe(), overallCount, isOpenEnded);
                            }
                        }
                        else
                        {
                            // Every row carries the same OverallCount, the overallCount argument.
                            completeTable.Rows.Add(null, outputObj.QuestionText, outputObj.QuestionId, outputObj.AnswerText.ToStringSafe(), outputObj.AnswerId, outputObj.QuotaPersent, panelistsAvailable, totalCount, overallCount, isOpenEnded);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return completeTable;
        }
        /// <summary>
        /// Builds the same table in the same way as GenerateDatatable, except that nested quota
        /// entries hold question and answer ids as strings and supply QlevelCount in place of
        /// Counts.
        /// </summary>
        public DataTable GenerateDatatableNested(List<QueryOutput> queryOutputList, int overallCount, List<SelectionCriteriaNestedQuotaDistribution> Listquota = null)
        {
            DataTable completeTable = new DataTable();
            try
            {
                if (queryOutputList.Count > 0)
                {
                    completeTable = new DataTable();
                    DataColumn dc = new DataColumn("ID", typeof(Int32));
                    dc.AutoIncrement = true;
                    dc.AutoIncrementSeed = 1;
                    dc.AutoIncrementStep = 1;
                    completeTable.Columns.Add(dc);
                    completeTable.Columns.Add("Criteria", typeof(string));
                    completeTable.Columns.Add("QuestionId", typeof(Int32));
                    completeTable.Columns.Add("Options", typeof(string));
                    completeTable.Columns.Add("AnswerChoiceId", typeof(Int32));
                    completeTable.Columns.Add("Quota", typeof(string));
                    completeTable.Columns.Add("Count", typeof(int));
                    completeTable.Columns.Add("QlevelCount", typeof(decimal));
                    completeTable.Columns.Add("OverallCount", typeof(decimal));
                    completeTable.Columns.Add("IsOpenEnded", typeof(bool));

                    foreach (var outputObj in queryOutputList)
                    {
                        bool isOpenEnded = false;
                        if (queryOutputList.Count == 1)
                        {
                            isOpenEnded = true;
                        }
                        else if (outputObj.AnswerId == 0 && !outputObj.AnswerText.ToStringSafe().Contains('-') && outputObj.QuestioncategoryText.ToLower() != "Internal Fields".ToLower() && outputObj.AnswerText.ToStringSafe() != string.Empty)
                        {
                            isOpenEnded = true;

                        }
                        else if (outputObj.AnswerText.ToStringSafe().Contains('-') && outputObj.QuestioncategoryText.ToLower() == "Internal Fields".ToLower() && outputObj.AnswerId == 0 && outputObj.AnswerText.ToStringSafe() != string.Empty)
                        {
                            isOpenEnded = false;
                        }
                        else if (queryOutputList.Where(qus => qus.QuestionId == outputObj.QuestionId).Select(qus => qus.AnswerId).Count() <= 1)
                        {
                            isOpenEnded = true;
                        }
                        else
                            isOpenEnded = false;

                        int totalCount;
                        if (outputObj.PanelistQuotaIds != null)
                        {
                            totalCount = outputObj.PanelistQuotaIds.Count;
                        }
                        else
                        {
                            totalCount = 0;
                        }
                        int panelistsAvailable;
                        if (outputObj.PanelistIds != null)
                            panelistsAvailable = outputObj.PanelistIds.Count;
                        else
                            panelistsAvailable = 0;
                        if (isOpenEnded)
                        {
                            panelistsAvailable = outputObj.PanelistIds.Count;
                        }
                        if (Listquota != null && Listquota.Count > 0)
                        {
                            // Ids are turned into strings with ToStringSafe so they compare with
                            // the string fields of the nested entries.
                            var getQuota = Listquota.Where(lt => lt.QuestionID == outputObj.QuestionId.ToStringSafe() && lt.AnswerChoiceID == outputObj.AnswerId.ToStringSafe()).Select(lt => new { lt.Quota, lt.QlevelCount }).FirstOrDefault();
                            if (outputObj.AnswerId == 0)
                            {
                                getQuota = Listquota.Where(lt => lt.QuestionID == outputObj.QuestionId.ToStringSafe() && lt.AnswerChoiceText == outputObj.AnswerText).Select(lt => new { lt.Quota, lt.QlevelCount }).FirstOrDefault();
                            }
                            if (getQuota != null)
                            {
                                // QlevelCount is filled from the entry's own QlevelCount.
                                completeTable.Rows.Add(null, outputObj.QuestionText, outputObj.QuestionId, outputObj.AnswerText.ToStringSafe(), outputObj.AnswerId, Convert.ToInt32(getQuota.Quota), panelistsAvailable, getQuota.QlevelCount.ToIntSafe(), overallCount, isOpenEnded);
                            }
                        }
                        else
                        {
                            completeTable.Rows.Add(null, outputObj.QuestionText, outputObj.QuestionId, outputObj.AnswerText.ToStringSafe(), outputObj.AnswerId, outputObj.QuotaPersent, panelistsAvailable, totalCount, overallCount, isOpenEnded);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return completeTable;
        }

        /// <summary>
        /// Picks up to a target number of panelists for one answer, taking only those that are also
        /// in the overall pool.
        /// </summary>
        public PanelistQueryOutput GetPanelistByPercent(List<int> PanelistIds, int QuestionId, bool isopenEnded, int Percentage, Int32 sizeneeded, List<SamplingPanelists> overallPanelistIds, List<ExpressionOutput> expressionList, DataTable dtExpression,int sampleId)
        {
             SelectionCriteriaManager objSCManager = new SelectionCriteriaManager();
            List<int> listString = new List<int>();
             PanelistQueryOutput outPutObj = new PanelistQueryOutput();
             Random random = new Random();
             string strSpecialExp = string.Empty;
             List<int> baseExpID = new List<int>();
             List<ExpressionOutput> specialExpressionList = new List<ExpressionOutput>();
            try
            {
                // The target is Percentage * sizeneeded / 100 in integer arithmetic, truncated
                // before it becomes a double: Percentage 30 and sizeneeded 25 give 750 / 100 = 7.
                double percent = Percentage * sizeneeded / 100;
                // Pool entries with PanelistId 0 are left out.
                var percentage = overallPanelistIds.Where(Qus => Qus.PanelistId != 0).Select(Qus => Qus.PanelistId);
                // Intersect keeps the order of PanelistIds and drops repeats, so candidates are
                // the answer's ids that are in the pool, in their original order.
                var result = PanelistIds.Intersect(percentage);
                if (result != null)
                {
                    // With fewer candidates than the target, all of them are taken and
                    // AllPanelistQuotaIds is null.
                    if (result.Count() < percent)
                    {
                        outPutObj.AllPanelistQuotaIds = null;
                        listString = new List<int>(result);
                        outPutObj.PanelistQuotaIds = listString;
                    }
                    else if (result.Count() == percent)
                    {
                        // With exactly the target, both lists hold every candidate.
                        listString = new List<int>(result);
                        outPutObj.PanelistQuotaIds = listString;
                        outPutObj.AllPanelistQuotaIds = new List<int>(result);
                    }
                    else if (result.Count() > percent)
                    {
                        // With more than the target, the first target-many candidates are picked,
                        // e.g. 7 of 10, and AllPanelistQuotaIds keeps all 10.
                        listString = new List<int>(result);
                        listString = listString.GetRange(0, Convert.ToInt32(percent));
                        outPutObj.AllPanelistQuotaIds = new List<int>(result);
                        outPutObj.PanelistQuotaIds = listString;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            return outPutObj;

        }
    }
}
