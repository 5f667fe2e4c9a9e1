/*
 * Turns a flat list of query conditions into one summary row per run of adjacent conditions that
 * share a question id and category. The single method walks the list once. It keeps the open
 * group's key, opening operator, category text, readable text, coded text and panelist id list in
 * local variables. It writes out an ExpressionOutput each time the key changes, and once more
 * after the loop. While building each condition's coded term it asks InternalFieldManager and
 * OperatorManager for a question type, which decides whether the answer text or the answer id is
 * encoded. For groups whose opening operator is a negative list operator, the collected panelist
 * ids are replaced by a fresh lookup through PanelistByCriteriaGet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSDAL;
using PMSBL.Entity;
using System.Data.SqlClient;
using System.Transactions;
using PMSLIB;


namespace PMSBL.Manager
{
    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {
        /// <summary>
        /// Returns one ExpressionOutput per group, in the order the groups appear in outputList.
        /// Rows are grouped only when they are adjacent: keys A, A, B, A give three entries, and
        /// the two A runs stay apart. SampleID, CampaignIDAdhoc and emailCommuniqueId are not read
        /// here. They are only passed on to PanelistByCriteriaGet for negative groups, so a caller
        /// that omits emailCommuniqueId sends 0 to that lookup. A null list and an empty list both
        /// yield an empty result.
        /// </summary>
        public List<ExpressionOutput> BindExpressionTable(List<QueryOutput> outputList, int SampleID, int CampaignIDAdhoc, int emailCommuniqueId = 0)
        {

            DataTable dt = new DataTable();

            // The result list. It is only appended to, once for each closed group that has
            // readable text, and stays empty when there are no rows.
            List<ExpressionOutput> exprLists = new List<ExpressionOutput>();
            ExpressionOutput expressionOutput;
            ExpressionEvaluator eval = new ExpressionEvaluator();
            // A separate manager instance on which PanelistByCriteriaGet is called for negative
            // groups; the lookup does not go through the current instance.
            PanelistProfilingDataManager ppmm = new PanelistProfilingDataManager();
            // Supplies the operator rows whose QuestionTypeID decides how each row's answer is
            // encoded in the coded text.
            OperatorManager operatorManager = new OperatorManager();
            HybrideQuestionManager hybridQuestionManager = new HybrideQuestionManager();
            // Refilled for every row by an operator lookup. Only its first entry's QuestionTypeID
            // is read when the answer form is chosen.
            List<Operator> operatorList;
            // Filter argument for each manager Get call, as column name and value pairs. A new
            // list is built before every call, so no condition carries over from the previous row.
            List<KeyValuePair<string, object>> whereConditionPanelistExpColl;
            // Resolves internal-field rows to their stored question type before the operator
            // lookup runs.
            InternalFieldManager intFieldManager = new InternalFieldManager();

            string filterKeyWord = string.Empty;

            try
            {
                // A null list skips all grouping and falls to the else branch near the end, which
                // returns an empty list rather than null.
                if (outputList != null)
                {
                    // An empty list leaves exprLists empty, and no lookup of any kind is made.
                    if (outputList.Count > 0)
                    {
                        // The first row fixes the opening group key. QusID holds its question id
                        // as text, and CatID holds its category string; every later row is
                        // compared against these two values.
                        int QusIDs = outputList.FirstOrDefault().QuestionId;
                        string QusID = QusIDs.ToString();

                        // The category is kept and compared as a string, not as a number, both for
                        // grouping and when rows are gathered for the negative lookup.
                        string CatID = outputList.FirstOrDefault().Questioncategory;

                        string v = outputList.FirstOrDefault().AnswerText != null ? Convert.ToString(outputList.FirstOrDefault().AnswerText) : string.Empty;
                        filterKeyWord = string.Empty;
                        // expr is the open group's readable text and exprId its coded counterpart.
                        // Both are cleared at every key change and rebuilt from the rows of the
                        // new group.
                        string expr = string.Empty; string exprId = string.Empty;
                        // Operator of the group's opening row. When the group closes, only this
                        // operator decides whether the negative lookup replaces the panelist list;
                        // the operators of later rows in the same group are not consulted for
                        // that.
                        string queType = (outputList.FirstOrDefault()).OperatorText;
                        // Seeded from the first row, so the first group has a category text before
                        // any row has been processed.
                        string Actualqb = (outputList.FirstOrDefault()).QuestioncategoryText;
                        // Group number written to ElementId. It starts at 1 and rises by one at
                        // each key change, so the last group's number is one more than the number
                        // of breaks seen in the pass.
                        int grouping = 1;
                        // Panelist ids gathered for the open group from the rows' own PanelistIds.
                        // A new list is assigned at every break, so each emitted output keeps a
                        // separate list.
                        List<int> lstPanelistIds = new List<int>();
                        // Becomes true once a "contains all of" row has seeded lstPanelistIds in
                        // the open group. Later rows then intersect instead of seeding again, even
                        // when the seed was empty.
                        bool innerLoop = false;
                        // Single pass over the rows. Each row either extends the open group (first
                        // branch) or closes it and opens a new group with itself (else branch).
                        // The group still open when the loop ends is emitted after it.
                        foreach (QueryOutput qb in outputList)
                        {
                            // QusIDs is reused for the current row's id, while QusID still holds
                            // the open group's id as text for the comparison.
                            QusIDs = qb.QuestionId;
                            // A row joins the open group only when its question id and its trimmed
                            // category both equal the stored key. A change in either one closes
                            // the group.
                            if (QusIDs.ToString().Trim() == QusID && qb.Questioncategory.Trim() == CatID)
                            {

                                // Readable text: each row adds "QuestionText OperatorText
                                // AnswerText", joined with " OR ". Two rows for a Gender question
                                // with answers Male and Female give "Gender = Male OR Gender =
                                // Female".
                                if (expr == "")
                                {
                                    expr = qb.QuestionText.ToString() + " " + qb.OperatorText + " " + qb.AnswerText;
                                }
                                else
                                {
                                    expr = expr + " OR " + qb.QuestionText.ToString() + " " + qb.OperatorText + " " + qb.AnswerText;
                                }
                                // Answer part of this row's coded term. The branches below fill it
                                // from AnswerText or from AnswerId, depending on the operator and
                                // the question type, and it stays empty when no branch assigns it.
                                string AnsId = string.Empty;
                                // Internal-field rows are recognised by their category text, or by
                                // question text that contains the phrase. For these rows the
                                // question type comes from the internal field record rather than
                                // from the question.
                                if (qb.QuestioncategoryText.Trim() == "Internal Fields" || qb.QuestionText.Trim().Contains("Internal Fields"))
                                {
                                    // New filter with a single condition: the internal field's ID
                                    // equals the row's QuestionId.
                                    whereConditionPanelistExpColl = new List<KeyValuePair<string, object>>();
                                    whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("ID", qb.QuestionId));
                                    List<InternalFields> intFields = intFieldManager.InternalFieldsGet(whereConditionPanelistExpColl);
                                    if (intFields != null)
                                    {
                                        InternalFields fields = intFields.FirstOrDefault();
                                        // When no internal field is found, the row still adds to
                                        // expr but adds no term to exprId, so the two texts can
                                        // then hold different numbers of OR parts.
                                        if (fields != null)
                                        {
                                            // New filter for the operator lookup. It is keyed on
                                            // the internal field's question type instead of on the
                                            // question id.
                                            whereConditionPanelistExpColl = new List<KeyValuePair<string, object>>();
                                            whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("QuestionTypeId", fields.QuestionTypeId));
                                            operatorList = operatorManager.OperatorGet(whereConditionPanelistExpColl);
                                            // Presence checks carry no answer, so the coded term
                                            // ends in a bare "A$", for example "Q7 Is filled A$".
                                            // These two operators are matched exactly, case
                                            // included.
                                            if (qb.OperatorText == "Is filled" || qb.OperatorText == "Is not filled")
                                            {
                                                AnsId = "";
                                            }
                                            else if (qb.OperatorText == "=" || qb.OperatorText == "!=")
                                            {

                                                // Equality operators. Free-entry types, DropDown and
                                                // Date encode the answer text, while list types
                                                // encode the answer id. If operatorList is null,
                                                // AnsId stays empty.
                                                if (operatorList != null)
                                                {
                                                    // Only the first operator row's QuestionTypeID is
                                                    // inspected, cast to int so it can be matched
                                                    // against the enum cases.
                                                    switch ((int)operatorList.FirstOrDefault().QuestionTypeID)
                                                    {
                                                        // Free-entry types encode the answer exactly as
                                                        // entered: an Integer answer of 30 gives "A$30".
                                                        case (int)Enumerations.QuestionType.TextBox:
                                                        case (int)Enumerations.QuestionType.Decimal:
                                                        case (int)Enumerations.QuestionType.Integer:
                                                            AnsId = qb.AnswerText.ToString();
                                                            break;
                                                        // Remaining types: DropDown and Date take the answer
                                                        // text. Any type that none of the checks below names
                                                        // leaves AnsId empty.
                                                        default:
                                                            if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDown)
                                                            {
                                                                AnsId = qb.AnswerText;
                                                            }
                                                            else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.Date)
                                                            {
                                                                AnsId = qb.AnswerText;
                                                            }

                                                            // List-style question types encode the selected
                                                            // answer's id rather than its text. For question 12
                                                            // with answer id 4 and "=", the term becomes "Q12 =
                                                            // A$4".
                                                            if ((int)operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.RadioButtonList ||
                                                                (int)operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList ||
                                                                (int)operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList)
                                                            {
                                                                AnsId = qb.AnswerId.ToString();
                                                            }
                                                            break;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // Any other operator, such as the list operators,
                                                // follows the same type rules, with one exception
                                                // inside the list-type branch.
                                                if (operatorList != null)
                                                {
                                                    switch ((int)operatorList.FirstOrDefault().QuestionTypeID)
                                                    {
                                                        case (int)Enumerations.QuestionType.TextBox:
                                                        case (int)Enumerations.QuestionType.Decimal:
                                                        case (int)Enumerations.QuestionType.Integer:
                                                            AnsId = qb.AnswerText.ToString();
                                                            break;
                                                        default:
                                                            // DropDown and Date encode the answer text under
                                                            // these operators as well.
                                                            if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDown)
                                                            {
                                                                AnsId = qb.AnswerText;
                                                            }
                                                            else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.Date)
                                                            {
                                                                AnsId = qb.AnswerText;

                                                            }
                                                            else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.RadioButtonList ||
                                                                operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList ||
                                                                operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList)
                                                            {
                                                                // DropDownList or CheckBoxList questions in the
                                                                // Panelists category that use "in list" or "not in
                                                                // list" encode the answer text instead of the id.
                                                                // Here the operator is lowercased before the match,
                                                                // unlike the exact matches above.
                                                                if ((operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList ||
                                                                    operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList) &&
                                                                    (qb.OperatorText.ToLower() == "in list" || qb.OperatorText.ToLower() == "not in list") &&
                                                                    qb.Questioncategory.ToIntSafe() == (int)Enumerations.QuestionCategory.Panelists)
                                                                {
                                                                    AnsId = qb.AnswerText.ToStringSafe();
                                                                }
                                                                else
                                                                {
                                                                    // Every other list-type case encodes the answer id.
                                                                    AnsId = qb.AnswerId.ToString();
                                                                }
                                                            }
                                                            break;
                                                    }
                                                }

                                            }

                                            // Coded text: each term is "Q", then the question id,
                                            // the operator, "A$" and the answer part, joined with
                                            // " OR ". Rows (12, "=", 4) and (12, "=", 9) give "Q12
                                            // = A$4 OR Q12 = A$9".
                                            if (exprId == "")
                                            {
                                                exprId = "Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                            }
                                            else
                                            {
                                                exprId = exprId + " OR Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                            }
                                        }
                                    }
                                }
                                else if(qb.QuestioncategoryText.Trim() =="Hybrid" || qb.QuestionText.Trim().Contains("Hybrid"))
                                {
                                    // Hybrid rows skip every lookup and never carry an answer
                                    // part: question 5 with "=" gives the term "Q5 = A$".
                                    AnsId = "";
                                    if (exprId == "")
                                    {
                                        exprId = "Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                    }
                                    else
                                    {
                                        exprId = exprId + " OR Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                    }
                                }
                                else
                                {
                                    // Panelists-category questions fetch operators filtered by
                                    // both question id and category id. The row's category string
                                    // is compared with the enum value rendered as text.
                                    if (qb.Questioncategory.ToStringSafe() == Convert.ToInt32(Enumerations.QuestionCategory.Panelists).ToStringSafe())
                                    {
                                        whereConditionPanelistExpColl = new List<KeyValuePair<string, object>>();
                                        whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("QuestionId", qb.QuestionId));
                                        whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("QuestionCategoryId", qb.Questioncategory.ToIntSafe()));

                                        operatorList = operatorManager.OperatorGet(whereConditionPanelistExpColl);
                                    }
                                    else
                                    {
                                        // Any other category filters the operator lookup by
                                        // question id alone.
                                        whereConditionPanelistExpColl = new List<KeyValuePair<string, object>>();
                                        whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("QuestionId", qb.QuestionId));

                                        operatorList = operatorManager.OperatorGet(whereConditionPanelistExpColl);
                                    }
                                    
                                    
                                    // From here the answer part follows the same operator and type
                                    // rules as the internal-field branch, using the question's own
                                    // operator rows.
                                    if (qb.OperatorText == "Is filled" || qb.OperatorText == "Is not filled")
                                    {
                                        AnsId = "";
                                    }
                                    else if (qb.OperatorText == "=" || qb.OperatorText == "!=")
                                    {

                                        if (operatorList != null)
                                        {
                                            // Equality operators take the type from the first
                                            // operator row, as in the internal-field branch.
                                            switch ((int)operatorList.FirstOrDefault().QuestionTypeID)
                                            {
                                                case (int)Enumerations.QuestionType.TextBox:
                                                case (int)Enumerations.QuestionType.Decimal:
                                                case (int)Enumerations.QuestionType.Integer:
                                                    AnsId = qb.AnswerText.ToString();
                                                    break;
                                                default:
                                                    if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDown)
                                                    {
                                                        AnsId = qb.AnswerText;
                                                    }
                                                    else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.Date)
                                                    {
                                                        AnsId = qb.AnswerText;
                                                    }
                                                    else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.RadioButtonList ||
                                                        operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList ||
                                                        operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList)
                                                    {
                                                        AnsId = qb.AnswerId.ToString();
                                                    }
                                                    break;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Non-equality operators. The type rules match the
                                        // equality case except for the Panelists in-list exception
                                        // below.
                                        if (operatorList != null)
                                        {
                                            switch ((int)operatorList.FirstOrDefault().QuestionTypeID)
                                            {
                                                case (int)Enumerations.QuestionType.TextBox:
                                                case (int)Enumerations.QuestionType.Decimal:
                                                case (int)Enumerations.QuestionType.Integer:
                                                    AnsId = qb.AnswerText.ToString();
                                                    break;
                                                default:
                                                    if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDown)
                                                    {
                                                        AnsId = qb.AnswerText;
                                                    }
                                                    else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.Date)
                                                    {
                                                        AnsId = qb.AnswerText;

                                                    }
                                                    else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.RadioButtonList ||
                                                        operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList ||
                                                        operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList)
                                                    {
                                                        // Same Panelists in-list exception as in the
                                                        // internal-field branch: the answer text instead of
                                                        // the answer id.
                                                        if ((operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList ||
                                                            operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList) &&
                                                            (qb.OperatorText.ToLower() == "in list" || qb.OperatorText.ToLower() == "not in list") &&
                                                            qb.Questioncategory.ToIntSafe() == (int)Enumerations.QuestionCategory.Panelists)
                                                        {
                                                            AnsId = qb.AnswerText.ToStringSafe();
                                                        }
                                                        else
                                                        {
                                                            AnsId = qb.AnswerId.ToString();
                                                        }
                                                    }
                                                    break;
                                            }
                                        }

                                    }

                                    // Unlike the internal-field branch, this term is added whether
                                    // or not the operator lookup returned rows. With a null
                                    // operatorList and a non-presence operator, the term ends in a
                                    // bare "A$".
                                    if (exprId == "")
                                    {
                                        exprId = "Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                    }
                                    else
                                    {
                                        exprId = exprId + " OR Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                    }

                                }

                                // Rows without a PanelistIds list add no ids, and for "contains
                                // all of" they also do not narrow the current set.
                                if (qb.PanelistIds != null)
                                {
                                    if (qb.OperatorText.ToLower().Equals("contains all of"))         //For Contains all of condition
                                    {
                                        // The first "contains all of" row seeds the set, and each
                                        // later row intersects with it: {1,2,3} and then {2,3,4}
                                        // leave {2,3}. Intersect also drops repeats. If in-list
                                        // rows already appended ids, a "contains all of" row
                                        // intersects with those ids instead of seeding.
                                        if (lstPanelistIds.Count == 0 && !innerLoop)
                                        {
                                            foreach (var item in qb.PanelistIds)
                                            {
                                                lstPanelistIds.Add(item);
                                            }
                                            // Set even when the seeding row's list was empty, so
                                            // an empty seed keeps the group empty instead of
                                            // letting the next row seed again.
                                            innerLoop = true;
                                        }
                                        else                                        
                                             lstPanelistIds = lstPanelistIds.Intersect(qb.PanelistIds).ToList();
                                    }
                                    else                                          //For in-list                                                    
                                    {
                                        // Appending keeps repeats: {1,2} and then {2,5} give
                                        // [1,2,2,5], and PanelistCount becomes 4.
                                        foreach (var item in qb.PanelistIds)
                                        {
                                            lstPanelistIds.Add(item);
                                        }
                                    }
                                }
                                
                                // This holds the category text, as the reset at a group break
                                // does. Whichever is current is what the negative lookup
                                // receives.
                                Actualqb = (qb.QuestioncategoryText).Trim();
                            }
                            else
                            {
                                // The key has changed, so the open group is written out first, but
                                // only if it gathered any readable text.
                                if (expr != string.Empty)
                                {
                                    // Negative operators are matched after lowercasing. The second
                                    // phrase contains a typographic apostrophe, so operator text
                                    // written with a plain apostrophe does not match it.
                                    if (queType.ToLower().Equals("not in list") || queType.ToLower().Equals("doesn’t contains all of")) 
                                    {

                                        // Gathers every row in the whole input that has this
                                        // question id and category, not only the run just closed.
                                        // A key that appears in two separate runs therefore sends
                                        // all of its answers to each lookup.
                                        var tblSet = new List<QueryOutput>(outputList.Where(Qus => Qus.QuestionId == Convert.ToInt32(QusID))
                                            .Where(Qus => Qus.Questioncategory == CatID));
                                        // Comma-separated answer list passed to the lookup. It
                                        // stays empty when no rows were gathered.
                                        string strAnsIds = string.Empty;
                                        foreach (QueryOutput ResRow in tblSet)
                                            {

                                                // Internal-field answers are joined without quotes:
                                                // AnswerText for question id 3, and AnswerId
                                                // otherwise, giving for example "4,9".
                                                if (ResRow.QuestioncategoryText.Trim().ToLower() == "Internal Fields".ToLower())
                                                {
                                                    // The stored question id is compared as text against
                                                    // "3".
                                                    if (QusID == Convert.ToString(3))
                                                    {
                                                        if (strAnsIds == "")
                                                        {
                                                            strAnsIds = ResRow.AnswerText;
                                                        }
                                                        else
                                                        {
                                                            strAnsIds = strAnsIds + "," + ResRow.AnswerText;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (strAnsIds == "")
                                                        {
                                                            strAnsIds = Convert.ToString(ResRow.AnswerId);
                                                        }
                                                        else
                                                        {
                                                            strAnsIds = strAnsIds + "," + Convert.ToString(ResRow.AnswerId);
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // Other categories wrap each answer id in single
                                                    // quotes: ids 4 and 9 give "'4','9'".
                                                    if (strAnsIds == "")
                                                    {
                                                        strAnsIds = "'" + ResRow.AnswerId + "'";
                                                    }
                                                    else
                                                    {
                                                        strAnsIds = strAnsIds + ",'" + ResRow.AnswerId + "'";
                                                    }
                                                }

                                            }

                                            // The looked-up list replaces the ids the rows
                                            // gathered, so for negative groups the rows' own
                                            // PanelistIds never reach the output.
                                            lstPanelistIds = ppmm.PanelistByCriteriaGet(Convert.ToInt32(QusID), strAnsIds, queType, CatID, Actualqb, SampleID, CampaignIDAdhoc, emailCommuniqueId);
                                    }
                                    // Emits the closed group with the key, texts and ids captured
                                    // before the reset below overwrites them.
                                    expressionOutput = new ExpressionOutput();
                                    expressionOutput.ElementId = grouping;
                                    expressionOutput.ExpressionText = expr;
                                    expressionOutput.PanelistIds = lstPanelistIds;
                                    expressionOutput.QuestionId = QusID;
                                    // Counts the list as stored, so repeats from in-list appending
                                    // are included in the count.
                                    expressionOutput.PanelistCount = lstPanelistIds.Count;
                                    expressionOutput.ExpressionIdText = exprId;
                                    expressionOutput.Questioncategory = CatID;
                                    exprLists.Add(expressionOutput);
                                }

                                // Resets state for the group that the current row opens. This must
                                // follow the emit and the lookup above, which still read the old
                                // key, operator and category text.
                                expr = "";
                                exprId = "";
                                grouping = grouping + 1;
                                lstPanelistIds = new List<int>();
                                innerLoop = false;
                                // The new group's operator and category text come from its opening
                                // row, trimmed.
                                queType = (qb.OperatorText).Trim();
                                Actualqb = (qb.QuestioncategoryText).Trim();
                                // New key; the following rows are compared against it in the first
                                // branch.
                                QusIDs = qb.QuestionId;
                                QusID = QusIDs.ToString().Trim();
                                CatID = qb.Questioncategory.Trim();

                                // expr was just cleared, so this starts the new group's readable
                                // text with the current row alone.
                                if (expr == "")
                                {
                                    expr = qb.QuestionText.ToString() + " " + qb.OperatorText + " " + qb.AnswerText;
                                }
                                else
                                {
                                    expr = expr + " OR " + qb.QuestionText.ToString() + " " + qb.OperatorText + " " + qb.AnswerText;
                                }
                                string AnsId = string.Empty;
                                // The opening row of the new group gets the same coded-term
                                // handling as a matching row: an internal-field, hybrid or
                                // question-based operator lookup, then the same AnsId rules.
                                if (qb.QuestioncategoryText.Trim() == "Internal Fields" || qb.QuestionText.Trim().Contains("Internal Fields"))
                                {
                                    whereConditionPanelistExpColl = new List<KeyValuePair<string, object>>();
                                    whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("ID", qb.QuestionId));
                                    // Internal field lookup by ID; as before, no match means no
                                    // coded term for this row.
                                    List<InternalFields> intFields = intFieldManager.InternalFieldsGet(whereConditionPanelistExpColl);
                                    if (intFields != null)
                                    {
                                        InternalFields fields = intFields.FirstOrDefault();
                                        if (fields != null)
                                        {
                                            whereConditionPanelistExpColl = new List<KeyValuePair<string, object>>();
                                            whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("QuestionTypeId", fields.QuestionTypeId));
                                            // Operators for the internal field's question type;
                                            // only the first one's type is read.
                                            operatorList = operatorManager.OperatorGet(whereConditionPanelistExpColl);
                                            // Presence checks again leave the answer part empty.
                                            if (qb.OperatorText == "Is filled" || qb.OperatorText == "Is not filled")
                                            {
                                                AnsId = "";
                                            }
                                            else if (qb.OperatorText == "=" || qb.OperatorText == "!=")
                                            {

                                                if (operatorList != null)
                                                {
                                                    // Equality operators: answer text for free-entry,
                                                    // DropDown and Date types, and answer id for list
                                                    // types.
                                                    switch ((int)operatorList.FirstOrDefault().QuestionTypeID)
                                                    {
                                                        case (int)Enumerations.QuestionType.TextBox:
                                                        case (int)Enumerations.QuestionType.Decimal:
                                                        case (int)Enumerations.QuestionType.Integer:
                                                            AnsId = qb.AnswerText.ToString();
                                                            break;
                                                        default:
                                                            if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDown)
                                                            {
                                                                AnsId = qb.AnswerText;
                                                            }
                                                            else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.Date)
                                                            {
                                                                AnsId = qb.AnswerText;
                                                            }

                                                            if ((int)operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.RadioButtonList ||
                                                                (int)operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList ||
                                                                (int)operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList)
                                                            {
                                                                AnsId = qb.AnswerId.ToString();
                                                            }
                                                            break;
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                if (operatorList != null)
                                                {
                                                    // Other operators use the same type rules, with the
                                                    // Panelists in-list exception.
                                                    switch ((int)operatorList.FirstOrDefault().QuestionTypeID)
                                                    {
                                                        case (int)Enumerations.QuestionType.TextBox:
                                                        case (int)Enumerations.QuestionType.Decimal:
                                                        case (int)Enumerations.QuestionType.Integer:
                                                            AnsId = qb.AnswerText.ToString();
                                                            break;
                                                        default:
                                                            if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDown)
                                                            {
                                                                AnsId = qb.AnswerText;
                                                            }
                                                            else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.Date)
                                                            {
                                                                AnsId = qb.AnswerText;

                                                            }
                                                            else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.RadioButtonList ||
                                                                operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList ||
                                                                operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList)
                                                            {
                                                                // The Panelists in-list exception, as in the
                                                                // matching branch: answer text for DropDownList or
                                                                // CheckBoxList.
                                                                if ((operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList ||
                                                                    operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList) &&
                                                                    (qb.OperatorText.ToLower() == "in list" || qb.OperatorText.ToLower() == "not in list") &&
                                                                    qb.Questioncategory.ToIntSafe() == (int)Enumerations.QuestionCategory.Panelists)
                                                                {
                                                                    AnsId = qb.AnswerText.ToStringSafe();
                                                                }
                                                                else
                                                                {
                                                                    AnsId = qb.AnswerId.ToString();
                                                                }
                                                            }
                                                            break;
                                                    }
                                                }

                                            }

                                            // exprId was cleared above, so this term opens the new
                                            // group's coded text.
                                            if (exprId == "")
                                            {
                                                exprId = "Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                            }
                                            else
                                            {
                                                exprId = exprId + " OR Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                            }
                                        }
                                    }
                                }
                                else if(qb.QuestioncategoryText.Trim() =="Hybrid" || qb.QuestionText.Trim().Contains("Hybrid"))
                                {
                                    // A hybrid opening row contributes a term with an empty answer
                                    // part and triggers no lookup.
                                    AnsId = "";
                                    if (exprId == "")
                                    {
                                        exprId = "Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                    }
                                    else
                                    {
                                        exprId = exprId + " OR Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                    }

                                }
                                else
                                {
                                    // Operator lookup by question id, narrowed by category id only
                                    // for the Panelists category.
                                    if (qb.Questioncategory.ToStringSafe() == Convert.ToInt32(Enumerations.QuestionCategory.Panelists).ToStringSafe())
                                    {
                                        whereConditionPanelistExpColl = new List<KeyValuePair<string, object>>();
                                        whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("QuestionId", qb.QuestionId));
                                        whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("QuestionCategoryId", qb.Questioncategory.ToIntSafe()));

                                        operatorList = operatorManager.OperatorGet(whereConditionPanelistExpColl);
                                    }
                                    else
                                    {
                                        whereConditionPanelistExpColl = new List<KeyValuePair<string, object>>();
                                        whereConditionPanelistExpColl.Add(new KeyValuePair<string, object>("QuestionId", qb.QuestionId));

                                        operatorList = operatorManager.OperatorGet(whereConditionPanelistExpColl);
                                    }

                                    // Same presence, equality and other-operator rules as for
                                    // question-based rows in the matching branch.
                                    if (qb.OperatorText == "Is filled" || qb.OperatorText == "Is not filled")
                                    {
                                        AnsId = "";
                                    }
                                    else if (qb.OperatorText == "=" || qb.OperatorText == "!=")
                                    {

                                        if (operatorList != null)
                                        {
                                            // The first operator row's question type picks answer
                                            // text or answer id.
                                            switch ((int)operatorList.FirstOrDefault().QuestionTypeID)
                                            {
                                                case (int)Enumerations.QuestionType.TextBox:
                                                case (int)Enumerations.QuestionType.Decimal:
                                                case (int)Enumerations.QuestionType.Integer:
                                                    AnsId = qb.AnswerText.ToString();
                                                    break;
                                                default:
                                                    if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDown)
                                                    {
                                                        AnsId = qb.AnswerText;
                                                    }
                                                    else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.Date)
                                                    {
                                                        AnsId = qb.AnswerText;
                                                    }
                                                    else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.RadioButtonList ||
                                                        operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList ||
                                                        operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList)
                                                    {
                                                        AnsId = qb.AnswerId.ToString();
                                                    }
                                                    break;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (operatorList != null)
                                        {
                                            // Non-equality operators, with the Panelists in-list
                                            // exception inside the list-type branch.
                                            switch ((int)operatorList.FirstOrDefault().QuestionTypeID)
                                            {
                                                case (int)Enumerations.QuestionType.TextBox:
                                                case (int)Enumerations.QuestionType.Decimal:
                                                case (int)Enumerations.QuestionType.Integer:
                                                    AnsId = qb.AnswerText.ToString();
                                                    break;
                                                default:
                                                    if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDown)
                                                    {
                                                        AnsId = qb.AnswerText;
                                                    }
                                                    else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.Date)
                                                    {
                                                        AnsId = qb.AnswerText;

                                                    }
                                                    else if (operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.RadioButtonList ||
                                                        operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList ||
                                                        operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList)
                                                    {
                                                        if ((operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.DropDownList ||
                                                            operatorList.FirstOrDefault().QuestionTypeID == (int)Enumerations.QuestionType.CheckBoxList) &&
                                                            (qb.OperatorText.ToLower() == "in list" || qb.OperatorText.ToLower() == "not in list") &&
                                                            qb.Questioncategory.ToIntSafe() == (int)Enumerations.QuestionCategory.Panelists)
                                                        {
                                                            AnsId = qb.AnswerText.ToStringSafe();
                                                        }
                                                        else
                                                        {
                                                            AnsId = qb.AnswerId.ToString();
                                                        }
                                                    }
                                                    break;
                                            }
                                        }

                                    }

                                    // First term of the new group's coded text, added even when
                                    // the operator lookup returned nothing.
                                    if (exprId == "")
                                    {
                                        exprId = "Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                    }
                                    else
                                    {
                                        exprId = exprId + " OR Q" + qb.QuestionId + " " + qb.OperatorText + " " + "A$" + AnsId;
                                    }
                                }

                                // Ids of the opening row. The list is new and innerLoop is false,
                                // so a "contains all of" operator seeds from this row, and any
                                // other operator appends.
                                if (qb.PanelistIds != null)
                                {
                                    if (qb.OperatorText.ToLower().Equals("contains all of"))
                                    {
                                        if (lstPanelistIds.Count == 0 && !innerLoop)
                                        {
                                            foreach (var item in qb.PanelistIds)
                                            {
                                                lstPanelistIds.Add(item);
                                            }
                                            innerLoop = true;
                                        }
                                        else
                                            lstPanelistIds = lstPanelistIds.Intersect(qb.PanelistIds).ToList();
                                    }
                                    else
                                    {
                                        foreach (var item in qb.PanelistIds)
                                        {
                                            lstPanelistIds.Add(item);
                                        }
                                    }
                                }
                            }


                        }
                        // After the loop the last group is still open. It is emitted here under
                        // the same rules, so input with a single key yields exactly one output.
                        if (expr != string.Empty)
                        {
                            // Created before the lookup; its fields are filled only after
                            // lstPanelistIds holds its final value.
                            expressionOutput = new ExpressionOutput();

                            // Same negative test, using the operator of the last group's opening
                            // row.
                            if (queType.ToLower().Equals("not in list") || queType.ToLower().Equals("doesn’t contains all of"))  
                            {

                                // As at a break, answers are gathered from every row that shares
                                // the last group's key, anywhere in the input.
                                var tblSet = new List<QueryOutput>(outputList.Where(Qus => Qus.QuestionId == Convert.ToInt32(QusID))
                                        .Where(Qus => Qus.Questioncategory == CatID));
                                string strAnsIds = string.Empty;
                                // Same joining rules as at a break: unquoted values for internal
                                // fields, quoted ids elsewhere.
                                foreach (QueryOutput ResRow in tblSet)
                                {

                                    if (ResRow.QuestioncategoryText.Trim().ToLower() == "Internal Fields".ToLower())
                                    {
                                        // Question id 3 again switches internal-field answers from
                                        // the id to the text.
                                        if (QusID == Convert.ToString(3))
                                        {
                                            if (strAnsIds == "")
                                            {
                                                strAnsIds = ResRow.AnswerText;
                                            }
                                            else
                                            {
                                                strAnsIds = strAnsIds + "," + ResRow.AnswerText;
                                            }
                                        }
                                        else
                                        {
                                            if (strAnsIds == "")
                                            {
                                                strAnsIds = Convert.ToString(ResRow.AnswerId);
                                            }
                                            else
                                            {
                                                strAnsIds = strAnsIds + "," + Convert.ToString(ResRow.AnswerId);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (strAnsIds == "")
                                        {
                                            strAnsIds = "'" + ResRow.AnswerId + "'";
                                        }
                                        else
                                        {
                                            strAnsIds = strAnsIds + ",'" + ResRow.AnswerId + "'";
                                        }
                                    }

                                }

                                // Replaces the gathered ids for the last group as well.
                                lstPanelistIds = ppmm.PanelistByCriteriaGet(Convert.ToInt32(QusID), strAnsIds, queType, CatID, Actualqb, SampleID, CampaignIDAdhoc, emailCommuniqueId);
                            }

                            // ElementId is the running group number, so the last output's value
                            // counts every key change seen in the pass.
                            expressionOutput.ElementId = grouping;
                            expressionOutput.ExpressionText = expr;
                            expressionOutput.PanelistIds = lstPanelistIds;
                            // Taken from the final list, after any negative lookup.
                            expressionOutput.PanelistCount = lstPanelistIds.Count;
                            expressionOutput.QuestionId = QusID;
                            expressionOutput.ExpressionIdText = exprId;
                            expressionOutput.Questioncategory = CatID;
                            exprLists.Add(expressionOutput);
                        }
                    }
                }
                else
                {
                    // Null input: an empty list is returned instead of null.
                    exprLists = new List<ExpressionOutput>();
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows with the original stack. Outputs built before the failure are
                // lost, because nothing is returned.
                ExceptionLogger.Log(ex);
                throw;
            }
            // Groups in the order they closed; each entry's PanelistIds is a separate list.
            return exprLists;
        }
    }
}
