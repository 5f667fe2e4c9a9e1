/*
 * Turns a list of query output rows into one set of criteria expression elements and saves them
 * under a single criteria id in one stored procedure call. For each row it works out an answer
 * display text. "Internal Fields" rows go through an internal field lookup and then an operator
 * lookup by that field's QuestionTypeId. "Hybrid" rows get none. All other rows use an operator
 * lookup by QuestionId. Each row is added to an in-memory DataTable, which is sent whole as a
 * table-valued parameter, and the helper's result becomes the method's return value.
 */
using PMSLIB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSBL.Entity;

namespace PMSBL.Manager
{
       public partial class HybrideCriteriaExpressionElementsManager : BaseParentChildEntity<HybrideCriteriaExpressionElements>
       {
             /// <summary>
             /// Returns the status reported by the SQL helper for the save, or false when
             /// outputList is null or when any exception is raised along the way. The exception is
             /// logged, not rethrown. Every row in the table gets the same criteriaId.
             /// </summary>
             public bool HybrideCriteriaExpressionElementsSave(List<QueryOutput> outputList, int criteriaId)
             {
                    // Stays false unless the stored procedure call is reached and returns true, so
                    // callers cannot tell a null input apart from a failed save.
                    bool status = false;
                    List<KeyValuePair<string, object>> parameter = new List<KeyValuePair<string, object>>(); ;
                    // Built in memory and passed to the database as a structured parameter, so its
                    // column order and types have to line up with the table type the stored
                    // procedure expects.
                    DataTable elementDetails = new DataTable();
                    OperatorManager operatorManager = new OperatorManager();
                    PanelistProfilingDataManager panelistProfilingDataManager = new PanelistProfilingDataManager();
                    HybrideQuestionManager hybrideQuestionManager = new HybrideQuestionManager();
                    QuestionCategoryManager categoryMgr = new QuestionCategoryManager();
                    InternalFieldManager internalFieldManager = new InternalFieldManager();
                    string displayAnswertext = string.Empty;
                    List<KeyValuePair<string, object>> parameterList;
                    List<Operator> operatorList;
                    List<InternalFields> internalFieldList;
                    // ID is generated locally, counting 1, 2, 3 in the order rows are added. Each
                    // Rows.Add call passes null for it so the auto-increment value is used.
                    DataColumn dc1 = new DataColumn("ID");
                    dc1.DataType = System.Type.GetType("System.Int32");
                    dc1.AutoIncrement = true;
                    dc1.AutoIncrementSeed = 1;
                    dc1.AutoIncrementStep = 1;
                    elementDetails.Columns.Add(dc1);
                    // The remaining columns are filled positionally by the Rows.Add call inside
                    // the loop, so adding, removing or reordering a column here means changing
                    // that call too.
                    elementDetails.Columns.Add("SelectionCriteriaId", typeof(int));
                    elementDetails.Columns.Add("SelectedCriteriaExpression", typeof(string));
                    elementDetails.Columns.Add("Category", typeof(Int16));
                    elementDetails.Columns.Add("AnswerChoiceId", typeof(int));
                    elementDetails.Columns.Add("QuestionId", typeof(Int16));
                    elementDetails.Columns.Add("OperatorText", typeof(string));

                    try
                    {
                           // A null list skips both the loop and the database call, so nothing is
                           // saved and false is returned.
                           if (outputList != null)
                           {
                                  // An empty list skips only the loop. The procedure is still
                                  // called with an empty table, because the save code sits outside
                                  // this check.
                                  if (outputList.Count > 0)
                                  {
                                         foreach (QueryOutput queryOutputDTO in outputList)
                                         {
                                                // Reset for each row so that a row whose lookups
                                                // find nothing is saved with an empty answer part,
                                                // not the previous row's text.
                                                displayAnswertext = string.Empty;
                                                // Only the category text is trimmed before
                                                // comparing. The comparison is exact and
                                                // case-sensitive, so any other spelling falls
                                                // through to the general branch at the bottom.
                                                if (queryOutputDTO.QuestioncategoryText.Trim() == "Internal Fields")
                                                {
                                                       parameterList = new List<KeyValuePair<string, object>>();
                                                       parameterList.Add(new KeyValuePair<string, object>("ID", queryOutputDTO.QuestionId));
                                                       // For internal fields, QuestionId is used as the
                                                       // internal field's ID. The field's QuestionTypeId,
                                                       // not the question id, then selects which operators
                                                       // apply.
                                                       internalFieldList = internalFieldManager.InternalFieldsGet(parameterList);
                                                       // If no internal field is found, either because the
                                                       // list is null or because it is empty, the row keeps
                                                       // an empty answer text but is still added to the
                                                       // table below.
                                                       if (internalFieldList != null)
                                                       {
                                                              InternalFields internalField = internalFieldList.FirstOrDefault();
                                                              if (internalField != null)
                                                              {
                                                                     parameterList = new List<KeyValuePair<string, object>>();
                                                                     parameterList.Add(new KeyValuePair<string, object>("QuestionTypeId", internalField.QuestionTypeId));
                                                                     // Only the first operator returned is consulted
                                                                     // further down, for its QuestionTypeID. That value
                                                                     // decides whether the row shows the answer text or
                                                                     // the answer id.
                                                                     operatorList = operatorManager.OperatorGet(parameterList);
                                                                     // Presence checks carry no answer value. For
                                                                     // example, QuestionId 12 with "Is filled" is stored
                                                                     // as "Q12 Is filled A$".
                                                                     if (queryOutputDTO.OperatorText == "Is filled" || queryOutputDTO.OperatorText == "Is not filled")
                                                                     {
                                                                            displayAnswertext = "";
                                                                     }
                                                                     else if (queryOutputDTO.OperatorText == "=" || queryOutputDTO.OperatorText == "!=")
                                                                     {
                                                                            if (operatorList != null)
                                                                            {
                                                                                   // The operator's QuestionTypeID chooses the source
                                                                                   // of the display text. Types 1, 2, 3 and 4 take
                                                                                   // AnswerText as given, types 6, 7 and 8 take the
                                                                                   // numeric AnswerId, and any other type leaves the
                                                                                   // text empty.
                                                                                   int questionTypeId = operatorList.FirstOrDefault().QuestionTypeID;
                                                                                   if (questionTypeId == 2 || questionTypeId == 1)
                                                                                   {
                                                                                          displayAnswertext = queryOutputDTO.AnswerText.ToString();
                                                                                   }
                                                                                   else if (questionTypeId == 4)
                                                                                   {
                                                                                          displayAnswertext = queryOutputDTO.AnswerText;
                                                                                   }
                                                                                   else if (questionTypeId == 3)
                                                                                   {
                                                                                          displayAnswertext = queryOutputDTO.AnswerText;
                                                                                   }
                                                                                   else if (questionTypeId == 8 || questionTypeId == 7 || questionTypeId == 6)
                                                                                   {
                                                                                          // For these types the id is stored as text. For
                                                                                          // example, AnswerId 57 makes the answer part "A$57",
                                                                                          // not the answer's wording.
                                                                                          displayAnswertext = queryOutputDTO.AnswerId.ToString();
                                                                                   }
                                                                            }
                                                                     }
                                                                     else
                                                                     {
                                                                            // Operators other than "=", "!=" and the two
                                                                            // presence checks land here. They use the same
                                                                            // type-to-text mapping as the equality branch, so
                                                                            // each operator outside the presence checks yields
                                                                            // the same display text.
                                                                            if (operatorList != null)
                                                                            {
                                                                                   int questionTypeId = operatorList.FirstOrDefault().QuestionTypeID;
                                                                                   if (questionTypeId == 2 || questionTypeId == 1)
                                                                                   {
                                                                                          displayAnswertext = queryOutputDTO.AnswerText.ToString();
                                                                                   }
                                                                                   else if (questionTypeId == 4)
                                                                                   {
                                                                                          displayAnswertext = queryOutputDTO.AnswerText;
                                                                                   }
                                                                                   else if (questionTypeId == 3)
                                                                                   {
                                                                                          displayAnswertext = queryOutputDTO.AnswerText;
                                                                                   }
                                                                                   else if (questionTypeId == 8 || questionTypeId == 7 || questionTypeId == 6)
                                                                                   {
                                                                                          displayAnswertext = queryOutputDTO.AnswerId.ToString();
                                                                                   }
                                                                            }
                                                                     }
                                                              }
                                                       }
                                                }
                                                else if (queryOutputDTO.QuestioncategoryText.Trim() == "Hybrid")
                                                {
                                                       // Hybrid rows do no lookups and always save an empty
                                                       // answer part, whatever operator they use.
                                                       displayAnswertext = "";
                                                }
                                                else
                                                {
                                                       parameterList = new List<KeyValuePair<string, object>>();
                                                       parameterList.Add(new KeyValuePair<string, object>("QuestionId", queryOutputDTO.QuestionId));
                                                       // General questions look up operators by the
                                                       // question id itself, unlike the internal field
                                                       // branch, which goes through the field's type id.
                                                       operatorList = operatorManager.OperatorGet(parameterList);
                                                       // Same presence check as the internal field branch.
                                                       // The operator comparisons are exact, so a value
                                                       // with different case or extra spaces falls into the
                                                       // final else branch.
                                                       if (queryOutputDTO.OperatorText == "Is filled" || queryOutputDTO.OperatorText == "Is not filled")
                                                       {
                                                              displayAnswertext = "";
                                                       }
                                                       else if (queryOutputDTO.OperatorText == "=" || queryOutputDTO.OperatorText == "!=")
                                                       {
                                                              // When the operator lookup returns null, the row
                                                              // keeps an empty answer part but is still saved.
                                                              if (operatorList != null)
                                                              {
                                                                     int questionTypeId = operatorList.FirstOrDefault().QuestionTypeID;
                                                                     if (questionTypeId == 2 || questionTypeId == 1)
                                                                     {
                                                                            displayAnswertext = queryOutputDTO.AnswerText.ToString();
                                                                     }
                                                                     else if (questionTypeId == 4)
                                                                     {
                                                                            displayAnswertext = queryOutputDTO.AnswerText;
                                                                     }
                                                                     else if (questionTypeId == 3)
                                                                     {
                                                                            displayAnswertext = queryOutputDTO.AnswerText;
                                                                     }
                                                                     else if (questionTypeId == 8 || questionTypeId == 7 || questionTypeId == 6)
                                                                     {
                                                                            displayAnswertext = queryOutputDTO.AnswerId.ToString();
                                                                     }
                                                              }
                                                       }
                                                       else
                                                       {
                                                              // Mirrors the equality branch for all remaining
                                                              // operators. Type ids 1 to 4 map to AnswerText, 6 to
                                                              // 8 map to AnswerId, and all others leave the text
                                                              // empty.
                                                              if (operatorList != null)
                                                              {
                                                                     int questionTypeId = operatorList.FirstOrDefault().QuestionTypeID;
                                                                     if (questionTypeId == 2 || questionTypeId == 1)
                                                                     {
                                                                            displayAnswertext = queryOutputDTO.AnswerText.ToString();
                                                                     }
                                                                     else if (questionTypeId == 4)
                                                                     {
                                                                            displayAnswertext = queryOutputDTO.AnswerText;
                                                                     }
                                                                     else if (questionTypeId == 3)
                                                                     {
                                                                            displayAnswertext = queryOutputDTO.AnswerText;
                                                                     }
                                                                     else if (questionTypeId == 8 || questionTypeId == 7 || questionTypeId == 6)
                                                                     {
                                                                            displayAnswertext = queryOutputDTO.AnswerId.ToString();
                                                                     }
                                                              }
                                                       }
                                                }

                                                // Builds the expression in the form Q<question id>
                                                // <operator> A$<answer>. For example, QuestionId 12,
                                                // operator "=" and AnswerText "Yes" give "Q12 =
                                                // A$Yes". The "$" always comes right after "A", even
                                                // when the answer is empty.
                                                string selectedElementDisplayMessage = "Q" + queryOutputDTO.QuestionId.ToString() + " " + queryOutputDTO.OperatorText + " A" + "$" + displayAnswertext;
                                                // Values follow the column order defined above: the
                                                // null lets ID be generated, then criteria id,
                                                // expression, category, answer id, question id and
                                                // operator. Category and QuestionId go into Int16
                                                // columns even though they are passed from the
                                                // output object as they stand.
                                                elementDetails.Rows.Add(null, criteriaId, selectedElementDisplayMessage, queryOutputDTO.Questioncategory, queryOutputDTO.AnswerId, queryOutputDTO.QuestionId, queryOutputDTO.OperatorText);

                                         }
                                  }
                                  // Built once after the loop, so the whole list is saved in a
                                  // single call instead of one call per row.
                                  SqlParameter[] sqlParameters = new SqlParameter[] {

                                                new SqlParameter("@SelectionCriteriaExpressionElementsTblSave", elementDetails)
                         };

                                  // Marking the parameter as Structured makes ADO.NET send the
                                  // DataTable as a table-valued parameter and not try to convert
                                  // it to a scalar value.
                                  sqlParameters[0].SqlDbType = SqlDbType.Structured;

                                  // The command is created without a connection. Opening a
                                  // connection and running the command are left to the SQL helper.
                                  SqlCommand cmd = new SqlCommand("dbo.HybrideCriteriaExpressionElementsSave");
                                  cmd.CommandType = CommandType.StoredProcedure;
                                  cmd.Parameters.AddRange(sqlParameters);
                                  PMSDAL.SqlHelper sh = new PMSDAL.SqlHelper();
                                  // This is the only place status can become true. Its value is
                                  // whatever the helper reports for running the procedure.
                                  status = sh.ExecuteQuery(cmd);

                           }
                    }
                    catch (Exception exc)
                    {

                           // Any exception is logged and swallowed, whether it comes from a
                           // lookup, from a row conversion into the DataTable or from the database
                           // call. Execution then falls through to return the current status,
                           // which is false in every case where the helper has not returned.
                           ExceptionLogger.Log(exc);
                    }
                    // Callers only ever receive a boolean. Error details exist only in the
                    // exception log.
                    return status;
             }
       }
}
