/*
 * Builds report rows for the stored criteria-expression elements that match a caller's filter.
 * Each surviving element becomes one QueryOutput holding its question, operator and answer, plus
 * the panelist ids returned by PanelistProfilingDataManager. Both methods follow the same path:
 * fetch the elements with the inherited Get, resolve each element's category name through
 * QuestionCategoryManager, then route by that name ("Internal Fields", "Hybrid" or anything else).
 * Within a route, the operator text and the QuestionTypeID of the first operator record decide
 * which answer value is sent. The first method forwards a market id and records a total base count
 * returned through an out parameter; the second calls a ForNewBucket variant that takes neither.
 * Any exception is logged and rethrown, so callers receive either the finished list or the
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMSBL.Manager
{
    /// <summary>
    /// Represents a collection of business entity objects of <c>HybrideCriteriaExpressionElements</c> type.
    /// </summary>
    public partial class HybrideCriteriaExpressionElementsManager : BaseParentChildEntity<Entity.HybrideCriteriaExpressionElements>
    {

        /// <summary>
        /// Returns at most one QueryOutput per element, in the order Get returns the elements, and
        /// passes Marketid unchanged into every count call. The list parameter is read only by the
        /// first Get call. Later assignments to it point the local variable at new filter lists, so
        /// the caller's list object is neither cleared nor appended to.
        /// </summary>
        public List<Entity.QueryOutput> HybrideCriteriaExpressionElementsForReportGet(List<KeyValuePair<string, object>> list,int Marketid)
        {
            // Set on this manager before Get runs so the inherited lookup sees it enabled. This
            // method never sets it back to false.
            AppendGetSetAfterProcName = true;
            // The helper managers are locals created on every call, so nothing from them is shared
            // between calls of this method.
            OperatorManager operatorManager = new OperatorManager();
            PanelistProfilingDataManager panelistprofilingdataManager = new PanelistProfilingDataManager();
            QuestionCategoryManager questionCategorymanager = new QuestionCategoryManager();
            Entity.QueryOutput queryOutput = null;
            List<Entity.Operator> OperatorList;
            // Declared outside the loop, so the category name stays from one element to the next
            // unless the category lookup below replaces it. It starts empty before the first
            // element.
            string Category = string.Empty;
            List<Entity.QuestionCategory> questioncatoryList;
            // Created up front so the method returns an empty list, not null, when Get finds
            // nothing or no element qualifies for a row.
            List<Entity.QueryOutput> queryoutputreultlist = new List<Entity.QueryOutput>();
            // This starting list is replaced by the InternalFieldsGet result inside the "Internal
            // Fields" route and is not read anywhere else.
            List<Entity.InternalFields> InternalFieldList = new List<Entity.InternalFields>();
            InternalFieldManager internaFieldmanager = new InternalFieldManager();
            // Everything that can fail (lookups, conversions, count calls) sits inside this try,
            // so any failure reaches the log-and-rethrow handler at the end.
            try
            {
                // Loads the elements that match the caller's filter pairs through the inherited
                // Get, with AppendGetSetAfterProcName already enabled.
                List<Entity.HybrideCriteriaExpressionElements> HybrideCriteriaExpressionElements = Get(list);
                // A null or empty element list skips the whole loop, leaving the result list
                // empty.
                if (HybrideCriteriaExpressionElements != null && HybrideCriteriaExpressionElements.Count > 0)
                {
                    // Elements are processed one at a time and share only Category between
                    // iterations. A continue below drops the current element without adding its
                    // row.
                    foreach (Entity.HybrideCriteriaExpressionElements hybridecatoryelement in HybrideCriteriaExpressionElements)
                    {
                        // A fresh QueryOutput per element, so rows never share ids or counts. The
                        // display fields are copied before any lookup, so every row that is later
                        // added carries them whatever route it takes.
                        queryOutput = new Entity.QueryOutput();
                        queryOutput.QuestionId = hybridecatoryelement.QuestionId;
                        queryOutput.QuestionText = hybridecatoryelement.QuestionText;
                        queryOutput.OperatorText = hybridecatoryelement.OperatorText;
                        queryOutput.AnswerId = hybridecatoryelement.AnswerChoiceId;
                        queryOutput.AnswerText = hybridecatoryelement.AnswerText;
                        // Questioncategory keeps the category id as text, while
                        // QuestioncategoryText below gets the resolved name. For example, an
                        // element with Category 5 whose category record is named "Hybrid" gets "5"
                        // here and "Hybrid" there.
                        queryOutput.Questioncategory = hybridecatoryelement.Category.ToString();

                        // Points the local filter variable at a new list. The caller's list was
                        // already consumed by Get and is left as it was.
                        list = new List<KeyValuePair<string, object>>();
                        list.Add(new KeyValuePair<string, object>("ID", hybridecatoryelement.Category));
                        
                        // Looks up the category record by the element's Category id, passed under
                        // the key "ID".
                        questioncatoryList = questionCategorymanager.QuestionCategoryGet(list);
                        if (questioncatoryList != null)
                        {
                            // Only the first returned record's CategoryName is used, and any
                            // further records are ignored.
                            Category = questioncatoryList.FirstOrDefault().CategoryName;
                        }
                        // Assigned even when the lookup returned null; in that case it holds
                        // whatever name Category kept from the previous element.
                        queryOutput.QuestioncategoryText = Category;
                        // Trim removes surrounding whitespace, but == is an ordinal,
                        // case-sensitive comparison. So " Internal Fields " takes this route while
                        // "internal fields" falls through to the default route.
                        if (Category.Trim() == "Internal Fields")
                        {
                            // Internal fields are looked up by the element's QuestionId sent under
                            // the key "ID". The default route instead sends QuestionId under the
                            // key "QuestionId" to the operator lookup.
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("ID", hybridecatoryelement.QuestionId));
                            InternalFieldList = internaFieldmanager.InternalFieldsGet(list);
                            // When InternalFieldsGet returns null, this element adds no row.
                            if (InternalFieldList != null)
                            {
                                // An empty internal-field list yields null here, which also leaves
                                // the element without a row.
                                Entity.InternalFields internalfields = InternalFieldList.FirstOrDefault();
                                if (internalfields != null)
                                {
                                    list = new List<KeyValuePair<string, object>>();
                                    // Operators for an internal field are fetched by the field's
                                    // QuestionTypeId, not by question id, so the routing type
                                    // below comes from the field's own type.
                                    list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalfields.QuestionTypeId));
                                    OperatorList = operatorManager.OperatorGet(list);
                                    // Presence tests send an empty answer string and never read
                                    // OperatorList. Such elements get a row even when OperatorGet
                                    // returned null.
                                    if (hybridecatoryelement.OperatorText == "Is filled" || hybridecatoryelement.OperatorText == "Is not filled")
                                    {
                                        int tcount;
                                        // Arguments in order: question id converted to int, answer
                                        // value, operator text, category id as text, resolved
                                        // category name and market id. The total base count comes
                                        // back through tcount.
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), "", hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid,out tcount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;                                           
                                        }
                                        // The count is stored even when panelistIds is null, so a
                                        // row can carry a count without any ids.
                                        queryOutput.TotalPanelistBaseCount = tcount;
                                        // Each handled branch adds its row exactly once, after the
                                        // ids and count have been filled in.
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (hybridecatoryelement.OperatorText == "=" || hybridecatoryelement.OperatorText == "!=")
                                    {
                                        // For "=" and "!=", a null operator list means no count
                                        // call is made and the element adds no row.
                                        if (OperatorList != null)
                                        {
                                            // The routing value is the QuestionTypeID of the first
                                            // operator record, not a field of the element. Type
                                            // ids other than 0, 1, 2, 3, 4, 6, 7 and 8 match no
                                            // branch below, so such an element ends its iteration
                                            // without a row.
                                            int TypeId = OperatorList.FirstOrDefault().QuestionTypeID;
                                            if (TypeId == 0)
                                            {
                                                // Type id 0 drops the element at once: no count call
                                                // is made and its prepared row is discarded.
                                                continue;
                                            }
                                            else if (TypeId == 2 || TypeId == 1)
                                            {
                                                int tcount;
                                                // Types 1 and 2 send the element's AnswerText as the
                                                // answer value, together with the resolved category
                                                // name.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid, out tcount);
                                               
                                                if (panelistIds != null)
                                                {                                                
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryOutput.TotalPanelistBaseCount = tcount;
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 4)
                                            {
                                                int tcount;
                                     
                                                // Type 4 makes a call with exactly the same
                                                // arguments as types 1 and 2, kept in a separate
                                                // branch.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid, out tcount);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryOutput.TotalPanelistBaseCount = tcount;
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 3)
                                            {
                                                int tcount;
                                                // Type 3 also sends AnswerText, with arguments
                                                // identical to the branches above it.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid, out tcount);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryOutput.TotalPanelistBaseCount = tcount;
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 8 || TypeId == 7 || TypeId == 6)
                                            {
                                                int tcount;
                                                // Types 6, 7 and 8 send the answer choice id
                                                // converted to text instead of AnswerText. For
                                                // example, AnswerChoiceId 12 is sent as "12".
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerChoiceId.ToString(), hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid, out tcount);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryOutput.TotalPanelistBaseCount = tcount;
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any operator text other than the presence tests and "="
                                        // or "!=" arrives here. It follows the same type-id
                                        // routing as the equality branch, and the operator text is
                                        // passed through as given.
                                        if (OperatorList != null)
                                        {
                                            int TypeId = OperatorList.FirstOrDefault().QuestionTypeID;
                                            // As in the equality branch, type id 0 drops the
                                            // element, and unmatched type ids leave it without a
                                            // row.
                                            if (TypeId == 0)
                                            {
                                                continue;
                                            }
                                            else if (TypeId == 2 || TypeId == 1)
                                            {
                                                int tcount;

                                                // Types 1 and 2 again pass AnswerText and the
                                                // resolved category name along with the market id.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid, out tcount);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryOutput.TotalPanelistBaseCount = tcount;
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 4)
                                            {
                                                int tcount;
                                              
                                                // Type 4 repeats the type 1 and 2 call with
                                                // identical arguments.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid,out tcount);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryOutput.TotalPanelistBaseCount = tcount;
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 3)
                                            {
                                                int tcount;
                                                // Type 3 repeats the same AnswerText call.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid, out tcount);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryOutput.TotalPanelistBaseCount = tcount;
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 8 || TypeId == 7 || TypeId == 6)
                                            {
                                                int tcount;
                                                // Types 6 to 8 again pass the choice id as text,
                                                // while every other handled type passes AnswerText.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerChoiceId.ToString(), hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category, Marketid,out tcount);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryOutput.TotalPanelistBaseCount = tcount;
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (Category.Trim() == "Hybrid")
                        {
                            int tcount;
                            // Hybrid elements make one count call with AnswerText and no operator
                            // or type lookup, so every hybrid element that reaches here yields a
                            // row. The category id is formatted with ToString here rather than
                            // ToStringSafe.
                            List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToString(), Category, Marketid,out tcount);
                            if (panelistIds != null)
                            {
                                queryOutput.PanelistIds = panelistIds;
                            }
                            queryOutput.TotalPanelistBaseCount = tcount;
                            // Added regardless of whether ids were returned; only the count from
                            // tcount is always set.
                            queryoutputreultlist.Add(queryOutput);
                        }
                        else
                        {


                            // Default route for every other category name, including an empty one.
                            // Operators are fetched by the element's QuestionId rather than by a
                            // type id.
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("QuestionId", hybridecatoryelement.QuestionId));
                            OperatorList = operatorManager.OperatorGet(list);
                            if (hybridecatoryelement.OperatorText == "Is filled" || hybridecatoryelement.OperatorText == "Is not filled")
                            {
                                int tCount;
                                // Throughout this route the category-name argument is an empty
                                // string, while the category id is still sent as text and the
                                // market id is forwarded.
                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), "", hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid,out tCount);
                                if (panelistIds != null)
                                {
                                    queryOutput.PanelistIds = panelistIds;
                                }
                                // The count from tCount is stored whether or not ids came back.
                                queryOutput.TotalPanelistBaseCount = tCount;
                                queryoutputreultlist.Add(queryOutput);
                            }
                            else if (hybridecatoryelement.OperatorText == "=" || hybridecatoryelement.OperatorText == "!=")
                            {
                                if (OperatorList != null)
                                {
                                    // The routing type comes from the first operator returned for
                                    // this question id.
                                    int TypeId = OperatorList.FirstOrDefault().QuestionTypeID;
                                    if (TypeId == 0)
                                    {
                                        // Type id 0 drops the element; unmatched type ids also end
                                        // the iteration without a row.
                                        continue;
                                    }
                                    else if (TypeId == 2 || TypeId == 1)
                                    {
                                        int tCount;
                                        // Types 1 and 2 send AnswerText with an empty category
                                        // name.
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid, out tCount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryOutput.TotalPanelistBaseCount = tCount;
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 4)
                                    {
                                        int tCount;
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid, out tCount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryOutput.TotalPanelistBaseCount = tCount;
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 3)
                                    {
                                        int tCount;
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid, out tCount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryOutput.TotalPanelistBaseCount = tCount;
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 8 || TypeId == 7 || TypeId == 6)
                                    {
                                        int tCount;
                                        // Types 6 to 8 send the answer choice id as text, for
                                        // example 12 as "12".
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerChoiceId.ToString(), hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid, out tCount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryOutput.TotalPanelistBaseCount = tCount;
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                }
                            }
                            else
                            {
                                if (OperatorList != null)
                                {
                                    // Non-equality operators use the same type-id routing against
                                    // the question's first operator record.
                                    int TypeId = OperatorList.FirstOrDefault().QuestionTypeID;
                                    if (TypeId == 0)
                                    {
                                        // Type id 0 skips the element here as well.
                                        continue;
                                    }
                                    else if (TypeId == 2 || TypeId == 1)
                                    {
                                        int tCount;
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid, out tCount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryOutput.TotalPanelistBaseCount = tCount;
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 4)
                                    {
                                        int tCount;
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid, out tCount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryOutput.TotalPanelistBaseCount = tCount;
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 3)
                                    {
                                        int tCount;
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid, out tCount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryOutput.TotalPanelistBaseCount = tCount;
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 8 || TypeId == 7 || TypeId == 6)
                                    {
                                        int tCount;
                                        // Choice-id text again replaces AnswerText for types 6 to
                                        // 8 in this last branch.
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGet(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerChoiceId.ToString(), hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "",Marketid,out tCount);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryOutput.TotalPanelistBaseCount = tCount;
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                }
                            }
                        }
                    }
                  }
            }
            catch (Exception ex)
            {
                // Logs the exception, then throw; rethrows it with its original stack trace, so no
                // partial result list ever reaches the caller.
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            // Reached only when no exception occurred; the list may be empty but is never null.
            return queryoutputreultlist;
        }


        /// <summary>
        /// Follows the same lookup and routing as HybrideCriteriaExpressionElementsForReportGet but
        /// calls PanelistByCountCriteriaGetForNewBucket. That call takes no market id and returns
        /// no base count, so TotalPanelistBaseCount is never set by this method.
        /// </summary>
        public List<Entity.QueryOutput> HybrideCriteriaExpressionElementsForReportGetForNewBucket(List<KeyValuePair<string, object>> list)
        {
            // Enabled before Get as in the report method and likewise left enabled afterwards.
            AppendGetSetAfterProcName = true;
            OperatorManager operatorManager = new OperatorManager();
            PanelistProfilingDataManager panelistprofilingdataManager = new PanelistProfilingDataManager();
            QuestionCategoryManager questionCategorymanager = new QuestionCategoryManager();
            Entity.QueryOutput queryOutput = null;
            List<Entity.Operator> OperatorList;
            string Category = string.Empty;
            List<Entity.QuestionCategory> questioncatoryList;
            List<Entity.QueryOutput> queryoutputreultlist = new List<Entity.QueryOutput>();
            List<Entity.InternalFields> InternalFieldList = new List<Entity.InternalFields>();
            InternalFieldManager internaFieldmanager = new InternalFieldManager();
            try
            {
                // Loads the elements for the caller's filter; a null or empty result skips the
                // loop and returns an empty list.
                List<Entity.HybrideCriteriaExpressionElements> HybrideCriteriaExpressionElements = Get(list);
                if (HybrideCriteriaExpressionElements != null && HybrideCriteriaExpressionElements.Count > 0)
                {
                    foreach (Entity.HybrideCriteriaExpressionElements hybridecatoryelement in HybrideCriteriaExpressionElements)
                    {
                        queryOutput = new Entity.QueryOutput();
                        queryOutput.QuestionId = hybridecatoryelement.QuestionId;
                        queryOutput.QuestionText = hybridecatoryelement.QuestionText;
                        queryOutput.OperatorText = hybridecatoryelement.OperatorText;
                        queryOutput.AnswerId = hybridecatoryelement.AnswerChoiceId;
                        queryOutput.AnswerText = hybridecatoryelement.AnswerText;
                        queryOutput.Questioncategory = hybridecatoryelement.Category.ToString();

                        // Replaces the local filter reference only; the caller's list is not
                        // touched.
                        list = new List<KeyValuePair<string, object>>();
                        list.Add(new KeyValuePair<string, object>("ID", hybridecatoryelement.Category));

                        questioncatoryList = questionCategorymanager.QuestionCategoryGet(list);
                        if (questioncatoryList != null)
                        {
                            // Only the first category record's name is used, and Category keeps
                            // its previous value when the lookup returns null.
                            Category = questioncatoryList.FirstOrDefault().CategoryName;
                        }
                        queryOutput.QuestioncategoryText = Category;
                        // Same ordinal, case-sensitive match after Trim as in the report method.
                        if (Category.Trim() == "Internal Fields")
                        {
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("ID", hybridecatoryelement.QuestionId));
                            InternalFieldList = internaFieldmanager.InternalFieldsGet(list);
                            if (InternalFieldList != null)
                            {
                                Entity.InternalFields internalfields = InternalFieldList.FirstOrDefault();
                                if (internalfields != null)
                                {
                                    list = new List<KeyValuePair<string, object>>();
                                    list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalfields.QuestionTypeId));
                                    // Operators are fetched by the internal field's
                                    // QuestionTypeId, so routing depends on the field's type.
                                    OperatorList = operatorManager.OperatorGet(list);
                                    if (hybridecatoryelement.OperatorText == "Is filled" || hybridecatoryelement.OperatorText == "Is not filled")
                                    {
                                        // Takes the first five arguments of the report variant:
                                        // question id as int, answer value, operator text,
                                        // category id text and category name. Presence tests send
                                        // an empty answer.
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), "", hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        // Only PanelistIds can be filled; the row is added even
                                        // when the call returned null.
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (hybridecatoryelement.OperatorText == "=" || hybridecatoryelement.OperatorText == "!=")
                                    {
                                        // A null operator list leaves an "=" or "!=" element
                                        // without a row.
                                        if (OperatorList != null)
                                        {
                                            int TypeId = OperatorList.FirstOrDefault().QuestionTypeID;
                                            if (TypeId == 0)
                                            {
                                                // Type id 0 drops the element; unmatched type ids
                                                // also add nothing.
                                                continue;
                                            }
                                            else if (TypeId == 2 || TypeId == 1)
                                            {
                                                // Types 1 to 4 send AnswerText with the resolved
                                                // category name.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 4)
                                            {
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 3)
                                            {
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 8 || TypeId == 7 || TypeId == 6)
                                            {
                                                // Types 6 to 8 send the choice id as text.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerChoiceId.ToString(), hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (OperatorList != null)
                                        {
                                            // Other operators reuse the same type routing; type id
                                            // 0 again skips the element.
                                            int TypeId = OperatorList.FirstOrDefault().QuestionTypeID;
                                            if (TypeId == 0)
                                            {
                                                continue;
                                            }
                                            else if (TypeId == 2 || TypeId == 1)
                                            {
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 4)
                                            {
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 3)
                                            {
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                            else if (TypeId == 8 || TypeId == 7 || TypeId == 6)
                                            {
                                                // Choice-id text replaces AnswerText for types 6 to
                                                // 8.
                                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerChoiceId.ToString(), hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), Category);
                                                if (panelistIds != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIds;
                                                }
                                                queryoutputreultlist.Add(queryOutput);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (Category.Trim() == "Hybrid")
                        {
                            // Hybrid elements need no operator lookup and always add a row here,
                            // with the category id formatted by ToString.
                            List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToString(), Category);
                            if (panelistIds != null)
                            {
                                queryOutput.PanelistIds = panelistIds;
                            }
                            queryoutputreultlist.Add(queryOutput);
                        }
                        else
                        {
                            list = new List<KeyValuePair<string, object>>();
                            list.Add(new KeyValuePair<string, object>("QuestionId", hybridecatoryelement.QuestionId));
                            // In the default route, operators are keyed by the element's
                            // QuestionId.
                            OperatorList = operatorManager.OperatorGet(list);
                            if (hybridecatoryelement.OperatorText == "Is filled" || hybridecatoryelement.OperatorText == "Is not filled")
                            {
                                // The category name is passed as an empty string throughout this
                                // route.
                                List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), "", hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                if (panelistIds != null)
                                {
                                    queryOutput.PanelistIds = panelistIds;
                                }
                                queryoutputreultlist.Add(queryOutput);
                            }
                            else if (hybridecatoryelement.OperatorText == "=" || hybridecatoryelement.OperatorText == "!=")
                            {
                                if (OperatorList != null)
                                {
                                    // The first operator record's type id decides the answer value
                                    // sent.
                                    int TypeId = OperatorList.FirstOrDefault().QuestionTypeID;
                                    if (TypeId == 0)
                                    {
                                        // Type id 0 skips the element; unmatched type ids add no
                                        // row.
                                        continue;
                                    }
                                    else if (TypeId == 2 || TypeId == 1)
                                    {
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 4)
                                    {
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 3)
                                    {
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 8 || TypeId == 7 || TypeId == 6)
                                    {
                                        // Types 6 to 8 send the choice id as text, for example 12
                                        // as "12".
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerChoiceId.ToString(), hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                }
                            }
                            else
                            {
                                if (OperatorList != null)
                                {
                                    // Non-equality operators follow the same routing against the
                                    // question's operators.
                                    int TypeId = OperatorList.FirstOrDefault().QuestionTypeID;
                                    if (TypeId == 0)
                                    {
                                        continue;
                                    }
                                    else if (TypeId == 2 || TypeId == 1)
                                    {
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 4)
                                    {
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 3)
                                    {
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerText, hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                    else if (TypeId == 8 || TypeId == 7 || TypeId == 6)
                                    {
                                        // The last branch again sends choice-id text for types 6
                                        // to 8.
                                        List<int> panelistIds = panelistprofilingdataManager.PanelistByCountCriteriaGetForNewBucket(Convert.ToInt32(hybridecatoryelement.QuestionId), hybridecatoryelement.AnswerChoiceId.ToString(), hybridecatoryelement.OperatorText, hybridecatoryelement.Category.ToStringSafe(), "");
                                        if (panelistIds != null)
                                        {
                                            queryOutput.PanelistIds = panelistIds;
                                        }
                                        queryoutputreultlist.Add(queryOutput);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows with the original stack trace, so no partial list is returned.
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            // Rows here carry ids but no base count.
            return queryoutputreultlist;
        }

    }
}
