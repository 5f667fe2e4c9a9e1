/*
 * Saves the "other" expression elements of a selection criteria and loads them back, turning each
 * stored element into a QueryOutput that carries the panelist IDs meeting it. The two save methods
 * flatten QueryOutput items into DataTable rows holding a "Q<question> <operator> A$<answer>"
 * string and send each table as one table-valued parameter to a stored procedure. The four Get
 * methods read elements through the inherited Get and fetch an operator list to learn the question
 * type. From the operator text, that type ID and the category they choose which answer value goes
 * to a PanelistProfilingDataManager lookup. GetSampleforPanelist walks a panelist's live samples
 * and returns the first sample whose combined criteria the panelist meets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;

namespace PMSBL.Manager
{
    /// <summary>
    /// Get and the AppendGetSetAfterProcName flag come from BaseParentChildEntity, typed to
    /// SelectionCriteriaOthersExpressionElements. Every Get method here sets that flag to true
    /// before calling Get. Each method creates its own helper managers on every call and keeps them
    /// in locals, so the methods shown share no fields with one another besides that inherited
    /// flag. The save methods and the Get methods do not call each other; callers pair them.
    /// </summary>
    public class SelectionCriteriaOthersExpressionElementManager : BaseParentChildEntity<SelectionCriteriaOthersExpressionElements>
    {
        /// <summary>
        /// Builds one DataTable row per QueryOutput for criteriaId and sends the whole table in a
        /// single stored procedure call, returning whatever SqlHelper.ExecuteQuery reports. When
        /// outputList is null nothing is sent and false comes back. An empty list still reaches the
        /// database, with an empty table. Any exception, from row building or from the call, is
        /// logged and turned into a false return rather than thrown, so callers only ever see true
        /// or false.
        /// </summary>
        public bool SelectionCriteriaOthersExpressionElementSave(List<QueryOutput> outputList, int criteriaId)
        {
            bool success = false;
            List<KeyValuePair<string, object>> list = new List<KeyValuePair<string, object>>();
            DataTable dtCriteriaElements = new DataTable();
            OperatorManager manager = new OperatorManager();

            // The ID column numbers rows on its own, starting at 1 and stepping by 1. Because
            // Rows.Add below passes null in this position, the first element gets ID 1, the second
            // 2, the third 3, and so on. The numbering restarts with every call, since the table
            // is built fresh each time and only lives for this one save.
            DataColumn dc = new DataColumn("ID");
            dc.DataType = System.Type.GetType("System.Int32");
            dc.AutoIncrement = true;
            dc.AutoIncrementSeed = 1;
            dc.AutoIncrementStep = 1;
            dtCriteriaElements.Columns.Add(dc);

            // Column order matters in three places that must agree. Rows.Add below supplies its
            // values by position in exactly this order. A table-valued parameter built from a
            // DataTable is matched to the server's table type by column position, not by name.
            // Adding, removing or reordering a column therefore has to be done here, in the
            // Rows.Add call and in the database type together.
            dtCriteriaElements.Columns.Add("SelectionCriteriaID", typeof(int));
            dtCriteriaElements.Columns.Add("SelectedCriteriaExpression", typeof(string));
            dtCriteriaElements.Columns.Add("Category", typeof(short));
            dtCriteriaElements.Columns.Add("AnswerChoiceId", typeof(int));
            dtCriteriaElements.Columns.Add("QuestionId", typeof(short));
            dtCriteriaElements.Columns.Add("OperatorText", typeof(string));


            try
            {
                if (outputList != null)
                {
                    SqlParameter[] prm;
                    // An empty list skips row building but does not return early. Control still
                    // falls through to the stored procedure call with a table that has columns and
                    // no rows.
                    if (outputList.Count > 0)
                    {
                        foreach (QueryOutput expressionElements in outputList)
                        {
                            // answerVal starts empty and stays empty for any branch below that
                            // never assigns it, for example type 0 or a type ID outside those
                            // handled. Such an element still gets a row, and its expression then
                            // ends in a bare "A$".
                            string answerVal = string.Empty;

                            // Filled checks carry no answer value. Question 12 with "Is filled"
                            // becomes "Q12 Is filled A$". This comparison is exact and
                            // case-sensitive, unlike the list-operator checks further down, which
                            // lower-case the text first.
                            if (expressionElements.OperatorText == "Is filled" || expressionElements.OperatorText == "Is not filled")
                            {
                                answerVal = "";
                            }
                            else if (expressionElements.OperatorText == "=" || expressionElements.OperatorText == "!=")
                            {
                                // For "=" and "!=" the type ID, read through ToIntSafe, picks the
                                // answer source. Types 1 and 2 take AnswerText through ToString, 3
                                // and 4 take AnswerText as it is, 6, 7 and 8 take AnswerId as a
                                // string, and 0 leaves the answer empty. For example, type 7 on
                                // question 12 with AnswerId 45 gives "Q12 = A$45".
                                switch (expressionElements.QuestionTypeID.ToIntSafe())
                                {
                                    case 0:
                                        break;
                                    case 2:
                                    case 1:
                                        answerVal = expressionElements.AnswerText.ToString();
                                        break;
                                    default:
                                        // Only reached once the type is neither 0, 1 nor 2. Types
                                        // 4 and 3 both copy AnswerText unchanged. Any type ID that
                                        // matches none of the checks in this chain leaves
                                        // answerVal empty.
                                        if ((int)expressionElements.QuestionTypeID == 4)
                                        {
                                            answerVal = expressionElements.AnswerText;
                                        }
                                        else if ((int)expressionElements.QuestionTypeID == 3)
                                        {
                                            answerVal = expressionElements.AnswerText;

                                        }
                                        else if (((int)expressionElements.QuestionTypeID == 8 || (int)expressionElements.QuestionTypeID == 7 || (int)expressionElements.QuestionTypeID == 6))
                                        {
                                            // Types 6, 7 and 8 store the numeric answer ID rather
                                            // than any text, so the saved expression refers to
                                            // AnswerId. AnswerId 45, for instance, becomes "45".
                                            answerVal = expressionElements.AnswerId.ToString();
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // Every other operator, including "in list" and "not in list",
                                // uses the same type mapping as the equality branch. The one
                                // difference is the list case for types 6 and 7 handled below.
                                switch (expressionElements.QuestionTypeID.ToIntSafe())
                                {
                                    case 0:
                                        break;
                                    case 2:
                                    case 1:
                                        answerVal = expressionElements.AnswerText.ToString();
                                        break;
                                    default:
                                        if ((int)expressionElements.QuestionTypeID == 4)
                                        {

                                            answerVal = expressionElements.AnswerText;
                                        }
                                        else if ((int)expressionElements.QuestionTypeID == 3)
                                        {
                                            answerVal = expressionElements.AnswerText;

                                        }
                                        else if ((int)expressionElements.QuestionTypeID == 6 || (int)expressionElements.QuestionTypeID == 7)
                                        {

                                            // The list operators are compared after ToLower, so
                                            // "In List" and "in list" both match here. The earlier
                                            // "Is filled" and "=" tests have no such leniency.
                                            if ((expressionElements.OperatorText.ToLower() == "in list" || expressionElements.OperatorText.ToLower() == "not in list"))
                                            {
                                                if ((expressionElements.Questioncategory).ToIntSafe() == 17)//17 for Panelist Meta Data
                                                {
                                                    answerVal = expressionElements.AnswerText;
                                                    // This break leaves the whole switch, not just the
                                                    // if. The check for types 8, 7 and 6 that follows
                                                    // therefore never overwrites the AnswerText just
                                                    // assigned, and the expression keeps the text rather
                                                    // than the ID.
                                                    break;
                                                }
                                            }
                                        }
                                        // Reached for type 8, and for types 6 and 7 whenever the
                                        // list-and-category-17 case above did not apply. For
                                        // example, type 6 with "not in list" in category 5 and
                                        // AnswerId 3 stores "3" as the answer.
                                        if ((int)expressionElements.QuestionTypeID == 8 || (int)expressionElements.QuestionTypeID == 7 || (int)expressionElements.QuestionTypeID == 6)
                                        {
                                            answerVal = expressionElements.AnswerId.ToString();
                                        }
                                        break;
                                }
                            }
                            // The expression text is always "Q" + QuestionId + a space +
                            // OperatorText + a space + "A$" + answerVal. For example, QuestionId
                            // 12, operator "!=" and answerVal "Yes" give "Q12 != A$Yes".
                            string expressionData = "Q" + expressionElements.QuestionId.ToString() + " " + expressionElements.OperatorText + " " + "A$" + answerVal;

                            // Values are given by position: null for the auto-numbered ID, then
                            // criteriaId, the built expression, Questioncategory, AnswerId,
                            // QuestionId and OperatorText, matching the declared column order.
                            // Questioncategory arrives as a string and is stored in the short
                            // Category column. A value the column cannot convert makes Rows.Add
                            // throw, which the catch below turns into a false result.
                            dtCriteriaElements.Rows.Add(null,
                                                        criteriaId,
                                                        expressionData,
                                                        expressionElements.Questioncategory,
                                                        expressionElements.AnswerId,
                                                        expressionElements.QuestionId,
                    expressionElements.OperatorText);
                        }
                    }

                    // The whole table travels in one structured parameter. Its name has to match
                    // the stored procedure's parameter name, so the procedure receives every row
                    // for the criteria in a single call.
                    prm = new[] { 
					new SqlParameter("@SelectionCriteriaExpressionElementsTblSave", dtCriteriaElements)
				};

                    // ADO.NET only sends a DataTable as a table-valued parameter when SqlDbType is
                    // Structured, so this has to be set before the command runs.
                    prm[0].SqlDbType = SqlDbType.Structured;


                    // The command is built with only a stored procedure name and no connection.
                    // SqlHelper.ExecuteQuery runs it, and its bool return becomes this method's
                    // result.
                    SqlCommand sqlCmd = new SqlCommand("dbo.SelectionCriteriaOthersExpressionElementsSave");
                    sqlCmd.CommandType = CommandType.StoredProcedure;

                    sqlCmd.Parameters.AddRange(prm);

                    SqlHelper objHelper = new SqlHelper();
                    success = objHelper.ExecuteQuery(sqlCmd);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. A failed save therefore looks the same
                // to callers as a null input list: both return false.
                ExceptionLogger.Log(ex);
               
            }
            return success;
        }

        /// <summary>
        /// Loads stored elements through the inherited Get using the caller's filter pairs and
        /// rebuilds a QueryOutput for each one. Each element gets the panelist IDs that
        /// PanelistByCriteriaGet returns, with an empty string as the last argument. This overload
        /// looks up no category names, so QuestioncategoryText stays unset and Internal Fields or
        /// Hybrid get no special path. Exceptions are logged and rethrown.
        /// </summary>
        public List<QueryOutput> SelectionCriteriaExpressionElementGet(List<KeyValuePair<string, object>> list)
        {
            // The inherited flag is set on this instance before the base Get call below. All four
            // Get methods in this class set it the same way.
            AppendGetSetAfterProcName = true;
            OperatorManager objOperatorManager = new OperatorManager();
            PanelistProfilingDataManager objPanelistProfilingDataManager = new PanelistProfilingDataManager();
            List<QueryOutput> queryOutPut = new List<QueryOutput>();
            try
            {
                // When Get returns null or an empty list, the loop is skipped and the method
                // returns an empty, non-null list.
                List<SelectionCriteriaOthersExpressionElements> selecOtherList = Get(list);
                if (selecOtherList != null && selecOtherList.Count > 0)
                {
                    foreach (SelectionCriteriaOthersExpressionElements selecOther in selecOtherList)
                    {
                        // Stored fields are copied onto a fresh QueryOutput. Category is kept as
                        // its string form in Questioncategory, the shape the save methods later
                        // read back through ToIntSafe.
                        QueryOutput queOut = new QueryOutput();
                        queOut.QuestionId = selecOther.QuestionId;
                        queOut.QuestionText = selecOther.QuestionText;
                        queOut.OperatorText = selecOther.OperatorText;
                        queOut.AnswerId = selecOther.AnswerChoiceId;
                        queOut.AnswerText = selecOther.AnswerText;
                        queOut.Questioncategory = selecOther.Category.ToString();
                        List<Operator> operatorList;
                        // Both sides are compared as strings. The stored category is turned into a
                        // string, and the Panelist enum value is converted to int and then to
                        // string, so category 5 matches only if that enum's numeric value is 5.
                        // Panelist questions then filter operators by question and category; every
                        // other category filters by question alone.
                        if (selecOther.Category.ToStringSafe() == Convert.ToInt32(PMSLIB.Enumerations.QuestionCategory.Panelist).ToStringSafe())
                        {
                            // Reassigning the parameter only swaps the local reference. The list
                            // object the caller passed in is not changed.
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("QuestionId", selecOther.QuestionId));
                            list.Add(new KeyValuePair<string, object>("QuestionCategoryId", selecOther.Category.ToIntSafe()));
                            operatorList = objOperatorManager.OperatorGet(list);
                        }
                        else
                        {
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("QuestionId", selecOther.QuestionId));
                            operatorList = objOperatorManager.OperatorGet(list);
                        }
                        // Filled checks need neither an operator type nor an answer. The lookup
                        // gets an empty answer string, and the element is always added, whatever
                        // operatorList holds.
                        if (selecOther.OperatorText == "Is filled" || selecOther.OperatorText == "Is not filled")
                        {
                            // This overload passes an empty string as the last argument. The other
                            // overloads pass the looked-up category name in that place, followed
                            // by a sample, campaign or market value.
                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), "");
                            if (panellistIds != null)
                            {
                                queOut.PanelistIds = panellistIds;
                            }
                            queryOutPut.Add(queOut);
                        }
                        else if (selecOther.OperatorText == "=" || selecOther.OperatorText == "!=")
                        {
                            // Only the first operator record's QuestionTypeID decides the branch.
                            // When operatorList is null the element is dropped and never reaches
                            // queryOutPut, so the result can hold fewer items than Get returned.
                            if (operatorList != null)
                            {
                                int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                // Type 0, and any type ID not listed, breaks out without adding
                                // the element. Types 1, 2, 3 and 4 pass AnswerText; 6, 7 and 8
                                // pass AnswerChoiceId as text.
                                switch (questionTypeID)
                                {
                                    case 0:
                                        break;
                                    case 2:
                                    case 1:
                                        List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(),"");
                                        // PanelistIds is only replaced when the lookup returns a
                                        // list. On null it keeps the value a new QueryOutput
                                        // starts with, and the element is still added.
                                        if (panellistIds != null)
                                        {
                                            queOut.PanelistIds = panellistIds;
                                        }
                                        queryOutPut.Add(queOut);
                                        break;
                                    default:
                                        if (questionTypeID == 4)
                                        {
                                            List<int> datapanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), "");
                                            if (datapanellistIds != null)
                                            {
                                                queOut.PanelistIds = datapanellistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                        }
                                        else if (questionTypeID == 3)
                                        {
                                            List<int> dateTimepanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(),"");
                                            if (dateTimepanellistIds != null)
                                            {
                                                queOut.PanelistIds = dateTimepanellistIds;
                                            }
                                            queryOutPut.Add(queOut);

                                        }
                                        else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                        {
                                            // For types 6, 7 and 8 the lookup receives the answer
                                            // choice ID as a string, such as "45", not the answer
                                            // text.
                                            List<int> panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(),"");
                                            if (panelistIds != null)
                                            {
                                                queOut.PanelistIds = panelistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                        }
                                        break;
                                }


                            }
                        }
                        else
                        {
                            // Operators other than filled checks and equality use the same type
                            // dispatch as the equality branch, plus the list-operator case for
                            // category 17 further down.
                            if (operatorList != null)
                            {
                                int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                switch (questionTypeID)
                                {
                                    case 0:
                                        break;
                                    case 2:
                                    case 1:
                                        List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(),"");
                                        if (panellistIds != null)
                                        {
                                            queOut.PanelistIds = panellistIds;
                                        }
                                        queryOutPut.Add(queOut);
                                        break;
                                    default:
                                        if (questionTypeID == 4)
                                        {
                                            List<int> dataPanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(),"");
                                            if (dataPanellistIds != null)
                                            {
                                                queOut.PanelistIds = dataPanellistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                        }
                                        else if (questionTypeID == 3)
                                        {
                                            List<int> dateTimePanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(),"");
                                            if (dateTimePanellistIds != null)
                                            {
                                                queOut.PanelistIds = dateTimePanellistIds;
                                            }
                                            queryOutPut.Add(queOut);

                                        }
                                        else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                        {
                                            // Here the list-operator test covers all three of
                                            // types 6, 7 and 8. A type 8 element in category 17
                                            // with "in list" therefore also passes AnswerText. The
                                            // save methods only do this for types 6 and 7.
                                            if ((selecOther.OperatorText.ToLower() == "in list" || selecOther.OperatorText.ToLower() == "not in list"))
                                            {
                                                // Category is compared with 17 as a number here. The
                                                // save methods compare the string Questioncategory
                                                // through ToIntSafe instead.
                                                if (selecOther.Category == 17)
                                                {
                                                    List<int> AnswerChoicepanelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText.ToString(), selecOther.OperatorText, selecOther.Category.ToString(),"");
                                                    if (AnswerChoicepanelistIds != null)
                                                    {
                                                        queOut.PanelistIds = AnswerChoicepanelistIds;
                                                    }
                                                    queryOutPut.Add(queOut);
                                                    // The break ends the switch after the element is
                                                    // added. Without it the element would be added a
                                                    // second time, through the AnswerChoiceId lookup
                                                    // that follows.
                                                    break;
                                                }

                                            }
                                            // Reached when the operator is not a list operator, or
                                            // when the category is not 17. The lookup then
                                            // receives the answer choice ID as text.
                                            List<int> panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(),"");
                                            if (panelistIds != null)
                                            {
                                                queOut.PanelistIds = panelistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                        }
                                        break;
                                }


                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Logging and rethrowing lets callers still see the failure. Any QueryOutput items
                // built before the exception are discarded along with the local list.
                ExceptionLogger.Log(ex);
                throw;
            }
            return queryOutPut;
        }


        /// <summary>
        /// Resolves each element's category name and passes both that name and SampleId to
        /// PanelistByCriteriaGet. Internal Fields elements take their operators from the internal
        /// field's question type, and Hybrid elements skip the operator lookup altogether. All
        /// others look operators up by question ID only, without the Panelist category filter of
        /// the overload above. No category-17 list case exists here.
        /// </summary>
        public List<QueryOutput> SelectionCriteriaOthersExpressionElementGet(List<KeyValuePair<string, object>> list, int SampleId)
        {
            AppendGetSetAfterProcName = true;
            OperatorManager objOperatorManager = new OperatorManager();
            PanelistProfilingDataManager objPanelistProfilingDataManager = new PanelistProfilingDataManager();
            HybrideQuestionManager objHybridManager = new HybrideQuestionManager();
            QuestionCategoryManager objQuestionCategory = new QuestionCategoryManager();
            InternalFieldManager objInternalManager = new InternalFieldManager();
            // categoryname is declared outside the loop and never cleared per element. When a
            // category lookup returns null, the previous element's name is used for the branch
            // choice and passed to the lookups; for the first element it is the initial empty
            // string.
            string categoryname = string.Empty;
            List<QueryOutput> queryOutPut = new List<QueryOutput>();
            try
            {
                List<SelectionCriteriaOthersExpressionElements> selecOtherList = Get(list);
                if (selecOtherList != null && selecOtherList.Count > 0)
                {
                    foreach (SelectionCriteriaOthersExpressionElements selecOther in selecOtherList)
                    {
                        QueryOutput queOut = new QueryOutput();
                        queOut.QuestionId = selecOther.QuestionId;
                        queOut.QuestionText = selecOther.QuestionText;
                        queOut.OperatorText = selecOther.OperatorText;
                        queOut.AnswerId = selecOther.AnswerChoiceId;
                        queOut.AnswerText = selecOther.AnswerText;
                        queOut.Questioncategory = selecOther.Category.ToString();
                        List<Operator> operatorList;
                        list = new List<KeyValuePair<string, object>>();
                        // The element's Category value is looked up under the "ID" key to obtain
                        // the category name. That name drives the split into Internal Fields,
                        // Hybrid and everything else below.
                        list.Add(new KeyValuePair<string, object>("ID", selecOther.Category));
                        List<QuestionCategory> Categorylist = objQuestionCategory.QuestionCategoryGet(list);
                        if (Categorylist != null)
                        {
                            // Only the first category returned is used.
                            categoryname = Categorylist.FirstOrDefault().CategoryName;
                        }
                        // QuestioncategoryText is filled here but not by the first Get overload,
                        // so consumers of that overload's output should not rely on it.
                        queOut.QuestioncategoryText = categoryname;
                        // Names are compared after Trim but case-sensitively. " Internal Fields "
                        // matches, while "internal fields" falls through to the general branch.
                        if (categoryname.Trim() == "Internal Fields")
                        {
                            list = new List<KeyValuePair<string, object>>();
                            // For Internal Fields the element's QuestionId is used as the internal
                            // field's ID in this lookup.
                            list.Add(new KeyValuePair<string, object>("ID", selecOther.QuestionId));
                            List<InternalFields> IFlist = objInternalManager.InternalFieldsGet(list);
                            if (IFlist != null)
                            {
                                InternalFields internalfield = IFlist.FirstOrDefault();
                                // When no internal field is found, the element produces no
                                // QueryOutput at all, even for a filled check.
                                if (internalfield != null)
                                {
                                    list = new List<KeyValuePair<string, object>>();
                                    // Operators are fetched by the internal field's question type
                                    // rather than by the question ID. The first operator's
                                    // QuestionTypeID then picks the branch, as in the general
                                    // path.
                                    list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalfield.QuestionTypeId));                                    
                                    operatorList = objOperatorManager.OperatorGet(list);
                                    if (selecOther.OperatorText == "Is filled" || selecOther.OperatorText == "Is not filled")
                                    {

                                        // SampleId, together with the category name, is what
                                        // distinguishes this overload's lookups from those of the
                                        // first Get overload.
                                        List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                        if (panellistIds != null)
                                        {
                                            queOut.PanelistIds = panellistIds;
                                        }
                                        queryOutPut.Add(queOut);
                                    }
                                    else if (selecOther.OperatorText == "=" || selecOther.OperatorText == "!=")
                                    {
                                        if (operatorList != null)
                                        {
                                            int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                            switch (questionTypeID)
                                            {
                                                case 0:
                                                    break;
                                                case 2:
                                                case 1:
                                                    List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                    if (panellistIds != null)
                                                    {
                                                        queOut.PanelistIds = panellistIds;
                                                    }
                                                    queryOutPut.Add(queOut);
                                                    break;
                                                default:
                                                    if (questionTypeID == 4)
                                                    {
                                                        List<int> datapanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                        if (datapanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = datapanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    else if (questionTypeID == 3)
                                                    {
                                                        List<int> dateTimepanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                        if (dateTimepanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dateTimepanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);

                                                    }
                                                    else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                                    {
                                                        List<int> panelistIds;
                                                        // Among internal fields, QuestionId 3 is the only
                                                        // one that passes AnswerText instead of
                                                        // AnswerChoiceId for types 6, 7 and 8. Every other
                                                        // internal field passes the ID; AnswerChoiceId 45,
                                                        // for example, becomes "45".
                                                        if (Convert.ToInt32(selecOther.QuestionId) != 3)
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                        }
                                                        else
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);

                                                        }
                                                        if (panelistIds != null)
                                                        {
                                                            queOut.PanelistIds = panelistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    break;
                                            }


                                        }
                                    }
                                    else
                                    {
                                        // For internal fields the branch for other operators
                                        // mirrors the equality branch exactly, including the
                                        // QuestionId 3 rule. It has no list-operator case.
                                        if (operatorList != null)
                                        {
                                            int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                            switch (questionTypeID)
                                            {
                                                case 0:
                                                    break;
                                                case 2:
                                                case 1:
                                                    List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                    if (panellistIds != null)
                                                    {
                                                        queOut.PanelistIds = panellistIds;
                                                    }
                                                    queryOutPut.Add(queOut);
                                                    break;
                                                default:
                                                    if (questionTypeID == 4)
                                                    {
                                                        List<int> dataPanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                        if (dataPanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dataPanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    else if (questionTypeID == 3)
                                                    {
                                                        List<int> dateTimePanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                        if (dateTimePanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dateTimePanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);

                                                    }
                                                    else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                                    {
                                                        List<int> panelistIds;
                                                        if (Convert.ToInt32(selecOther.QuestionId) != 3)
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                        }
                                                        else
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);

                                                        }
                                                        if (panelistIds != null)
                                                        {
                                                            queOut.PanelistIds = panelistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    break;
                                            }


                                        }
                                    }
                                }

                            }
                        }
                        else if (categoryname.Trim() == "Hybrid")
                        {
                            // Hybrid elements always pass an empty answer, whatever the operator.
                            // They never query operators, so they are always added, with the
                            // category name and SampleId passed along.
                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                            if (panellistIds != null)
                            {
                                queOut.PanelistIds = panellistIds;
                            }
                            queryOutPut.Add(queOut);
                        }
                        else
                        {
                            // General categories look operators up by QuestionId only. When
                            // operatorList comes back null, only filled checks still produce an
                            // element.
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("QuestionId", selecOther.QuestionId));
                            operatorList = objOperatorManager.OperatorGet(list);

                            if (selecOther.OperatorText == "Is filled" || selecOther.OperatorText == "Is not filled")
                            {
                                List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                if (panellistIds != null)
                                {
                                    queOut.PanelistIds = panellistIds;
                                }
                                queryOutPut.Add(queOut);
                            }
                            else if (selecOther.OperatorText == "=" || selecOther.OperatorText == "!=")
                            {
                                if (operatorList != null)
                                {
                                    int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                    switch (questionTypeID)
                                    {
                                        case 0:
                                            break;
                                        case 2:
                                        case 1:
                                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                            if (panellistIds != null)
                                            {
                                                queOut.PanelistIds = panellistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                            break;
                                        default:
                                            if (questionTypeID == 4)
                                            {
                                                List<int> datapanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                if (datapanellistIds != null)
                                                {
                                                    queOut.PanelistIds = datapanellistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            else if (questionTypeID == 3)
                                            {
                                                List<int> dateTimepanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                if (dateTimepanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dateTimepanellistIds;
                                                }
                                                queryOutPut.Add(queOut);

                                            }
                                            else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                            {
                                                // Outside Internal Fields the QuestionId 3 rule does
                                                // not apply. Types 6, 7 and 8 always pass
                                                // AnswerChoiceId here.
                                                List<int> panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                if (panelistIds != null)
                                                {
                                                    queOut.PanelistIds = panelistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            break;
                                    }


                                }
                            }
                            else
                            {
                                if (operatorList != null)
                                {
                                    int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                    // Same dispatch as the equality branch just above. In this
                                    // overload list operators get no special treatment, so
                                    // category 17 list elements also pass AnswerChoiceId.
                                    switch (questionTypeID)
                                    {
                                        case 0:
                                            break;
                                        case 2:
                                        case 1:
                                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                            if (panellistIds != null)
                                            {
                                                queOut.PanelistIds = panellistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                            break;
                                        default:
                                            if (questionTypeID == 4)
                                            {
                                                List<int> dataPanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                if (dataPanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dataPanellistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            else if (questionTypeID == 3)
                                            {
                                                List<int> dateTimePanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                if (dateTimePanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dateTimePanellistIds;
                                                }
                                                queryOutPut.Add(queOut);

                                            }
                                            else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                            {
                                                List<int> panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname,SampleId);
                                                if (panelistIds != null)
                                                {
                                                    queOut.PanelistIds = panelistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            break;

                                    }
                                }
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Logs and rethrows, matching the first Get overload; items already built are
                // discarded.
                ExceptionLogger.Log(ex);
                throw;
            }
            return queryOutPut;
        }

        /// <summary>
        /// Follows the structure of the SampleId overload and adds campaignIDAdhoc as the final
        /// argument to every PanelistByCriteriaGet call. It differs in two places. General
        /// categories filter operators by category as well when the category is Panelist. The
        /// branches for operators other than filled checks and equality pass AnswerText for "in
        /// list" or "not in list" on types 6 and 7 in category 17.
        /// </summary>
        public List<QueryOutput> SelectionCriteriaExpressionElementGet(List<KeyValuePair<string, object>> list, int SampleId,int campaignIDAdhoc)
        {
            AppendGetSetAfterProcName = true;
            OperatorManager objOperatorManager = new OperatorManager();
            PanelistProfilingDataManager objPanelistProfilingDataManager = new PanelistProfilingDataManager();
            HybrideQuestionManager objHybridManager = new HybrideQuestionManager();
            QuestionCategoryManager objQuestionCategory = new QuestionCategoryManager();
            InternalFieldManager objInternalManager = new InternalFieldManager();
            // As in the SampleId overload, categoryname carries over from one element to the next
            // whenever a category lookup returns null.
            string categoryname = string.Empty;
            List<QueryOutput> queryOutPut = new List<QueryOutput>();
            try
            {
                List<SelectionCriteriaOthersExpressionElements> selecOtherList = Get(list);
                if (selecOtherList != null && selecOtherList.Count > 0)
                {
                    foreach (SelectionCriteriaOthersExpressionElements selecOther in selecOtherList)
                    {
                        QueryOutput queOut = new QueryOutput();
                        queOut.QuestionId = selecOther.QuestionId;
                        queOut.QuestionText = selecOther.QuestionText;
                        queOut.OperatorText = selecOther.OperatorText;
                        queOut.AnswerId = selecOther.AnswerChoiceId;
                        queOut.AnswerText = selecOther.AnswerText;
                        queOut.Questioncategory = selecOther.Category.ToString();
                        List<Operator> operatorList;
                        list = new List<KeyValuePair<string, object>>();
                        list.Add(new KeyValuePair<string, object>("ID", selecOther.Category));
                        List<QuestionCategory> Categorylist = objQuestionCategory.QuestionCategoryGet(list);
                        if (Categorylist != null)
                        {
                            categoryname = Categorylist.FirstOrDefault().CategoryName;
                        }
                        queOut.QuestioncategoryText = categoryname;
                        // The category name, trimmed and case-sensitive, selects between the
                        // Internal Fields, Hybrid and general paths exactly as in the SampleId
                        // overload.
                        if (categoryname.Trim() == "Internal Fields")
                        {
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("ID", selecOther.QuestionId));
                            List<InternalFields> IFlist = objInternalManager.InternalFieldsGet(list);
                            if (IFlist != null)
                            {
                                InternalFields internalfield = IFlist.FirstOrDefault();
                                if (internalfield != null)
                                {
                                    list = new List<KeyValuePair<string, object>>();
                                    list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalfield.QuestionTypeId));
                                    // Internal field operators are keyed by the internal field's
                                    // QuestionTypeId, not by the question ID.
                                    operatorList = objOperatorManager.OperatorGet(list);
                                    if (selecOther.OperatorText == "Is filled" || selecOther.OperatorText == "Is not filled")
                                    {

                                        // Each lookup in this method passes SampleId and then
                                        // campaignIDAdhoc after the category name.
                                        List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                        if (panellistIds != null)
                                        {
                                            queOut.PanelistIds = panellistIds;
                                        }
                                        queryOutPut.Add(queOut);
                                    }
                                    else if (selecOther.OperatorText == "=" || selecOther.OperatorText == "!=")
                                    {
                                        if (operatorList != null)
                                        {
                                            int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                            switch (questionTypeID)
                                            {
                                                case 0:
                                                    break;
                                                case 2:
                                                case 1:
                                                    List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                    if (panellistIds != null)
                                                    {
                                                        queOut.PanelistIds = panellistIds;
                                                    }
                                                    queryOutPut.Add(queOut);
                                                    break;
                                                default:
                                                    if (questionTypeID == 4)
                                                    {
                                                        List<int> datapanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                        if (datapanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = datapanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    else if (questionTypeID == 3)
                                                    {
                                                        List<int> dateTimepanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                        if (dateTimepanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dateTimepanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);

                                                    }
                                                    else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                                    {
                                                        List<int> panelistIds;
                                                        // The QuestionId 3 rule for internal fields applies
                                                        // to equality operators here too: that field passes
                                                        // AnswerText, all others pass AnswerChoiceId.
                                                        if (Convert.ToInt32(selecOther.QuestionId) != 3)
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                        }
                                                        else
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);

                                                        }
                                                        if (panelistIds != null)
                                                        {
                                                            queOut.PanelistIds = panelistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    break;
                                            }


                                        }
                                    }
                                    else
                                    {
                                        if (operatorList != null)
                                        {
                                            int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                            switch (questionTypeID)
                                            {
                                                case 0:
                                                    break;
                                                case 2:
                                                case 1:
                                                    List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                    if (panellistIds != null)
                                                    {
                                                        queOut.PanelistIds = panellistIds;
                                                    }
                                                    queryOutPut.Add(queOut);
                                                    break;
                                                default:
                                                    if (questionTypeID == 4)
                                                    {
                                                        List<int> dataPanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                        if (dataPanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dataPanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    else if (questionTypeID == 3)
                                                    {
                                                        List<int> dateTimePanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                        if (dateTimePanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dateTimePanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);

                                                    }
                                                    else if (questionTypeID == 6 || questionTypeID == 7)
                                                    {

                                                        // Within Internal Fields the list case is checked
                                                        // only for types 6 and 7. Type 8 goes straight to
                                                        // the block below, where the QuestionId 3 rule still
                                                        // applies.
                                                        if ((selecOther.OperatorText.ToLower() == "in list" || selecOther.OperatorText.ToLower() == "not in list"))
                                                        {
                                                            if (selecOther.Category == 17)//17 for Panelist Meta Data
                                                            {
                                                                List<int> panellistIds1 = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                                if (panellistIds1 != null)
                                                                {
                                                                    queOut.PanelistIds = panellistIds1;
                                                                }
                                                                queryOutPut.Add(queOut);
                                                                // This break exits the switch after the element has
                                                                // been added with AnswerText, so the ID-based lookup
                                                                // below does not add it again.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // Reached for type 8, and for types 6 and 7 when the
                                                    // operator is not a list operator or the category is
                                                    // not 17.
                                                    if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                                    {
                                                        List<int> panelistIds;
                                                        if (Convert.ToInt32(selecOther.QuestionId) != 3)
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                        }
                                                        else
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);

                                                        }
                                                        if (panelistIds != null)
                                                        {
                                                            queOut.PanelistIds = panelistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    break;
                                            }


                                        }
                                    }
                                }

                            }
                        }
                        else if (categoryname.Trim() == "Hybrid")
                        {
                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                            if (panellistIds != null)
                            {
                                queOut.PanelistIds = panellistIds;
                            }
                            queryOutPut.Add(queOut);
                        }
                        else
                        {
                            // Unlike the SampleId and routing variants, the general path here adds
                            // a QuestionCategoryId filter for Panelist questions, using the same
                            // string comparison as the first Get overload.
                            if (selecOther.Category.ToStringSafe() == Convert.ToInt32(PMSLIB.Enumerations.QuestionCategory.Panelist).ToStringSafe())
                            {
                                list = new List<KeyValuePair<string, object>>();
                                list.Add(new KeyValuePair<string, object>("QuestionId", selecOther.QuestionId));
                                list.Add(new KeyValuePair<string, object>("QuestionCategoryId", selecOther.Category.ToIntSafe()));
                                operatorList = objOperatorManager.OperatorGet(list);
                            }
                            else
                            {
                                list = new List<KeyValuePair<string, object>>();
                                list.Add(new KeyValuePair<string, object>("QuestionId", selecOther.QuestionId));
                                operatorList = objOperatorManager.OperatorGet(list);
                            }


                            // Filled checks are added with an empty answer string, even when
                            // operatorList is null.
                            if (selecOther.OperatorText == "Is filled" || selecOther.OperatorText == "Is not filled")
                            {
                                List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                if (panellistIds != null)
                                {
                                    queOut.PanelistIds = panellistIds;
                                }
                                queryOutPut.Add(queOut);
                            }
                            else if (selecOther.OperatorText == "=" || selecOther.OperatorText == "!=")
                            {
                                if (operatorList != null)
                                {
                                    int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                    switch (questionTypeID)
                                    {
                                        case 0:
                                            break;
                                        case 2:
                                        case 1:
                                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                            if (panellistIds != null)
                                            {
                                                queOut.PanelistIds = panellistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                            break;
                                        default:
                                            if (questionTypeID == 4)
                                            {
                                                List<int> datapanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                if (datapanellistIds != null)
                                                {
                                                    queOut.PanelistIds = datapanellistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            else if (questionTypeID == 3)
                                            {
                                                List<int> dateTimepanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                if (dateTimepanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dateTimepanellistIds;
                                                }
                                                queryOutPut.Add(queOut);

                                            }
                                            else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                            {
                                                // In the general path, types 6, 7 and 8 always pass
                                                // AnswerChoiceId as text for equality operators; the
                                                // QuestionId 3 rule belongs to Internal Fields only.
                                                List<int> panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                if (panelistIds != null)
                                                {
                                                    queOut.PanelistIds = panelistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            break;
                                    }


                                }
                            }
                            else
                            {
                                if (operatorList != null)
                                {
                                    int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                    switch (questionTypeID)
                                    {
                                        case 0:
                                            break;
                                        case 2:
                                        case 1:
                                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                            if (panellistIds != null)
                                            {
                                                queOut.PanelistIds = panellistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                            break;
                                        default:
                                            if (questionTypeID == 4)
                                            {
                                                List<int> dataPanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                if (dataPanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dataPanellistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            else if (questionTypeID == 3)
                                            {
                                                List<int> dateTimePanellistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                if (dateTimePanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dateTimePanellistIds;
                                                }
                                                queryOutPut.Add(queOut);

                                            }
                                            else if (questionTypeID == 6 || questionTypeID == 7)
                                            {

                                                // The general path also checks the list case only
                                                // for types 6 and 7. The first Get overload extends
                                                // it to type 8.
                                                if ((selecOther.OperatorText.ToLower() == "in list" || selecOther.OperatorText.ToLower() == "not in list"))
                                                {
                                                    if (selecOther.Category == 17)//17 for Panelist Meta Data
                                                    {
                                                        List<int> panellistIds1 = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                        if (panellistIds1 != null)
                                                        {
                                                            queOut.PanelistIds = panellistIds1;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                        // The break leaves the switch, so the element is
                                                        // added only once, with the AnswerText result.
                                                        break;
                                                    }
                                                }
                                            }
                                            // Reached for type 8, and for types 6 and 7 when the
                                            // list-and-category-17 case did not apply; the answer
                                            // choice ID is passed as text.
                                            if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                            {
                                                List<int> panelistIds = objPanelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname, SampleId, campaignIDAdhoc);
                                                if (panelistIds != null)
                                                {
                                                    queOut.PanelistIds = panelistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            break;

                                    }
                                }
                            }

                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Logs and rethrows, as the other Get overloads do.
                ExceptionLogger.Log(ex);
                throw;
            }
            return queryOutPut;
        }

        /// <summary>
        /// Finds the first live sample whose selection criteria include the panelist identified by
        /// UniqueID and returns "&lt;sampleId&gt;_&lt;panelistId&gt;". If samples 101 and 205 are
        /// listed in that order and only 205's criteria include panelist 9001, the result is
        /// "205_9001". With no match it is "0_9001". Exceptions are logged and rethrown.
        /// </summary>
        public string GetSampleforPanelist(string UniqueID)
        {
            int SampleID = 0;
            int matchedSampleID = 0;
            int PanelistID = 0;
            string SampleInfo = string.Empty;
            ProjectSampleManager objProjectSampleManager = new ProjectSampleManager();
            PMSBL.Manager.SelectionCriteriaManager objSelCriteriaManager = new SelectionCriteriaManager();
            Manager.PanelistProfilingDataManager objpanelprofdatamanger = new PanelistProfilingDataManager();
            List<KeyValuePair<string, object>> list;
            List<PMSBL.Entity.SelectionCriteria> listSelCri;
            DataTable dt = new DataTable();
            DataSet data = new DataSet();
            try
            {

                // Table 0 is read for a ProjectID and a SampleID per row, and the first cell of
                // table 1 as the panelist ID. The row order of table 0 decides which sample wins
                // when several match.
                data = objProjectSampleManager.GetliveProjectsandSamples(UniqueID);

                dt = data.Tables[0];
                // Table 1 needs at least one row. Rows[0] on an empty table throws, and the catch
                // below logs and rethrows it.
                PanelistID = data.Tables[1].Rows[0][0].ToIntSafe();

                foreach (DataRow dr in dt.Rows)
                {
                    int ProjectID = dr["ProjectID"].ToIntSafe();
                    SampleID = dr["SampleID"].ToIntSafe();

                    list = new List<KeyValuePair<string, object>>();
                    list.Add(new KeyValuePair<string, object>("SampleId", SampleID));
                    // Each sample's selection criteria are fetched by SampleId. A sample with no
                    // criteria is skipped, and when there are several only the first is used.
                    listSelCri = objSelCriteriaManager.Get(list);

                    if (listSelCri != null && listSelCri.Count > 0)
                    {
                        PMSBL.Entity.SelectionCriteria select = listSelCri.FirstOrDefault();
                        if (select != null)
                        {
                            // The combined final expression is converted for every sample that has
                            // criteria. It is only consulted when the sample has more than one
                            // expression output.
                            string expression = objpanelprofdatamanger.GenerateFinalExpression(select.CombinedFinalExpression);
                            // Elements come from SelectionCriteriaExpressionElementManager, a
                            // separate class, whose own AppendGetSetAfterProcName is set to true
                            // here. This class's Get methods are not involved.
                            PMSBL.Manager.SelectionCriteriaExpressionElementManager objSelcriteriaElement = new SelectionCriteriaExpressionElementManager();
                            objSelcriteriaElement.AppendGetSetAfterProcName = true;
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("SampleId", SampleID));
                            List<QueryOutput> queryOutputList = objSelcriteriaElement.SelectionCriteriaExpressionElementGet(list, SampleID);
                            if (queryOutputList != null && queryOutputList.Count > 0)
                            {
                                List<ExpressionOutput> expOutputList = objpanelprofdatamanger.BindExpressionTable(queryOutputList);
                                if (expOutputList != null && expOutputList.Count > 0)
                                {
                                    int[] matchingPanellistIdsArr;
                                    // With a single expression output, its panelist IDs go through
                                    // GetIntRepondentList directly. With several,
                                    // ValidateFinalExpression combines them according to the final
                                    // expression string.
                                    if (expOutputList.Count == 1)
                                    {
                                        matchingPanellistIdsArr = objpanelprofdatamanger.GetIntRepondentList(expOutputList.FirstOrDefault().PanelistIds);
                                        string strvalues = string.Join(",", expOutputList.FirstOrDefault().PanelistIds);
                                    }
                                    else
                                    {
                                        matchingPanellistIdsArr = objpanelprofdatamanger.ValidateFinalExpression(expression, expOutputList);
                                    }
                                    List<int> matchingPanellistIds = new List<int>(matchingPanellistIdsArr);
                                    // An empty matching set leaves matchedSampleID unchanged and
                                    // the loop moves on to the next sample.
                                    if (matchingPanellistIds != null && matchingPanellistIds.Count > 0)
                                    {
                                        // A sample is accepted only when the panelist's ID is in
                                        // the matching set. Otherwise the next sample is tried,
                                        // and matchedSampleID keeps its starting value of 0 until
                                        // a match occurs.
                                        if (matchingPanellistIds.Contains(PanelistID))
                                        {
                                            // The first matching sample is the answer.
                                            matchedSampleID = SampleID;
                                            break;
                                        }
                                        else { continue; }
                                    }
                                }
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
            // The result is always a single string with an underscore between the two numbers.
            // Callers have to split it; a leading 0 means no live sample matched.
            return string.Format("{0}_{1}", matchedSampleID, PanelistID);
        }

        /// <summary>
        /// Routing variant of the SampleId overload, with the same category, Internal Fields and
        /// Hybrid split and the same QuestionId 3 rule for internal fields. Every lookup goes to
        /// PanelistByCountCriteriaGet with marketId in place of PanelistByCriteriaGet with a
        /// sample. General categories filter operators by QuestionId only, and list operators get
        /// no special case.
        /// </summary>
        public List<QueryOutput> RoutingSelectionCriteriaExpressionElementGet(List<KeyValuePair<string, object>> list, int marketId)
        {
            AppendGetSetAfterProcName = true;
            OperatorManager objOperatorManager = new OperatorManager();
            PanelistProfilingDataManager objPanelistProfilingDataManager = new PanelistProfilingDataManager();
            HybrideQuestionManager objHybridManager = new HybrideQuestionManager();
            QuestionCategoryManager objQuestionCategory = new QuestionCategoryManager();
            InternalFieldManager objInternalManager = new InternalFieldManager();
            // categoryname carries over between elements here as well whenever a category lookup
            // returns null.
            string categoryname = string.Empty;
            List<QueryOutput> queryOutPut = new List<QueryOutput>();
            try
            {
                List<SelectionCriteriaOthersExpressionElements> selecOtherList = Get(list);
                if (selecOtherList != null && selecOtherList.Count > 0)
                {
                    foreach (SelectionCriteriaOthersExpressionElements selecOther in selecOtherList)
                    {
                        QueryOutput queOut = new QueryOutput();
                        queOut.QuestionId = selecOther.QuestionId;
                        queOut.QuestionText = selecOther.QuestionText;
                        queOut.OperatorText = selecOther.OperatorText;
                        queOut.AnswerId = selecOther.AnswerChoiceId;
                        queOut.AnswerText = selecOther.AnswerText;
                        queOut.Questioncategory = selecOther.Category.ToString();
                        List<Operator> operatorList;
                        list = new List<KeyValuePair<string, object>>();
                        list.Add(new KeyValuePair<string, object>("ID", selecOther.Category));
                        List<QuestionCategory> Categorylist = objQuestionCategory.QuestionCategoryGet(list);
                        if (Categorylist != null)
                        {
                            categoryname = Categorylist.FirstOrDefault().CategoryName;
                        }
                        queOut.QuestioncategoryText = categoryname;
                        if (categoryname.Trim() == "Internal Fields")
                        {
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("ID", selecOther.QuestionId));
                            List<InternalFields> IFlist = objInternalManager.InternalFieldsGet(list);
                            if (IFlist != null)
                            {
                                InternalFields internalfield = IFlist.FirstOrDefault();
                                if (internalfield != null)
                                {
                                    list = new List<KeyValuePair<string, object>>();
                                    list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalfield.QuestionTypeId));
                                    operatorList = objOperatorManager.OperatorGet(list);
                                    if (selecOther.OperatorText == "Is filled" || selecOther.OperatorText == "Is not filled")
                                    {

                                        // marketId takes the place of SampleId as the last
                                        // argument in every lookup in this method.
                                        List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                        if (panellistIds != null)
                                        {
                                            queOut.PanelistIds = panellistIds;
                                        }
                                        queryOutPut.Add(queOut);
                                    }
                                    else if (selecOther.OperatorText == "=" || selecOther.OperatorText == "!=")
                                    {
                                        if (operatorList != null)
                                        {
                                            int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                            switch (questionTypeID)
                                            {
                                                case 0:
                                                    break;
                                                case 2:
                                                case 1:
                                                    List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                    if (panellistIds != null)
                                                    {
                                                        queOut.PanelistIds = panellistIds;
                                                    }
                                                    queryOutPut.Add(queOut);
                                                    break;
                                                default:
                                                    if (questionTypeID == 4)
                                                    {
                                                        List<int> datapanellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                        if (datapanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = datapanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    else if (questionTypeID == 3)
                                                    {
                                                        List<int> dateTimepanellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                        if (dateTimepanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dateTimepanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);

                                                    }
                                                    else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                                    {
                                                        List<int> panelistIds;
                                                        // For internal fields, QuestionId 3 passes
                                                        // AnswerText and every other field passes
                                                        // AnswerChoiceId as text, as in the sample-based
                                                        // overloads.
                                                        if (Convert.ToInt32(selecOther.QuestionId) != 3)
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                        }
                                                        else
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);

                                                        }
                                                        if (panelistIds != null)
                                                        {
                                                            queOut.PanelistIds = panelistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    break;
                                            }


                                        }
                                    }
                                    else
                                    {
                                        if (operatorList != null)
                                        {
                                            int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                            switch (questionTypeID)
                                            {
                                                case 0:
                                                    break;
                                                case 2:
                                                case 1:
                                                    List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                    if (panellistIds != null)
                                                    {
                                                        queOut.PanelistIds = panellistIds;
                                                    }
                                                    queryOutPut.Add(queOut);
                                                    break;
                                                default:
                                                    if (questionTypeID == 4)
                                                    {
                                                        List<int> dataPanellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                        if (dataPanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dataPanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    else if (questionTypeID == 3)
                                                    {
                                                        List<int> dateTimePanellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                        if (dateTimePanellistIds != null)
                                                        {
                                                            queOut.PanelistIds = dateTimePanellistIds;
                                                        }
                                                        queryOutPut.Add(queOut);

                                                    }
                                                    else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                                    {
                                                        List<int> panelistIds;
                                                        if (Convert.ToInt32(selecOther.QuestionId) != 3)
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                        }
                                                        else
                                                        {
                                                            panelistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);

                                                        }
                                                        if (panelistIds != null)
                                                        {
                                                            queOut.PanelistIds = panelistIds;
                                                        }
                                                        queryOutPut.Add(queOut);
                                                    }
                                                    break;
                                            }


                                        }
                                    }
                                }

                            }
                        }
                        else if (categoryname.Trim() == "Hybrid")
                        {
                            // Hybrid elements pass an empty answer whatever the operator and are
                            // always added.
                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                            if (panellistIds != null)
                            {
                                queOut.PanelistIds = panellistIds;
                            }
                            queryOutPut.Add(queOut);
                        }
                        else
                        {
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("QuestionId", selecOther.QuestionId));
                            // General categories never add the Panelist category filter in this
                            // method.
                            operatorList = objOperatorManager.OperatorGet(list);

                            if (selecOther.OperatorText == "Is filled" || selecOther.OperatorText == "Is not filled")
                            {
                                List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), "", selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                if (panellistIds != null)
                                {
                                    queOut.PanelistIds = panellistIds;
                                }
                                queryOutPut.Add(queOut);
                            }
                            else if (selecOther.OperatorText == "=" || selecOther.OperatorText == "!=")
                            {
                                if (operatorList != null)
                                {
                                    int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                    switch (questionTypeID)
                                    {
                                        case 0:
                                            break;
                                        case 2:
                                        case 1:
                                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                            if (panellistIds != null)
                                            {
                                                queOut.PanelistIds = panellistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                            break;
                                        default:
                                            if (questionTypeID == 4)
                                            {
                                                List<int> datapanellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                if (datapanellistIds != null)
                                                {
                                                    queOut.PanelistIds = datapanellistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            else if (questionTypeID == 3)
                                            {
                                                List<int> dateTimepanellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                if (dateTimepanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dateTimepanellistIds;
                                                }
                                                queryOutPut.Add(queOut);

                                            }
                                            else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                            {
                                                List<int> panelistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                if (panelistIds != null)
                                                {
                                                    queOut.PanelistIds = panelistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            break;
                                    }


                                }
                            }
                            else
                            {
                                if (operatorList != null)
                                {
                                    int? questionTypeID = operatorList.FirstOrDefault().QuestionTypeID;
                                    switch (questionTypeID)
                                    {
                                        case 0:
                                            break;
                                        case 2:
                                        case 1:
                                            List<int> panellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                            if (panellistIds != null)
                                            {
                                                queOut.PanelistIds = panellistIds;
                                            }
                                            queryOutPut.Add(queOut);
                                            break;
                                        default:
                                            if (questionTypeID == 4)
                                            {
                                                List<int> dataPanellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                if (dataPanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dataPanellistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            else if (questionTypeID == 3)
                                            {
                                                List<int> dateTimePanellistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerText, selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                if (dateTimePanellistIds != null)
                                                {
                                                    queOut.PanelistIds = dateTimePanellistIds;
                                                }
                                                queryOutPut.Add(queOut);

                                            }
                                            else if (questionTypeID == 8 || questionTypeID == 7 || questionTypeID == 6)
                                            {
                                                // For any operator other than filled checks and
                                                // equality, types 6, 7 and 8 pass AnswerChoiceId
                                                // here, since this method has no list case for
                                                // category 17.
                                                List<int> panelistIds = objPanelistProfilingDataManager.PanelistByCountCriteriaGet(Convert.ToInt32(selecOther.QuestionId), selecOther.AnswerChoiceId.ToString(), selecOther.OperatorText, selecOther.Category.ToString(), categoryname, marketId);
                                                if (panelistIds != null)
                                                {
                                                    queOut.PanelistIds = panelistIds;
                                                }
                                                queryOutPut.Add(queOut);
                                            }
                                            break;

                                    }
                                }
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Logs and rethrows, like the other Get methods.
                ExceptionLogger.Log(ex);
                throw;
            }
            return queryOutPut;
        }

        #region RR-20-000010 Default selection criteria to External sample
        /// <summary>
        /// Writes the same "Q&lt;question&gt; &lt;operator&gt; A$&lt;answer&gt;" expressions as
        /// SelectionCriteriaOthersExpressionElementSave to
        /// dbo.InsertSelectionCriteriaExternalSample. The rows are keyed by SampleId, carry a
        /// QuotaPercentage per element and have no ID column. A null list returns false without a
        /// call, and an empty list sends an empty table. Exceptions are logged and reported as
        /// false.
        /// </summary>
        public bool SelectionCriteriaExternalSampleSave(List<QueryOutput> outputList, int SampleId)
        {
            bool success = false;
            List<KeyValuePair<string, object>> list = new List<KeyValuePair<string, object>>();
            DataTable dtExternalSampleStagingSelectionCriteria = new DataTable(); ;
            OperatorManager manager = new OperatorManager();

            // The table has no auto-numbered column. It holds exactly these six columns in this
            // order, which must match both the Rows.Add call below and the server's table type.
            dtExternalSampleStagingSelectionCriteria.Columns.Add("SampleID", typeof(int));
            // AnswerChoiceText receives the whole built expression, such as "Q12 = A$45", not just
            // the answer part.
            dtExternalSampleStagingSelectionCriteria.Columns.Add("AnswerChoiceText", typeof(string));
            dtExternalSampleStagingSelectionCriteria.Columns.Add("AnswerChoiceId", typeof(int));
            dtExternalSampleStagingSelectionCriteria.Columns.Add("QuestionId", typeof(short));
            dtExternalSampleStagingSelectionCriteria.Columns.Add("OperatorText", typeof(string));
            dtExternalSampleStagingSelectionCriteria.Columns.Add("QuotaPercentage", typeof(decimal));

            try
            {
                if (outputList != null)
                {
                    SqlParameter[] prm;
                    if (outputList.Count > 0)
                    {
                        foreach (QueryOutput expressionElements in outputList)
                        {
                            string answerVal = string.Empty;

                            // Filled checks store an empty answer, so question 12 with "Is not
                            // filled" becomes "Q12 Is not filled A$".
                            if (expressionElements.OperatorText == "Is filled" || expressionElements.OperatorText == "Is not filled")
                            {
                                answerVal = "";
                            }
                            else if (expressionElements.OperatorText == "=" || expressionElements.OperatorText == "!=")
                            {
                                // The equality mapping matches the other save method: types 1 to 4
                                // use AnswerText, 6 to 8 use AnswerId, and 0 or any unlisted type
                                // leaves the answer empty.
                                switch (expressionElements.QuestionTypeID.ToIntSafe())
                                {
                                    case 0:
                                        break;
                                    case 2:
                                    case 1:
                                        answerVal = expressionElements.AnswerText.ToString();
                                        break;
                                    default:
                                        if ((int)expressionElements.QuestionTypeID == 4)
                                        {
                                            answerVal = expressionElements.AnswerText;
                                        }
                                        else if ((int)expressionElements.QuestionTypeID == 3)
                                        {
                                            answerVal = expressionElements.AnswerText;

                                        }
                                        else if (((int)expressionElements.QuestionTypeID == 8 || (int)expressionElements.QuestionTypeID == 7 || (int)expressionElements.QuestionTypeID == 6))
                                        {
                                            answerVal = expressionElements.AnswerId.ToString();
                                        }
                                        break;
                                }


                            }
                            else
                            {
                                // Every other operator uses the same mapping, plus the list case
                                // for types 6 and 7 in category 17 below.
                                switch (expressionElements.QuestionTypeID.ToIntSafe())
                                {
                                    case 0:
                                        break;
                                    case 2:
                                    case 1:
                                        answerVal = expressionElements.AnswerText.ToString();
                                        break;
                                    default:
                                        if ((int)expressionElements.QuestionTypeID == 4)

                                        {
                                            answerVal = expressionElements.AnswerText;
                                        }
                                        else if ((int)expressionElements.QuestionTypeID == 3)
                                        {
                                            answerVal = expressionElements.AnswerText;

                                        }
                                        else if ((int)expressionElements.QuestionTypeID == 6 || (int)expressionElements.QuestionTypeID == 7)
                                        {

                                            // The list operators are lower-cased before
                                            // comparison, so any capitalisation matches.
                                            if ((expressionElements.OperatorText.ToLower() == "in list" || expressionElements.OperatorText.ToLower() == "not in list"))
                                            {
                                                if ((expressionElements.Questioncategory).ToIntSafe() == 17)//17 for Panelist Meta Data
                                                {
                                                    answerVal = expressionElements.AnswerText;
                                                    // The break exits the switch, keeping AnswerText
                                                    // instead of letting the type 6, 7 and 8 check
                                                    // overwrite it with AnswerId.
                                                    break;
                                                }
                                            }
                                        }
                                        // Reached for type 8, and for types 6 and 7 outside the
                                        // list-and-category-17 case; AnswerId 45 is stored as
                                        // "45".
                                        if ((int)expressionElements.QuestionTypeID == 8 || (int)expressionElements.QuestionTypeID == 7 || (int)expressionElements.QuestionTypeID == 6)

                                        {
                                            answerVal = expressionElements.AnswerId.ToString();

                                        }
                                        break;
                                }
                            }

                            // Same format as the other save method: QuestionId 7, "in list" and
                            // answerVal "A,B" give "Q7 in list A$A,B".
                            string expressionData = "Q" + expressionElements.QuestionId.ToString() + " " + expressionElements.OperatorText + " " + "A$" + answerVal;

                            // Values by position: SampleId, the expression, AnswerId, QuestionId,
                            // OperatorText, then QuotaPercentage into the decimal column. A value
                            // that cannot convert to its column type makes Rows.Add throw, which
                            // ends in a false return.
                            dtExternalSampleStagingSelectionCriteria.Rows.Add(
                                                        SampleId,
                                                        expressionData,
                                                        expressionElements.AnswerId,
                                                        expressionElements.QuestionId,
                                                        expressionElements.OperatorText,
                                                        expressionElements.QuotaPercentage);
                        }
                    }
                    // All rows go in one structured parameter whose name must match the stored
                    // procedure's parameter.
                    prm = new[]
                            {
					new SqlParameter("@SelectionCriteriaExternalSample", dtExternalSampleStagingSelectionCriteria)
				    };
                    // Structured makes ADO.NET send the DataTable as a table-valued parameter.
                    prm[0].SqlDbType = SqlDbType.Structured;

                    // The command runs through SqlHelper.ExecuteQuery, whose bool result becomes
                    // the return value.
                    SqlCommand sqlCmd = new SqlCommand("dbo.InsertSelectionCriteriaExternalSample");
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    sqlCmd.Parameters.AddRange(prm);

                    SqlHelper objHelper = new SqlHelper();
                    success = objHelper.ExecuteQuery(sqlCmd);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so failures and a null input both come back as false.
                ExceptionLogger.Log(ex);

            }
            return success;
        }
        #endregion
    }

}
