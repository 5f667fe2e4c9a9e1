/*
 * Turns a flat list of query rows into expression-table entries, one per run of consecutive rows
 * that share a question id and category. Within a run it builds a readable text joined by " OR "
 * and a coded text of the form "Q{id} {operator} A${value}". It also gathers the panelist ids from
 * the rows: it intersects them for "contains all of" and appends them otherwise. For a run whose
 * first operator is "not in list" or "doesn’t contains all of", it replaces those ids with the
 * result of PanelistByCriteriaGet. Each run is emitted when the next key appears, and the last run
 * is emitted after the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Linq.Expressions;
using PMSBL.Entity;
using System.Web;
using System.Transactions;


namespace PMSBL.Manager
{
    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {
        #region
        /// <summary>
        /// Walks outputList once, in order, and numbers the emitted entries 1, 2, 3 in the order
        /// their runs appear. Rows of the same question are grouped only when they sit next to each
        /// other. For example, the keys Q10, Q12, Q10 give three entries, and the second Q10 run
        /// gets Element 3. A null list gives an empty result. Any exception is logged and rethrown.
        /// </summary>
        public List<ExpressionOutput> BindExpressionTable(List<QueryOutput> outputList)
        {
            #region Variables
            DataTable dataTable = new DataTable();
            List<Entity.ExpressionOutput> resList = new List<Entity.ExpressionOutput>();
            PMSLIB.ExpressionEvaluator ev = new PMSLIB.ExpressionEvaluator();
            // Shared by every row for operator lookups. Only the QuestionTypeID of the first
            // operator returned decides how a row's answer is coded.
            OperatorManager oManager = new OperatorManager();
            List<PMSBL.Entity.Operator> oList;
            HybrideQuestionManager HQManager = new HybrideQuestionManager();
            List<KeyValuePair<string, object>> criteria;
            InternalFieldManager IFManager = new InternalFieldManager();
            List<InternalFields> IFList;
            // A second instance of this same manager, used only for the panelist lookup that runs
            // when a run's operator is an exclusion.
            PanelistProfilingDataManager PPDManager = new PanelistProfilingDataManager();

            // Number of the run now open. It rises by one each time the key changes, so a run's
            // number equals the count of key changes before it plus one.
            int Element = 1;
            // Panelist ids gathered for the open run. The list is replaced, not cleared, on a key
            // change, because the emitted entry keeps a reference to the old list.
            List<int> PanID = new List<int>();
            // Marks that a "contains all of" row has already seeded PanID. This lets later rows
            // intersect even when an earlier intersection has left the list empty.
            bool isFirstTime = false;
            // Readable text of the open run. A non-empty value marks that a run has rows to emit.
            string expText = string.Empty;
            // Coded text of the open run, one "Q{id} {operator} A${value}" clause per row, joined
            // by " OR ".
            string expIdText = string.Empty;
            // Operator of the first row in the open run. Only this operator decides whether the
            // exclusion lookup replaces the gathered ids.
            string preOperatorText = string.Empty;
            // Category display text passed to the exclusion lookup. It is seeded here from the
            // first row and refreshed per row.
            string prescreenerText = string.Empty;
            #endregion                  

            // Any failure in the lookups or the string building ends up in the catch below, which
            // logs the exception and rethrows it.
            try
            {
                // A null input gives an empty list rather than null, so callers can always
                // enumerate the result.
                if (outputList != null)
                {
                    // With an empty list resList stays at its initial empty value, because
                    // FirstOrDefault below would return null.
                    if (outputList.Count > 0)
                    {
                        #region
                        // The group key starts as the first row's question id and category, so the
                        // first row always opens run 1 through the matching branch.
                        string strQusID = Convert.ToString(outputList.FirstOrDefault().QuestionId);
                        // The category is compared as a string, both here and in the exclusion
                        // filter.
                        string strCatID = outputList.FirstOrDefault().Questioncategory;

                        // Captured once per run. Later rows in the same run do not change it, so a
                        // run that mixes operators is judged by its first row alone.
                        preOperatorText = outputList.FirstOrDefault().OperatorText;
                        prescreenerText = outputList.FirstOrDefault().QuestioncategoryText;

                        // Each row either extends the open run (if branch) or closes it and opens
                        // a new one from the same row (else branch). Both branches apply the same
                        // coding logic.
                        for (Int32 i = 0; i < outputList.Count; i++)
                        {
                            // The row's question id and category are trimmed before they are
                            // compared with the key.
                            if (Convert.ToString(outputList[i].QuestionId).Trim() == strQusID && outputList[i].Questioncategory.Trim() == strCatID)
                            {
                                #region
                                // The first row's clause is assigned directly and later rows are
                                // prefixed with " OR ". For example, two rows give "Age = 25 OR
                                // Age = 30".
                                if (expText == "")
                                {
                                    expText = Convert.ToString(outputList[i].QuestionText) + " " + outputList[i].OperatorText + " " + outputList[i].AnswerText;
                                }
                                else
                                {
                                    expText = expText + " OR " + Convert.ToString(outputList[i].QuestionText) + " " + outputList[i].OperatorText + " " + outputList[i].AnswerText;
                                }

                                // The answer part written after "A$" in the coded text. It stays
                                // empty when no case below assigns it.
                                string nex = string.Empty;
                                // The branch is picked first by the category display text, with
                                // the question text as a fallback. Internal Fields is tested
                                // before Hybrid, so a row matching both is treated as an internal
                                // field.
                                if (outputList[i].QuestioncategoryText.Trim() == "Internal Fields" || outputList[i].QuestionText.Trim().Contains("Internal Fields"))
                                {
                                    #region
                                    // Internal fields are looked up by the row's QuestionId under
                                    // the "ID" key, and their operators by the field's question
                                    // type rather than by question id.
                                    criteria = new List<KeyValuePair<string, object>>();
                                    criteria.Add(new KeyValuePair<string, object>("ID", outputList[i].QuestionId));
                                    IFList = IFManager.InternalFieldsGet(criteria);

                                    // If no internal field is found, the row still adds to the
                                    // readable text but adds no clause to the coded text, because
                                    // the append below sits inside this check.
                                    if (IFList != null)
                                    {
                                        var IFOuput = IFList.FirstOrDefault();
                                        if (IFOuput != null)
                                        {
                                            // The criteria list is rebuilt rather than reused, so
                                            // earlier keys do not leak into this lookup.
                                            criteria = new List<KeyValuePair<string, object>>();
                                            criteria.Add(new KeyValuePair<string, object>("QuestionTypeId", IFOuput.QuestionTypeId));
                                            oList = oManager.OperatorGet(criteria);
                                            // The fill-state operators compare no value, so the
                                            // clause ends in a bare "A$".
                                            if (outputList[i].OperatorText == "Is filled" || outputList[i].OperatorText == "Is not filled")
                                            {
                                                nex = "";
                                            }
                                            else if (outputList[i].OperatorText == "=" || outputList[i].OperatorText == "!=")
                                            {
                                                // The switch reads the first operator returned, so
                                                // this lookup is expected to yield at least one row
                                                // whenever it yields a list.
                                                if (oList != null)
                                                {
                                                    // For equality operators, the free-text and numeric
                                                    // types use the answer text, and the choice-based
                                                    // types use the answer id.
                                                    switch (oList.FirstOrDefault().QuestionTypeID)
                                                    {
                                                        // Numeric and OEQuestion share this case. The
                                                        // ToString call on a string returns the same text.
                                                        case (int)PMSLIB.Enumerations.QuestionType.Numeric:
                                                        case (int)PMSLIB.Enumerations.QuestionType.OEQuestion:
                                                            nex = outputList[i].AnswerText.ToString();
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.Rating:
                                                            nex = outputList[i].AnswerText;
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.OE:
                                                            nex = outputList[i].AnswerText;
                                                            break;
                                                        // Scale, multi-select and dropdown answers are coded
                                                        // by id. For example, AnswerId 7 gives "A$7".
                                                        case (int)PMSLIB.Enumerations.QuestionType.NetPromotorScale:
                                                        case (int)PMSLIB.Enumerations.QuestionType.MultiSelect:
                                                        case (int)PMSLIB.Enumerations.QuestionType.Dropdown:
                                                            nex = Convert.ToString(outputList[i].AnswerId);
                                                            break;
                                                        // Any other question type leaves the value empty,
                                                        // and the clause still gets appended below.
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (oList != null)
                                                {
                                                    // Same mapping as for equality, except for list
                                                    // operators on prescreener choice questions, handled
                                                    // below.
                                                    switch (oList.FirstOrDefault().QuestionTypeID)
                                                    {
                                                        case (int)PMSLIB.Enumerations.QuestionType.Numeric:
                                                        case (int)PMSLIB.Enumerations.QuestionType.OEQuestion:
                                                            nex = outputList[i].AnswerText.ToString();
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.Rating:
                                                            nex = outputList[i].AnswerText;
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.OE:
                                                            nex = outputList[i].AnswerText;
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.MultiSelect:
                                                        case (int)PMSLIB.Enumerations.QuestionType.Dropdown:
                                                            // The operator is compared in lower case, so "In
                                                            // List" and "in list" are treated alike.
                                                            if (outputList[i].OperatorText.ToLower() == "in list" || outputList[i].OperatorText.ToLower() == "not in list")
                                                            {
                                                                // Questioncategory holds a numeric category id as a
                                                                // string. ToIntSafe converts it for the comparison
                                                                // with the Prescreener enum value.
                                                                if ((outputList[i].Questioncategory).ToIntSafe() == (int)PMSLIB.Enumerations.QuestionCategory.Prescreener)
                                                                {
                                                                    nex = (outputList[i].AnswerText).ToStringSafe();
                                                                    // This break leaves the switch, so the assignment of
                                                                    // AnswerId after the if does not overwrite the
                                                                    // answer text.
                                                                    break;
                                                                }
                                                            }
                                                            // Reached for non-list operators and for list
                                                            // operators outside the prescreener category.
                                                            nex = Convert.ToString(outputList[i].AnswerId);
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.NetPromotorScale:
                                                            nex = Convert.ToString(outputList[i].AnswerId);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }

                                            // The same first-or-append pattern as the readable
                                            // text. For example, ids 5 and 6 under "=" on a
                                            // dropdown give "Q10 = A$5 OR Q10 = A$6".
                                            if (expIdText == "")
                                            {
                                                expIdText = "Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                            }
                                            else
                                            {
                                                expIdText = expIdText + " OR Q" + Convert.ToString(outputList[i].QuestionId) +
                                                                   " " + outputList[i].OperatorText + " A$" +
                                                                   nex;
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                else if (outputList[i].QuestioncategoryText.Trim() == "Hybrid" || outputList[i].QuestionText.Trim().Contains("Hybrid"))
                                {
                                    #region
                                    // Hybrid rows do no operator lookup and always code an empty
                                    // answer, giving for example "Q10 = A$".
                                    nex = "";

                                    if (expIdText == "")
                                    {
                                        expIdText = "Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                    }
                                    else
                                    {
                                        expIdText = expIdText + " OR Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region
                                    // Compares the category id as text with the Prescreener enum
                                    // value converted to int and then to text. For example, the
                                    // category "3" matches only if Prescreener is 3.
                                    if ((outputList[i].Questioncategory).ToStringSafe() ==
                                        Convert.ToInt32(PMSLIB.Enumerations.QuestionCategory.Prescreener).ToStringSafe())
                                    {
                                        // Prescreener questions are looked up by both question id
                                        // and category, because a question id alone may not
                                        // identify them.
                                        criteria = new List<KeyValuePair<string, object>>();
                                        criteria.Add(new KeyValuePair<string, object>("QuestionId", outputList[i].QuestionId));
                                        criteria.Add(new KeyValuePair<string, object>("QuestionCategoryId", (outputList[i].Questioncategory).ToIntSafe()));
                                        oList = oManager.OperatorGet(criteria);
                                    }
                                    else
                                    {
                                        // Other categories look up operators by question id only.
                                        criteria = new List<KeyValuePair<string, object>>();
                                        criteria.Add(new KeyValuePair<string, object>("QuestionId", outputList[i].QuestionId));
                                        oList = oManager.OperatorGet(criteria);
                                    }

                                    // Same value rules as in the internal-field branch, applied to
                                    // the operators found for this question.
                                    if (outputList[i].OperatorText == "Is filled" || outputList[i].OperatorText == "Is not filled")
                                    {
                                        nex = "";
                                    }
                                    else if (outputList[i].OperatorText == "=" || outputList[i].OperatorText == "!=")
                                    {
                                        if (oList != null)
                                        {
                                            // Only the first operator's type is used, and the
                                            // lookup is expected to return at least one row.
                                            switch (oList.FirstOrDefault().QuestionTypeID)
                                            {
                                                case (int)PMSLIB.Enumerations.QuestionType.Numeric:
                                                case (int)PMSLIB.Enumerations.QuestionType.OEQuestion:
                                                    nex = outputList[i].AnswerText.ToString();
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.Rating:
                                                    nex = outputList[i].AnswerText;
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.OE:
                                                    nex = outputList[i].AnswerText;
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.NetPromotorScale:
                                                case (int)PMSLIB.Enumerations.QuestionType.MultiSelect:
                                                case (int)PMSLIB.Enumerations.QuestionType.Dropdown:
                                                    nex = Convert.ToString(outputList[i].AnswerId);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-equality, non-fill operators, such as list
                                        // operators, use the mapping that can switch prescreener
                                        // list answers to text.
                                        if (oList != null)
                                        {
                                            switch (oList.FirstOrDefault().QuestionTypeID)
                                            {
                                                case (int)PMSLIB.Enumerations.QuestionType.Numeric:
                                                case (int)PMSLIB.Enumerations.QuestionType.OEQuestion:
                                                    nex = outputList[i].AnswerText.ToString();
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.Rating:
                                                    nex = outputList[i].AnswerText;
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.OE:
                                                    nex = outputList[i].AnswerText;
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.MultiSelect:
                                                case (int)PMSLIB.Enumerations.QuestionType.Dropdown:
                                                    // For prescreener list operators on choice questions
                                                    // the answer text is coded in place of the id. Other
                                                    // categories fall through to the AnswerId below.
                                                    if (outputList[i].OperatorText.ToLower() == "in list" || outputList[i].OperatorText.ToLower() == "not in list")
                                                    {
                                                        if ((outputList[i].Questioncategory).ToIntSafe() == (int)PMSLIB.Enumerations.QuestionCategory.Prescreener)
                                                        {
                                                            nex = (outputList[i].AnswerText).ToStringSafe();
                                                            break;
                                                        }
                                                    }
                                                    nex = Convert.ToString(outputList[i].AnswerId);
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.NetPromotorScale:
                                                    nex = Convert.ToString(outputList[i].AnswerId);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                    // Unlike the internal-field branch, this append always runs,
                                    // even when no operators were found and the value stays empty.
                                    if (expIdText == "")
                                    {
                                        expIdText = "Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                    }
                                    else
                                    {
                                        expIdText = expIdText + " OR Q" + Convert.ToString(outputList[i].QuestionId) +
                                                           " " + outputList[i].OperatorText + " A$" +
                                                           nex;
                                    }
                                    #endregion
                                }

                                // Rows without panelist ids add nothing and do not disturb an
                                // intersection already in progress.
                                if (outputList[i].PanelistIds != null)
                                {
                                    // "contains all of" keeps only the ids found in every such row
                                    // of the run. Every other operator keeps all the ids.
                                    if (outputList[i].OperatorText.ToLower().Equals("contains all of"))
                                    {
                                        // Seeds the set from the first such row. Checking
                                        // isFirstTime too means that an intersection which has
                                        // become empty stays empty instead of being reseeded.
                                        if (PanID.Count == 0 && !isFirstTime)
                                        {
                                            foreach (int id in outputList[i].PanelistIds)
                                            {
                                                PanID.Add(id);
                                            }
                                            isFirstTime = true;
                                        }
                                        else
                                        {
                                            // For example, [1,2,3] followed by [2,3,4] gives
                                            // [2,3]. Intersect also drops duplicates.
                                            PanID = PanID.Intersect(outputList[i].PanelistIds).ToList();
                                        }
                                    }
                                    else
                                    {
                                        // Ids are appended without removing duplicates. For
                                        // example, [1,2] followed by [2,3] gives [1,2,2,3], and
                                        // PanelistCount is then 4.
                                        foreach (int id in outputList[i].PanelistIds)
                                        {
                                            PanID.Add(id);
                                        }
                                    }
                                }

                                // Stores the category display text of the row. This is what the
                                // exclusion lookup receives for rows added to an open group.
                                prescreenerText = outputList[i].QuestioncategoryText.Trim();
                                #endregion
                            }
                            else
                            {
                                #region
                                // The key has changed, so the run built so far is emitted before
                                // the current row starts a new one.
                                if (expText != string.Empty)
                                {
                                    PMSBL.Entity.ExpressionOutput res = new PMSBL.Entity.ExpressionOutput();
                                    // The exclusion operators are matched by their exact
                                    // lower-case text, including the apostrophe character used
                                    // here.
                                    if (preOperatorText.ToLower().Equals("not in list") || preOperatorText.ToLower().Equals( "doesn’t contains all of"))
                                    {
                                        // Gathers every row in the whole input with the run's
                                        // question id and category, including rows outside this
                                        // run, so separate runs of the same question send the same
                                        // answers.
                                        List<QueryOutput> QusPanIds = new System.Collections.Generic.List<QueryOutput>(
                                            outputList.Where(delegate(Entity.QueryOutput Qus)
                                            {
                                                return Qus.QuestionId == Convert.ToInt32(strQusID) &&
                                                       Qus.Questioncategory == strCatID;
                                            })
                                        );

                                        // Comma-joined answer list passed to the lookup. Its
                                        // format depends on the category, as set out below.
                                        string Pan = string.Empty;
                                        foreach (QueryOutput qo in QusPanIds)
                                        {
                                            // The category text is compared in lower case here,
                                            // while the grouping branches above compare it
                                            // exactly.
                                            if (qo.QuestioncategoryText.Trim().ToLower() == "Internal Fields".ToLower())
                                            {
                                                #region
                                                // The Age internal field sends answer texts joined
                                                // by commas, for example "a,b".
                                                if (strQusID == ((int)PMSLIB.Enumerations.InternalField.Age).ToStringSafe())
                                                {
                                                    if (Pan == "")
                                                    {
                                                        Pan = qo.AnswerText;
                                                    }
                                                    else
                                                    {
                                                        Pan = Pan + "," + qo.AnswerText;
                                                    }
                                                }
                                                else
                                                {
                                                    // Other internal fields send bare answer ids, for
                                                    // example "4,7".
                                                    if (Pan == "")
                                                    {
                                                        Pan = qo.AnswerId.ToStringSafe();
                                                    }
                                                    else
                                                    {
                                                        Pan = Pan + "," + qo.AnswerId.ToStringSafe();
                                                    }
                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                // Non-internal categories send quoted ids, for
                                                // example "'4','7'".
                                                if (Pan == "")
                                                {
                                                    Pan = "'" + qo.AnswerId + "'";
                                                }
                                                else
                                                {
                                                    Pan = Pan + ",'" + qo.AnswerId + "'";
                                                }
                                            }
                                        }
                                        // The ids gathered from the rows are discarded, and the
                                        // lookup result becomes the run's panelist list and count.
                                        PanID = PPDManager.PanelistByCriteriaGet(Convert.ToInt32(strQusID), Pan, preOperatorText, strCatID, prescreenerText);
                                    }

                                    // PanelistCount is taken from the final list, so it reflects
                                    // either the gathered ids (duplicates included) or the lookup
                                    // result.
                                    res.ElementId = Element; res.ExpressionText = expText; res.PanelistIds = PanID; res.QuestionId = strQusID; res.PanelistCount = PanID.Count; res.ExpressionIdText = expIdText;
                                    res.Questioncategory = strCatID; resList.Add(res);
                                }
                                // The texts are cleared so that the current row starts the new run
                                // from scratch.
                                expText = "";
                                expIdText = "";
                                // Element rises even if nothing was emitted above. A fresh list is
                                // allocated so the entry just added keeps its own ids.
                                Element += 1; PanID = new List<int>(); isFirstTime = false;

                                // The current row becomes the first row of the new run, so its
                                // operator and category decide that run's exclusion handling.
                                preOperatorText = outputList[i].OperatorText.Trim();
                                prescreenerText = outputList[i].QuestioncategoryText.Trim();
                                // The new key is stored trimmed, matching the trimmed comparison
                                // used for later rows.
                                strQusID = Convert.ToString(outputList[i].QuestionId).Trim();
                                strCatID = outputList[i].Questioncategory.Trim();

                                // expText was just cleared, so this always takes the first branch.
                                if (expText == "")
                                {
                                    expText = Convert.ToString(outputList[i].QuestionText) + " " + outputList[i].OperatorText + " " + outputList[i].AnswerText;
                                }
                                else
                                {
                                    expText = expText + " OR " + Convert.ToString(outputList[i].QuestionText) + " " + outputList[i].OperatorText + " " + outputList[i].AnswerText;
                                }

                                string nex = string.Empty;
                                // Codes the opening row of the new run by the same category rules
                                // as the matching branch.
                                if (outputList[i].QuestioncategoryText.Trim() == "Internal Fields" || outputList[i].QuestionText.Trim().Contains("Internal Fields"))
                                {
                                    #region
                                    // Internal field lookup for the opening row. If no field is
                                    // found, the coded text for this run starts empty.
                                    criteria = new List<KeyValuePair<string, object>>();
                                    criteria.Add(new KeyValuePair<string, object>("ID", outputList[i].QuestionId));
                                    IFList = IFManager.InternalFieldsGet(criteria);

                                    if (IFList != null)
                                    {
                                        var IFOuput = IFList.FirstOrDefault();
                                        if (IFOuput != null)
                                        {
                                            criteria = new List<KeyValuePair<string, object>>();
                                            criteria.Add(new KeyValuePair<string, object>("QuestionTypeId", IFOuput.QuestionTypeId));
                                            oList = oManager.OperatorGet(criteria);
                                            // Fill-state operators again code an empty value.
                                            if (outputList[i].OperatorText == "Is filled" || outputList[i].OperatorText == "Is not filled")
                                            {
                                                nex = "";
                                            }
                                            else if (outputList[i].OperatorText == "=" || outputList[i].OperatorText == "!=")
                                            {
                                                if (oList != null)
                                                {
                                                    // Equality mapping for the opening row, keyed on the
                                                    // first operator's question type.
                                                    switch (oList.FirstOrDefault().QuestionTypeID)
                                                    {
                                                        case (int)PMSLIB.Enumerations.QuestionType.Numeric:
                                                        case (int)PMSLIB.Enumerations.QuestionType.OEQuestion:
                                                            nex = outputList[i].AnswerText.ToString();
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.Rating:
                                                            nex = outputList[i].AnswerText;
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.OE:
                                                            nex = outputList[i].AnswerText;
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.NetPromotorScale:
                                                        case (int)PMSLIB.Enumerations.QuestionType.MultiSelect:
                                                        case (int)PMSLIB.Enumerations.QuestionType.Dropdown:
                                                            nex = Convert.ToString(outputList[i].AnswerId);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (oList != null)
                                                {
                                                    // List-operator mapping for the opening row.
                                                    switch (oList.FirstOrDefault().QuestionTypeID)
                                                    {
                                                        case (int)PMSLIB.Enumerations.QuestionType.Numeric:
                                                        case (int)PMSLIB.Enumerations.QuestionType.OEQuestion:
                                                            nex = outputList[i].AnswerText.ToString();
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.Rating:
                                                            nex = outputList[i].AnswerText;
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.OE:
                                                            nex = outputList[i].AnswerText;
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.MultiSelect:
                                                        case (int)PMSLIB.Enumerations.QuestionType.Dropdown:
                                                            if (outputList[i].OperatorText.ToLower() == "in list" || outputList[i].OperatorText.ToLower() == "not in list")
                                                            {
                                                                // For a prescreener category, a list operator on a
                                                                // choice question codes the answer text, and the
                                                                // break skips the AnswerId assignment.
                                                                if ((outputList[i].Questioncategory).ToIntSafe() == (int)PMSLIB.Enumerations.QuestionCategory.Prescreener)
                                                                {
                                                                    nex = (outputList[i].AnswerText).ToStringSafe();
                                                                    break;
                                                                }
                                                            }
                                                            
                                                                nex = Convert.ToString(outputList[i].AnswerId);
                                                            
                                                            break;
                                                        case (int)PMSLIB.Enumerations.QuestionType.NetPromotorScale:
                                                            nex = Convert.ToString(outputList[i].AnswerId);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }

                                            // expIdText was cleared above, so the first clause is
                                            // assigned without " OR ".
                                            if (expIdText == "")
                                            {
                                                expIdText = "Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                            }
                                            else
                                            {
                                                expIdText = expIdText + " OR Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                else if (outputList[i].QuestioncategoryText.Trim() == "Hybrid" || outputList[i].QuestionText.Trim().Contains("Hybrid"))
                                {
                                    #region
                                    // Hybrid opening row: no lookup, empty value.
                                    nex = "";

                                    if (expIdText == "")
                                    {
                                        expIdText = "Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                    }
                                    else
                                    {
                                        expIdText = expIdText + " OR Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region
                                    // Operator lookup for the opening row, with the category added
                                    // only for prescreener questions.
                                    if ((outputList[i].Questioncategory).ToStringSafe() ==
                                        Convert.ToInt32(PMSLIB.Enumerations.QuestionCategory.Prescreener).ToStringSafe())
                                    {
                                        criteria = new List<KeyValuePair<string, object>>();
                                        criteria.Add(new KeyValuePair<string, object>("QuestionId", outputList[i].QuestionId));
                                        criteria.Add(new KeyValuePair<string, object>("QuestionCategoryId", (outputList[i].Questioncategory).ToIntSafe()));
                                        oList = oManager.OperatorGet(criteria);
                                    }
                                    else
                                    {
                                        criteria = new List<KeyValuePair<string, object>>();
                                        criteria.Add(new KeyValuePair<string, object>("QuestionId", outputList[i].QuestionId));
                                        oList = oManager.OperatorGet(criteria);
                                    }

                                    // Same value selection as in the matching branch.
                                    if (outputList[i].OperatorText == "Is filled" || outputList[i].OperatorText == "Is not filled")
                                    {
                                        nex = "";
                                    }
                                    else if (outputList[i].OperatorText == "=" || outputList[i].OperatorText == "!=")
                                    {
                                        if (oList != null)
                                        {
                                            // Equality operators on the opening row, mapped by the
                                            // first operator's type.
                                            switch (oList.FirstOrDefault().QuestionTypeID)
                                            {
                                                case (int)PMSLIB.Enumerations.QuestionType.Numeric:
                                                case (int)PMSLIB.Enumerations.QuestionType.OEQuestion:
                                                    nex = outputList[i].AnswerText.ToString();
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.Rating:
                                                    nex = outputList[i].AnswerText;
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.OE:
                                                    nex = outputList[i].AnswerText;
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.NetPromotorScale:
                                                case (int)PMSLIB.Enumerations.QuestionType.MultiSelect:
                                                case (int)PMSLIB.Enumerations.QuestionType.Dropdown:
                                                    nex = Convert.ToString(outputList[i].AnswerId);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (oList != null)
                                        {
                                            // Other operators on the opening row. Prescreener list
                                            // answers on choice questions are coded by text.
                                            switch (oList.FirstOrDefault().QuestionTypeID)
                                            {
                                                case (int)PMSLIB.Enumerations.QuestionType.Numeric:
                                                case (int)PMSLIB.Enumerations.QuestionType.OEQuestion:
                                                    nex = outputList[i].AnswerText.ToString();
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.Rating:
                                                    nex = outputList[i].AnswerText;
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.OE:
                                                    nex = outputList[i].AnswerText;
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.MultiSelect:
                                                case (int)PMSLIB.Enumerations.QuestionType.Dropdown:
                                                    if (outputList[i].OperatorText.ToLower() == "in list" || outputList[i].OperatorText.ToLower() == "not in list")
                                                    {
                                                        if ((outputList[i].Questioncategory).ToIntSafe() == (int)PMSLIB.Enumerations.QuestionCategory.Prescreener)
                                                        {
                                                            nex = (outputList[i].AnswerText).ToStringSafe();
                                                            break;
                                                        }
                                                    }
                                                    
                                                        nex = Convert.ToString(outputList[i].AnswerId);
                                                    
                                                    break;
                                                case (int)PMSLIB.Enumerations.QuestionType.NetPromotorScale:
                                                    nex = Convert.ToString(outputList[i].AnswerId);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                    // Starts the coded text of the new run.
                                    if (expIdText == "")
                                    {
                                        expIdText = "Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                    }
                                    else
                                    {
                                        expIdText = expIdText + " OR Q" + Convert.ToString(outputList[i].QuestionId) + " " + outputList[i].OperatorText + " A$" + nex;
                                    }
                                    #endregion
                                }

                                // Seeds the new run's panelist ids. isFirstTime was reset above,
                                // so a "contains all of" row copies its ids instead of
                                // intersecting with them.
                                if (outputList[i].PanelistIds != null)
                                {
                                    if (outputList[i].OperatorText.ToLower().Equals("contains all of"))
                                    {
                                        if (PanID.Count == 0 && !isFirstTime)
                                        {
                                            foreach (int id in outputList[i].PanelistIds)
                                            {
                                                PanID.Add(id);
                                            }
                                            isFirstTime = true;
                                        }
                                        else
                                        {
                                            PanID = PanID.Intersect(outputList[i].PanelistIds).ToList();
                                        }
                                    }
                                    else
                                    {
                                        foreach (int id in outputList[i].PanelistIds)
                                        {
                                            PanID.Add(id);
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                        // The loop emits a run only when a later key differs, so the last open run
                        // is emitted here.
                        if (expText != string.Empty)
                        {
                            PMSBL.Entity.ExpressionOutput resExp = new PMSBL.Entity.ExpressionOutput();
                            // Same exclusion test as at the key change, using the last run's first
                            // operator.
                            if (preOperatorText.ToLower().Equals("not in list") || preOperatorText.ToLower().Equals( "doesn’t contains all of"))
                            {
                                // Again collects every row of the last run's question and category
                                // from the whole input.
                                List<QueryOutput> QusPanelistIds = new System.Collections.Generic.List<QueryOutput>(
                                    outputList.Where(delegate(Entity.QueryOutput Qus)
                                    {
                                        return Qus.QuestionId == Convert.ToInt32(strQusID) &&
                                               Qus.Questioncategory == strCatID;
                                    })
                                );

                                // Built with the same three formats as at the key change.
                                string Pan = string.Empty;
                                foreach (QueryOutput qo in QusPanelistIds)
                                {
                                    if (qo.QuestioncategoryText.Trim().ToLower() == "Internal Fields".ToLower())
                                    {
                                        #region
                                        // Answer texts for the Age internal field.
                                        if (strQusID == ((int)PMSLIB.Enumerations.InternalField.Age).ToStringSafe())
                                        {
                                            if (Pan == "")
                                            {
                                                Pan = qo.AnswerText;
                                            }
                                            else
                                            {
                                                Pan = Pan + "," + qo.AnswerText;
                                            }
                                        }
                                        else
                                        {
                                            // Answer ids, unquoted, for other internal fields.
                                            if (Pan == "")
                                            {
                                                Pan = qo.AnswerId.ToStringSafe();
                                            }
                                            else
                                            {
                                                Pan = Pan + "," + qo.AnswerId.ToStringSafe();
                                            }
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        // Quoted answer ids for all other categories.
                                        if (Pan == "")
                                        {
                                            Pan = "'" + qo.AnswerId + "'";
                                        }
                                        else
                                        {
                                            Pan = Pan + ",'" + qo.AnswerId + "'";
                                        }
                                    }
                                }
                                // prescreenerText here holds the category text of the last row
                                // processed.
                                PanID = PPDManager.PanelistByCriteriaGet(Convert.ToInt32(strQusID), Pan, preOperatorText, strCatID, prescreenerText);
                            }

                            // The last run keeps the Element value reached after the final key
                            // change.
                            resExp.ElementId = Element;
                            resExp.ExpressionText = expText;
                            resExp.PanelistIds = PanID;
                            resExp.PanelistCount = PanID.Count;
                            resExp.QuestionId = strQusID;
                            resExp.ExpressionIdText = expIdText;
                            resExp.Questioncategory = strCatID;
                            resList.Add(resExp);
                        }
                        #endregion
                    }
                }
                else
                {
                    // The null-input case gets a fresh empty list.
                    resList = new List<Entity.ExpressionOutput>();
                }
            }
            catch (Exception exp)
            {
                // The exception is logged before it propagates.
                PMSLIB.ExceptionLogger.Log(exp);
                // A bare throw keeps the original stack trace for callers.
                throw;
            }
            // Entries appear in the order their runs first occur in outputList.
            return resList;
        }
        #endregion
    }
}
