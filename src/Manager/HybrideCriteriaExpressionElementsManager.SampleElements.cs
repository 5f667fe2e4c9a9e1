/*
 * Turns stored criteria expression elements into QueryOutput rows, each carrying the panelist ids
 * that match that element's question, operator and answer. The single method loads elements
 * through the inherited Get and resolves each element's category name through
 * QuestionCategoryManager. It then fetches an operator list, either from an internal field's
 * question type or from the question id. Finally it calls
 * PanelistProfilingDataManager.PanelistByCriteriaGet with an answer value chosen from the operator
 * text and the first operator's QuestionTypeID. A non-zero sampleId scopes every panelist lookup
 * to that sample; otherwise a non-zero campaign or email communique id scopes it to those; with
 * all three at zero, the five-argument overload is used. Elements that fall through the dispatch
 * produce no row, so the output can be shorter than the element list.
 */
using System;
using System.Collections.Generic;
using PMSDAL;
using PMSBL.Entity;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Common;
using PMSLIB;

namespace PMSBL.Manager
{
    public partial class HybrideCriteriaExpressionElementsManager : BaseParentChildEntity<HybrideCriteriaExpressionElements>
    {

        /// <summary>
        /// Returns one QueryOutput for each element that reaches a PanelistByCriteriaGet call, in
        /// the order Get returned the elements. The incoming list is used only as the filter for
        /// that first Get. After that, the parameter variable is rebound to fresh one-pair lists,
        /// so the caller's own list object is never altered. sampleId takes precedence over the
        /// other two ids: with sampleId 5 and campaignID 9, only the sample branch runs and 9 is
        /// never passed on.
        /// </summary>
        public List<QueryOutput> HybrideCriteriaExpressionElementsGet(List<KeyValuePair<string, dynamic>> list, int sampleId = 0, int campaignID = 0, int emailCommuniqueId = 0)
        {
            // Set on this manager before the inherited Get call below, so that call sees it.
            // Nothing in this method resets it afterward, so it stays true for any later call made
            // through the same instance.
            AppendGetSetAfterProcName = true;
         // The helper managers are created once per call and reused for every element. Each
         // element therefore costs one category lookup and, depending on its branch, an internal
         // field lookup, an operator lookup and one panelist lookup.
         OperatorManager operatorManager = new OperatorManager();
            PanelistProfilingDataManager panelistProfilingDataManager = new PanelistProfilingDataManager();
            HybrideQuestionManager hybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager questionCategoryManager = new QuestionCategoryManager();
            InternalFieldManager internalFieldManager = new InternalFieldManager();

            // These locals live outside the loop and are overwritten per element. operatorType
            // changes only when the category lookup returns a list, so if that lookup returns
            // null, the name from the previous element is the one compared below. For the first
            // element it starts as the empty string.
            QueryOutput queryOutputObj;
            List<Operator> queryOperators;
            string operatorType = string.Empty;
            List<InternalFields> internalQuestions;
            List<QuestionCategory> questionCategory;
            // Accumulates the result. It stays an empty list, not null, when no elements are found
            // or when none of them reaches a panelist lookup.
            List<QueryOutput> queryOutputList = new List<QueryOutput>();
            try
            {
                // Loads the expression elements using the caller's key/value filter. This is the
                // only place the incoming list contents are read.
                List<HybrideCriteriaExpressionElements> hybrideCriteriaExpressionElements = Get(list);
           
                // A null result and an empty result both skip the loop, so in either case the
                // method returns the empty queryOutputList.
                if (hybrideCriteriaExpressionElements != null && hybrideCriteriaExpressionElements.Count > 0)
                {
                    foreach (HybrideCriteriaExpressionElements hybrideCriteriaExpressionElementsEntity in hybrideCriteriaExpressionElements)
                    {
                        // A new QueryOutput per element. The descriptive fields copied below are
                        // filled in before any branching, even for elements that end up with no
                        // row.
                        queryOutputObj = new QueryOutput();
                        queryOutputObj.QuestionId = hybrideCriteriaExpressionElementsEntity.QuestionId;
                        queryOutputObj.QuestionText = hybrideCriteriaExpressionElementsEntity.QuestionText;
                        queryOutputObj.OperatorText = hybrideCriteriaExpressionElementsEntity.OperatorText;
                        queryOutputObj.AnswerId = hybrideCriteriaExpressionElementsEntity.AnswerChoiceId;
                        queryOutputObj.AnswerText = hybrideCriteriaExpressionElementsEntity.AnswerText;
                        // The raw category value is stored as its string form here. Its resolved
                        // name goes into QuestioncategoryText a few lines further down.
                        queryOutputObj.Questioncategory = hybrideCriteriaExpressionElementsEntity.Category.ToString();
                        // Reassigning the parameter builds a new filter for the category lookup,
                        // with the element's Category passed under the key ID.
                        list = new List<KeyValuePair<string, dynamic>>();
                        list.Add(new KeyValuePair<string, dynamic>("ID", hybrideCriteriaExpressionElementsEntity.Category));
                        // The category lookup runs once per element, even when consecutive
                        // elements share the same Category value.
                        questionCategory = questionCategoryManager.QuestionCategoryGet(list);
                        if (questionCategory != null)
                        {
                            // Only the first returned category is read. Its CategoryName chooses
                            // the branch below: it is trimmed and compared against the exact
                            // strings Internal Fields and Hybrid, and any other name takes the
                            // question-id operator path.
                            operatorType = (questionCategory.FirstOrDefault()).CategoryName;
                        }
                        // Copied from operatorType whether or not the lookup just above reassigned
                        // it, so it always matches the name used for branching.
                        queryOutputObj.QuestioncategoryText = operatorType;
                        // Three scopes follow, each with the same inner structure. With a non-zero
                        // sampleId, that id is passed to every panelist lookup. Otherwise, a
                        // non-zero campaign or email communique id adds sampleId (then 0),
                        // campaignID and emailCommuniqueId. Otherwise, the five-argument overload
                        // is called with no scope ids at all.
                        if (sampleId != 0)
                        {
                            //this is check from saved sample
                            if (operatorType.Trim() == "Internal Fields")
                            {
                                // Internal Fields criteria: the element's QuestionId is looked up
                                // as an internal field ID. That field's QuestionTypeId, rather
                                // than the question id, then selects the operator list. If the
                                // field lookup returns null or an empty list, the element gets no
                                // output row.
                                list = new List<KeyValuePair<string, dynamic>>();
                                list.Add(new KeyValuePair<string, dynamic>("ID", hybrideCriteriaExpressionElementsEntity.QuestionId));
                                internalQuestions = internalFieldManager.InternalFieldsGet(list);
                                if (internalQuestions != null)
                                {
                                    // Only the first matching internal field is used. A null first
                                    // item ends processing of this element, and no row is added
                                    // for it.
                                    InternalFields internaQuestionType = internalQuestions.FirstOrDefault();
                                    if (internaQuestionType != null)
                                    {
                                        // Operators are fetched by the internal field's question
                                        // type. The QuestionTypeID of the first returned operator
                                        // drives the switch in both the = / != branch and the
                                        // fallback branch.
                                        list = new List<KeyValuePair<string, dynamic>>();
                                        list.Add(new KeyValuePair<string, dynamic>("QuestionTypeId",
                                            internaQuestionType.QuestionTypeId));
                                        // The lookup runs before the operator text is tested, so
                                        // it happens even for Is filled and Is not filled, whose
                                        // branch never reads queryOperators.
                                        queryOperators = operatorManager.OperatorGet(list);
                                        // Is filled and Is not filled need no answer value, so an
                                        // empty string goes in the answer slot and no operator
                                        // type is consulted. The string comparison is exact and
                                        // case-sensitive, so a differently cased text falls
                                        // through to the last else branch.
                                        if (hybrideCriteriaExpressionElementsEntity.OperatorText == "Is filled" || hybrideCriteriaExpressionElementsEntity.OperatorText == "Is not filled")
                                        {

                                            // Convert.ToInt32 turns QuestionId into the int the
                                            // lookup takes. A value that cannot be converted
                                            // throws, and the catch at the end logs and rethrows
                                            // it.
                                            List<int> panelistIds =
                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)), "",
                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(), operatorType,
                                                    sampleId);
                                            // A null result leaves PanelistIds as the new
                                            // QueryOutput set it, but the row is still added on
                                            // the next line.
                                            if (panelistIds != null)
                                            {
                                                queryOutputObj.PanelistIds = panelistIds;
                                            }
                                            // The Add sits inside each operator branch rather than
                                            // after the branching, so elements that match no case
                                            // never reach the output.
                                            queryOutputList.Add(queryOutputObj);
                                        }
                                        else if (hybrideCriteriaExpressionElementsEntity.OperatorText == "=" || hybrideCriteriaExpressionElementsEntity.OperatorText == "!=")
                                        {
                                            // If the operator lookup returned null, this whole
                                            // switch is skipped and the element gets no row.
                                            if (queryOperators != null)
                                            {
                                                // The switch selects the answer value to send. Type
                                                // 0, and any type not listed such as 5 or 9, add
                                                // nothing. Types 1 to 4 send AnswerText. Types 6 to
                                                // 8 send either the choice id or the text, depending
                                                // on the question id.
                                                int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                                switch (operatorDataType)
                                                {
                                                    // Type 0 breaks before queryOutputList.Add, so an
                                                    // element whose first operator has QuestionTypeID 0
                                                    // produces no row at all.
                                                    case 0:
                                                        break;
                                                    case 1:
                                                    // Types 1 and 2 share this case and pass the
                                                    // element's AnswerText unchanged as the answer
                                                    // argument.
                                                    case 2:

                                                        List<int> panelistIds =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId);
                                                        // Same null handling as the other cases: a null list
                                                        // is not stored, but the row is kept.
                                                        if (panelistIds != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIds;
                                                        }
                                                        // Each case adds the same queryOutputObj exactly
                                                        // once, and its break stops the later cases from
                                                        // running, so no element is added twice.
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Type 4 makes the same call as types 1 and 2, with
                                                    // AnswerText in the answer slot; only the local
                                                    // variable name differs.
                                                    case 4:
                                                        List<int> panelistIdsCh =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId);
                                                        if (panelistIdsCh != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsCh;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Type 3 also receives AnswerText. It follows type 4
                                                    // in the listing, but since every case ends in
                                                    // break, the order of cases has no effect.
                                                    case 3:
                                                        List<int> panelistIdsBool =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId);
                                                        if (panelistIdsBool != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsBool;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Types 6, 7 and 8 share one path that normally
                                                    // sends the selected choice id rather than the
                                                    // answer text.
                                                    case 8:
                                                    case 7:
                                                    case 6:
                                                        List<int> panelistIdsMulti;
                                                        // On this internal-field path, a QuestionId that
                                                        // converts to 3 sends AnswerText instead of
                                                        // AnswerChoiceId. Example: QuestionId 3 with
                                                        // AnswerText x sends x; QuestionId 12 with
                                                        // AnswerChoiceId 40 sends the string 40.
                                                        if (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId) != 3)
                                                        {

                                                            // AnswerChoiceId is converted to its string form
                                                            // because the answer parameter takes a string; a
                                                            // choice id of 40 becomes "40".
                                                            panelistIdsMulti =
                                                                 panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                     (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                     (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                                     hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                     hybrideCriteriaExpressionElementsEntity.Category
                                                                         .ToString(), operatorType,
                                                                     sampleId);
                                                        }
                                                        else
                                                        {
                                                            // The same lookup as the branch above, but with the
                                                            // answer text in the answer slot.
                                                            panelistIdsMulti =
                                                                 panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                     (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                     (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                     hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                     hybrideCriteriaExpressionElementsEntity.Category
                                                                         .ToString(), operatorType,
                                                                     sampleId);

                                                        }
                                                        
                                                        // The null check and Add sit after the if/else, so
                                                        // both answer choices share one insertion point.
                                                        if (panelistIdsMulti != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsMulti;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Any operator text other than the four tested above
                                            // lands here. It goes through the same type switch,
                                            // with the same argument choices, as the = / !=
                                            // branch.
                                            if (queryOperators != null)
                                            {
                                                // As above, the first operator's QuestionTypeID
                                                // decides which argument fills the answer slot.
                                                int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                                switch (operatorDataType)
                                                {
                                                    // Type 0 again yields no row for the element.
                                                    case 0:
                                                        break;
                                                    case 1:
                                                    // Types 1 and 2 send AnswerText along with whatever
                                                    // operator text the element carries.
                                                    case 2:
                                                        List<int> panelistIds =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId);
                                                        if (panelistIds != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIds;
                                                        }
                                                        // One row per element, added only after its lookup
                                                        // has run.
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Type 4 is handled exactly like types 1 and 2.
                                                    case 4:
                                                        List<int> panelistIdsCh =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId);
                                                        if (panelistIdsCh != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsCh;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Type 3 also sends AnswerText.
                                                    case 3:
                                                        List<int> panelistIdsBool =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId);
                                                        if (panelistIdsBool != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsBool;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // The multi-choice types repeat the question id 3
                                                    // exception used in the = / != branch of this
                                                    // internal-field path.
                                                    case 8:
                                                    case 7:
                                                    case 6:
                                                        List<int> panelistIdsMulti;
                                                        // A QuestionId other than 3 sends the choice id in
                                                        // string form. For example, AnswerChoiceId 7 is
                                                        // passed as "7".
                                                        if (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId) != 3)
                                                        {
                                                            panelistIdsMulti =
                                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                    (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                    operatorType, sampleId);
                                                        }
                                                        else
                                                        {
                                                            // A QuestionId of 3 sends the answer text instead of
                                                            // the choice id.
                                                            panelistIdsMulti =
                                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                    (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                    operatorType, sampleId);

                                                        }
                                                        // Shared null check and Add for both answer choices.
                                                        if (panelistIdsMulti != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsMulti;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (operatorType.Trim() == "Hybrid")
                            {
                                // Hybrid criteria skip both the internal field lookup and the
                                // operator lookup. The panelist lookup always runs with an empty
                                // answer whatever the operator text is, and the row is always
                                // added.
                                List<int> panelistIds =
                                          panelistProfilingDataManager.PanelistByCriteriaGet(
                                              (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                              "", hybrideCriteriaExpressionElementsEntity.OperatorText,
                                              hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                              operatorType, sampleId);
                                // The row is added even when the lookup returns null.
                                if (panelistIds != null)
                                {
                                    queryOutputObj.PanelistIds = panelistIds;
                                }
                                queryOutputList.Add(queryOutputObj);
                            }
                            else
                            {
                                // Every other category fetches its operator list by the question
                                // id itself, under the key QuestionId, rather than going through
                                // an internal field.
                                list = new List<KeyValuePair<string, dynamic>>();
                                list.Add(new KeyValuePair<string, dynamic>("QuestionId",
                                    hybrideCriteriaExpressionElementsEntity.QuestionId));
                                queryOperators = operatorManager.OperatorGet(list);
                                // The answer-less operators get the same empty-answer lookup as in
                                // the internal-field path.
                                if (hybrideCriteriaExpressionElementsEntity.OperatorText == "Is filled" || hybrideCriteriaExpressionElementsEntity.OperatorText == "Is not filled")
                                {

                                    List<int> panelistIds =
                                        panelistProfilingDataManager.PanelistByCriteriaGet(
                                            (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)), "",
                                            hybrideCriteriaExpressionElementsEntity.OperatorText,
                                            hybrideCriteriaExpressionElementsEntity.Category.ToString(), operatorType,
                                            sampleId);
                                    // A null result is not stored, but the row is still appended.
                                    if (panelistIds != null)
                                    {
                                        queryOutputObj.PanelistIds = panelistIds;
                                    }
                                    queryOutputList.Add(queryOutputObj);
                                }
                                else if (hybrideCriteriaExpressionElementsEntity.OperatorText == "=" || hybrideCriteriaExpressionElementsEntity.OperatorText == "!=")
                                {
                                    // A null operator list means no row for this element.
                                    if (queryOperators != null)
                                    {
                                        // The first operator's type decides the answer argument,
                                        // exactly as in the internal-field path.
                                        int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                        switch (operatorDataType)
                                        {
                                            // Type 0 again ends without adding a row.
                                            case 0:
                                                break;
                                            case 1:
                                            // Types 1 and 2 send AnswerText.
                                            case 2:

                                                List<int> panelistIds =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId);
                                                if (panelistIds != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIds;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            // Type 4 sends AnswerText.
                                            case 4:
                                                List<int> panelistIdsCh =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId);
                                                if (panelistIdsCh != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsCh;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            // Type 3 sends AnswerText.
                                            case 3:
                                                List<int> panelistIdsBool =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId);
                                                if (panelistIdsBool != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsBool;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 8:
                                            case 7:
                                            case 6:
                                                // Unlike the internal-field path, this path has no
                                                // question id 3 exception: types 6, 7 and 8 always
                                                // send AnswerChoiceId as a string.
                                                List<int> panelistIdsMulti =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId);
                                                if (panelistIdsMulti != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsMulti;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Remaining operator texts use the same switch as the = / !=
                                    // branch above.
                                    if (queryOperators != null)
                                    {
                                        // First operator's type again selects the case.
                                        int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                        switch (operatorDataType)
                                        {
                                            // No row is added for type 0.
                                            case 0:
                                                break;
                                            case 1:
                                            case 2:
                                                List<int> panelistIds =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId);
                                                if (panelistIds != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIds;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 4:
                                                List<int> panelistIdsCh =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId);
                                                if (panelistIdsCh != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsCh;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 3:
                                                List<int> panelistIdsBool =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId);
                                                if (panelistIdsBool != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsBool;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 8:
                                            case 7:
                                            case 6:
                                                // Types 6 to 8 send the choice id string, with no
                                                // special question id.
                                                List<int> panelistIdsMulti =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId);
                                                if (panelistIdsMulti != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsMulti;
                                                }
                                                // The row is appended after the multi-choice lookup.
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                        }
                                    }
                                }
                            }
                            //this is  check from saved campaign
                        }
                        else if (campaignID != 0 || emailCommuniqueId!=0)
                        {
                            // Campaign and email scope: the same branches as the sample scope, but
                            // every panelist lookup also receives campaignID and
                            // emailCommuniqueId. sampleId is passed as well and is always 0 here,
                            // because any non-zero sampleId took the branch above.
                            if (operatorType.Trim() == "Internal Fields")
                            {
                                list = new List<KeyValuePair<string, dynamic>>();
                                list.Add(new KeyValuePair<string, dynamic>("ID", hybrideCriteriaExpressionElementsEntity.QuestionId));
                                // The internal field is found by the element's QuestionId, just as
                                // in the sample scope.
                                internalQuestions = internalFieldManager.InternalFieldsGet(list);
                                if (internalQuestions != null)
                                {
                                    InternalFields internaQuestionType = internalQuestions.FirstOrDefault();
                                    if (internaQuestionType != null)
                                    {
                                        list = new List<KeyValuePair<string, dynamic>>();
                                        list.Add(new KeyValuePair<string, dynamic>("QuestionTypeId",
                                            internaQuestionType.QuestionTypeId));
                                        // The operator list comes from the internal field's
                                        // QuestionTypeId.
                                        queryOperators = operatorManager.OperatorGet(list);
                                        if (hybrideCriteriaExpressionElementsEntity.OperatorText == "Is filled" || hybrideCriteriaExpressionElementsEntity.OperatorText == "Is not filled")
                                        {
                                            // The answer-less operators pass an empty answer
                                            // together with both scope ids. For example,
                                            // campaignID 9 and emailCommuniqueId 0 are forwarded
                                            // unchanged as 9 and 0.
                                            List<int> panelistIds =
                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)), "",
                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(), operatorType,
                                                    sampleId, campaignID, emailCommuniqueId);
                                            if (panelistIds != null)
                                            {
                                                queryOutputObj.PanelistIds = panelistIds;
                                            }
                                            queryOutputList.Add(queryOutputObj);
                                        }
                                        else if (hybrideCriteriaExpressionElementsEntity.OperatorText == "=" || hybrideCriteriaExpressionElementsEntity.OperatorText == "!=")
                                        {
                                            // A null operator list again drops the element.
                                            if (queryOperators != null)
                                            {
                                                // The first operator's QuestionTypeID picks the
                                                // argument, as in the sample scope.
                                                int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                                switch (operatorDataType)
                                                {
                                                    // Type 0 produces no row in this scope either.
                                                    case 0:
                                                        break;
                                                    case 1:
                                                    case 2:

                                                        // Types 1 and 2 send AnswerText with the campaign
                                                        // and communique ids.
                                                        List<int> panelistIds =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId, campaignID, emailCommuniqueId);
                                                        if (panelistIds != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIds;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Type 4 sends AnswerText with both scope ids.
                                                    case 4:
                                                        List<int> panelistIdsCh =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId, campaignID, emailCommuniqueId);
                                                        if (panelistIdsCh != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsCh;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Type 3 sends AnswerText with both scope ids.
                                                    case 3:
                                                        List<int> panelistIdsBool =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId, campaignID, emailCommuniqueId);
                                                        if (panelistIdsBool != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsBool;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // The multi-choice types keep the question id 3
                                                    // exception in this scope too.
                                                    case 8:
                                                    case 7:
                                                    case 6:
                                                        List<int> panelistIdsMulti;
                                                        // A question id other than 3 sends AnswerChoiceId as
                                                        // a string.
                                                        if (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId) != 3)
                                                        {

                                                            panelistIdsMulti =
                                                                 panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                     (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                     (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                                     hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                     hybrideCriteriaExpressionElementsEntity.Category
                                                                         .ToString(), operatorType,
                                                                     sampleId, campaignID, emailCommuniqueId);
                                                        }
                                                        else
                                                        {
                                                            // Question id 3 sends the answer text.
                                                            panelistIdsMulti =
                                                                 panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                     (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                     (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                     hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                     hybrideCriteriaExpressionElementsEntity.Category
                                                                         .ToString(), operatorType,
                                                                     sampleId, campaignID, emailCommuniqueId);

                                                        }

                                                        // Both choices share this null check and Add.
                                                        if (panelistIdsMulti != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsMulti;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Other operator texts share the = / != dispatch.
                                            if (queryOperators != null)
                                            {
                                                // First operator's type again chooses the case.
                                                int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                                switch (operatorDataType)
                                                {
                                                    case 0:
                                                        break;
                                                    case 1:
                                                    case 2:
                                                        List<int> panelistIds =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId, campaignID, emailCommuniqueId);
                                                        if (panelistIds != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIds;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Type 4 sends AnswerText with the campaign and
                                                    // communique ids.
                                                    case 4:
                                                        List<int> panelistIdsCh =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId, campaignID, emailCommuniqueId);
                                                        if (panelistIdsCh != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsCh;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Type 3 sends AnswerText with the campaign and
                                                    // communique ids.
                                                    case 3:
                                                        List<int> panelistIdsBool =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType, sampleId, campaignID, emailCommuniqueId);
                                                        if (panelistIdsBool != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsBool;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Types 6 to 8 with the question id 3 exception.
                                                    case 8:
                                                    case 7:
                                                    case 6:
                                                        List<int> panelistIdsMulti;
                                                        // A non-3 question id sends the choice id string.
                                                        if (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId) != 3)
                                                        {
                                                            panelistIdsMulti =
                                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                    (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                    operatorType, sampleId, campaignID, emailCommuniqueId);
                                                        }
                                                        else
                                                        {
                                                            // Question id 3 sends the answer text.
                                                            panelistIdsMulti =
                                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                    (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                    operatorType, sampleId, campaignID, emailCommuniqueId);

                                                        }
                                                        // The null result is not stored, but the row is
                                                        // added.
                                                        if (panelistIdsMulti != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsMulti;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (operatorType.Trim() == "Hybrid")
                            {
                                // Hybrid in campaign scope: an empty answer, both scope ids, and
                                // always one row.
                                List<int> panelistIds =
                                          panelistProfilingDataManager.PanelistByCriteriaGet(
                                              (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                              "", hybrideCriteriaExpressionElementsEntity.OperatorText,
                                              hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                              operatorType, sampleId, campaignID, emailCommuniqueId);
                                if (panelistIds != null)
                                {
                                    queryOutputObj.PanelistIds = panelistIds;
                                }
                                queryOutputList.Add(queryOutputObj);
                            }
                            else
                            {
                                // Non-internal, non-hybrid categories fetch operators by
                                // QuestionId.
                                list = new List<KeyValuePair<string, dynamic>>();
                                list.Add(new KeyValuePair<string, dynamic>("QuestionId",
                                    hybrideCriteriaExpressionElementsEntity.QuestionId));
                                queryOperators = operatorManager.OperatorGet(list);
                                // Answer-less operators send an empty answer with both scope ids.
                                if (hybrideCriteriaExpressionElementsEntity.OperatorText == "Is filled" || hybrideCriteriaExpressionElementsEntity.OperatorText == "Is not filled")
                                {
                                    List<int> panelistIds =
                                        panelistProfilingDataManager.PanelistByCriteriaGet(
                                            (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)), "",
                                            hybrideCriteriaExpressionElementsEntity.OperatorText,
                                            hybrideCriteriaExpressionElementsEntity.Category.ToString(), operatorType,
                                            sampleId, campaignID, emailCommuniqueId);
                                    if (panelistIds != null)
                                    {
                                        queryOutputObj.PanelistIds = panelistIds;
                                    }
                                    queryOutputList.Add(queryOutputObj);
                                }
                                else if (hybrideCriteriaExpressionElementsEntity.OperatorText == "=" || hybrideCriteriaExpressionElementsEntity.OperatorText == "!=")
                                {
                                    // A null operator list drops the element.
                                    if (queryOperators != null)
                                    {
                                        // The first operator type chooses the case.
                                        int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                        switch (operatorDataType)
                                        {
                                            case 0:
                                                break;
                                            case 1:
                                            case 2:

                                                List<int> panelistIds =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId, campaignID, emailCommuniqueId);
                                                if (panelistIds != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIds;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 4:
                                                List<int> panelistIdsCh =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId, campaignID, emailCommuniqueId);
                                                if (panelistIdsCh != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsCh;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 3:
                                                List<int> panelistIdsBool =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId, campaignID, emailCommuniqueId);
                                                if (panelistIdsBool != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsBool;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 8:
                                            case 7:
                                            case 6:
                                                // Types 6 to 8 always send the choice id on this
                                                // path.
                                                List<int> panelistIdsMulti =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId, campaignID, emailCommuniqueId);
                                                if (panelistIdsMulti != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsMulti;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other operator text reuses the same dispatch.
                                    if (queryOperators != null)
                                    {
                                        // The first operator type chooses the case.
                                        int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                        switch (operatorDataType)
                                        {
                                            case 0:
                                                break;
                                            case 1:
                                            case 2:
                                                List<int> panelistIds =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId, campaignID, emailCommuniqueId);
                                                if (panelistIds != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIds;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 4:
                                                List<int> panelistIdsCh =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId, campaignID, emailCommuniqueId);
                                                if (panelistIdsCh != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsCh;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 3:
                                                List<int> panelistIdsBool =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId, campaignID, emailCommuniqueId);
                                                if (panelistIdsBool != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsBool;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 8:
                                            case 7:
                                            case 6:
                                                // The choice id string is sent for types 6 to 8.
                                                List<int> panelistIdsMulti =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType, sampleId, campaignID, emailCommuniqueId);
                                                if (panelistIdsMulti != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsMulti;
                                                }
                                                // The row is appended after the lookup.
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                        }
                                    }
                                }
                            }
                            //this is in case related to SpecificUser and segment
                        }
                        else
                        {
                            
                            // Unscoped path, reached only when sampleId, campaignID and
                            // emailCommuniqueId are all 0. The structure is the same, but
                            // PanelistByCriteriaGet receives only the question id, answer,
                            // operator text, category and category name.
                            if (operatorType.Trim() == "Internal Fields")
                            {
                                list = new List<KeyValuePair<string, dynamic>>();
                                list.Add(new KeyValuePair<string, dynamic>("ID", hybrideCriteriaExpressionElementsEntity.QuestionId));
                                // The internal field is found by the element's QuestionId.
                                internalQuestions = internalFieldManager.InternalFieldsGet(list);
                                if (internalQuestions != null)
                                {
                                    InternalFields internaQuestionType = internalQuestions.FirstOrDefault();
                                    if (internaQuestionType != null)
                                    {
                                        list = new List<KeyValuePair<string, dynamic>>();
                                        list.Add(new KeyValuePair<string, dynamic>("QuestionTypeId",
                                            internaQuestionType.QuestionTypeId));
                                        // The operator list comes from the internal field's
                                        // QuestionTypeId.
                                        queryOperators = operatorManager.OperatorGet(list);
                                        if (hybrideCriteriaExpressionElementsEntity.OperatorText == "Is filled" || hybrideCriteriaExpressionElementsEntity.OperatorText == "Is not filled")
                                        {

                                            // Answer-less operators send an empty answer and no
                                            // scope ids.
                                            List<int> panelistIds =
                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)), "",
                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(), operatorType);
                                            if (panelistIds != null)
                                            {
                                                queryOutputObj.PanelistIds = panelistIds;
                                            }
                                            queryOutputList.Add(queryOutputObj);
                                        }
                                        else if (hybrideCriteriaExpressionElementsEntity.OperatorText == "=" || hybrideCriteriaExpressionElementsEntity.OperatorText == "!=")
                                        {
                                            // A null operator list drops the element.
                                            if (queryOperators != null)
                                            {
                                                // The first operator's type chooses the case.
                                                int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                                switch (operatorDataType)
                                                {
                                                    // Type 0 gives no row.
                                                    case 0:
                                                        break;
                                                    case 1:
                                                    case 2:

                                                        // Types 1 and 2 send AnswerText without scope ids.
                                                        List<int> panelistIds =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType);
                                                        if (panelistIds != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIds;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    case 4:
                                                        // Type 4 sends AnswerText without scope ids.
                                                        List<int> panelistIdsCh =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType);
                                                        if (panelistIdsCh != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsCh;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    case 3:
                                                        // Type 3 sends AnswerText without scope ids.
                                                        List<int> panelistIdsBool =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType);
                                                        if (panelistIdsBool != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsBool;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    // Multi-choice types with the question id 3
                                                    // exception, unscoped.
                                                    case 8:
                                                    case 7:
                                                    case 6:
                                                        List<int> panelistIdsMulti;
                                                        // A non-3 question id sends the choice id string.
                                                        if (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId) != 3)
                                                        {

                                                            panelistIdsMulti =
                                                                 panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                     (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                     (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                                     hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                     hybrideCriteriaExpressionElementsEntity.Category
                                                                         .ToString(), operatorType);
                                                        }
                                                        else
                                                        {
                                                            // Question id 3 sends the answer text.
                                                            panelistIdsMulti =
                                                                 panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                     (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                     (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                     hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                     hybrideCriteriaExpressionElementsEntity.Category
                                                                         .ToString(), operatorType);

                                                        }

                                                        // Shared null check and Add.
                                                        if (panelistIdsMulti != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsMulti;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Remaining operator texts use the same dispatch.
                                            if (queryOperators != null)
                                            {
                                                // The first operator's type chooses the case.
                                                int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                                switch (operatorDataType)
                                                {
                                                    case 0:
                                                        break;
                                                    case 1:
                                                    case 2:
                                                        List<int> panelistIds =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType);
                                                        if (panelistIds != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIds;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    case 4:
                                                        List<int> panelistIdsCh =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType);
                                                        if (panelistIdsCh != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsCh;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    case 3:
                                                        List<int> panelistIdsBool =
                                                            panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                operatorType);
                                                        if (panelistIdsBool != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsBool;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                    case 8:
                                                    case 7:
                                                    case 6:
                                                        // Types 6 to 8 in the unscoped fallback branch.
                                                        List<int> panelistIdsMulti;
                                                        // A question id other than 3 sends AnswerChoiceId,
                                                        // so a choice of 21 is passed as "21".
                                                        if (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId) != 3)
                                                        {
                                                            panelistIdsMulti =
                                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                    (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                    operatorType);
                                                        }
                                                        else
                                                        {
                                                            // Question id 3 sends the answer text.
                                                            panelistIdsMulti =
                                                                panelistProfilingDataManager.PanelistByCriteriaGet(
                                                                    (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                                    (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                                    hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                                    hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                                    operatorType);

                                                        }
                                                        // Shared null check and Add.
                                                        if (panelistIdsMulti != null)
                                                        {
                                                            queryOutputObj.PanelistIds = panelistIdsMulti;
                                                        }
                                                        queryOutputList.Add(queryOutputObj);
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (operatorType.Trim() == "Hybrid")
                            {
                                // Hybrid without scope: an empty answer, no scope ids, and always
                                // one row.
                                List<int> panelistIds =
                                          panelistProfilingDataManager.PanelistByCriteriaGet(
                                              (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                              "", hybrideCriteriaExpressionElementsEntity.OperatorText,
                                              hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                              operatorType);
                                if (panelistIds != null)
                                {
                                    queryOutputObj.PanelistIds = panelistIds;
                                }
                                queryOutputList.Add(queryOutputObj);
                            }
                            else
                            {
                                // Other categories fetch operators by QuestionId.
                                list = new List<KeyValuePair<string, dynamic>>();
                                list.Add(new KeyValuePair<string, dynamic>("QuestionId",
                                    hybrideCriteriaExpressionElementsEntity.QuestionId));
                                queryOperators = operatorManager.OperatorGet(list);
                                // Answer-less operators send an empty answer, unscoped.
                                if (hybrideCriteriaExpressionElementsEntity.OperatorText == "Is filled" || hybrideCriteriaExpressionElementsEntity.OperatorText == "Is not filled")
                                {

                                    List<int> panelistIds =
                                        panelistProfilingDataManager.PanelistByCriteriaGet(
                                            (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)), "",
                                            hybrideCriteriaExpressionElementsEntity.OperatorText,
                                            hybrideCriteriaExpressionElementsEntity.Category.ToString(), operatorType);
                                    if (panelistIds != null)
                                    {
                                        queryOutputObj.PanelistIds = panelistIds;
                                    }
                                    queryOutputList.Add(queryOutputObj);
                                }
                                else if (hybrideCriteriaExpressionElementsEntity.OperatorText == "=" || hybrideCriteriaExpressionElementsEntity.OperatorText == "!=")
                                {
                                    // A null operator list drops the element.
                                    if (queryOperators != null)
                                    {
                                        // The first operator's type chooses the case.
                                        int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                        switch (operatorDataType)
                                        {
                                            // Type 0 gives no row.
                                            case 0:
                                                break;
                                            case 1:
                                            case 2:

                                                List<int> panelistIds =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType);
                                                if (panelistIds != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIds;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 4:
                                                List<int> panelistIdsCh =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType);
                                                if (panelistIdsCh != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsCh;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 3:
                                                List<int> panelistIdsBool =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType);
                                                if (panelistIdsBool != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsBool;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 8:
                                            case 7:
                                            case 6:
                                                // Types 6 to 8 always send the choice id string
                                                // here.
                                                List<int> panelistIdsMulti =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType);
                                                if (panelistIdsMulti != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsMulti;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other operator text uses the same dispatch.
                                    if (queryOperators != null)
                                    {
                                        // The first operator's type chooses the case.
                                        int operatorDataType = queryOperators.FirstOrDefault().QuestionTypeID;
                                        switch (operatorDataType)
                                        {
                                            case 0:
                                                break;
                                            case 1:
                                            case 2:
                                                List<int> panelistIds =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType);
                                                if (panelistIds != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIds;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 4:
                                                List<int> panelistIdsCh =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType);
                                                if (panelistIdsCh != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsCh;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 3:
                                                List<int> panelistIdsBool =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerText),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType);
                                                if (panelistIdsBool != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsBool;
                                                }
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                            case 8:
                                            case 7:
                                            case 6:
                                                // The choice id string is sent for types 6 to 8.
                                                List<int> panelistIdsMulti =
                                                    panelistProfilingDataManager.PanelistByCriteriaGet(
                                                        (Convert.ToInt32(hybrideCriteriaExpressionElementsEntity.QuestionId)),
                                                        (hybrideCriteriaExpressionElementsEntity.AnswerChoiceId.ToString()),
                                                        hybrideCriteriaExpressionElementsEntity.OperatorText,
                                                        hybrideCriteriaExpressionElementsEntity.Category.ToString(),
                                                        operatorType);
                                                if (panelistIdsMulti != null)
                                                {
                                                    queryOutputObj.PanelistIds = panelistIdsMulti;
                                                }
                                                // The last append point for an element on the
                                                // unscoped path.
                                                queryOutputList.Add(queryOutputObj);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                //create log file
                ExceptionLogger.Log(ex);
                // The bare throw keeps the original stack trace after logging. Because the
                // exception leaves the method, rows built so far are discarded and the caller
                // never receives a partial list.
                throw;
            }
            // Reached only when no exception occurs. The list holds rows in element order, with
            // each element appearing at most once.
            return queryOutputList;
        }

    }
}
