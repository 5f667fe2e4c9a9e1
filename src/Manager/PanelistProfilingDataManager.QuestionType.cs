/*
 * Builds SQL condition fragments from a question, its category and an operator/answer pair; saves
 * panelist profiling answers through stored procedures; and rewrites a boolean query expression
 * into numbered element labels. Both GetQuestionType overloads follow the same path: settle the
 * category id, take a question type id from the first operator row (looked up or passed in), and
 * map it to date, numeric, multi or other. They then run EscapeQuotedAnswer on the answer and wrap
 * it according to that type and the operator text. The two save methods copy entities into a
 * DataTable, send it as a table-valued parameter and read back an output result.
 * GenerateFinalExpression uses ReplaceChar to mark closing parentheses it has already passed.
 */
namespace PMSBL.Manager
{
    #region References
    using PMSBL.Entity;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Web;
    using PMSDAL;
    using PMSLIB;
    using PMSLIB.Enumerations;
    using QuestionCategory = PMSLIB.Enumerations.QuestionCategory;
    using System.Configuration;
    #endregion


    public partial class PanelistProfilingDataManager : BaseParentChildEntity<Entity.PanelistProfilingData>
    {
        /// <summary>
        /// Returns only the operator-and-value part of a condition, such as "= 'x'" or "Between
        /// 10-20", and never a column name. The value type is worked out first, and that type
        /// decides how Ans is quoted, cast or converted. Operator text is compared
        /// case-insensitively by lowering both sides, except "=" and "!=", which must match
        /// exactly.
        /// </summary>
        public string GetQuestionType(int questionId, int categoryId, string categorytext, string opr, string Ans)
        {
            string output = string.Empty;

            QueryOutput queryOutput = new QueryOutput();
            OperatorManager _OperatorManager = new OperatorManager();
            QuestionManager _QuestionManager = new QuestionManager();
            HybrideQuestionManager _HybridQuestionManager = new HybrideQuestionManager();
            InternalFieldManager _IFM = new InternalFieldManager();
            int qTypeId = 0;
            List<Operator> list;
            List<KeyValuePair<string, object>> search;
            string returntype = "";
            try
            {
                // The category is looked up only for ordinary questions that arrive with
                // categoryId 0. It becomes the QuestionCategoryId of the first question whose ID
                // matches questionId. Internal Fields, Hybrid and any non-zero categoryId keep the
                // value passed in.
                if (categorytext.Trim() != "Internal Fields" && categorytext.Trim() != "Hybrid" && categoryId == 0)
                {
                    search = new List<KeyValuePair<string, object>>();
                    search.Add(new KeyValuePair<string, object>("ID", questionId));
                    List<Question> que = _QuestionManager.QuestionQueryBuilderGet(search);
                    if (que != null)
                    {
                        categoryId = que.FirstOrDefault().QuestionCategoryId;
                    }
                }
                else
                {
                    categoryId = categoryId;
                }

                // Internal fields take their type from the InternalFields row, not from the
                // question. The field is found by ID, and the operators are then searched by that
                // field's QuestionTypeId.
                if (categorytext.Trim() == "Internal Fields")
                {
                    search = new List<KeyValuePair<string, object>>();
                    search.Add(new KeyValuePair<string, object>("ID", questionId));
                    List<InternalFields> _IFMlist = _IFM.InternalFieldsGet(search);
                    if (_IFMlist != null)
                    {
                        InternalFields InterFld = _IFMlist.FirstOrDefault();
                        if (InterFld != null)
                        {
                            search = new List<KeyValuePair<string, object>>();
                            search.Add(new KeyValuePair<string, object>("QuestionTypeId", InterFld.QuestionTypeId));

                            list =_OperatorManager.OperatorGet(search);
                                

                            if (list != null)
                            {
                                // Only the first operator row counts. Every operator for one type
                                // is expected to carry the same QuestionTypeID.
                                qTypeId = list.FirstOrDefault().QuestionTypeID;
                                if (qTypeId != 0)
                                {
                                    // For internal fields, 4 maps to date and 3, 6 or 7 map to
                                    // numeric; anything else non-zero maps to other. There is no
                                    // multi case on this path, so a type id of 6 here gets numeric
                                    // formatting even though the question path would give multi.
                                    if (qTypeId == 4)
                                    {
                                        returntype = "date";
                                    }
                                    else if (qTypeId == 3)
                                    {
                                        returntype = "numeric";
                                    }
                                    else if (qTypeId == 6 || qTypeId == 7)
                                    {
                                        returntype = "numeric";
                                    }
                                    else
                                    {
                                        returntype = "other";
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The category ids are compared as strings of the integer values. MRA
                    // questions filter operators by both question and category; all other
                    // categories filter by question id alone.
                    if (categoryId.ToStringSafe() == Convert.ToInt32(QuestionCategory.MRA).ToStringSafe())
                    {
                        search = new List<KeyValuePair<string, object>>();
                        search.Add(new KeyValuePair<string, object>("QuestionId", questionId));
                        search.Add(new KeyValuePair<string, object>("QuestionCategoryId", categoryId));
                        list = _OperatorManager.OperatorGet(search);
                    }
                    else
                    {
                        search = new List<KeyValuePair<string, object>>();
                        search.Add(new KeyValuePair<string, object>("QuestionId", questionId));
                        list = _OperatorManager.OperatorGet(search);
                    }

                    if (list != null)
                    {
                        // If no operator matches, or the type id is 0, returntype stays "" and the
                        // value drops through to the final else branch, which treats it like
                        // "other".
                        qTypeId = list.FirstOrDefault().QuestionTypeID;

                        if (qTypeId != 0)
                        {
                            // The mapping is 4 to date and 3 to numeric. 6 becomes numeric only in
                            // the MRA category; otherwise 6, 7 and 8 become multi. Example: type 6
                            // in MRA gives numeric, while type 6 in any other category gives
                            // multi.
                            if (qTypeId == 4)
                            {
                                returntype = "date";
                            }
                            else if (qTypeId == 3)
                            {
                                returntype = "numeric";
                            }
                            else if (qTypeId == 6 && categoryId.ToStringSafe() == Convert.ToInt32(QuestionCategory.MRA).ToStringSafe())
                            {
                                returntype = "numeric";
                            }
                            else if (qTypeId == 8 || qTypeId == 7 || qTypeId == 6)
                            {
                                returntype = "multi";
                            }

                            else
                            {
                                returntype = "other";
                            }
                        }
                    }
                }
                // Escaping has to happen here, after the type is known and before any wrapping.
                // Done later, it would double the quotes this method adds itself. Example: O'Neil
                // becomes O''Neil, and then = 'O''Neil' for an other-type question.
                Ans = EscapeQuotedAnswer(returntype, opr, Ans, categoryId);
                // Dates are turned into SQL Server convert calls with style 103, which reads
                // dd/mm/yyyy text. Any '-' in the answer is taken as a range separator between two
                // dates.
                if (returntype == "date")
                {
                    if (Ans.Contains('-'))
                    {
                        string[] arrDate = Ans.Split('-');
                        // Only the first two pieces of the split are used. Ans "a-b" becomes
                        // convert(date,'a',103) AND convert(date,'b',103), a form that reads as
                        // the two bounds of a BETWEEN.
                        Ans = "convert(date,'" + arrDate[0] + "',103) AND convert(date,'" + arrDate[1] + "',103)";
                    }
                    else
                    {
                        Ans = "convert(date,'" + Ans + "',103)";
                    }

                    if (opr == "=" || opr == "!=")
                    {
                        Ans = opr + " " + Ans;
                    }
                    else if (opr.ToLower() == "Is filled".ToLower())
                    {
                        // Is filled and Is not filled throw away the converted value and test
                        // against an empty string.
                        Ans = "!= ''";
                    }
                    else if (opr.ToLower() == "Is not filled".ToLower())
                    {
                        Ans = "= ''";
                    }
                    else if (opr.ToLower() == "After".ToLower())
                    {
                        // After and Before become the strict comparisons > and <, so a record on
                        // the given date itself does not match.
                        Ans = ">  " + Ans + "";
                    }
                    else if (opr.ToLower() == "Before".ToLower())
                    {
                        Ans = "<  " + Ans + "";
                    }
                    else if (Ans != "")
                    {
                        // Any other operator is written as given, followed by the converted date.
                        // When Ans is empty, the converted value is kept with no operator in
                        // front.
                        Ans = opr + " " + Ans;
                    }
                }
                else if (returntype == "numeric")
                {
                    // A numeric answer containing '-' is treated as a "low-high" range and is left
                    // unquoted and uncast.
                    if (Ans.Contains('-'))
                    {
                        if (opr == "=" || opr == "!=")
                        {
                            Ans = opr + " " + Ans;
                        }
                        else if (opr.ToLower() == "Is filled".ToLower())
                        {
                            Ans = "!= ''";
                        }
                        else if (opr.ToLower() == "Is not filled".ToLower())
                        {
                            Ans = "= ''";
                        }
                        else if (opr.ToLower() == "in list".ToLower())
                        {
                            // On ranges, in list and between both give Between plus the raw range
                            // text. Example: opr "between" with Ans "10-20" gives "Between 10-20".
                            Ans = "Between " + Ans;
                        }
                        else if (opr.ToLower().Equals("not in list".ToLower()))
                        {
                            Ans = "Not Between " + Ans;
                        }
                        else if (opr.ToLower() == "between")
                        {
                            Ans = "Between " + Ans;
                        }
                        else if (opr.ToLower() == "not between")
                        {
                            Ans = "Not Between " + Ans;
                        }
                        else if (Ans != "")
                        {
                            // Fallback for a range: the operator text followed by the range as
                            // written.
                            Ans = opr + " " + Ans;
                        }
                    }
                    else if (opr.ToLower().Equals("not in list".ToLower()) && categoryId.ToStringSafe() == Convert.ToInt32(QuestionCategory.MRA).ToStringSafe())
                    {
                        // For MRA not in list, the answer is taken as a ready-made comma list and
                        // placed in a not in group without quotes.
                        Ans = " not in ( " + Ans + ")";
                    }
                    else
                    {
                        // A single numeric value is cast in SQL, not in C#. Example: opr "in list"
                        // with Ans "5" gives "cast('5' as int)" and then "= cast('5' as int)".
                        Ans = "cast('" + Ans + "' as int)";
                        if (opr == "=" || opr == "!=")
                        {
                            Ans = opr + " " + Ans;
                        }
                        else if (opr.ToLower() == "Is filled".ToLower())
                        {
                            Ans = "!= ''";
                        }
                        else if (opr.ToLower() == "Is not filled".ToLower())
                        {
                            Ans = "= ''";
                        }
                        else if (opr.ToLower() == "in list".ToLower())
                        {
                            Ans = "= " + Ans;
                        }
                        else if (Ans != "")
                        {
                            Ans = opr + " " + Ans;
                        }
                    }
                }
                else if (returntype == "multi")
                {

                    // Multi-type values are quoted like text. The list operators below are the
                    // exception, because they expect Ans to already hold a comma-separated list.
                    if (opr == "=" || opr == "!=")
                    {
                        Ans = opr + " '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Is filled".ToLower())
                    {
                        Ans = "!= ''";
                    }
                    else if (opr.ToLower() == "Is not filled".ToLower())
                    {
                        Ans = "= ''";
                    }
                    else if (opr.ToLower() == "In list".ToLower())
                    {
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Not in list".ToLower())
                    {
                        // Not in list here writes an unquoted not in group. In the other branch
                        // the same operator gives a single != comparison instead.
                        Ans = " not in ( " + Ans + ")";
                    }
                    else if (opr.ToLower() == "After".ToLower())
                    {
                        Ans = ">  '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Before".ToLower())
                    {
                        Ans = "<  '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Contains".ToLower())
                    {
                        // Contains wraps the value in % wildcards. Example: Ans "x" gives "Like
                        // '%x%'", and Doesn't contains gives the Not Like form.
                        Ans = "Like  '%" + Ans + "%'";
                    }
                    else if (opr.ToLower() == "Doesn't contains".ToLower())
                    {
                        Ans = "Not Like  '%" + Ans + "%'";
                    }
                    else if (opr.ToLower() == "Contains any of".ToLower())
                    {
                        // The "any of" operator names below use a typographic apostrophe (’),
                        // while Doesn't contains uses a straight one. Callers must send the exact
                        // character for the operator to be recognised.
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Doesn’t contains any of".ToLower())
                    {
                        Ans = "!= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Contains all of".ToLower())
                    {
                        // Contains all of and its negation drop the quotes and use in / not in
                        // with Ans as a comma list. These are the cases EscapeQuotedAnswer leaves
                        // unescaped.
                        Ans = " in ( " + Ans + ")";
                    }
                    else if (opr.ToLower() == "Doesn’t Contains all of".ToLower())
                    {
                        Ans = " not in ( " + Ans + ")";
                    }
                    else if (Ans != "")
                    {
                        Ans = opr + " '" + Ans + "'";
                    }
                }
                else
                {
                    // Other-type answers, and answers with no type found, double their quotes here
                    // rather than in EscapeQuotedAnswer. This is why EscapeQuotedAnswer does not
                    // cover this type.
                    if (Ans != "" && Ans.Contains("'"))
                    {
                        Ans = Ans.Replace("'", "''");
                    }
                    if (opr == "=" || opr == "!=")
                    {
                        Ans = opr + " '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Is filled".ToLower())
                    {
                        Ans = "!= ''";
                    }
                    else if (opr.ToLower() == "Is not filled".ToLower())
                    {
                        Ans = "= ''";
                    }
                    else if (opr.ToLower() == "In list".ToLower())
                    {
                        // Outside multi, the list operators reduce to single-value comparisons. In
                        // list gives = and Not in list gives !=.
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Not in list".ToLower())
                    {
                        Ans = "!= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "After".ToLower())
                    {
                        Ans = ">  '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Before".ToLower())
                    {
                        Ans = "<  '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Contains".ToLower())
                    {
                        Ans = "Like  '%" + Ans + "%'";
                    }
                    else if (opr.ToLower() == "Doesn't contains".ToLower())
                    {
                        Ans = "Not Like  '%" + Ans + "%'";
                    }
                    else if (opr.ToLower() == "Contains any of".ToLower())
                    {
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Doesn’t contains any of".ToLower())
                    {
                        Ans = "!= '" + Ans + "'";
                    }

                    else if (opr.ToLower() == "Contains all of".ToLower())
                    {
                        // Contains all of and its negation are also plain = and != comparisons
                        // here, unlike the in / not in form used for multi.
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Doesn’t Contains all of".ToLower())
                    {
                        Ans = "!= '" + Ans + "'";
                    }
                    else if (Ans != "")
                    {
                        // Fallback: an unknown operator is written as given, followed by the
                        // quoted answer. An empty Ans is returned as it is.
                        Ans = opr + " '" + Ans + "'";
                    }
                }
            }
            catch (Exception _ex)
            {
                // Failures are logged and then rethrown, so callers still see the exception.
                ExceptionLogger.Log(_ex);
                throw;
            }
            // Ans has been overwritten step by step and now holds the finished fragment.
            return Ans;
        }

        /// <summary>
        /// Works the same way as the overload above, except that the operator rows come from oplist
        /// instead of being queried. Callers that already hold the operators can use it, but oplist
        /// must belong to the same question or field, because its first entry alone sets the type.
        /// The date branch also writes the answer to a log file.
        /// </summary>
        public string GetQuestionType(int questionId, int categoryId, string categorytext, string opr, string Ans, List<Operator> oplist)
        {
            string output = string.Empty;

            QueryOutput queryOutput = new QueryOutput();
            OperatorManager _OperatorManager = new OperatorManager();
            QuestionManager _QuestionManager = new QuestionManager();
            HybrideQuestionManager _HybridQuestionManager = new HybrideQuestionManager();
            InternalFieldManager _IFM = new InternalFieldManager();
            int qTypeId = 0;
            List<Operator> list;
            List<KeyValuePair<string, object>> search;
            string returntype = "";
            try
            {
                // Category resolution is the same as in the other overload and still queries
                // questions when categoryId is 0.
                if (categorytext.Trim() != "Internal Fields" && categorytext.Trim() != "Hybrid" && categoryId == 0)
                {
                    search = new List<KeyValuePair<string, object>>();
                    search.Add(new KeyValuePair<string, object>("ID", questionId));
                    List<Question> que = _QuestionManager.QuestionQueryBuilderGet(search);
                    if (que != null)
                    {
                        categoryId = que.FirstOrDefault().QuestionCategoryId;
                    }
                }
                else
                {
                    categoryId = categoryId;
                }

                if (categorytext.Trim() == "Internal Fields")
                {
                    search = new List<KeyValuePair<string, object>>();
                    search.Add(new KeyValuePair<string, object>("ID", questionId));
                    List<InternalFields> _IFMlist = _IFM.InternalFieldsGet(search);
                    if (_IFMlist != null)
                    {
                        InternalFields InterFld = _IFMlist.FirstOrDefault();
                        if (InterFld != null)
                        {
                            search = new List<KeyValuePair<string, object>>();
                            search.Add(new KeyValuePair<string, object>("QuestionTypeId", InterFld.QuestionTypeId));

                            // The internal field is still read, but the type id now comes from the
                            // first entry of oplist rather than from an operator query.
                            list = oplist;


                            if (list != null)
                            {
                                qTypeId = list.FirstOrDefault().QuestionTypeID;
                                if (qTypeId != 0)
                                {
                                    if (qTypeId == 4)
                                    {
                                        returntype = "date";
                                    }
                                    else if (qTypeId == 3)
                                    {
                                        returntype = "numeric";
                                    }
                                    else if (qTypeId == 6 || qTypeId == 7)
                                    {
                                        returntype = "numeric";
                                    }
                                    else
                                    {
                                        returntype = "other";
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (categoryId.ToStringSafe() == Convert.ToInt32(QuestionCategory.MRA).ToStringSafe())
                    {
                        search = new List<KeyValuePair<string, object>>();
                        search.Add(new KeyValuePair<string, object>("QuestionId", questionId));
                        search.Add(new KeyValuePair<string, object>("QuestionCategoryId", categoryId));
                        // Both category branches end with the same oplist, so in this overload the
                        // MRA distinction matters only for the type mapping below.
                        list = oplist;
                    }
                    else
                    {
                        search = new List<KeyValuePair<string, object>>();
                        search.Add(new KeyValuePair<string, object>("QuestionId", questionId));
                        list = oplist;
                    }

                    if (list != null)
                    {
                        // An empty-but-non-null oplist reaches FirstOrDefault here. A null oplist
                        // leaves returntype "", and the value falls through to the other-style
                        // formatting.
                        qTypeId = list.FirstOrDefault().QuestionTypeID;

                        if (qTypeId != 0)
                        {
                            if (qTypeId == 4)
                            {
                                returntype = "date";
                            }
                            else if (qTypeId == 3)
                            {
                                returntype = "numeric";
                            }
                            else if (qTypeId == 6 && categoryId.ToStringSafe() == Convert.ToInt32(QuestionCategory.MRA).ToStringSafe())
                            {
                                returntype = "numeric";
                            }
                            else if (qTypeId == 8 || qTypeId == 7 || qTypeId == 6)
                            {
                                returntype = "multi";
                            }

                            else
                            {
                                returntype = "other";
                            }
                        }
                    }
                }
                // Same ordering rule as above: quotes are doubled once, before the branches wrap
                // the value.
                Ans = EscapeQuotedAnswer(returntype, opr, Ans, categoryId);
                if (returntype == "date")
                {
                    // Appends the escaped date answer to the logger buffer. The whole buffer is
                    // then written to qblogans.txt in the folder named by the filepath app
                    // setting, replacing the file's earlier contents on every call.
                    logger.Append("\r\nAnswerText--" + Ans.ToStringSafe());
                    File.WriteAllText(ConfigurationManager.AppSettings["filepath"].ToStringSafe() + @"\qblogans.txt", logger.ToStringSafe());
                    if (Ans.Contains('-'))
                    {
                        string[] arrDate = Ans.Split('-');
                        // Same range handling as the first overload: the first two '-' pieces
                        // become the two converted bounds.
                        Ans = "convert(date,'" + arrDate[0] + "',103) AND convert(date,'" + arrDate[1] + "',103)";
                    }
                    else
                    {
                        Ans = "convert(date,'" + Ans + "',103)";
                    }

                    if (opr == "=" || opr == "!=")
                    {
                        Ans = opr + " " + Ans;
                    }
                    else if (opr.ToLower() == "Is filled".ToLower())
                    {
                        Ans = "!= ''";
                    }
                    else if (opr.ToLower() == "Is not filled".ToLower())
                    {
                        Ans = "= ''";
                    }
                    else if (opr.ToLower() == "After".ToLower())
                    {
                        Ans = ">  " + Ans + "";
                    }
                    else if (opr.ToLower() == "Before".ToLower())
                    {
                        Ans = "<  " + Ans + "";
                    }
                    else if (Ans != "")
                    {
                        Ans = opr + " " + Ans;
                    }
                }
                else if (returntype == "numeric")
                {
                    if (Ans.Contains('-'))
                    {
                        if (opr == "=" || opr == "!=")
                        {
                            Ans = opr + " " + Ans;
                        }
                        else if (opr.ToLower() == "Is filled".ToLower())
                        {
                            Ans = "!= ''";
                        }
                        else if (opr.ToLower() == "Is not filled".ToLower())
                        {
                            Ans = "= ''";
                        }
                        else if (opr.ToLower() == "in list".ToLower())
                        {
                            Ans = "Between " + Ans;
                        }
                        else if (opr.ToLower().Equals("not in list".ToLower()))
                        {
                            Ans = "Not Between " + Ans;
                        }
                        else if (opr.ToLower() == "between")
                        {
                            Ans = "Between " + Ans;
                        }
                        else if (opr.ToLower() == "not between")
                        {
                            Ans = "Not Between " + Ans;
                        }
                        else if (Ans != "")
                        {
                            Ans = opr + " " + Ans;
                        }
                    }
                    else if (opr.ToLower().Equals("not in list".ToLower()) && categoryId.ToStringSafe() == Convert.ToInt32(QuestionCategory.MRA).ToStringSafe())
                    {
                        Ans = " not in ( " + Ans + ")";
                    }
                    else
                    {
                        // Single numeric values are cast in SQL exactly as in the first overload.
                        Ans = "cast('" + Ans + "' as int)";
                        if (opr == "=" || opr == "!=")
                        {
                            Ans = opr + " " + Ans;
                        }
                        else if (opr.ToLower() == "Is filled".ToLower())
                        {
                            Ans = "!= ''";
                        }
                        else if (opr.ToLower() == "Is not filled".ToLower())
                        {
                            Ans = "= ''";
                        }
                        else if (opr.ToLower() == "in list".ToLower())
                        {
                            Ans = "= " + Ans;
                        }
                        else if (Ans != "")
                        {
                            Ans = opr + " " + Ans;
                        }
                    }
                }
                else if (returntype == "multi")
                {

                    if (opr == "=" || opr == "!=")
                    {
                        Ans = opr + " '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Is filled".ToLower())
                    {
                        Ans = "!= ''";
                    }
                    else if (opr.ToLower() == "Is not filled".ToLower())
                    {
                        Ans = "= ''";
                    }
                    else if (opr.ToLower() == "In list".ToLower())
                    {
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Not in list".ToLower())
                    {
                        // Same multi rules as the first overload: list operators write unquoted in
                        // / not in groups.
                        Ans = " not in ( " + Ans + ")";
                    }
                    else if (opr.ToLower() == "After".ToLower())
                    {
                        Ans = ">  '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Before".ToLower())
                    {
                        Ans = "<  '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Contains".ToLower())
                    {
                        Ans = "Like  '%" + Ans + "%'";
                    }
                    else if (opr.ToLower() == "Doesn't contains".ToLower())
                    {
                        Ans = "Not Like  '%" + Ans + "%'";
                    }
                    else if (opr.ToLower() == "Contains any of".ToLower())
                    {
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Doesn’t contains any of".ToLower())
                    {
                        Ans = "!= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Contains all of".ToLower())
                    {
                        Ans = " in ( " + Ans + ")";
                    }
                    else if (opr.ToLower() == "Doesn’t Contains all of".ToLower())
                    {
                        Ans = " not in ( " + Ans + ")";
                    }
                    else if (Ans != "")
                    {
                        Ans = opr + " '" + Ans + "'";
                    }
                }
                else
                {
                    // As in the first overload, the other-type branch does its own quote doubling.
                    if (Ans != "" && Ans.Contains("'"))
                    {
                        Ans = Ans.Replace("'", "''");
                    }
                    if (opr == "=" || opr == "!=")
                    {
                        Ans = opr + " '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Is filled".ToLower())
                    {
                        Ans = "!= ''";
                    }
                    else if (opr.ToLower() == "Is not filled".ToLower())
                    {
                        Ans = "= ''";
                    }
                    else if (opr.ToLower() == "In list".ToLower())
                    {
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Not in list".ToLower())
                    {
                        Ans = "!= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "After".ToLower())
                    {
                        Ans = ">  '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Before".ToLower())
                    {
                        Ans = "<  '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Contains".ToLower())
                    {
                        Ans = "Like  '%" + Ans + "%'";
                    }
                    else if (opr.ToLower() == "Doesn't contains".ToLower())
                    {
                        Ans = "Not Like  '%" + Ans + "%'";
                    }
                    else if (opr.ToLower() == "Contains any of".ToLower())
                    {
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Doesn’t contains any of".ToLower())
                    {
                        Ans = "!= '" + Ans + "'";
                    }

                    else if (opr.ToLower() == "Contains all of".ToLower())
                    {
                        Ans = "= '" + Ans + "'";
                    }
                    else if (opr.ToLower() == "Doesn’t Contains all of".ToLower())
                    {
                        Ans = "!= '" + Ans + "'";
                    }
                    else if (Ans != "")
                    {
                        Ans = opr + " '" + Ans + "'";
                    }
                }
            }
            catch (Exception _ex)
            {
                ExceptionLogger.Log(_ex);
                throw;
            }
            return Ans;
        }

        /// <summary>
        /// Doubles the single quotes of an answer that GetQuestionType goes on to put between quotes
        /// in the SQL text; numeric ranges and lists, which it writes unquoted, are left as they are.
        /// </summary>
        static string EscapeQuotedAnswer(string returntype, string opr, string Ans, int categoryId)
        {
            // The three clauses match the branches that put Ans inside single quotes. Dates are
            // always quoted. Numeric values are quoted only in the cast branch (no '-' and not MRA
            // not in list). Multi values are quoted except for the three operators that write in /
            // not in lists. Other-type answers are left out because their branch escapes them
            // itself, and including them would double the quotes twice.
            bool quotedAns = returntype == "date"
                || (returntype == "numeric" && !Ans.Contains('-') && !(opr.ToLower().Equals("not in list".ToLower()) && categoryId.ToStringSafe() == Convert.ToInt32(QuestionCategory.MRA).ToStringSafe()))
                || (returntype == "multi" && opr.ToLower() != "Not in list".ToLower() && opr.ToLower() != "Contains all of".ToLower() && opr.ToLower() != "Doesn’t Contains all of".ToLower());
            // Example: quotedAns true turns a'b into a''b, while a multi Contains all of answer
            // such as 1,2 is returned unchanged.
            return quotedAns ? Ans.Replace("'", "''") : Ans;
        }

        public int PopUpProfilerPanelistProfilingDataSaveMode3(List<PanelistProfilingData> panelistProfileList, List<KeyValuePair<string, object>> list)
        {
            int returnResult = 0;
            // The columns are added in the order and with the types of the table-valued parameter,
            // because rows are passed to SQL Server by position.
            DataTable dtPanelistProfilingDataSaveMode3 = new DataTable();
            dtPanelistProfilingDataSaveMode3.Columns.Add("ID", typeof(int));
            dtPanelistProfilingDataSaveMode3.Columns.Add("PanelistId", typeof(int));
            dtPanelistProfilingDataSaveMode3.Columns.Add("QuestionId", typeof(short));
            dtPanelistProfilingDataSaveMode3.Columns.Add("Answer", typeof(string));
            dtPanelistProfilingDataSaveMode3.Columns.Add("CreatedBy", typeof(short));
            dtPanelistProfilingDataSaveMode3.Columns.Add("CreatedDate", typeof(DateTime));
            dtPanelistProfilingDataSaveMode3.Columns.Add("ModifiedBy", typeof(short));
            dtPanelistProfilingDataSaveMode3.Columns.Add("ModifiedDate", typeof(DateTime));

            try
            {
                // A null list skips the database call entirely. An empty list still calls the
                // procedure, with an empty table.
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {
                        foreach (PanelistProfilingData search in panelistProfileList)
                        {
                            // Values are added in column order. The dates pass through
                            // ToDateTimeSafe before they go into the DateTime columns.
                            dtPanelistProfilingDataSaveMode3.Rows.Add(search.ID, search.PanelistId, search.QuestionId, search.Answer, search.CreatedBy, search.CreatedDate.ToDateTimeSafe(),
                                search.ModifiedBy, search.ModifiedDate.ToDateTimeSafe());
                        }
                    }

                    // The table is sent as a single table-valued parameter; SqlDbType.Structured
                    // marks it as one.
                    SqlParameter[] param = { 
                                       new SqlParameter("@PanelistProfilingData",dtPanelistProfilingDataSaveMode3)};


                    param[0].SqlDbType = SqlDbType.Structured;
                    // @Result is an output parameter and is read back only after execution.
                    SqlParameter retVal = new SqlParameter("@Result", SqlDbType.Int);
                    retVal.Direction = ParameterDirection.Output;
                    SqlCommand cmd = new SqlCommand("dbo.PopUpProfilerPanelistProfilingDataSaveMode3");
                    // CommandTimeout is in seconds, so the procedure may run for up to 30 minutes.
                    cmd.CommandTimeout = 1800;
                    // Caller-supplied parameters are added first, under their own names, followed
                    // by the table and then @Result.
                    foreach (KeyValuePair<string, object> par in list)
                    {
                        cmd.Parameters.Add(new SqlParameter(par.Key, par.Value));
                    }
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);
                    cmd.Parameters.Add(retVal);
                    PMSDAL.SqlHelper _SqlHelper = new PMSDAL.SqlHelper();
                    _SqlHelper.ExecuteQuery(cmd);
                    // The result comes from the output parameter, not from a return value or a
                    // row.
                    returnResult = cmd.Parameters["@Result"].Value.ToIntSafe();
                }
            }
            catch (Exception exResult)
            {
                // Logs with the declaring type and then swallows the exception, so a failure shows
                // up to the caller only as a return value of 0.
                exResult.Log(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
            }
            return returnResult;

        }

        public int PanelistProfileSaveMode3(List<PanelistProfilingData> panelistProfileList, List<KeyValuePair<string, object>> list)
        {
            int returnResult = 0;
            // The column order and types must match the procedure's table type, as in the method
            // above.
            DataTable dtPanelistProfilingDataSaveMode3 = new DataTable();
            dtPanelistProfilingDataSaveMode3.Columns.Add("ID", typeof(int));
            dtPanelistProfilingDataSaveMode3.Columns.Add("PanelistId", typeof(int));
            dtPanelistProfilingDataSaveMode3.Columns.Add("QuestionId", typeof(short));
            dtPanelistProfilingDataSaveMode3.Columns.Add("Answer", typeof(string));
            dtPanelistProfilingDataSaveMode3.Columns.Add("CreatedBy", typeof(short));
            dtPanelistProfilingDataSaveMode3.Columns.Add("CreatedDate", typeof(DateTime));
            dtPanelistProfilingDataSaveMode3.Columns.Add("ModifiedBy", typeof(short));
            dtPanelistProfilingDataSaveMode3.Columns.Add("ModifiedDate", typeof(DateTime));

            try
            {
                // A null list skips the call; an empty list still sends an empty table.
                if (panelistProfileList != null)
                {
                    if (panelistProfileList.Count > 0)
                    {
                        foreach (PanelistProfilingData search in panelistProfileList)
                        {
                            dtPanelistProfilingDataSaveMode3.Rows.Add(search.ID, search.PanelistId, search.QuestionId, search.Answer, search.CreatedBy, search.CreatedDate.ToDateTimeSafe(),
                                search.ModifiedBy, search.ModifiedDate.ToDateTimeSafe());
                        }
                    }

                    SqlParameter[] param = { 
                                       new SqlParameter("@PanelistProfilingData",dtPanelistProfilingDataSaveMode3)};


                    param[0].SqlDbType = SqlDbType.Structured;
                    SqlParameter retVal = new SqlParameter("@Result", SqlDbType.Int);
                    retVal.Direction = ParameterDirection.Output;
                    SqlCommand cmd = new SqlCommand("dbo.PanelistProfilingDataSaveMode3");
                    // Allows up to 30 minutes for the bulk save.
                    cmd.CommandTimeout = 1800;
                    foreach (KeyValuePair<string, object> par in list)
                    {
                        cmd.Parameters.Add(new SqlParameter(par.Key, par.Value));
                    }
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(param);
                    cmd.Parameters.Add(retVal);
                    PMSDAL.SqlHelper _SqlHelper = new PMSDAL.SqlHelper();
                    _SqlHelper.ExecuteQuery(cmd);
                    // The output parameter is read after ExecuteQuery returns.
                    returnResult = cmd.Parameters["@Result"].Value.ToIntSafe();
                }
            }
            catch (Exception exResult)
            {
                // The exception is logged and not rethrown, so callers cannot tell a failure from
                // a result of 0.
                ExceptionLogger.Log(exResult);
            }
            return returnResult;

        }

        /// <summary>
        /// Rewrites each parenthesised "Q...)" term of an expression into "Element n", numbering
        /// from 1 from left to right, and then restores spacing around AND, OR and NOT. Example:
        /// "(Q1A$2) AND (Q3A$4)" becomes "Element 1 AND Element 2".
        /// </summary>
        public string GenerateFinalExpression(string finalExpression)
        {
            string search = finalExpression;
            int nCount = 1;
            try
            {
                if (search != "")
                {
                    // All spaces are removed first, so the index arithmetic below works on compact
                    // text such as "(Q1A$2)AND(Q3A$4)".
                    search = search.Trim().Replace(" ", "");
                    // The loop runs while both a "Q" and an "A$" remain. Each pass either replaces
                    // one term or hides one ')' that sits before the next "Q".
                    do
                    {
                        // i is the next term start and j the first remaining ')'. In
                        // "(Q1A$2)AND(Q3A$4)", i is 1 and j is 6.
                        int i = search.IndexOf("Q");
                        int j = search.IndexOf(")");
                        if (i < j)
                        {
                            // k is the term without its closing ')', "Q1A$2" in the example. The
                            // '(' before i is removed first, which moves the ')' to j-1; that ')'
                            // is removed next, and k is then replaced with "Element 1".
                            string k = search.Substring(i, j - i);
                            search = search.Remove(i - 1, 1).Remove(j - 1, 1);
                            // Replace swaps every copy of k, so two identical terms get the same
                            // element number. nCount still advances by one.
                            search = search.Replace(k, "Element " + nCount);
                            nCount++;
                        }
                        else
                        {
                            // When a ')' comes before the next "Q", such as one closing an outer
                            // group, it is replaced with '#'. That keeps the next IndexOf from
                            // finding it again.
                            search = ReplaceChar(search, j, '#');
                        }
                    }
                    while (search.Contains("Q") && search.Contains("A$"));
                }

                // The '#' markers go back to ')'. The keywords get spaces around them, because
                // space removal had joined them to the neighbouring terms.
                search = search.Replace("#", ")").Replace("AND", " AND ").Replace("OR", " OR ").Replace("NOT", " NOT ");
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            // An empty input skips the loop and comes back empty.
            return search;
        }

        /// <summary>
        /// Returns a copy of input with the character at index swapped for newChar; index must lie
        /// within the string or the array write throws.
        /// </summary>
        public string ReplaceChar(string input, int index, char newChar)
        {
            char[] chars = input.ToCharArray();
            chars[index] = newChar;
            return new string(chars);
        }

    }
}
