/*
 * Turns a set of stored criteria rows into a list of QueryOutput entries, each carrying a row's
 * question, operator and answer text plus the panelist ids that match it. The one method reads the
 * rows through the base-class Get and looks up each row's category name. It then branches on which
 * of sampleId, campaignID or emailCommuniqueId is set, on that category name, on the operator text
 * and on the first operator's question type. At every leaf, values in the ASP.NET session pick one
 * of three PanelistProfilingDataManager lookups, so a live HttpContext with a session is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PMSBL.Entity;
using PMSLIB;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using PMSDAL;
using PMSDAL.Transaction;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PMSBL.Manager
{
    public partial class HybrideCriteriaExpressionElementsManager : BaseParentChildEntity<HybrideCriteriaExpressionElements>
    {
        /// <summary>
        /// HybrideCriteriaExpressionElementsGetForSendOutReminderAndSampleReminder
        /// </summary>
        public List<QueryOutput> HybrideCriteriaExpressionElementsGetForSendOutReminderAndSampleReminder(List<KeyValuePair<string, object>> list, int sampleId, int campaignID,int emailCommuniqueId, int projectId,int isAProjectLevelReminder)
        {
            // The result is built in one pass over the criteria rows. Each row creates one
            // QueryOutput and appends it at most once, in the order the rows were read, after
            // exactly one of the three panelist lookups has run for it. A row appends nothing when
            // no branch fits it. Examples are an Internal Fields row whose id finds no field
            // record, a null operator list in the equality and other-operator branches, or a
            // question type with no case in the switch. Failures are logged and rethrown, so a
            // caller gets either the whole list or an exception, never a partial list.
            PMSBL.Entity.QueryOutput queryOutput;
            // Set on the base class before Get(list) is called, so the criteria read below runs
            // with this flag switched on. The method does not switch it back, so the instance
            // keeps the setting after the call returns and any later base-class call on the same
            // object sees it too.
            AppendGetSetAfterProcName = true;
            // The helper managers are created once per call and then reused for every row in the
            // loop. operatorManager answers two different queries: by QuestionTypeId for Internal
            // Fields rows and by QuestionId for rows of any other non-Hybrid category.
            // panelistProfilingDataManager supplies every id list that ends up in the output,
            // through one of its three lookup methods chosen per row.
            OperatorManager operatorManager = new OperatorManager();
            PanelistProfilingDataManager panelistProfilingDataManager = new PanelistProfilingDataManager();
            HybrideQuestionManager hybrideQuestionManager = new HybrideQuestionManager();
            QuestionCategoryManager questionCategoryManager = new QuestionCategoryManager();
            // Only Internal Fields rows touch this manager. It turns the row's QuestionId into a
            // field record, and that record's QuestionTypeId then selects which operator list is
            // fetched for the row.
            InternalFieldManager internalFieldManager = new InternalFieldManager();

            // Collects one entry per row that reached a lookup call. Its length is at most the
            // number of criteria rows, and it is returned as it stands, empty but not null when no
            // row reached a lookup or no criteria were read at all.
            List<QueryOutput> panelistsIdForAQuestion = new List<QueryOutput>();
            // Holds the category name for the row in hand. Branch tests compare a trimmed copy
            // with the literal names "Internal Fields" and "Hybrid", while every panelist lookup
            // receives this variable untrimmed as its category-text argument. So a name stored as
            // "Hybrid " routes as Hybrid but reaches the lookups with its trailing space kept.
            string strQuestioncategoryText = string.Empty;

            // The whole computation sits inside this try, from reading criteria to the per-row
            // database lookups. A failure at any stage is therefore logged once by the catch at
            // the end before it propagates to the caller.
            try
            {
                // The caller's key/value pairs filter the criteria rows read through the base
                // class. The parameter variable is reassigned later to new single-pair lists for
                // each category, field and operator lookup. That only rebinds the local name, so
                // the list object the caller passed in is not altered by those reassignments.
                List<HybrideCriteriaExpressionElements> panelistCriteria = Get(list);

                // Null and empty results are treated alike: the loop is skipped and the
                // still-empty result list is returned, so a caller can iterate the result without
                // a null check.
                if (panelistCriteria != null && panelistCriteria.Count > 0)
                {
                    // Rows are handled one after another in the order Get returned them. A row's
                    // branch ends either with continue or by reaching the end of its if/else
                    // chain. In both cases control comes back here for the next row, because no
                    // statement follows the branching inside the loop body.
                    foreach (var row in panelistCriteria)
                    {
                         // A new instance per row keeps each row's ids and texts apart. If one
                         // object were reused, every appended entry would be the same object, and
                         // all of them would show the values of the last row processed.
                         queryOutput=new QueryOutput();
                         queryOutput.QuestionId = row.QuestionId;
                         queryOutput.QuestionText = row.QuestionText;
                         queryOutput.OperatorText = row.OperatorText;
                         // AnswerChoiceId is copied into AnswerId and AnswerText into AnswerText,
                         // so the entry carries both forms of the answer. Each lookup below
                         // receives only one of them, chosen by question type, and the Hybrid and
                         // presence paths receive neither.
                         queryOutput.AnswerId = row.AnswerChoiceId;
                         queryOutput.AnswerText = row.AnswerText;
                         // The numeric category is stored as text; for example, category 5 becomes
                         // "5". The same row.Category.ToString() value is passed to every lookup
                         // below as the category argument, next to the resolved category name.
                         queryOutput.Questioncategory = row.Category.ToString();

                         // A fresh list holds the single pair ID = row.Category, so the category
                         // lookup is not filtered by any of the caller's criteria pairs.
                         list = new List<KeyValuePair<string, object>>();
                         list.Add(new KeyValuePair<string, object>("ID", row.Category));
                         // The category name, not its numeric id, is what drives the branching
                         // below. Two different category ids whose names are both "Hybrid"
                         // therefore route their rows the same way.
                         List<QuestionCategory> lstQuestioncategory = questionCategoryManager.QuestionCategoryGet(list);

                         if (lstQuestioncategory != null)
                         {
                             // Only the first category returned is used; any further matches for
                             // the same id are ignored.
                             strQuestioncategoryText = (lstQuestioncategory.FirstOrDefault().CategoryName);
                         }

                         // The name is set on the entry before any branching, so every appended
                         // entry carries both the numeric category and its name, whichever lookup
                         // produced its ids.
                         queryOutput.QuestioncategoryText = strQuestioncategoryText;

                         // First of three exclusive modes. A nonzero sampleId wins whatever the
                         // other ids hold: sampleId 12 with campaignID 7 stays here. With sampleId
                         // 0, the campaign branch runs if campaignID or emailCommuniqueId is
                         // nonzero, and only when all three are 0 does the last branch run. The
                         // modes differ in their fallback PanelistByCriteriaGet call. Here it
                         // receives sampleId but neither campaignID nor emailCommuniqueId, while
                         // the reminder and send-out calls receive all three in every mode.
                         if (sampleId != 0)
                         {
                             // Category names are compared after Trim and with exact case. "
                             // Internal Fields " matches. "internal fields" does not, and falls
                             // through to the generic branch, where operators are looked up by
                             // question id instead of by field type, so letter case decides which
                             // operator list a row gets.
                             if (strQuestioncategoryText.Trim() == "Internal Fields")
                             {
                                 // For Internal Fields rows, the row's QuestionId is used as the
                                 // id of an InternalFields record, so this lookup filters on ID
                                 // rather than on a QuestionId column.
                                 list = new List<KeyValuePair<string, object>>();
                                 list.Add(new KeyValuePair<string, object>("ID", row.QuestionId));
                                 List<InternalFields> lstInternalFields = internalFieldManager.InternalFieldsGet(list);

                                 if (lstInternalFields != null)
                                 {
                                     // Only the first matching field is used. When the lookup
                                     // returns null, or an empty list so that FirstOrDefault
                                     // yields null, none of the code below runs and the row adds
                                     // no entry to the result.
                                     PMSBL.Entity.InternalFields internalField = lstInternalFields.FirstOrDefault();
                                     if (internalField!=null)
                                     {

                                         // Operators for an internal field are chosen by the
                                         // field's QuestionTypeId, so all fields of one type share
                                         // one operator list. The first operator's QuestionTypeID
                                         // later picks the switch case, and the whole list is
                                         // forwarded to the reminder and send-out lookups.
                                         list = new List<KeyValuePair<string, object>>();
                                              list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalField.QuestionTypeId));
                                         // The presence branch just below only forwards this list,
                                         // so it runs even when the result is null. The equality
                                         // and other-operator branches need it non-null, because
                                         // they read the question type from it before choosing a
                                         // case.
                                         List<PMSBL.Entity.Operator> operators = operatorManager.OperatorGet(list);
                                         // The two presence operators need no answer value. Each
                                         // of the three calls in this branch sends an empty string
                                         // in the answer slot and passes the operator text on
                                         // unchanged, and no switch on question type runs here.
                                         if (row.OperatorText == "Is filled" || row.OperatorText == "Is not filled")
                                         {
                                             // This is the reminder-filter test, written out again
                                             // at every leaf. IsReminderPanelistFilter must be
                                             // present in the session, and then either it or
                                             // ProjectQuotaType must read "true", ignoring case.
                                             // IsReminderPanelistFilter "True" passes, and "false"
                                             // with ProjectQuotaType "TRUE" passes. A missing
                                             // IsReminderPanelistFilter fails even when
                                             // ProjectQuotaType is "true", because the null check
                                             // guards the whole condition.
                                             if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                             {
                                                 // The reminder lookup is the only one of the three
                                                 // that receives projectId and
                                                 // isAProjectLevelReminder. Its argument order is:
                                                 // question id, answer, operator text, category id as
                                                 // text, category name, sampleId, campaignID,
                                                 // emailCommuniqueId, operator list, projectId,
                                                 // isAProjectLevelReminder. Every reminder call in
                                                 // this method keeps that order, with Hybrid rows
                                                 // putting null in the operator slot.
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                 // A null result leaves PanelistIds at whatever
                                                 // QueryOutput starts with, yet the entry is still
                                                 // appended. A criterion whose lookup returned
                                                 // nothing therefore still appears in the output with
                                                 // its question, operator and answer texts.
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                                 // continue goes straight to the next row. Nothing
                                                 // follows the branching in the loop body, so this
                                                 // has the same outcome as the send-out and fallback
                                                 // arms, which simply reach the end of their if/else.
                                                 continue;
                                             }
                                             else if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 // Runs when the reminder test fails but a
                                                 // SendOutReminder entry exists. That entry is
                                                 // converted with ToIntSafe and passed after the
                                                 // three ids and before the operator list. Unlike the
                                                 // reminder call, projectId and
                                                 // isAProjectLevelReminder are not passed.
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 // The send-out and fallback arms need no continue.
                                                 // They are the else arms of the reminder test, so
                                                 // exactly one of the three lookups runs for a row
                                                 // that gets this far.
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {

                                                 // Fallback when neither the reminder flags nor
                                                 // SendOutReminder apply. This call takes no operator
                                                 // list, only the operator text. In sample mode it
                                                 // ends with sampleId; in campaign mode it ends with
                                                 // sampleId, campaignID and emailCommuniqueId; in the
                                                 // last mode it has just five arguments with no ids.
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }

                                         }
                                         else if (row.OperatorText == "=" || row.OperatorText == "!=")
                                         {
                                             // With a null operator list no question type can be
                                             // read, so the row is passed over and nothing is
                                             // appended for it.
                                             if (operators != null)
                                             {
                                                 // Only the first operator's QuestionTypeID is read
                                                 // here; the full list still goes to the reminder and
                                                 // send-out lookups. Types 1, 2, 3 and 4 send
                                                 // AnswerText as the answer, and types 6, 7 and 8
                                                 // send the choice id. A type with no case, such as
                                                 // 5, leaves the switch without a call, so the row
                                                 // adds no entry.
                                                 switch (operators.FirstOrDefault().QuestionTypeID)
                                                 {
                                                     // Type 3 sends the row's AnswerText as the answer
                                                     // value. For example, operator "=" with AnswerText
                                                     // "abc" reaches the lookup as answer "abc" and
                                                     // operator "=".
                                                     case 3:
                                                         // The session test is repeated word for word inside
                                                         // every case of every branch. A change to it has to
                                                         // be made in each copy; otherwise rows of different
                                                         // modes, categories or types would be routed to
                                                         // different lookups under the same session.
                                                         if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                         {
                                                             // Same argument order as the presence call above;
                                                             // the only change is that the answer slot now
                                                             // carries row.AnswerText instead of an empty string.
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                             if (panelistIdsForAQuestion != null)
                                                             {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                                 }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                             // Inside a switch, continue refers to the enclosing
                                                             // foreach. It leaves the switch and the loop body
                                                             // together, and the break below is not reached for
                                                             // this row.
                                                             continue;
                                                 }
                                                         else if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {

                                                             // SendOutReminder is read from the session and
                                                             // converted at each call, not once before the loop,
                                                             // so each row's call uses the value present at the
                                                             // moment that row is processed.
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {

                                                             // Fallback for type 3 in sample mode. No operator
                                                             // list is passed, so the operator text is the only
                                                             // description of the comparison that this call
                                                             // receives.
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                         

                                                         // break leaves the switch. The switch is the last
                                                         // statement on this row's path, so control returns
                                                         // to the foreach for the next row.
                                                         break;

                                                     // Types 1 and 2 share one body. Like types 3 and 4,
                                                     // they send AnswerText, so all four bodies are the
                                                     // same apart from their labels. A change to one
                                                     // needs copying to the others for them to stay in
                                                     // step.
                                                     case 1:
                                                     case 2:

                                                         if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                         {
                                                             // Worked trace for this path: sample mode, category
                                                             // 4 named "Internal Fields", type 1, row QuestionId
                                                             // 20, operator "!=", AnswerText "Yes". The call
                                                             // receives 20, "Yes", "!=", "4", "Internal Fields",
                                                             // then sampleId, campaignID and emailCommuniqueId as
                                                             // given, the field-type operator list, projectId and
                                                             // isAProjectLevelReminder.
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                             if (panelistIdsForAQuestion != null)
                                                             {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                             continue;
                                                         }
                                                     else if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                         {
                                                             // The send-out call for types 1 and 2 passes the
                                                             // same values as for type 3, in the same order: the
                                                             // three ids, the converted SendOutReminder value,
                                                             // then the operator list last.
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(),operators);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                             // Fallback for types 1 and 2. The sample id is the
                                                             // only context value passed, after the category id
                                                             // text and name.
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                         }
                                                         break;

                                                     // Type 4 has its own label but the same body as
                                                     // types 1, 2 and 3, and it sends AnswerText in the
                                                     // answer slot of each of its three calls.
                                                     case 4:

                                                        
                                                         if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                         {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                             if (panelistIdsForAQuestion != null)
                                                             {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                             continue;
                                                         }
                                                         else if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                         {
                                                              
                                                             // For type 4, the send-out arm is reached only in
                                                             // two cases: IsReminderPanelistFilter is missing, or
                                                             // it and ProjectQuotaType both read as something
                                                             // other than "true", while SendOutReminder is
                                                             // present.
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                         }

                                                        
                                                         break;
                                                     // Types 8, 7 and 6 share a body that sends the
                                                     // answer choice id rather than the text. Internal
                                                     // Fields rows keep one exception through a
                                                     // conditional: a row whose QuestionId is 3 sends
                                                     // AnswerText instead. For example, QuestionId 10
                                                     // with AnswerChoiceId 42 sends "42", while
                                                     // QuestionId 3 with AnswerText "x" sends "x",
                                                     // whatever its choice id.
                                                     case 8:
                                                     case 7:
                                                     case 6:
                                                         if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                         {
                                                             // The conditional operator evaluates only the chosen
                                                             // arm, so exactly one reminder call runs. Both arms
                                                             // pass identical arguments apart from the answer
                                                             // slot: AnswerChoiceId.ToString() when
                                                             // Convert.ToInt32(row.QuestionId) is not 3, and
                                                             // row.AnswerText when it is.
                                                             List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder)) : (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder));
                                                             if (panelistIdsForAQuestion != null)
                                                             {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                             continue;
                                                         }
                                                      else if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                         {
                                                             // The send-out arm repeats the same QuestionId test,
                                                             // so for a given row the answer value matches what
                                                             // the reminder arm would have sent.
                                                             List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators)) : (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators));
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                             // The fallback arm applies the test a third time.
                                                             // Keeping all three tests identical is what makes
                                                             // the three lookups receive the same answer value
                                                             // for a given row.
                                                             List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId)) : (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId));
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                         }
                                                         break;
                                                 }
                                             }
                                         }
                                         else if (operators != null)
                                         {
                                             // Any operator other than the presence pair and
                                             // "="/"!=" comes here, for example ">" or "<". The
                                             // switch body is the same as in the equality branch
                                             // case for case, and the operator text is passed on
                                             // unchanged. The null check on the else-if keeps the
                                             // type read from running on a missing list.
                                             switch (operators.FirstOrDefault().QuestionTypeID)
                                             {
                                                 // Example: an Internal Fields row of type 3 with
                                                 // operator ">" and AnswerText "10" is looked up with
                                                 // answer "10" and operator ">", the same argument
                                                 // shape as an equality row.
                                                 case 3:
                                                     if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                         if (panelistIdsForAQuestion != null)
                                                         {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                         }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                         continue;
                                                     }
                                                  else if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                     {
                                                         // Send-out arm for type 3 under a non-equality
                                                         // operator. Its arguments match the equality branch;
                                                         // only the operator text differs.
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                     }
                                                     break;

                                                 // Types 1 and 2 under another operator again send
                                                 // AnswerText, and choose among the three lookups by
                                                 // the same session test.
                                                 case 1:
                                                 case 2:

                                                    
                                                     if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                         if (panelistIdsForAQuestion != null)
                                                         {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                         }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                         continue;
                                                     }
                                                  else if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(),operators);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                         }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                     }
                                                     break;

                                                 // Type 4 under another operator sends AnswerText,
                                                 // like its equality counterpart above.
                                                 case 4:
                                                    
                                                     if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                         if (panelistIdsForAQuestion != null)
                                                         {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                         }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                         continue;
                                                     }
                                                  else if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                         }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                     }

                                                    
                                                     break;
                                                 // For other operators on Internal Fields rows, types
                                                 // 6, 7 and 8 keep the same QuestionId-3 conditional.
                                                 // So one field sends the same answer value whether
                                                 // its operator is "=" or ">".
                                                 case 8:
                                                 case 7:
                                                 case 6:
                                                     if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                     {
                                                         // Reminder call with the conditional answer. Only
                                                         // the arm selected by
                                                         // Convert.ToInt32(row.QuestionId) != 3 is evaluated,
                                                         // so one database call is made.
                                                         List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder)) : (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder));
                                                         if (panelistIdsForAQuestion != null)
                                                         {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                         }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                         continue;
                                                     }
                                                     // Written as a plain if rather than else if. The
                                                     // reminder arm above ends in continue, so both forms
                                                     // behave the same: the send-out or fallback call
                                                     // runs only after the reminder test has failed.
                                                     if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                     {
                                                         List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators)) : (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators));
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                         // Fallback with the conditional answer and sampleId
                                                         // as its last argument; no operator list is passed.
                                                         List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId)) : (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId));
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                         }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                     }
                                                     break;
                                             }
                                         }
                                     }
                                 }
                             }
                             else if (strQuestioncategoryText.Trim() == "Hybrid")
                             {

                                 // Hybrid rows skip the operator lookup. The reminder and send-out
                                 // calls receive null for the operator list, and every call sends
                                 // an empty answer whatever the row holds. For example, a Hybrid
                                 // row with operator "=" and AnswerText "abc" is still looked up
                                 // with answer "". Of the row's own values, only the question id,
                                 // operator text and category reach the lookup.
                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                 {
                                 // Unlike the Internal Fields and generic branches, which forward
                                 // the list from OperatorGet, this reminder call passes null in
                                 // the operator slot.
                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, null, projectId, isAProjectLevelReminder);
                                 if (panelistIdsForAQuestion != null)
                                 {
                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                 }
                                 // No continue is needed here. The send-out and fallback calls sit
                                 // in the else block below, so this arm ends the row all the same.
                                 panelistsIdForAQuestion.Add(queryOutput);
                                 }
                                else
                                {


                                 // The send-out call for Hybrid rows also passes null as its
                                 // operator list, after the ToIntSafe value.
                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                 {
                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), null);
                                     if (panelistIdsForAQuestion != null)
                                     {
                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                     }
                                     panelistsIdForAQuestion.Add(queryOutput);
                                 }
                                 else
                                 {
                                     // Hybrid fallback in sample mode: empty answer, operator
                                     // text, category id and name, then sampleId.
                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId);
                                     if (panelistIdsForAQuestion != null)
                                     {
                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                     }
                                     panelistsIdForAQuestion.Add(queryOutput);
                                 }

                                 }
                             }
                             else
                             {

                                 // Every category whose trimmed name is neither "Internal Fields"
                                 // nor "Hybrid" comes here. Operators are fetched by the row's
                                 // QuestionId, so each question has its own list, whereas internal
                                 // fields of one type share a list. The switches below read the
                                 // first operator's type from whichever list was fetched.
                                 list = new List<KeyValuePair<string, object>>();
                                 list.Add(new KeyValuePair<string, object>("QuestionId", row.QuestionId));
                                 List<PMSBL.Entity.Operator> operators = operatorManager.OperatorGet(list);
                                 // Presence operators on a generic question work as in the
                                 // Internal Fields branch: empty answer and no switch on type. The
                                 // operator list forwarded here, though, is the one fetched by
                                 // question id.
                                 if (row.OperatorText == "Is filled" || row.OperatorText == "Is not filled")
                                 {
                                     // A generic row with operator "Is not filled", under a
                                     // session whose reminder filter passes, reaches this call
                                     // with answer "" and the list fetched by its QuestionId.
                                     if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                     {
                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                     if (panelistIdsForAQuestion != null)
                                     {
                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                     }
                                     panelistsIdForAQuestion.Add(queryOutput);
                                     continue;
                                     }

                                     // A plain if after the continue above; reaching it means the
                                     // reminder test has already failed for this row.
                                     if (HttpContext.Current.Session["SendOutReminder"] != null)
                                     {
                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                         if (panelistIdsForAQuestion != null)
                                         {
                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                         }
                                         panelistsIdForAQuestion.Add(queryOutput);
                                     }
                                     else
                                     {
                                         // Fallback for presence operators in sample mode. The
                                         // lookup receives the operator text, not the operator
                                         // list.
                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                         if (panelistIdsForAQuestion != null)
                                         {
                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                         }
                                         panelistsIdForAQuestion.Add(queryOutput);
                                     }
                                 }
                                 else if (row.OperatorText == "=" || row.OperatorText == "!=")
                                 {
                                     // The null guard on operators is what lets the switch read a
                                     // type. A generic question with no operator list reaches no
                                     // lookup and adds no entry.
                                     if (operators != null)
                                     {
                                         // Switch on the first operator's type for a generic
                                         // question under "=" or "!=". The case bodies match the
                                         // Internal Fields ones except for types 6, 7 and 8.
                                         switch (operators.FirstOrDefault().QuestionTypeID)
                                         {
                                             // Type 3 on a generic question sends AnswerText; for
                                             // example, "=" with "abc" sends "abc".
                                             case 3:
                                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                     continue;
                                                     }
                                                 // Reached only when the reminder test above failed,
                                                 // since that arm ends in continue.
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 

                                                 break;

                                             // Types 1 and 2 on generic questions share this body
                                             // and send AnswerText.
                                             case 1:
                                             case 2:

                                                
                                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                     continue;
                                                     }
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(),operators);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 break;

                                             // Type 4 on a generic question also sends AnswerText.
                                             case 4:

                                                
                                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                     continue;
                                                     }
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {
                                                    
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }

                                                 break;
                                             // Unlike Internal Fields rows, generic questions of
                                             // types 6, 7 and 8 send the choice id with no
                                             // QuestionId check. A generic row with QuestionId 3
                                             // and AnswerChoiceId 15 sends "15", whereas an
                                             // Internal Fields row with the same ids would send
                                             // its AnswerText.
                                             case 8:
                                             case 7:
                                             case 6:
                                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                 {
                                                     // AnswerChoiceId is turned into text with ToString,
                                                     // so choice 15 reaches the lookup as "15", in the
                                                     // same string slot that other types fill with
                                                     // AnswerText.
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                     continue;
                                                     }
                                                     
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                     // The fallback for types 6, 7 and 8 also sends the
                                                     // choice id text, with sampleId last.
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 break;
                                         }
                                     }
                                 }
                                 else if (operators != null)
                                 {
                                     // Other operators on generic questions. Types 1 to 4 send
                                     // AnswerText and types 6 to 8 send the choice id, exactly as
                                     // under "=". For a generic row, the operator text is
                                     // therefore the only argument that changes between the two
                                     // branches.
                                     switch (operators.FirstOrDefault().QuestionTypeID)
                                     {
                                         // Type 3, other operator, generic question: AnswerText
                                         // goes in the answer slot of whichever lookup the session
                                         // selects.
                                         case 3:

                                             if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                                 continue;
                                                 }
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                                 break;

                                         // Types 1 and 2 here follow the same three-way session
                                         // choice as everywhere else, sending AnswerText.
                                         case 1:
                                         case 2:

                                            if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                                continue;
                                                }
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                                 break;

                                         case 4:
                                            
                                             if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                                 continue;
                                                 }
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }

                                         
                                                 break;
                                         // Types 8, 7 and 6 under other operators send the choice
                                         // id unconditionally for generic questions, as under "=".
                                         case 8:
                                         case 7:
                                         case 6:

                                             if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                                 continue;
                                                 }
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                                 break;
                                     }
                                 }
                             }
                         }
                         else if (campaignID != 0 || emailCommuniqueId != 0)
                         {

                             // Second mode: sampleId is 0 and at least one of campaignID and
                             // emailCommuniqueId is nonzero, for example sampleId 0, campaignID 0,
                             // emailCommuniqueId 9. The structure below repeats the sample mode
                             // case for case. What changes is the fallback PanelistByCriteriaGet
                             // call, which here also receives campaignID and emailCommuniqueId
                             // after sampleId, and that sampleId is always 0.
                             if (strQuestioncategoryText.Trim() == "Internal Fields")
                             {
                                 // Internal Fields rows in campaign mode resolve their field the
                                 // same way: the row's QuestionId is used as the InternalFields
                                 // ID.
                                 list = new List<KeyValuePair<string, object>>();
                                 list.Add(new KeyValuePair<string, object>("ID", row.QuestionId));
                                 List<InternalFields> lstInternalFields = internalFieldManager.InternalFieldsGet(list);
                                 if (lstInternalFields != null)
                                 {
                                     PMSBL.Entity.InternalFields internalField = lstInternalFields.FirstOrDefault();
                                     // With no field record, the row adds nothing, in this mode as
                                     // in the others.
                                     if (internalField!=null)
                                     {

                                         list = new List<KeyValuePair<string, object>>();
                                         list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalField.QuestionTypeId));
                                         // The operator list is fetched by the field's question
                                         // type, as in sample mode.
                                         List<PMSBL.Entity.Operator> operators = operatorManager.OperatorGet(list);
                                         if (row.OperatorText == "Is filled" || row.OperatorText == "Is not filled")
                                         {
                                             // Example: campaignID 7, emailCommuniqueId 0, session
                                             // IsReminderPanelistFilter "true", row operator "Is
                                             // filled". The reminder call gets answer "", sampleId
                                             // 0, campaignID 7, emailCommuniqueId 0 and the
                                             // field-type operator list.
                                             if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                                 continue;
                                                 }
                                             // A plain if after a continue; it runs only when the
                                             // reminder test failed.
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 // Campaign-mode fallback with eight arguments,
                                                 // ending with sampleId, campaignID and
                                                 // emailCommuniqueId. With campaignID 7 and
                                                 // emailCommuniqueId 0, the call ends with 0, 7, 0.
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId, campaignID, emailCommuniqueId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                         }
                                         else if (row.OperatorText == "=" || row.OperatorText == "!=")
                                         {
                                             // As in sample mode, a null operator list leaves this
                                             // row without an entry.
                                             if (operators != null)
                                             {
                                                 // Same type switch as in sample mode; types 6, 7 and
                                                 // 8 keep the QuestionId-3 conditional for internal
                                                 // fields.
                                                 switch (operators.FirstOrDefault().QuestionTypeID)
                                                 {
                                                     // Type 3 in campaign mode sends AnswerText.
                                                     case 3:
                                                         if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                         {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                             if (panelistIdsForAQuestion != null)
                                                             {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                             continue;
                                                         }
                                                         if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                         {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                             // Fallback for type 3 in campaign mode, with the
                                                             // three context ids at the end.
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId, campaignID, emailCommuniqueId);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                         }
                                                         

                                                         break;

                                                     // Types 1 and 2 in campaign mode, for an internal
                                                     // field under an equality operator, send AnswerText.
                                                     case 1:
                                                     case 2:

                                                        
                                                         if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                         {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                             if (panelistIdsForAQuestion != null)
                                                             {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                             continue;
                                                         }
                                                      if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                         {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                         }
                                                         break;

                                                     // Type 4 in campaign mode sends AnswerText, like
                                                     // types 1 to 3.
                                                     case 4:


                                                        
                                                         if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                         {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                             if (panelistIdsForAQuestion != null)
                                                             {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                             continue;
                                                         }
                                                     
                                                         // Send-out arm for type 4 in campaign mode; the
                                                         // operator list is its last argument.
                                                         if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                         {
                                                            
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                             List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                         }

                                                        
                                                         break;
                                                     // Types 8, 7 and 6 for an internal field in campaign
                                                     // mode: QuestionId 3 sends AnswerText, and any other
                                                     // QuestionId sends the choice id as text.
                                                     case 8:
                                                     case 7:
                                                     case 6:
                                                         if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                         {

                                                             // Only one reminder call runs: the arm selected by
                                                             // the QuestionId test.
                                                             List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder)) : (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder));
                                                             if (panelistIdsForAQuestion != null)
                                                             {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                             continue;
                                                             }
                                                             
                                                         if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                         {

                                                             // Send-out arm with the same QuestionId test.
                                                             List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators)) : (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators));
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                             // Fallback with the QuestionId test and the three
                                                             // context ids. For example, QuestionId 3 with
                                                             // campaignID 7 sends AnswerText, and the call ends
                                                             // with 0, 7 and emailCommuniqueId.
                                                             List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText,sampleId, campaignID, emailCommuniqueId)) : (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId));
                                                             if (panelistIdsForAQuestion != null)
                                                     {
                                                                 queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                             }
                                                             panelistsIdForAQuestion.Add(queryOutput);
                                                         }
                                                         break;
                                                 }
                                             }
                                         }
                                         else if (operators != null)
                                         {
                                             // Other operators for an internal field in campaign
                                             // mode; the cases are the same as under "=" and "!=".
                                             switch (operators.FirstOrDefault().QuestionTypeID)
                                             {
                                                 case 3:

                                                     if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                         if (panelistIdsForAQuestion != null)
                                                         {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                         }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                         continue;
                                                     }
                                                     
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                         // Fallback for other operators, type 3, in campaign
                                                         // mode.
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                     }
                                                     break;

                                                 case 1:
                                                 case 2:

                                                    if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                    {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                        if (panelistIdsForAQuestion != null)
                                                        {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                        }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                        continue;
                                                        }
                                                     if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                         if (panelistIdsForAQuestion != null)
                                                     {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                         if (panelistIdsForAQuestion != null)
                                                 {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                     }
                                                     break;

                                                 // Type 4 under other operators in campaign mode
                                                 // sends AnswerText.
                                                 case 4:


                                                    if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                    {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                        if (panelistIdsForAQuestion != null)
                                                        {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                        }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                        continue;
                                                        }
                                                        
                                                     if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                     {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                         if (panelistIdsForAQuestion != null)
                                                     {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                         if (panelistIdsForAQuestion != null)
                                                     {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                     }

                                                    
                                                     break;
                                                 // Types 8, 7 and 6 under other operators for an
                                                 // internal field in campaign mode keep the
                                                 // QuestionId-3 conditional.
                                                 case 8:
                                                 case 7:
                                                 case 6:

                                                    if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                    {
                                                        List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder)) : (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder));
                                                        if (panelistIdsForAQuestion != null)
                                                        {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                        }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                        continue;
                                                        }
                                                       
                                                     if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                     {
                                                         List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators)) : (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators));
                                                         if (panelistIdsForAQuestion != null)
                                                     {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                         // Fallback with the conditional answer and all three
                                                         // context ids.
                                                         List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId)) : (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId));
                                                         if (panelistIdsForAQuestion != null)
                                                     {
                                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                         panelistsIdForAQuestion.Add(queryOutput);
                                                     }
                                                     break;
                                             }
                                         }
                                     }
                                 }
                             }
                             else if (strQuestioncategoryText.Trim() == "Hybrid")
                             {
                                 // Hybrid rows in campaign mode. Here the reminder arm ends in
                                 // continue and the send-out test is a plain if, whereas sample
                                 // mode nests the other two calls in an else. Both shapes run
                                 // exactly one lookup per row, with null operators and an empty
                                 // answer.
                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                 {
                                     // Reminder call with null operators and an empty answer, plus
                                     // the campaign and communique ids.
                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, null, projectId, isAProjectLevelReminder);
                                     if (panelistIdsForAQuestion != null)
                                     {
                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                     }
                                     panelistsIdForAQuestion.Add(queryOutput);
                                     continue;
                                 }
                                 // Send-out call for Hybrid rows, with a null operator list.
                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                 {
                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), null);
                                     if (panelistIdsForAQuestion != null)
                                     {
                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                     }
                                     panelistsIdForAQuestion.Add(queryOutput);
                                 }
                                 else
                                 {
                                     // Hybrid fallback in campaign mode: eight arguments, the last
                                     // three being sampleId, campaignID and emailCommuniqueId.
                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                     if (panelistIdsForAQuestion != null)
                                     {
                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                     }
                                     panelistsIdForAQuestion.Add(queryOutput);
                                 }
                             }
                             else
                             {

                                 // Generic categories in campaign mode look up operators by the
                                 // row's QuestionId, as in sample mode.
                                 list = new List<KeyValuePair<string, object>>();
                                 list.Add(new KeyValuePair<string, object>("QuestionId", row.QuestionId));
                                 List<PMSBL.Entity.Operator> operators = operatorManager.OperatorGet(list);
                                 // Presence operators on a generic question in campaign mode:
                                 // empty answer and no type switch.
                                 if (row.OperatorText == "Is filled" || row.OperatorText == "Is not filled")
                                 {
                                     if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                     {
                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                     if (panelistIdsForAQuestion != null)
                                     {
                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                     }
                                     panelistsIdForAQuestion.Add(queryOutput);
                                     continue;
                                     }
                                     // SendOutReminder arm, reached when the reminder test fails
                                     // and the session entry exists.
                                     if (HttpContext.Current.Session["SendOutReminder"] != null)
                                     {
                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                         if (panelistIdsForAQuestion != null)
                                         {
                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                         }
                                         panelistsIdForAQuestion.Add(queryOutput);
                                     }
                                     else
                                     {
                                         // Fallback for presence operators, with the three context
                                         // ids.
                                         List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                         if (panelistIdsForAQuestion != null)
                                         {
                                             queryOutput.PanelistIds = panelistIdsForAQuestion;
                                         }
                                         panelistsIdForAQuestion.Add(queryOutput);
                                     }
                                 }
                                 else if (row.OperatorText == "=" || row.OperatorText == "!=")
                                 {
                                     // A null operator list ends the row without an entry.
                                     if (operators != null)
                                     {
                                         // Generic type switch in campaign mode; types 6, 7 and 8
                                         // send the choice id with no QuestionId check.
                                         switch (operators.FirstOrDefault().QuestionTypeID)
                                         {
                                             // Type 3 sends AnswerText.
                                             case 3:
                                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                     continue;
                                                     }
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }

                                                 break;

                                             // Types 1 and 2 send AnswerText.
                                             case 1:
                                             case 2:

                                                
                                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                     continue;
                                                     }
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 break;

                                             // Type 4 sends AnswerText.
                                             case 4:

                                               
                                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                     continue;
                                                     }
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }

                                               
                                                 break;
                                             // Generic types 8, 7 and 6 in campaign mode send
                                             // AnswerChoiceId.ToString() unconditionally; for
                                             // example, choice 15 sends "15".
                                             case 8:
                                             case 7:
                                             case 6:
                                                 if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                     continue;
                                                     }
                                                 if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                 {
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 else
                                                 {
                                                     // Fallback with the choice id text and the three
                                                     // context ids.
                                                     List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                     if (panelistIdsForAQuestion != null)
                                                     {
                                                         queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                     }
                                                     panelistsIdForAQuestion.Add(queryOutput);
                                                 }
                                                 break;
                                         }
                                     }
                                 }
                                 else if (operators != null)
                                 {
                                     // Other operators on a generic question in campaign mode; the
                                     // cases are the same as under equality.
                                     switch (operators.FirstOrDefault().QuestionTypeID)
                                     {
                                         case 3:

                                             if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                                 continue;
                                                 }
                                             
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }

                                              
                                                 break;

                                         case 1:
                                         case 2:

                                            if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                                continue;
                                                }
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                                 break;

                                         // Type 4 under other operators on a generic question
                                         // sends AnswerText.
                                         case 4:
                                             if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                                 continue;
                                                 }
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }

                                             
                                                 break;
                                         // Generic types 8, 7 and 6 under other operators send the
                                         // choice id text, with no QuestionId check.
                                         case 8:
                                         case 7:
                                         case 6:

                                            if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                                continue;
                                                }
                                               
                                             if (HttpContext.Current.Session["SendOutReminder"] != null)
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                             else
                                             {
                                                 List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId);
                                                 if (panelistIdsForAQuestion != null)
                                                 {
                                                     queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                 }
                                                 panelistsIdForAQuestion.Add(queryOutput);
                                             }
                                                 break;
                                     }
                                 }
                             }
                         }

                        

                        else
                        {

                            // Last mode: sampleId, campaignID and emailCommuniqueId are all 0. The
                            // reminder and send-out calls still receive the three ids, all zero.
                            // The fallback PanelistByCriteriaGet call is the five-argument form
                            // with no ids. For example, a generic "=" type-2 row with AnswerText
                            // "Yes" and no session flags leads to PanelistByCriteriaGet(qid,
                            // "Yes", "=", category, name).
                            if (strQuestioncategoryText.Trim() == "Internal Fields")
                            {
                                // Same field resolution as the other modes: InternalFields by ID =
                                // row.QuestionId.
                                list = new List<KeyValuePair<string, object>>();
                                list.Add(new KeyValuePair<string, object>("ID", row.QuestionId));
                                List<InternalFields> lstInternalFields = internalFieldManager.InternalFieldsGet(list);
                                if (lstInternalFields != null)
                                {
                                    PMSBL.Entity.InternalFields internalField = lstInternalFields.FirstOrDefault();
                                    // A missing field record means no entry for this row.
                                    if (internalField!=null)
                                    {

                                        list = new List<KeyValuePair<string, object>>();
                                        list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalField.QuestionTypeId));
                                        // The operator list is fetched by the field's type.
                                        List<PMSBL.Entity.Operator> operators = operatorManager.OperatorGet(list);
                                        if (row.OperatorText == "Is filled" || row.OperatorText == "Is not filled")
                                        {
                                            if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                            {
                                                // The three ids passed here are all 0 in this mode;
                                                // projectId and isAProjectLevelReminder still come
                                                // from the parameters.
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                                continue;
                                                }
                                            if (HttpContext.Current.Session["SendOutReminder"] != null)
                                            {
                                                // SendOutReminder arm, with the ids all zero.
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            else
                                            {
                                                // Five-argument fallback with no ids at all:
                                                // question id, empty answer, operator text, category
                                                // id text and name.
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                        }
                                        else if (row.OperatorText == "=" || row.OperatorText == "!=")
                                        {
                                            if (operators != null)
                                            {
                                                // Type switch for internal fields in the last mode;
                                                // types 6, 7 and 8 keep the QuestionId-3
                                                // conditional.
                                                switch (operators.FirstOrDefault().QuestionTypeID)
                                                {
                                                    case 3:
                                                        if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                        {
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                            if (panelistIdsForAQuestion != null)
                                                            {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                            }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                            continue;
                                                        }
                                                        if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                        {
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                            if (panelistIdsForAQuestion != null)
                                                    {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                            // Five-argument fallback with AnswerText, for type
                                                            // 3.
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                            if (panelistIdsForAQuestion != null)
                                                    {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                            }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                        }
                                                        

                                                        break;

                                                    // Types 1 and 2 send AnswerText.
                                                    case 1:
                                                    case 2:


                                                        if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                        {
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                            if (panelistIdsForAQuestion != null)
                                                            {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                            }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                            continue;
                                                           }
                                                        if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                        {
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                            if (panelistIdsForAQuestion != null)
                                                    {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                            if (panelistIdsForAQuestion != null)
                                                    {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                            }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                        }
                                                        break;

                                                    // Type 4 sends AnswerText.
                                                    case 4:


                                                        if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                        {
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                            if (panelistIdsForAQuestion != null)
                                                            {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                            }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                            continue;
                                                            }
                                                        
                                                        if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                        {
                                                          
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                            if (panelistIdsForAQuestion != null)
                                                    {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                            List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                            if (panelistIdsForAQuestion != null)
                                                    {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                            }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                        }

                                                        break;
                                                    // Types 8, 7 and 6 for an internal field in the last
                                                    // mode: QuestionId 3 sends AnswerText, and other ids
                                                    // send the choice id text.
                                                    case 8:
                                                    case 7:
                                                    case 6:
                                                        if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                        {
                                                            List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder)) : (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder));
                                                            if (panelistIdsForAQuestion != null)
                                                            {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                            }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                            continue;
                                                        }
                                                        if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                        {
                                                            List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators)) : (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators));
                                                            if (panelistIdsForAQuestion != null)
                                                    {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                            // The five-argument fallback with the conditional
                                                            // answer.
                                                            List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText)) : (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText));
                                                            if (panelistIdsForAQuestion != null)
                                                    {
                                                                queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                            }
                                                            panelistsIdForAQuestion.Add(queryOutput);
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                        else if (operators != null)
                                        {
                                            // Other operators on an internal field in the last
                                            // mode.
                                            switch (operators.FirstOrDefault().QuestionTypeID)
                                            {
                                                case 3:

                                                    if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                    {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                        if (panelistIdsForAQuestion != null)
                                                        {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                        }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                        continue;
                                                }
                                                    
                                                    if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                    {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                        if (panelistIdsForAQuestion != null)
                                                    {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            else
                                            {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                        if (panelistIdsForAQuestion != null)
                                                {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                    }
                                                    break;

                                                case 1:
                                                case 2:


                                                    if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                    {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                        if (panelistIdsForAQuestion != null)
                                                        {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                        }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                        continue;
                                               }
                                                     if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                    {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                        if (panelistIdsForAQuestion != null)
                                                    {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                        if (panelistIdsForAQuestion != null)
                                                {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                    }
                                                    break;

                                                case 4:

                                              
                                                    if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                    {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                        if (panelistIdsForAQuestion != null)
                                                        {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                        }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                        continue;
                                                        }
                                                    
                                                    if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                    {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                        if (panelistIdsForAQuestion != null)
                                                    {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            else
                                            {
                                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                        if (panelistIdsForAQuestion != null)
                                                {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                    }

                                                    break;
                                                // Types 8, 7 and 6 under other operators on an
                                                // internal field in the last mode use the
                                                // QuestionId-3 conditional again.
                                                case 8:
                                                case 7:
                                                case 6:

                                                    if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                    {
                                                        List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder)) : (panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder));
                                                        if (panelistIdsForAQuestion != null)
                                                        {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                        }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                        continue;
                                                        }
                                                        
                                                    if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                    {
                                                        List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators)) : (panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators));
                                                        if (panelistIdsForAQuestion != null)
                                                    {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            else
                                            {
                                                        List<int> panelistIdsForAQuestion = Convert.ToInt32(row.QuestionId) != 3 ? (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText)) : (panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText));
                                                        if (panelistIdsForAQuestion != null)
                                                {
                                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                        }
                                                        panelistsIdForAQuestion.Add(queryOutput);
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (strQuestioncategoryText.Trim() == "Hybrid")
                            {
                                // Hybrid rows in the last mode: null operators, an empty answer,
                                // and a five-argument fallback with no ids.
                                if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                {
                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, null, projectId, isAProjectLevelReminder);
                                    if (panelistIdsForAQuestion != null)
                                    {
                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                    }
                                    panelistsIdForAQuestion.Add(queryOutput);
                                    continue;
                                }
                                if (HttpContext.Current.Session["SendOutReminder"] != null)
                                {
                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), null);
                                    if (panelistIdsForAQuestion != null)
                                    {
                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                    }
                                    panelistsIdForAQuestion.Add(queryOutput);
                                }
                                else
                                {
                                    // Hybrid fallback with five arguments.
                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                    if (panelistIdsForAQuestion != null)
                                    {
                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                    }
                                    panelistsIdForAQuestion.Add(queryOutput);
                                }
                            }
                            else
                            {

                                // Generic categories in the last mode fetch operators by
                                // QuestionId.
                                list = new List<KeyValuePair<string, object>>();
                                list.Add(new KeyValuePair<string, object>("QuestionId", row.QuestionId));
                                List<PMSBL.Entity.Operator> operators = operatorManager.OperatorGet(list);
                                // Presence operators on a generic question: empty answer and no
                                // type switch.
                                if (row.OperatorText == "Is filled" || row.OperatorText == "Is not filled")
                                {
                                    if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                    {
                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                    if (panelistIdsForAQuestion != null)
                                    {
                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                    }
                                    panelistsIdForAQuestion.Add(queryOutput);
                                    continue;
                                    }
                                    if (HttpContext.Current.Session["SendOutReminder"] != null)
                                    {
                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                        if (panelistIdsForAQuestion != null)
                                        {
                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                        }
                                        panelistsIdForAQuestion.Add(queryOutput);
                                    }
                                    else
                                    {
                                        // Five-argument fallback for presence operators.
                                        List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), "", row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                        if (panelistIdsForAQuestion != null)
                                        {
                                            queryOutput.PanelistIds = panelistIdsForAQuestion;
                                        }
                                        panelistsIdForAQuestion.Add(queryOutput);
                                    }
                                }
                                else if (row.OperatorText == "=" || row.OperatorText == "!=")
                                {
                                    if (operators != null)
                                    {
                                        // Generic type switch in the last mode.
                                        switch (operators.FirstOrDefault().QuestionTypeID)
                                        {
                                            case 3:
                                                if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                    continue;
                                                    }
                                                if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                }

                                                break;

                                            case 1:
                                            case 2:

                                                
                                                if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                    continue;
                                                    }
                                                if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                break;

                                            case 4:

                                                
                                                if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                    continue;
                                                    }
                                                if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                }

                                                
                                                break;
                                            // Generic types 8, 7 and 6 send the choice id
                                            // unconditionally.
                                            case 8:
                                            case 7:
                                            case 6:
                                                if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                    continue;
                                                    }
                                               
                                                if (HttpContext.Current.Session["SendOutReminder"] != null)
                                                {
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                else
                                                {
                                                    // Five-argument fallback with the choice id text.
                                                    List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                    if (panelistIdsForAQuestion != null)
                                                    {
                                                        queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                    }
                                                    panelistsIdForAQuestion.Add(queryOutput);
                                                }
                                                break;
                                        }
                                    }
                                }
                                else if (operators != null)
                                {
                                    // Other operators on a generic question in the last mode.
                                    switch (operators.FirstOrDefault().QuestionTypeID)
                                    {
                                        case 3:

                                            if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                                continue;
                                            }
                                            
                                                if (HttpContext.Current.Session["SendOutReminder"] != null)
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            else
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                                break;

                                        case 1:
                                        case 2:
                                            if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                                continue;
                                                }
                                            if (HttpContext.Current.Session["SendOutReminder"] != null)
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            else
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                                break;

                                        case 4:

                                            
                                            if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                                continue;
                                                }
                                              
                                            if (HttpContext.Current.Session["SendOutReminder"] != null)
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            else
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerText, row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }

                                            break;
                                        // Generic types 8, 7 and 6 under other operators send the
                                        // choice id unconditionally.
                                        case 8:
                                        case 7:
                                        case 6:

                                            if (HttpContext.Current.Session["IsReminderPanelistFilter"] != null && (HttpContext.Current.Session["IsReminderPanelistFilter"].ToStringSafe().ToLower() == "true" || HttpContext.Current.Session["ProjectQuotaType"].ToStringSafe().ToLower() == "true"))
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.ReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, operators, projectId, isAProjectLevelReminder);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                                continue;
                                                }
                                              
                                            if (HttpContext.Current.Session["SendOutReminder"] != null)
                                            {
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.SendOutReminderPanelistListByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText, sampleId, campaignID, emailCommuniqueId, HttpContext.Current.Session["SendOutReminder"].ToIntSafe(), operators);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            else
                                            {
                                                // Five-argument fallback with the choice id text.
                                                List<int> panelistIdsForAQuestion = panelistProfilingDataManager.PanelistByCriteriaGet(Convert.ToInt32(row.QuestionId), row.AnswerChoiceId.ToString(), row.OperatorText, row.Category.ToString(), strQuestioncategoryText);
                                                if (panelistIdsForAQuestion != null)
                                                {
                                                    queryOutput.PanelistIds = panelistIdsForAQuestion;
                                                }
                                                panelistsIdForAQuestion.Add(queryOutput);
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                   
                }
               
            }
            catch (Exception excep)
            {
                // The exception is handed to ExceptionLogger before leaving. No partial list is
                // returned on failure, because the return below is reached only after the loop
                // completes.
                ExceptionLogger.Log(excep);
                // throw; rethrows the same exception object with its original stack trace, unlike
                // throw excep;, which would reset the trace to this line.
                throw;
            }

            // Reached after the loop, or when no criteria were found. The list holds one entry per
            // row that reached a lookup, in criteria order.
            return panelistsIdForAQuestion;
        }


    }
}
