/*
 * Turns a flat, ordered list of query rows into one expression entry per run of consecutive rows
 * that share a question id and question category. For each run it builds two strings: a readable
 * text joined with " OR ", and an id-based form such as "Q12 = A$7 OR Q12 = A$9". It also gathers
 * the run's panelist ids: most operators append them, and "contains all of" intersects them. For
 * "not in list" and "doesn’t contains all of" runs, the gathered ids are replaced by a fresh
 * lookup scoped to the market. A run is emitted when the next row starts a different run, and once
 * more after the loop for the last run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PMSBL.Entity;
using PMSLIB;

namespace PMSBL.Manager
{
    public partial class PanelistProfilingDataManager : BaseParentChildEntity<PanelistProfilingData>
    {
        /// <summary>
        /// Returns an empty list for null or empty input. Otherwise it returns entries in input
        /// order, numbered from 1. Rows are grouped only while they stay adjacent. Rows for the
        /// same question that are split by another question produce two separate entries.
        /// </summary>
        public List<ExpressionOutput> BindExpressionTable(List<QueryOutput> outputList, int marketId)
        {
            // Numbers the emitted entries. It is raised on every run change, so the first run gets
            // 1, the second gets 2, and so on.
            int elementIdCounter = 1;
            // Together with currentQuestioncategory, this is the key of the run being gathered. A
            // row stays in the run only while both match.
            string currentQuestionId = string.Empty;
            string currentQuestioncategory = string.Empty;
            // The operator that decides whether the run needs the negated lookup at emit time. It
            // is taken from the run's first row only.
            string currentOperatorText = string.Empty;
            string currentQuestioncategoryText = string.Empty;
            // Marks that a "contains all of" row has already seeded the run's id list. Later rows
            // then intersect, even if that first list was empty.
            bool isFirstList = false;
            // The panelist ids gathered for the current run. A new list is assigned, rather than
            // this one cleared, whenever a run is emitted.
            List<int> currentPanelistIds = new List<int>();
            DataTable dataTable = new DataTable();
            // Readable expression for the run: question text, operator and answer text per row,
            // joined with " OR ".
            string questionText = string.Empty;
            string expressionIdText = string.Empty;
            // Id-based expression for the run. Each row adds "Q{QuestionId} {operator}
            // A${answerValue}", and rows are joined with " OR ".
            string currentQuestion = string.Empty;
            List<ExpressionOutput> expressionOutputs = new List<ExpressionOutput>();
            ExpressionEvaluator expressionEvaluator = new ExpressionEvaluator();
            List<Operator> operatorsData = new List<Operator>();
            OperatorManager operatorsManager = new OperatorManager();
            HybrideQuestionManager hybrideQuestionManager = new HybrideQuestionManager();
            List<InternalFields> internalFieldsData = new List<InternalFields>();
            InternalFieldManager internalFieldManager = new InternalFieldManager();
            // A separate manager instance. It is used only to fetch panelists for the negated
            // operators when a run is emitted.
            PanelistProfilingDataManager panelistProfilingDateManager = new PanelistProfilingDataManager();

            string queryColumn = string.Empty;
            // Any failure, including a null text field on a row, is logged in the catch below and
            // then rethrown. Callers never get a partial list.
            try
            {

                // A null input gives an empty list. An empty input skips the branch, so the
                // starting empty list is returned.
                if (outputList == null)
                    expressionOutputs = new List<ExpressionOutput>();
                else if (outputList.Count > 0)
                {
                    // Seeds the first run from the first row. That row therefore takes the
                    // matching branch below and is added to the run rather than starting a new
                    // one.
                    currentQuestionId = outputList.FirstOrDefault().QuestionId.ToString();
                    currentQuestioncategory = outputList.FirstOrDefault().Questioncategory;
                    queryColumn = outputList.FirstOrDefault().AnswerText == null ? string.Empty : outputList.FirstOrDefault().AnswerText.ToStringSafe();
                    questionText = string.Empty;
                    expressionIdText = string.Empty;
                    // The first run's operator is kept untrimmed here. Later runs take theirs
                    // trimmed, when they start.
                    currentOperatorText = outputList.FirstOrDefault().OperatorText;
                    currentQuestioncategoryText = outputList.FirstOrDefault().QuestioncategoryText;
                    elementIdCounter = 1;
                    currentPanelistIds = new List<int>();
                    isFirstList = false;
                    // Each row either extends the current run or, in the else branch, first emits
                    // the run and then starts a new one with that row.
                    foreach (var op in outputList)
                    {
                        #region New Code
                        // Same question id and category as the current run, so the row's text, id
                        // expression and panelist ids are merged into it.
                        if (op.QuestionId.ToString().Trim() == currentQuestionId && op.Questioncategory.Trim() == currentQuestioncategory)
                        {
                            // The first row sets the text. Later rows add " OR ". For example,
                            // "Gender = Male" then becomes "Gender = Male OR Gender = Female".
                            if (questionText == "")
                                questionText = op.QuestionText.ToString() + " " + op.OperatorText + " " + op.AnswerText;
                            else
                                questionText = questionText + " OR " + op.QuestionText.ToString() + " " + op.OperatorText + " " + op.AnswerText;

                            string answerValue = string.Empty;

                            // Internal fields are recognised by category text, or by question text
                            // containing the phrase. Their operator set is found through the
                            // field's question type rather than through the question id.
                            if (op.QuestioncategoryText.Trim() == "Internal Fields" || op.QuestionText.Trim().Contains("Internal Fields"))
                            {
                                List<KeyValuePair<string, object>> dicInternalFieldSearchParam = new List<KeyValuePair<string, object>>();
                                dicInternalFieldSearchParam.Add(new KeyValuePair<string, object>("ID", op.QuestionId));
                                // Looks up the internal field whose ID equals the row's question
                                // id. Only the first match is used.
                                internalFieldsData = internalFieldManager.InternalFieldsGet(dicInternalFieldSearchParam);

                                if (internalFieldsData != null)
                                {
                                    InternalFields internalFields = internalFieldsData.FirstOrDefault();
                                    // With no matching field, the row still adds to questionText
                                    // but adds nothing to currentQuestion. The two strings can
                                    // then list different numbers of rows.
                                    if (internalFields != null)
                                    {
                                        List<KeyValuePair<string, object>> dicOperatorSearchParam = new List<KeyValuePair<string, object>>();
                                        dicOperatorSearchParam.Add(new KeyValuePair<string, object>("QuestionTypeId", internalFields.QuestionTypeId));
                                        // Operators are fetched by the field's question type. The
                                        // first operator record's type decides how the answer is
                                        // written.
                                        operatorsData = operatorsManager.OperatorGet(dicOperatorSearchParam);

                                        // Fill checks compare against no value, so the id
                                        // expression ends in a bare "A$".
                                        if (op.OperatorText == "Is filled" || op.OperatorText == "Is not filled")
                                            answerValue = "";
                                        else if (op.OperatorText == "=" || op.OperatorText == "!=")
                                        {
                                            if (operatorsData != null)
                                            {
                                                // Equality operators: list-style single-choice types
                                                // use the answer text, and multi-choice and
                                                // hierarchy types use the answer id. A type not
                                                // listed here leaves answerValue empty.
                                                switch (operatorsData.FirstOrDefault().QuestionTypeID)
                                                {
                                                    case (int)PMSLIB.Enumerations.QuestionType.RADIO:
                                                    case (int)PMSLIB.Enumerations.QuestionType.COUNTRYLIST:
                                                    case (int)PMSLIB.Enumerations.QuestionType.PMSDROPDOWN:
                                                        answerValue = op.AnswerText.ToString();
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.YEARLIST:
                                                        answerValue = op.AnswerText;
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.MONTHLIST:
                                                        answerValue = op.AnswerText;
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.CHECKBOX:
                                                    case (int)PMSLIB.Enumerations.QuestionType.MULTIPLEDROPDOWN:
                                                    case (int)PMSLIB.Enumerations.QuestionType.HIERARCHYGROUPCODE:
                                                        // Written as the numeric answer id, for example
                                                        // "A$15", not as the text the user saw.
                                                        answerValue = op.AnswerId.ToString();
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (operatorsData != null)
                                            {
                                                switch (operatorsData.FirstOrDefault().QuestionTypeID)
                                                {
                                                    case (int)PMSLIB.Enumerations.QuestionType.RADIO:
                                                    case (int)PMSLIB.Enumerations.QuestionType.COUNTRYLIST:
                                                    case (int)PMSLIB.Enumerations.QuestionType.PMSDROPDOWN:
                                                        answerValue = op.AnswerText.ToString();
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.YEARLIST:
                                                        answerValue = op.AnswerText;
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.MONTHLIST:
                                                        answerValue = op.AnswerText;
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.MULTIPLEDROPDOWN:
                                                    case (int)PMSLIB.Enumerations.QuestionType.CHECKBOX:
                                                        // For the other operators, checkbox and
                                                        // multi-dropdown normally use the answer id. The
                                                        // exception is "in list" or "not in list" (compared
                                                        // case-insensitively) in category 17, which uses the
                                                        // answer text.
                                                        if ((op.OperatorText.ToLower() == "in list" || op.OperatorText.ToLower() == "not in list") && op.Questioncategory.ToIntSafe() == 17)
                                                            answerValue = op.AnswerText.ToStringSafe();
                                                        else
                                                            answerValue = op.AnswerId.ToString();
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.HIERARCHYGROUPCODE:
                                                        answerValue = op.AnswerId.ToString();
                                                        break;
                                                }
                                            }
                                        }

                                        // Adds this row to the id expression. The first row has no
                                        // " OR " prefix.
                                        if (currentQuestion == "")
                                            currentQuestion = "Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                                        else
                                            currentQuestion = currentQuestion + " OR Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                                    }

                                }
                            }
                            else if (op.QuestioncategoryText.Trim() == "Hybrid" || op.QuestionText.Trim().Contains("Hybrid"))
                            {
                                // Hybrid rows never carry an answer value. Their id form is "Q{id}
                                // {operator} A$", whatever the row's answer.
                                answerValue = "";

                                if (currentQuestion == "")
                                    currentQuestion = "Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                                else
                                    currentQuestion = currentQuestion + " OR Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                            }
                            else
                            {
                                // Geography-mapping questions are matched by their category's
                                // numeric value as a string. Their operators are fetched by both
                                // question id and category id. Other questions are fetched by
                                // question id alone.
                                if (op.Questioncategory.ToStringSafe() == Convert.ToInt32(PMSLIB.Enumerations.QuestionCategory.GeographyMapping).ToStringSafe())
                                {
                                    List<KeyValuePair<string, object>> dicOperatorSearchParam = new List<KeyValuePair<string, object>>();
                                    dicOperatorSearchParam.Add(new KeyValuePair<string, object>("QuestionId", op.QuestionId));
                                    dicOperatorSearchParam.Add(new KeyValuePair<string, object>("QuestionCategoryId", op.Questioncategory.ToIntSafe()));
                                    operatorsData = operatorsManager.OperatorGet(dicOperatorSearchParam);
                                }
                                else
                                {
                                    // Operators are looked up by question id only. As above, the
                                    // first operator record's question type picks the answer form.
                                    List<KeyValuePair<string, object>> dicOperatorSearchParam = new List<KeyValuePair<string, object>>();
                                    dicOperatorSearchParam.Add(new KeyValuePair<string, object>("QuestionId", op.QuestionId));
                                    operatorsData = operatorsManager.OperatorGet(dicOperatorSearchParam);
                                }

                                // The same answer rules as the internal-field branch apply, driven
                                // by the operator records fetched just above.
                                if (op.OperatorText == "Is filled" || op.OperatorText == "Is not filled")
                                    answerValue = "";
                                else if (op.OperatorText == "=" || op.OperatorText == "!=")
                                {
                                    if (operatorsData != null)
                                    {
                                        switch (operatorsData.FirstOrDefault().QuestionTypeID)
                                        {
                                            case (int)PMSLIB.Enumerations.QuestionType.RADIO:
                                            case (int)PMSLIB.Enumerations.QuestionType.COUNTRYLIST:
                                            case (int)PMSLIB.Enumerations.QuestionType.PMSDROPDOWN:
                                                answerValue = op.AnswerText.ToString();
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.YEARLIST:
                                                answerValue = op.AnswerText;
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.MONTHLIST:
                                                answerValue = op.AnswerText;
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.CHECKBOX:
                                            case (int)PMSLIB.Enumerations.QuestionType.MULTIPLEDROPDOWN:
                                            case (int)PMSLIB.Enumerations.QuestionType.HIERARCHYGROUPCODE:
                                                answerValue = op.AnswerId.ToString();
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (operatorsData != null)
                                    {
                                        switch (operatorsData.FirstOrDefault().QuestionTypeID)
                                        {
                                            case (int)PMSLIB.Enumerations.QuestionType.RADIO:
                                            case (int)PMSLIB.Enumerations.QuestionType.COUNTRYLIST:
                                            case (int)PMSLIB.Enumerations.QuestionType.PMSDROPDOWN:
                                                answerValue = op.AnswerText.ToString();
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.YEARLIST:
                                                answerValue = op.AnswerText;
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.MONTHLIST:
                                                answerValue = op.AnswerText;
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.MULTIPLEDROPDOWN:
                                            case (int)PMSLIB.Enumerations.QuestionType.CHECKBOX:
                                                if ((op.OperatorText.ToLower() == "in list" || op.OperatorText.ToLower() == "not in list") && op.Questioncategory.ToIntSafe() == 17)
                                                    answerValue = op.AnswerText.ToStringSafe();
                                                else
                                                    answerValue = op.AnswerId.ToString();
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.HIERARCHYGROUPCODE:
                                                answerValue = op.AnswerId.ToString();
                                                break;
                                        }
                                    }
                                }

                                // Adds this row to the id expression, as in the other branches.
                                if (currentQuestion == "")
                                    currentQuestion = "Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                                else
                                    currentQuestion = currentQuestion + " OR Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                            }

                            // Rows with no id list leave the run's ids unchanged.
                            if (op.PanelistIds != null)
                            {
                                // The comparison is case-insensitive. Every other operator falls
                                // through to the plain append below.
                                if (op.OperatorText.ToLower().Equals("contains all of"))
                                {
                                    // The first "contains all of" list seeds the run. Later ones
                                    // intersect: {1,2,3} then {2,3,4} gives {2,3}. Because of the
                                    // flag, a first empty list followed by {1,2} gives {}, not
                                    // {1,2}.
                                    if (currentPanelistIds.Count == 0 && !isFirstList)
                                    {
                                        foreach (var pn in op.PanelistIds)
                                        {
                                            currentPanelistIds.Add(pn);
                                        }
                                        isFirstList = true;
                                    }
                                    else
                                        currentPanelistIds = currentPanelistIds.Intersect(op.PanelistIds).ToList();
                                }
                                else
                                {
                                    // Other operators append without removing duplicates. With
                                    // {1,2} then {2,3}, the list is {1,2,2,3}, and PanelistCount
                                    // becomes 4.
                                    foreach (var pn in op.PanelistIds)
                                    {
                                        currentPanelistIds.Add(pn);
                                    }
                                }
                            }

                            // The category text is refreshed from every matching row, so the last
                            // row of the run supplies it for the negated lookup.
                            currentQuestioncategoryText = op.QuestioncategoryText.Trim();
                        }
                        else
                        {
                            // The row starts a different run, so the finished run is emitted
                            // first. questionText is empty only before any row has been merged.
                            if (questionText != string.Empty)
                            {
                                // The negated operators get their panelists from a lookup rather
                                // than from the rows' id lists. The second literal must match
                                // exactly, including its typographic apostrophe.
                                if (currentOperatorText.ToLower().Equals("not in list") || currentOperatorText.ToLower().Equals("doesn’t contains all of"))
                                {
                                    string currentPanelistIdList = string.Empty;
                                    // Collects every row in the whole input with this question id
                                    // and category, not just the adjacent run. The category is
                                    // compared without trimming.
                                    List<QueryOutput> lstCurrentPanelIds = new List<QueryOutput>(outputList.Where(Qus => Qus.QuestionId == Convert.ToInt32(currentQuestionId) && Qus.Questioncategory == currentQuestioncategory));

                                    foreach (var ids in lstCurrentPanelIds)
                                    {
                                        // Builds a comma-separated answer list for the lookup. Its
                                        // form depends on whether the rows are internal fields.
                                        if (ids.QuestioncategoryText.Trim().ToLower() == "Internal Fields".ToLower())
                                        {
                                            // For internal field question 3, the answer texts are
                                            // listed. Other internal fields list answer ids,
                                            // unquoted, for example "4,7".
                                            if (currentQuestionId == (3).ToStringSafe())
                                            {
                                                if (currentPanelistIdList == "")
                                                    currentPanelistIdList = ids.AnswerText;
                                                else
                                                    currentPanelistIdList = currentPanelistIdList + "," + ids.AnswerText;
                                            }
                                            else
                                            {
                                                if (currentPanelistIdList == "")
                                                    currentPanelistIdList = ids.AnswerId.ToStringSafe();
                                                else
                                                    currentPanelistIdList = currentPanelistIdList + "," + ids.AnswerId.ToStringSafe();
                                            }

                                        }
                                        else
                                        {
                                            // Non-internal answers are listed as quoted ids, for
                                            // example "'12','15'".
                                            if (currentPanelistIdList == "")
                                                currentPanelistIdList = "'" + ids.AnswerId + "'";
                                            else
                                                currentPanelistIdList = (currentPanelistIdList + ",'" + ids.AnswerId + "'");
                                        }
                                    }

                                    // Replaces the ids gathered from the rows with the lookup's
                                    // result for this question, answer list, operator, category
                                    // and market.
                                    currentPanelistIds = panelistProfilingDateManager.PanelistByCountCriteriaGet(Convert.ToInt32(currentQuestionId), currentPanelistIdList, currentOperatorText, currentQuestioncategory, currentQuestioncategoryText, marketId);
                                }
                                // The entry carries both expression strings, the run's key, and
                                // its ids with their count.
                                var expOutput = new ExpressionOutput();
                                {
                                    expOutput.ElementId = elementIdCounter;
                                    expOutput.ExpressionText = questionText;
                                    // The list is handed over by reference. It stays intact
                                    // because the reset below assigns a new list instead of
                                    // clearing this one.
                                    expOutput.PanelistIds = currentPanelistIds;
                                    expOutput.QuestionId = currentQuestionId;
                                    // The count is taken from the list as it stands, so any
                                    // duplicate ids from appended lists are counted.
                                    expOutput.PanelistCount = currentPanelistIds.Count;
                                    expOutput.ExpressionIdText = currentQuestion;
                                    expOutput.Questioncategory = currentQuestioncategory;
                                };
                                expressionOutputs.Add(expOutput);
                            }

                            // Clears the per-run state before the current row starts the new run.
                            questionText = "";
                            currentQuestion = "";
                            // Raised even when nothing was emitted, so the numbering counts run
                            // changes.
                            elementIdCounter = elementIdCounter + 1;
                            currentPanelistIds = new List<int>();
                            isFirstList = false;
                            // The new run's operator and key come from this row. Later rows in the
                            // same run do not change the operator.
                            currentOperatorText = op.OperatorText.Trim();
                            currentQuestioncategoryText = op.QuestioncategoryText.Trim();
                            currentQuestionId = op.QuestionId.ToString().Trim();
                            currentQuestioncategory = op.Questioncategory.Trim();

                            // questionText was just cleared, so this row always starts the new
                            // run's text.
                            if (questionText == "")
                                questionText = op.QuestionText.ToString() + " " + op.OperatorText + " " + op.AnswerText;
                            else
                                questionText = questionText + " OR " + op.QuestionText.ToString() + " " + op.OperatorText + " " + op.AnswerText;

                            // From here the row is handled exactly as in the matching branch, but
                            // as the first row of the new run.
                            string answerValue = string.Empty;

                            // The same internal-field, hybrid and regular split as above, with the
                            // same operator lookups and answer rules.
                            if (op.QuestioncategoryText.Trim() == "Internal Fields" || op.QuestionText.Trim().Contains("Internal Fields"))
                            {
                                List<KeyValuePair<string, object>> dicInternalFieldSearchParam = new List<KeyValuePair<string, object>>();
                                dicInternalFieldSearchParam.Add(new KeyValuePair<string, object>("ID", op.QuestionId));
                                internalFieldsData = internalFieldManager.InternalFieldsGet(dicInternalFieldSearchParam);

                                if (internalFieldsData != null)
                                {
                                    InternalFields internalFields = internalFieldsData.FirstOrDefault();
                                    if (internalFields != null)
                                    {
                                        List<KeyValuePair<string, object>> dicOperatorSearchParam = new List<KeyValuePair<string, object>>();
                                        dicOperatorSearchParam.Add(new KeyValuePair<string, object>("QuestionTypeId", internalFields.QuestionTypeId));
                                        operatorsData = operatorsManager.OperatorGet(dicOperatorSearchParam);

                                        if (op.OperatorText == "Is filled" || op.OperatorText == "Is not filled")
                                            answerValue = "";
                                        else if (op.OperatorText == "=" || op.OperatorText == "!=")
                                        {
                                            if (operatorsData != null)
                                            {
                                                switch (operatorsData.FirstOrDefault().QuestionTypeID)
                                                {
                                                    case (int)PMSLIB.Enumerations.QuestionType.RADIO:
                                                    case (int)PMSLIB.Enumerations.QuestionType.COUNTRYLIST:
                                                    case (int)PMSLIB.Enumerations.QuestionType.PMSDROPDOWN:
                                                        answerValue = op.AnswerText.ToString();
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.YEARLIST:
                                                        answerValue = op.AnswerText;
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.MONTHLIST:
                                                        answerValue = op.AnswerText;
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.CHECKBOX:
                                                    case (int)PMSLIB.Enumerations.QuestionType.MULTIPLEDROPDOWN:
                                                    case (int)PMSLIB.Enumerations.QuestionType.HIERARCHYGROUPCODE:
                                                        answerValue = op.AnswerId.ToString();
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (operatorsData != null)
                                            {
                                                switch (operatorsData.FirstOrDefault().QuestionTypeID)
                                                {
                                                    case (int)PMSLIB.Enumerations.QuestionType.RADIO:
                                                    case (int)PMSLIB.Enumerations.QuestionType.COUNTRYLIST:
                                                    case (int)PMSLIB.Enumerations.QuestionType.PMSDROPDOWN:
                                                        answerValue = op.AnswerText.ToString();
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.YEARLIST:
                                                        answerValue = op.AnswerText;
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.MONTHLIST:
                                                        answerValue = op.AnswerText;
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.MULTIPLEDROPDOWN:
                                                    case (int)PMSLIB.Enumerations.QuestionType.CHECKBOX:
                                                        if ((op.OperatorText.ToLower() == "in list" || op.OperatorText.ToLower() == "not in list") && op.Questioncategory.ToIntSafe() == 17)
                                                            answerValue = op.AnswerText.ToStringSafe();
                                                        else
                                                            answerValue = op.AnswerId.ToString();
                                                        break;
                                                    case (int)PMSLIB.Enumerations.QuestionType.HIERARCHYGROUPCODE:
                                                        answerValue = op.AnswerId.ToString();
                                                        break;
                                                }
                                            }
                                        }

                                        // Starts the new run's id expression. currentQuestion was
                                        // cleared above, so this row has no " OR " prefix.
                                        if (currentQuestion == "")
                                            currentQuestion = "Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                                        else
                                            currentQuestion = currentQuestion + " OR Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                                    }

                                }
                            }
                            else if (op.QuestioncategoryText.Trim() == "Hybrid" || op.QuestionText.Trim().Contains("Hybrid"))
                            {
                                answerValue = "";

                                if (currentQuestion == "")
                                    currentQuestion = "Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                                else
                                    currentQuestion = currentQuestion + " OR Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                            }
                            else
                            {
                                // Geography-mapping questions again filter operators by both
                                // question id and category id.
                                if (op.Questioncategory.ToStringSafe() == Convert.ToInt32(PMSLIB.Enumerations.QuestionCategory.GeographyMapping).ToStringSafe())
                                {
                                    List<KeyValuePair<string, object>> dicOperatorSearchParam = new List<KeyValuePair<string, object>>();
                                    dicOperatorSearchParam.Add(new KeyValuePair<string, object>("QuestionId", op.QuestionId));
                                    dicOperatorSearchParam.Add(new KeyValuePair<string, object>("QuestionCategoryId", op.Questioncategory.ToIntSafe()));
                                    operatorsData = operatorsManager.OperatorGet(dicOperatorSearchParam);
                                }
                                else
                                {
                                    List<KeyValuePair<string, object>> dicOperatorSearchParam = new List<KeyValuePair<string, object>>();
                                    dicOperatorSearchParam.Add(new KeyValuePair<string, object>("QuestionId", op.QuestionId));
                                    operatorsData = operatorsManager.OperatorGet(dicOperatorSearchParam);
                                }

                                if (op.OperatorText == "Is filled" || op.OperatorText == "Is not filled")
                                    answerValue = "";
                                else if (op.OperatorText == "=" || op.OperatorText == "!=")
                                {
                                    if (operatorsData != null)
                                    {
                                        switch (operatorsData.FirstOrDefault().QuestionTypeID)
                                        {
                                            case (int)PMSLIB.Enumerations.QuestionType.RADIO:
                                            case (int)PMSLIB.Enumerations.QuestionType.COUNTRYLIST:
                                            case (int)PMSLIB.Enumerations.QuestionType.PMSDROPDOWN:
                                                answerValue = op.AnswerText.ToString();
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.YEARLIST:
                                                answerValue = op.AnswerText;
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.MONTHLIST:
                                                answerValue = op.AnswerText;
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.CHECKBOX:
                                            case (int)PMSLIB.Enumerations.QuestionType.MULTIPLEDROPDOWN:
                                            case (int)PMSLIB.Enumerations.QuestionType.HIERARCHYGROUPCODE:
                                                answerValue = op.AnswerId.ToString();
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (operatorsData != null)
                                    {
                                        switch (operatorsData.FirstOrDefault().QuestionTypeID)
                                        {
                                            case (int)PMSLIB.Enumerations.QuestionType.RADIO:
                                            case (int)PMSLIB.Enumerations.QuestionType.COUNTRYLIST:
                                            case (int)PMSLIB.Enumerations.QuestionType.PMSDROPDOWN:
                                                answerValue = op.AnswerText.ToString();
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.YEARLIST:
                                                answerValue = op.AnswerText;
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.MONTHLIST:
                                                answerValue = op.AnswerText;
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.MULTIPLEDROPDOWN:
                                            case (int)PMSLIB.Enumerations.QuestionType.CHECKBOX:
                                                if ((op.OperatorText.ToLower() == "in list" || op.OperatorText.ToLower() == "not in list") && op.Questioncategory.ToIntSafe() == 17)
                                                    answerValue = op.AnswerText.ToStringSafe();
                                                else
                                                    answerValue = op.AnswerId.ToString();
                                                break;
                                            case (int)PMSLIB.Enumerations.QuestionType.HIERARCHYGROUPCODE:
                                                answerValue = op.AnswerId.ToString();
                                                break;
                                        }
                                    }
                                }

                                // Starts the id expression for a regular question in the new run.
                                if (currentQuestion == "")
                                    currentQuestion = "Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                                else
                                    currentQuestion = currentQuestion + " OR Q" + op.QuestionId + " " + op.OperatorText + " A$" + answerValue;
                            }

                            // Seeds the new run's ids. isFirstList was reset, so a "contains all
                            // of" row here seeds the list rather than intersecting.
                            if (op.PanelistIds != null)
                            {
                                if (op.OperatorText.ToLower().Equals("contains all of"))
                                {
                                    if (currentPanelistIds.Count == 0 && !isFirstList)
                                    {
                                        foreach (var pn in op.PanelistIds)
                                        {
                                            currentPanelistIds.Add(pn);
                                        }
                                        isFirstList = true;
                                    }
                                    else
                                        currentPanelistIds = currentPanelistIds.Intersect(op.PanelistIds).ToList();
                                }
                                else
                                {
                                    foreach (var pn in op.PanelistIds)
                                    {
                                        currentPanelistIds.Add(pn);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    // Runs are emitted only when a different row arrives, so the last run is
                    // emitted here. Without this step it would be dropped.
                    if (questionText != string.Empty)
                    {
                        var expOutput = new ExpressionOutput();
                        // The same negated-operator handling as in the loop, using the last run's
                        // operator, key and category text.
                        if (currentOperatorText.ToLower().Equals("not in list") || currentOperatorText.ToLower().Equals("doesn’t contains all of"))
                        {
                            string currentPanelistIdList = string.Empty;
                            // Again takes every matching row in the whole input, not only the last
                            // adjacent run.
                            List<QueryOutput> lstCurrentPanelIds = new List<QueryOutput>(outputList.Where(Qus => Qus.QuestionId == Convert.ToInt32(currentQuestionId) && Qus.Questioncategory == currentQuestioncategory));

                            foreach (var ids in lstCurrentPanelIds)
                            {
                                if (ids.QuestioncategoryText.Trim().ToLower() == "Internal Fields".ToLower())
                                {
                                    if (currentQuestionId == (3).ToStringSafe())
                                    {
                                        if (currentPanelistIdList == "")
                                            currentPanelistIdList = ids.AnswerText;
                                        else
                                            currentPanelistIdList = currentPanelistIdList + "," + ids.AnswerText;
                                    }
                                    else
                                    {
                                        if (currentPanelistIdList == "")
                                            currentPanelistIdList = ids.AnswerId.ToStringSafe();
                                        else
                                            currentPanelistIdList = currentPanelistIdList + "," + ids.AnswerId.ToStringSafe();
                                    }

                                }
                                else
                                {
                                    if (currentPanelistIdList == "")
                                        currentPanelistIdList = "'" + ids.AnswerId + "'";
                                    else
                                        currentPanelistIdList = (currentPanelistIdList + ",'" + ids.AnswerId + "'");
                                }
                            }

                            // Replaces the last run's gathered ids with the lookup's result for
                            // the market.
                            currentPanelistIds = panelistProfilingDateManager.PanelistByCountCriteriaGet(Convert.ToInt32(currentQuestionId), currentPanelistIdList, currentOperatorText, currentQuestioncategory, currentQuestioncategoryText, marketId);
                        }
                        {
                            // Fills the last entry the same way as inside the loop. Its ElementId
                            // is the counter's final value.
                            expOutput.ElementId = elementIdCounter;
                            expOutput.ExpressionText = questionText;
                            expOutput.PanelistIds = currentPanelistIds;
                            expOutput.PanelistCount = currentPanelistIds.Count;
                            expOutput.QuestionId = currentQuestionId;
                            expOutput.ExpressionIdText = currentQuestion;
                            expOutput.Questioncategory = currentQuestioncategory;
                        };
                        expressionOutputs.Add(expOutput);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the failure and rethrows with the original stack, so no partial list
                // reaches the caller.
                ExceptionLogger.Log(ex);
                throw;
            }
            // One entry per run of adjacent rows, in input order, or an empty list for null or
            // empty input.
            return expressionOutputs;

        }
    }
}
