/*
 * Saves and evaluates the single conditions of a selection criteria, where each condition is one
 * question, one operator and one answer. The save method turns QueryOutput items into rows of an
 * in-memory table and sends them to one stored procedure as a table-valued parameter. The Get
 * overloads load saved elements through base.Get. For each element they pick the answer value to
 * match from its operator and question type, then ask PanelistProfilingDataManager for the ids of
 * the panelists who meet it. GetSampleforPanelist chains these steps over a panelist's live
 * samples. The routing methods repeat the lookups with a market id and a count-based criteria
 * call, or hand the question to one stored procedure.
 */
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace PMSBL.Manager
{
	/// <summary>
	/// Get and the AppendGetSetAfterProcName flag come from BaseParentChildEntity. Every read path
	/// in this class runs through base.Get with a list of name/value filter pairs, and each Get
	/// overload sets the flag on its own instance first.
	/// </summary>
	public class SelectionCriteriaExpressionElementManager : BaseParentChildEntity<SelectionCriteriaExpressionElement>
	{
		/// <summary>
		/// Returns true only when SqlHelper.ExecuteQuery reports success. It returns false when
		/// outputList is null, because no call is made then. It also returns false when anything
		/// throws, because the catch below logs the exception and does not rethrow it. An empty
		/// list still reaches the stored procedure, with a table that has no rows.
		/// </summary>
		public bool SelectionCriteriaExpressionElementSave(List<QueryOutput> outputList, int criteriaId)
		{
			bool IsSuccess = false;
			List<KeyValuePair<string, object>> list = new List<KeyValuePair<string, object>>();
			DataTable dt = new DataTable();
			OperatorManager OperatorManagerObj = new OperatorManager();
			// The ID column numbers rows 1, 2, 3 in the order they are added. Rows.Add below
			// passes null in this position, so the DataTable fills in the next number itself
			// instead of taking one from the caller.
			DataColumn column = new DataColumn("ID");
			column.DataType = System.Type.GetType("System.Int32");
			column.AutoIncrement = true;
			column.AutoIncrementSeed = 1;
			column.AutoIncrementStep = 1;
			dt.Columns.Add(column);
			// These columns and their order form the shape of the table-valued parameter. The
			// server matches such columns by position, so a change to their order, count or types
			// has to agree with the table type the stored procedure declares. Category and
			// QuestionId are Int16 columns, so their values must fit that range or the row add
			// fails, and the catch then turns that failure into false.
			dt.Columns.Add("SelectionCriteriaId", typeof(System.Int32));
			dt.Columns.Add("SelectedCriteriaExpression", typeof(System.String));
			dt.Columns.Add("Category", typeof(System.Int16));
			dt.Columns.Add("AnswerChoiceId", typeof(System.Int32));
			dt.Columns.Add("QuestionId", typeof(System.Int16));
			dt.Columns.Add("OperatorText", typeof(System.String));
			try
			{
				// A null list skips both the loop and the stored procedure call, so IsSuccess
				// stays false. An empty list passes this check, skips the loop, and still runs the
				// save with zero rows.
				if (null != outputList)
				{
					if (outputList.Count > 0)
					{
						foreach (QueryOutput qOutputObj in outputList)
						{
							// The answer starts empty. It stays empty for any operator and
							// question-type pair that no case below handles, and the expression
							// then ends in a bare "A$".
							string answerText = string.Empty;

							// These two operators test only whether an answer exists, so no answer
							// value goes into the expression. The comparison is exact and
							// case-sensitive, unlike the list operators further down, which are
							// lowered first.
							if (qOutputObj.OperatorText == "Is filled" || qOutputObj.OperatorText == "Is not filled")
							{
								answerText = "";
							}
							else
							{
								// For equality operators, the numeric, text and China city types
								// keep the answer text as entered. The precoded and city-state
								// types store the answer choice id instead.
								if (qOutputObj.OperatorText == "=" || qOutputObj.OperatorText == "!=")
								{
									// The question type arrives as a value on QueryOutput and is
									// turned into an int to match the QuestionType enum. A type
									// that no case lists, such as Date, leaves answerText empty.
									switch (MyExtensionMethods.ToIntSafe(qOutputObj.QuestionTypeID))
									{
										case (int)QuestionType.Numeric:
										case (int)QuestionType.NumericGrid:
										case (int)QuestionType.Float:
											// The typed value is kept as text; an AnswerText of
											// "25" puts "25" after "A$".
											answerText = qOutputObj.AnswerText.ToString();
											break;
										case (int)QuestionType.Text:
											answerText = qOutputObj.AnswerText;
											break;
										case (int)QuestionType.ChinaCity:
											answerText = qOutputObj.AnswerText;
											break;
										case (int)QuestionType.NewCityState:
										case (int)QuestionType.TwoTierPreCoded:
										case (int)QuestionType.MultiSelectTwoTierPreCoded:
											// Precoded answers are written as the choice id, so an
											// AnswerId of 40 gives "40", not the label of the
											// choice.
											answerText = qOutputObj.AnswerId.ToString();
											break;
									}
								}
								else
								{
									// The other operators (ranges, lists and so on) use the same
									// mapping as the equality branch. The one difference is the
									// list case for location-city questions just below.
									switch (MyExtensionMethods.ToIntSafe(qOutputObj.QuestionTypeID))
									{
										case (int)QuestionType.Numeric:
										case (int)QuestionType.NumericGrid:
										case (int)QuestionType.Float:
											answerText = qOutputObj.AnswerText.ToString();
											break;
										case (int)QuestionType.Text:
											answerText = qOutputObj.AnswerText;
											break;
										case (int)QuestionType.ChinaCity:
											answerText = qOutputObj.AnswerText;
											break;
										case (int)QuestionType.NewCityState:
										case (int)QuestionType.TwoTierPreCoded:
										case (int)QuestionType.MultiSelectTwoTierPreCoded:
											// The list operators are matched after ToLower, so "In
											// List" and "in list" both qualify. For a
											// location-city category the answer text, which holds
											// the chosen list, is stored, and this break leaves
											// the switch before the answer-id line runs.
											if (qOutputObj.OperatorText.ToLower() == "in list" || qOutputObj.OperatorText.ToLower() == "not in list")
											{
												if (MyExtensionMethods.ToIntSafe(qOutputObj.Questioncategory) == (int)PMSLIB.Enumerations.QuestionCategory.LocationCity)
												{
													answerText = MyExtensionMethods.ToStringSafe(qOutputObj.AnswerText);
													break;
												}
											}

											// This line covers every other precoded case,
											// including list operators outside the location-city
											// category, and stores the answer choice id.
											answerText = qOutputObj.AnswerId.ToString();
											break;
									}
								}
							}

							// The expression is built as Q, the question id, a space, the
							// operator, then " A$" and the answer. For example, question 12 with
							// ">" and a numeric answer of "18" gives "Q12 > A$18". Question 12
							// with "Is filled" gives "Q12 Is filled A$".
							string exp = "Q" + qOutputObj.QuestionId.ToString() + " " + qOutputObj.OperatorText + " A$" + answerText;
							// Every row gets the same criteriaId. The null fills the auto-number
							// ID column, and the other values follow the column order declared
							// above.
							dt.Rows.Add(null, criteriaId, exp, qOutputObj.Questioncategory, qOutputObj.AnswerId, qOutputObj.QuestionId, qOutputObj.OperatorText);
						}
					}
					// Marking the parameter Structured sends the whole DataTable as a table-valued
					// parameter, so every element is saved in one stored procedure call instead of
					// one call per row.
					SqlParameter[] _params = new SqlParameter[1];
					_params[0] = new SqlParameter("@SelectionCriteriaExpressionElementsTblSave", dt);
					_params[0].SqlDbType = SqlDbType.Structured;


					// The command names the stored procedure and carries only the table parameter.
					// It is run through SqlHelper.ExecuteQuery, and the boolean that call returns
					// becomes this method's result.
					SqlCommand _cmd = new SqlCommand("dbo.SelectionCriteriaExpressionElementsSave");
					_cmd.CommandType = System.Data.CommandType.StoredProcedure;
					_cmd.Parameters.AddRange(_params);

					SqlHelper _helper = new SqlHelper();
					IsSuccess = _helper.ExecuteQuery(_cmd);
				}
			}
			catch (System.Exception ex)
			{
				// The exception is logged and swallowed, so a caller sees false both for a failed
				// save and for a null input list, with no way to tell them apart.
				PMSLIB.ExceptionLogger.Log(ex);
			}

			return IsSuccess;
		}

		/// <summary>
		/// Loads the saved elements that match the caller's filter and attaches to each one the ids
		/// of the panelists who meet it. It uses the five-argument PanelistByCriteriaGet, passing
		/// an empty string last. When base.Get returns null or nothing, the result is an empty
		/// list. An element whose operator list is null, or whose question type no case matches, is
		/// left out of the result. Exceptions are logged and rethrown.
		/// </summary>
		public List<QueryOutput> SelectionCriteriaExpressionElementGet(List<KeyValuePair<string, object>> list)
		{
			// The flag is set before base.Get so that the base-class lookup below reads it on this
			// instance.
			this.AppendGetSetAfterProcName = true;

			OperatorManager OperatorManagerObj = new OperatorManager();
			PanelistProfilingDataManager PanelistProfilingDataManagerObj = new PanelistProfilingDataManager();
			QueryOutput outPut;
			List<Operator> OperatorList;
			List<QueryOutput> obj = new List<QueryOutput>();
			try
			{

				// The caller's filter is used once, here. Later lines assign fresh lists to the
				// list parameter for the operator lookups. That only rebinds the local name, so
				// the caller's list is not changed and this query has already run.
				List<SelectionCriteriaExpressionElement> result = base.Get(list);
				if (null != result)
				{
					if (result.Count > 0)
					{
						foreach (SelectionCriteriaExpressionElement entityObj in result)
						{
							// Each element gets its own QueryOutput, filled with the element's
							// question, operator and answer fields. Category is kept as its string
							// form in Questioncategory.
							outPut = new QueryOutput();
							outPut.QuestionId = entityObj.QuestionId;
							outPut.QuestionText = entityObj.QuestionText;
							outPut.OperatorText = entityObj.OperatorText;
							outPut.AnswerId = entityObj.AnswerChoiceId;
							outPut.AnswerText = entityObj.AnswerText;
							outPut.Questioncategory = entityObj.Category.ToString();
							// The category and the LocationCity enum value are compared through
							// their string forms. Location-city questions look up their operators
							// by question id and category id together; every other question uses
							// the question id alone.
							if (MyExtensionMethods.ToStringSafe(entityObj.Category) == MyExtensionMethods.ToStringSafe(Convert.ToInt32(PMSLIB.Enumerations.QuestionCategory.LocationCity)))
							{
								list = new List<KeyValuePair<string, object>>();
								list.Add(new KeyValuePair<string, object>("QuestionId", entityObj.QuestionId));
								list.Add(new KeyValuePair<string, object>("QuestionCategoryId", MyExtensionMethods.ToIntSafe(entityObj.Category)));
								OperatorList = OperatorManagerObj.OperatorGet(list);
							}
							else
							{
								list = new List<KeyValuePair<string, object>>();
								list.Add(new KeyValuePair<string, object>("QuestionId", entityObj.QuestionId));
								OperatorList = OperatorManagerObj.OperatorGet(list);
							}


							// For the presence operators the panelist lookup gets an empty answer.
							// This path does not read the operator list, and it adds the output to
							// the result whatever the lookup returns.
							if (entityObj.OperatorText == "Is filled" || entityObj.OperatorText == "Is not filled")
							{

								// The arguments are, in order: the question id converted to int,
								// the answer value, the operator text, the category as a string,
								// and an empty final string.
								List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), "");
								// When the lookup returns null, PanelistIds is left at whatever a
								// new QueryOutput holds, and the element is still added.
								if (ids != null)
								{
									outPut.PanelistIds = ids;
								}
								obj.Add(outPut);
							}

							else
							{
								// For equality operators the question type comes from the first
								// operator row returned for the question, not from the element.
								// When the operator list is null, the element is not added to the
								// result at all.
								if (entityObj.OperatorText == "=" || entityObj.OperatorText == "!=")
								{
									if (OperatorList != null)
									{
										// Numeric, grid, float, text and date types pass the
										// answer text, and the precoded types pass the answer
										// choice id as a string. ChinaCity, and any other type not
										// listed, matches no case here, so the element is dropped.
										switch (OperatorList.FirstOrDefault().QuestionTypeID)
										{
											case (int)QuestionType.Numeric:
											case (int)QuestionType.NumericGrid:
											case (int)QuestionType.Float:
												{
													List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), "");
													if (ids != null)
													{
														outPut.PanelistIds = ids;
													}
													obj.Add(outPut);
													break;
												}
											case (int)QuestionType.Text:
												List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), "");
												if (ids1 != null)
												{
													outPut.PanelistIds = ids1;
												}
												obj.Add(outPut);
												break;
											case (int)QuestionType.Date:
												List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), "");
												if (ids2 != null)
												{
													outPut.PanelistIds = ids2;
												}
												obj.Add(outPut);
												break;
											case (int)QuestionType.NewCityState:
											case (int)QuestionType.TwoTierPreCoded:
											case (int)QuestionType.MultiSelectTwoTierPreCoded:
												// Passing AnswerChoiceId as a string (40 becomes
												// "40") matches what the save method writes after
												// "A$" for these types.
												List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), "");
												if (ids3 != null)
												{
													outPut.PanelistIds = ids3;
												}
												obj.Add(outPut);
												break;
										}
									}
								}
								else
								{
									// The non-equality branch handles ChinaCity but has no Date
									// case. A date question with a range operator therefore
									// matches nothing and is not returned.
									if (OperatorList != null)
									{
										switch (OperatorList.FirstOrDefault().QuestionTypeID)
										{
											case (int)QuestionType.Numeric:
											case (int)QuestionType.NumericGrid:
											case (int)QuestionType.Float:
												{
													List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), "");
													if (ids != null)
													{
														outPut.PanelistIds = ids;
													}
													obj.Add(outPut);
													break;
												}
											case (int)QuestionType.Text:
												List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), "");
												if (ids1 != null)
												{
													outPut.PanelistIds = ids1;
												}
												obj.Add(outPut);
												break;
											case (int)QuestionType.ChinaCity:
												List<int> chinaids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), "");
												if (chinaids1 != null)
												{
													outPut.PanelistIds = chinaids1;
												}
												obj.Add(outPut);
												break;
											case (int)QuestionType.NewCityState:
											case (int)QuestionType.TwoTierPreCoded:
											case (int)QuestionType.MultiSelectTwoTierPreCoded:
												// Location-city list operators pass the answer text,
												// which holds the list of values. The break inside
												// the inner if leaves the switch before the
												// answer-id call below.
												if (entityObj.OperatorText.ToLower() == "in list" || entityObj.OperatorText.ToLower() == "not in list")
												{
													// Here the category is compared to the enum as an
													// int, whereas the operator lookup above compared
													// string forms. Both tests pick out the same
													// category.
													if (entityObj.Category == (int)PMSLIB.Enumerations.QuestionCategory.LocationCity)
													{
														List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), "");
														if (ids3 != null)
														{
															outPut.PanelistIds = ids3;
														}
														obj.Add(outPut);
														break;
													}
												}

												// Every other precoded element, including list
												// operators outside location city, is matched on its
												// answer choice id.
												List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), "");
												if (ids2 != null)
												{
													outPut.PanelistIds = ids2;
												}
												obj.Add(outPut);
												break;
										}
									}
								}
							}
						}//foreach ends
					}//inner if ends
				}//outer if ends				
			}
			catch (System.Exception ex)
			{
				// Unlike the save method, read failures are logged and then rethrown, so callers
				// see the original exception.
				PMSLIB.ExceptionLogger.Log(ex);
				throw;
			}
			return obj;
		}

		/// <summary>
		/// Works like the single-argument overload, but first resolves each element's category name
		/// and then routes on that name. Internal fields find their operators through the field's
		/// question type, hybrid questions get one lookup with no answer, and all other categories
		/// use the question's own operators. The category name and SampleId go to the six-argument
		/// PanelistByCriteriaGet, and QuestionTypeID is recorded on each output that reaches a type
		/// switch.
		/// </summary>
		public List<QueryOutput> SelectionCriteriaExpressionElementGet(List<KeyValuePair<string, object>> list, int SampleId)
		{
			this.AppendGetSetAfterProcName = true;
			OperatorManager OperatorManagerObj = new OperatorManager();
			PanelistProfilingDataManager PanelistProfilingDataManagerObj = new PanelistProfilingDataManager();
			HybrideQuestionManager HybrideQuestionManagerObj = new HybrideQuestionManager();
			QuestionCategoryManager Categorymanagerobj = new QuestionCategoryManager();
			InternalFieldManager internalfieldmanagerobj = new InternalFieldManager();
			QueryOutput outPut;
			List<Operator> OperatorList;
			// Declared outside the loop, so the name is shared across iterations rather than reset
			// for each element.
			string intcategoryname = string.Empty;
			List<QuestionCategory> Categoryresult;
			List<InternalFields> internalresult;
			List<QueryOutput> obj = new List<QueryOutput>();
			try
			{

				List<SelectionCriteriaExpressionElement> result = base.Get(list);
				if (null != result)
				{
					if (result.Count > 0)
					{
						foreach (SelectionCriteriaExpressionElement entityObj in result)
						{
							outPut = new QueryOutput();
							outPut.QuestionId = entityObj.QuestionId;
							outPut.QuestionText = entityObj.QuestionText;
							outPut.OperatorText = entityObj.OperatorText;
							outPut.AnswerId = entityObj.AnswerChoiceId;
							outPut.AnswerText = entityObj.AnswerText;
							outPut.Questioncategory = entityObj.Category.ToString();

							list = new List<KeyValuePair<string, object>>();

							// The category is looked up by its id, and the first row's
							// CategoryName is taken. When the lookup returns null, intcategoryname
							// keeps the previous element's name, or stays empty for the first
							// element.
							list.Add(new KeyValuePair<string, object>("ID", entityObj.Category));
							Categoryresult = Categorymanagerobj.QuestionCategoryGet(list);
							if (Categoryresult != null)
							{
								intcategoryname = Categoryresult.FirstOrDefault().CategoryName;
							}

							// The branch is chosen by exact, case-sensitive matches on the trimmed
							// names "Internal Fields" and "Hybrid". Any other name, including an
							// empty one, takes the general path.
							outPut.QuestioncategoryText = intcategoryname;

							if (intcategoryname.Trim() == "Internal Fields")
							{
								// For internal fields the element's QuestionId is used as the
								// internal field ID. When that lookup returns null or an empty
								// list, nothing is added for the element, not even for the
								// presence operators.
								list = new List<KeyValuePair<string, object>>();
								list.Add(new KeyValuePair<string, object>("ID", entityObj.QuestionId));
								internalresult = internalfieldmanagerobj.InternalFieldsGet(list);
								if (internalresult != null)
								{
									if (internalresult.FirstOrDefault() != null)
									{
										list = new List<KeyValuePair<string, object>>();
										// Operators for an internal field are looked up by the
										// field's QuestionTypeId, so the first operator row gives
										// the type that drives the switch below.
										list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalresult.FirstOrDefault().QuestionTypeId));
										OperatorList = OperatorManagerObj.OperatorGet(list);

										if (entityObj.OperatorText == "Is filled" || entityObj.OperatorText == "Is not filled")
										{

											// This overload adds the category name and SampleId to
											// every panelist lookup, here with an empty answer for
											// the presence operators.
											List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
											if (ids != null)
											{
												outPut.PanelistIds = ids;
											}
											obj.Add(outPut);
										}
										else
										{
											if (entityObj.OperatorText == "=" || entityObj.OperatorText == "!=")
											{
												if (OperatorList != null)
												{
													// QuestionTypeID is copied onto the output from the
													// first operator row before the switch, so callers
													// can read the type the match was based on.
													outPut.QuestionTypeID = OperatorList.FirstOrDefault().QuestionTypeID;
													switch (OperatorList.FirstOrDefault().QuestionTypeID)
													{
														case (int)QuestionType.Numeric:
														case (int)QuestionType.NumericGrid:
														case (int)QuestionType.Float:
															{
																List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
																if (ids != null)
																{
																	outPut.PanelistIds = ids;
																}
																obj.Add(outPut);
																break;
															}
														case (int)QuestionType.Text:
															List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
															if (ids1 != null)
															{
																outPut.PanelistIds = ids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.Date:
															List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
															if (ids2 != null)
															{
																outPut.PanelistIds = ids2;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.NewCityState:
														case (int)QuestionType.TwoTierPreCoded:
														case (int)QuestionType.MultiSelectTwoTierPreCoded:
															List<int> ids3;
															// Among internal fields, question id 3 is matched on
															// its answer text. Every other precoded internal
															// field is matched on its answer choice id.
															if (Convert.ToInt32(entityObj.QuestionId) != 3)
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
															}
															else
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
															}
															if (ids3 != null)
															{
																outPut.PanelistIds = ids3;
															}
															obj.Add(outPut);
															break;
													}
												}
											}
											else
											{
												// As in the first overload, the non-equality switch
												// handles ChinaCity and has no Date case. This
												// overload has no location-city list special case in
												// its internal-field or general paths.
												if (OperatorList != null)
												{
													outPut.QuestionTypeID = OperatorList.FirstOrDefault().QuestionTypeID;
													switch (OperatorList.FirstOrDefault().QuestionTypeID)
													{
														case (int)QuestionType.Numeric:
														case (int)QuestionType.NumericGrid:
														case (int)QuestionType.Float:
															{
																List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
																if (ids != null)
																{
																	outPut.PanelistIds = ids;
																}
																obj.Add(outPut);
																break;
															}
														case (int)QuestionType.Text:
															List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
															if (ids1 != null)
															{
																outPut.PanelistIds = ids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.ChinaCity:
															List<int> chinaids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
															if (chinaids1 != null)
															{
																outPut.PanelistIds = chinaids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.NewCityState:
														case (int)QuestionType.TwoTierPreCoded:
														case (int)QuestionType.MultiSelectTwoTierPreCoded:
															List<int> ids3;
															if (Convert.ToInt32(entityObj.QuestionId) != 3)
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
															}
															else
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
															}
															if (ids3 != null)
															{
																outPut.PanelistIds = ids3;
															}
															obj.Add(outPut);
															break;
													}
												}
											}
										}
									}
								}
							}
							else if (intcategoryname.Trim() == "Hybrid")
							{

								// Hybrid elements skip the operator lookup and the type switch.
								// They make one panelist lookup with an empty answer, whatever the
								// operator, and are always added to the result.
								List<int> keys = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
								if (keys != null)
								{
									outPut.PanelistIds = keys;
								}
								obj.Add(outPut);
							}
							else
							{
								// Other categories look up operators by question id alone. This
								// overload does not add the location-city category filter that the
								// single-argument and campaign overloads use.
								list = new List<KeyValuePair<string, object>>();
								list.Add(new KeyValuePair<string, object>("QuestionId", entityObj.QuestionId));
								OperatorList = OperatorManagerObj.OperatorGet(list);


								if (entityObj.OperatorText == "Is filled" || entityObj.OperatorText == "Is not filled")
								{

									List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
									if (ids != null)
									{
										outPut.PanelistIds = ids;
									}
									obj.Add(outPut);
								}

								else
								{
									if (entityObj.OperatorText == "=" || entityObj.OperatorText == "!=")
									{
										if (OperatorList != null)
										{
											outPut.QuestionTypeID = OperatorList.FirstOrDefault().QuestionTypeID;
											switch (OperatorList.FirstOrDefault().QuestionTypeID)
											{
												case (int)QuestionType.Numeric:
												case (int)QuestionType.NumericGrid:
												case (int)QuestionType.Float:
													{
														List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
														if (ids != null)
														{
															outPut.PanelistIds = ids;
														}
														obj.Add(outPut);
														break;
													}
												case (int)QuestionType.Text:
													List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
													if (ids1 != null)
													{
														outPut.PanelistIds = ids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.Date:
													List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
													if (ids2 != null)
													{
														outPut.PanelistIds = ids2;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.NewCityState:
												case (int)QuestionType.TwoTierPreCoded:
												case (int)QuestionType.MultiSelectTwoTierPreCoded:
													// General-path precoded elements always pass the
													// answer choice id here. The question-id-3 rule
													// applies only in the internal-field branch.
													List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
													if (ids3 != null)
													{
														outPut.PanelistIds = ids3;
													}
													obj.Add(outPut);
													break;
											}
										}
									}
									else
									{
										if (OperatorList != null)
										{
											outPut.QuestionTypeID = OperatorList.FirstOrDefault().QuestionTypeID;
											switch (OperatorList.FirstOrDefault().QuestionTypeID)
											{
												case (int)QuestionType.Numeric:
												case (int)QuestionType.NumericGrid:
												case (int)QuestionType.Float:
													{
														List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
														if (ids != null)
														{
															outPut.PanelistIds = ids;
														}
														obj.Add(outPut);
														break;
													}
												case (int)QuestionType.Text:
													List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
													if (ids1 != null)
													{
														outPut.PanelistIds = ids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.ChinaCity:
													List<int> chinaids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
													if (chinaids1 != null)
													{
														outPut.PanelistIds = chinaids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.NewCityState:
												case (int)QuestionType.TwoTierPreCoded:
												case (int)QuestionType.MultiSelectTwoTierPreCoded:
													List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId);
													if (ids3 != null)
													{
														outPut.PanelistIds = ids3;
													}
													obj.Add(outPut);
													break;
											}
										}
									}
								}
							}



						}//foreach ends
					}//inner if ends
				}//outer if ends				
			}
			catch (System.Exception ex)
			{
				// Failures are logged and rethrown, so GetSampleforPanelist, which calls this
				// overload, sees them as well.
				PMSLIB.ExceptionLogger.Log(ex);
				throw;
			}
			return obj;
		}

		/// <summary>
		/// Follows the SampleId overload and passes campaignIDAdhoc as an extra last argument to
		/// every panelist lookup. It also brings back two rules from the single-argument overload:
		/// location-city questions look up their operators with a category filter, and
		/// location-city list operators match on the answer text. In the internal-field branch
		/// those list rules run before the question-id-3 rule.
		/// </summary>
		public List<QueryOutput> SelectionCriteriaExpressionElementGet(List<KeyValuePair<string, object>> list, int SampleId, int campaignIDAdhoc)
		{
			this.AppendGetSetAfterProcName = true;
			OperatorManager OperatorManagerObj = new OperatorManager();
			PanelistProfilingDataManager PanelistProfilingDataManagerObj = new PanelistProfilingDataManager();
			HybrideQuestionManager HybrideQuestionManagerObj = new HybrideQuestionManager();
			QuestionCategoryManager Categorymanagerobj = new QuestionCategoryManager();
			InternalFieldManager internalfieldmanagerobj = new InternalFieldManager();
			QueryOutput outPut;
			List<Operator> OperatorList;
			string intcategoryname = string.Empty;
			List<QuestionCategory> Categoryresult;
			List<InternalFields> internalresult;
			List<QueryOutput> obj = new List<QueryOutput>();
			try
			{

				List<SelectionCriteriaExpressionElement> result = base.Get(list);
				if (null != result)
				{
					if (result.Count > 0)
					{
						foreach (SelectionCriteriaExpressionElement entityObj in result)
						{
							outPut = new QueryOutput();
							outPut.QuestionId = entityObj.QuestionId;
							outPut.QuestionText = entityObj.QuestionText;
							outPut.OperatorText = entityObj.OperatorText;
							outPut.AnswerId = entityObj.AnswerChoiceId;
							outPut.AnswerText = entityObj.AnswerText;
							outPut.Questioncategory = entityObj.Category.ToString();

							list = new List<KeyValuePair<string, object>>();

							list.Add(new KeyValuePair<string, object>("ID", entityObj.Category));
							Categoryresult = Categorymanagerobj.QuestionCategoryGet(list);
							// The category name resolved here is carried into the next element
							// when that element's lookup returns null, as in the SampleId
							// overload.
							if (Categoryresult != null)
							{
								intcategoryname = Categoryresult.FirstOrDefault().CategoryName;
							}

							outPut.QuestioncategoryText = intcategoryname;

							if (intcategoryname.Trim() == "Internal Fields")
							{
								list = new List<KeyValuePair<string, object>>();
								list.Add(new KeyValuePair<string, object>("ID", entityObj.QuestionId));
								internalresult = internalfieldmanagerobj.InternalFieldsGet(list);
								if (internalresult != null)
								{
									if (internalresult.FirstOrDefault() != null)
									{
										list = new List<KeyValuePair<string, object>>();
										list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalresult.FirstOrDefault().QuestionTypeId));
										OperatorList = OperatorManagerObj.OperatorGet(list);

										if (entityObj.OperatorText == "Is filled" || entityObj.OperatorText == "Is not filled")
										{

											// The seven-argument lookup receives the category
											// name, SampleId and campaignIDAdhoc.
											List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
											if (ids != null)
											{
												outPut.PanelistIds = ids;
											}
											obj.Add(outPut);
										}
										else
										{
											if (entityObj.OperatorText == "=" || entityObj.OperatorText == "!=")
											{
												if (OperatorList != null)
												{
													outPut.QuestionTypeID = OperatorList.FirstOrDefault().QuestionTypeID;
													switch (OperatorList.FirstOrDefault().QuestionTypeID)
													{
														case (int)QuestionType.Numeric:
														case (int)QuestionType.NumericGrid:
														case (int)QuestionType.Float:
															{
																List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
																if (ids != null)
																{
																	outPut.PanelistIds = ids;
																}
																obj.Add(outPut);
																break;
															}
														case (int)QuestionType.Text:
															List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															if (ids1 != null)
															{
																outPut.PanelistIds = ids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.Date:
															List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															if (ids2 != null)
															{
																outPut.PanelistIds = ids2;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.NewCityState:
														case (int)QuestionType.TwoTierPreCoded:
														case (int)QuestionType.MultiSelectTwoTierPreCoded:
															List<int> ids3;
															// Precoded internal fields with question id 3 are
															// matched on answer text here, and all others on
															// their answer choice id.
															if (Convert.ToInt32(entityObj.QuestionId) != 3)
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															}
															else
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															}
															if (ids3 != null)
															{
																outPut.PanelistIds = ids3;
															}
															obj.Add(outPut);
															break;
													}
												}
											}
											else
											{
												if (OperatorList != null)
												{
													outPut.QuestionTypeID = OperatorList.FirstOrDefault().QuestionTypeID;
													switch (OperatorList.FirstOrDefault().QuestionTypeID)
													{
														case (int)QuestionType.Numeric:
														case (int)QuestionType.NumericGrid:
														case (int)QuestionType.Float:
															{
																List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
																if (ids != null)
																{
																	outPut.PanelistIds = ids;
																}
																obj.Add(outPut);
																break;
															}
														case (int)QuestionType.Text:
															List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															if (ids1 != null)
															{
																outPut.PanelistIds = ids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.ChinaCity:
															List<int> chinaids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															if (chinaids1 != null)
															{
																outPut.PanelistIds = chinaids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.NewCityState:
														case (int)QuestionType.TwoTierPreCoded:
														case (int)QuestionType.MultiSelectTwoTierPreCoded:
															// In the internal-field branch, location-city list
															// operators take the answer text and leave the
															// switch. The other elements fall through to the
															// question-id-3 choice below.
															if (entityObj.OperatorText.ToLower() == "in list" || entityObj.OperatorText.ToLower() == "not in list")
															{
																if (entityObj.Category == (int)PMSLIB.Enumerations.QuestionCategory.LocationCity)
																{
																	List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
																	if (ids3 != null)
																	{
																		outPut.PanelistIds = ids3;
																	}
																	obj.Add(outPut);
																	break;
																}
															}
															// This runs when the operator is not a list operator
															// or the category is not location city. It picks the
															// answer text for question id 3 and the choice id
															// otherwise.
															List<int> ids2;
															if (Convert.ToInt32(entityObj.QuestionId) != 3)
															{
																ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															}
															else
															{
																ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															}
															if (ids2 != null)
															{
																outPut.PanelistIds = ids2;
															}
															obj.Add(outPut);
															break;
													}
												}
											}
										}
									}
								}
							}
							else if (intcategoryname.Trim() == "Hybrid")
							{

								// Hybrid elements make one lookup with an empty answer and the
								// campaign id, and are added whatever the operator.
								List<int> keys = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
								if (keys != null)
								{
									outPut.PanelistIds = keys;
								}
								obj.Add(outPut);
							}
							else
							{
								// Location-city questions filter their operators by category as
								// well as question, matching the single-argument overload. Because
								// the Internal Fields and Hybrid names were handled above, this
								// test only applies to the remaining categories.
								if (MyExtensionMethods.ToStringSafe(entityObj.Category) == MyExtensionMethods.ToStringSafe(Convert.ToInt32(PMSLIB.Enumerations.QuestionCategory.LocationCity)))
								{
									list = new List<KeyValuePair<string, object>>();
									list.Add(new KeyValuePair<string, object>("QuestionId", entityObj.QuestionId));
									list.Add(new KeyValuePair<string, object>("QuestionCategoryId", MyExtensionMethods.ToIntSafe(entityObj.Category)));
									OperatorList = OperatorManagerObj.OperatorGet(list);
								}
								else
								{
									list = new List<KeyValuePair<string, object>>();
									list.Add(new KeyValuePair<string, object>("QuestionId", entityObj.QuestionId));
									OperatorList = OperatorManagerObj.OperatorGet(list);
								}


								if (entityObj.OperatorText == "Is filled" || entityObj.OperatorText == "Is not filled")
								{

									List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
									if (ids != null)
									{
										outPut.PanelistIds = ids;
									}
									obj.Add(outPut);
								}

								else
								{
									if (entityObj.OperatorText == "=" || entityObj.OperatorText == "!=")
									{
										if (OperatorList != null)
										{
											outPut.QuestionTypeID = OperatorList.FirstOrDefault().QuestionTypeID;
											switch (OperatorList.FirstOrDefault().QuestionTypeID)
											{
												case (int)QuestionType.Numeric:
												case (int)QuestionType.NumericGrid:
												case (int)QuestionType.Float:
													{
														List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
														if (ids != null)
														{
															outPut.PanelistIds = ids;
														}
														obj.Add(outPut);
														break;
													}
												case (int)QuestionType.Text:
													List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
													if (ids1 != null)
													{
														outPut.PanelistIds = ids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.Date:
													List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
													if (ids2 != null)
													{
														outPut.PanelistIds = ids2;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.NewCityState:
												case (int)QuestionType.TwoTierPreCoded:
												case (int)QuestionType.MultiSelectTwoTierPreCoded:
													// In the general path, equality on precoded types
													// uses the answer choice id with no question-id-3
													// exception.
													List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
													if (ids3 != null)
													{
														outPut.PanelistIds = ids3;
													}
													obj.Add(outPut);
													break;
											}
										}
									}
									else
									{
										if (OperatorList != null)
										{
											outPut.QuestionTypeID = OperatorList.FirstOrDefault().QuestionTypeID;
											switch (OperatorList.FirstOrDefault().QuestionTypeID)
											{
												case (int)QuestionType.Numeric:
												case (int)QuestionType.NumericGrid:
												case (int)QuestionType.Float:
													{
														List<int> ids = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
														if (ids != null)
														{
															outPut.PanelistIds = ids;
														}
														obj.Add(outPut);
														break;
													}
												case (int)QuestionType.Text:
													List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
													if (ids1 != null)
													{
														outPut.PanelistIds = ids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.ChinaCity:
													List<int> chinaids1 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
													if (chinaids1 != null)
													{
														outPut.PanelistIds = chinaids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.NewCityState:
												case (int)QuestionType.TwoTierPreCoded:
												case (int)QuestionType.MultiSelectTwoTierPreCoded:
													// Location-city list operators pass the answer text,
													// and the break skips the answer-id lookup. Other
													// precoded elements reach that lookup as usual.
													if (entityObj.OperatorText.ToLower() == "in list" || entityObj.OperatorText.ToLower() == "not in list")
													{
														if (entityObj.Category == (int)PMSLIB.Enumerations.QuestionCategory.LocationCity)
														{
															List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
															if (ids3 != null)
															{
																outPut.PanelistIds = ids3;
															}
															obj.Add(outPut);
															break;
														}
													}

													List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, SampleId, campaignIDAdhoc);
													if (ids2 != null)
													{
														outPut.PanelistIds = ids2;
													}
													obj.Add(outPut);
													break;
											}
										}
									}
								}
							}



						}//foreach ends
					}//inner if ends
				}//outer if ends				
			}
			catch (System.Exception ex)
			{
				// Logged and rethrown, as in the other read overloads.
				PMSLIB.ExceptionLogger.Log(ex);
				throw;
			}
			return obj;
		}




		/// <summary>
		/// Finds which live sample's selection criteria accept the panelist identified by UniqueID.
		/// For each sample it loads the criteria elements, collects each element's matching
		/// panelist ids, and combines them into one respondent list. It then checks whether the
		/// panelist's id is in that list. Any exception is logged and rethrown.
		/// </summary>
		public string GetSampleforPanelist(string UniqueID)
		{
			int sampleId=0;
			int matchedSampleId = 0;
			int panelistId = 0;
			string ExpressionOutPut = string.Empty;

			ProjectSampleManager Projectmgr = new ProjectSampleManager();
			List<KeyValuePair<string, object>> list;
			SelectionCriteriaManager selectioncriteriamgr = new SelectionCriteriaManager();
			PanelistProfilingDataManager panelistmanager = new PanelistProfilingDataManager();
			List<SelectionCriteria> sel;
			DataTable dtliveprojects = new DataTable();
			DataSet dsResult = new DataSet();
			try
			{
				 // The dataset is expected to hold live project and sample rows with ProjectID and
				 // SampleID columns in its first table, and the panelist id in the first cell of
				 // its second table. If the second table has no rows, Rows[0] throws, and that
				 // exception is logged and rethrown.
				 dsResult = Projectmgr.GetliveProjectsandSamples(UniqueID);

				dtliveprojects = dsResult.Tables[0];
				panelistId = MyExtensionMethods.ToIntSafe(dsResult.Tables[1].Rows[0][0]);


				// Rows are checked in the order the dataset returns them, and that order decides
				// which sample wins when more than one would accept the panelist.
				foreach (DataRow i in dtliveprojects.Rows)
				{
					int ProjectId = MyExtensionMethods.ToIntSafe(i["ProjectID"]);
					 sampleId = MyExtensionMethods.ToIntSafe(i["SampleID"]);
					list = new List<KeyValuePair<string, object>>();
					list.Add(new KeyValuePair<string, object>("SampleId", sampleId));
					// Criteria are fetched by SampleId and only the first row is used. A sample
					// with no criteria rows is skipped and cannot match.
					sel = selectioncriteriamgr.Get(list);

					if (sel != null && sel.Count > 0)
					{
						SelectionCriteria combinedfinalexpression = sel.FirstOrDefault();
						if (combinedfinalexpression != null)
						{
							// The combined final expression is prepared before the elements are
							// loaded. It is only used in the branch that handles two or more
							// outputs.
							string fetchedfinalexpression = panelistmanager.GenerateFinalExpression(combinedfinalexpression.CombinedFinalExpression);
							// A separate manager instance calls the SampleId overload, so each
							// element lookup receives the resolved category name and this sample's
							// id.
							SelectionCriteriaExpressionElementManager selctionCriteriamgr = new SelectionCriteriaExpressionElementManager();
							selctionCriteriamgr.AppendGetSetAfterProcName = true;
							list = new List<KeyValuePair<string, object>>();
							list.Add(new KeyValuePair<string, object>("SampleId", sampleId));
							List<QueryOutput> selCriteriaResult = selctionCriteriamgr.SelectionCriteriaExpressionElementGet(list, sampleId);
							if (selCriteriaResult != null && selCriteriaResult.Count > 0)
							{
								// BindExpressionTable turns the per-element outputs into
								// ExpressionOutput items that each carry a PanelistIds collection
								// for the combining step.
								List<ExpressionOutput> Outputs = panelistmanager.BindExpressionTable(selCriteriaResult);
								if (Outputs != null && Outputs.Count > 0)
								{
									int[] RespondentList;
									// With one output its panelist ids become the respondent list
									// directly. With more than one, ValidateFinalExpression
									// evaluates the sample's final expression over all the outputs
									// to produce the list.
									if (Outputs.Count == 1)
									{
										RespondentList = panelistmanager.GetIntRepondentList(Outputs.FirstOrDefault().PanelistIds);
										string patternlst = string.Join(",", Outputs.FirstOrDefault().PanelistIds);

									}
									else
									{
										RespondentList = panelistmanager.ValidateFinalExpression(fetchedfinalexpression, Outputs);
									}

									List<int> lst;
									// The respondent array is copied into a List<int> so Contains
									// can test for the panelist's id. That test scans the list one
									// entry at a time.
									lst = new List<int>(RespondentList);
									if (lst != null && lst.Count > 0)
									{
										if (lst.Contains(panelistId))
										{
											// The first live sample whose respondent list
											// contains this panelist is the answer.
											matchedSampleId = sampleId;
											break;
										}
									}
								}
							}
						}
					}
				}
			}

			catch (System.Exception ex)
			{
				PMSLIB.ExceptionLogger.Log(ex);
				throw;
			}
			// The result has the form "sampleId_panelistId", for example "57_1203". It is "0_1203"
			// when no live sample's criteria take the panelist.
			return matchedSampleId + "_" + panelistId;

		}

		#region FindRouting
		
		/// <summary>
		/// Mirrors the SampleId overload of SelectionCriteriaExpressionElementGet, but every
		/// panelist lookup goes through PanelistByCountCriteriaGet with marketId in place of the
		/// sample id. QuestionTypeID is not copied onto the outputs, and there are no location-city
		/// list special cases. Null results, unmatched types and failed internal-field lookups are
		/// handled as in that overload, and exceptions are logged and rethrown.
		/// </summary>
		public List<QueryOutput> RoutingSelectionCriteriaExpressionElementGet(List<KeyValuePair<string, object>> list, int marketId)
		{
			this.AppendGetSetAfterProcName = true;
			OperatorManager OperatorManagerObj = new OperatorManager();
			PanelistProfilingDataManager PanelistProfilingDataManagerObj = new PanelistProfilingDataManager();
			HybrideQuestionManager HybrideQuestionManagerObj = new HybrideQuestionManager();
			QuestionCategoryManager Categorymanagerobj = new QuestionCategoryManager();
			InternalFieldManager internalfieldmanagerobj = new InternalFieldManager();
			QueryOutput outPut;
			List<Operator> OperatorList;
			string intcategoryname = string.Empty;
			List<QuestionCategory> Categoryresult;
			List<InternalFields> internalresult;
			List<QueryOutput> obj = new List<QueryOutput>();
			try
			{

				List<SelectionCriteriaExpressionElement> result = base.Get(list);
				if (null != result)
				{
					if (result.Count > 0)
					{
						foreach (SelectionCriteriaExpressionElement entityObj in result)
						{
							outPut = new QueryOutput();
							outPut.QuestionId = entityObj.QuestionId;
							outPut.QuestionText = entityObj.QuestionText;
							outPut.OperatorText = entityObj.OperatorText;
							outPut.AnswerId = entityObj.AnswerChoiceId;
							outPut.AnswerText = entityObj.AnswerText;
							outPut.Questioncategory = entityObj.Category.ToString();

							list = new List<KeyValuePair<string, object>>();

							list.Add(new KeyValuePair<string, object>("ID", entityObj.Category));
							// The category name is resolved the same way as in the sample
							// overloads and is likewise kept from the previous element when this
							// lookup returns null.
							Categoryresult = Categorymanagerobj.QuestionCategoryGet(list);
							if (Categoryresult != null)
							{
								intcategoryname = Categoryresult.FirstOrDefault().CategoryName;
							}

							outPut.QuestioncategoryText = intcategoryname;

							if (intcategoryname.Trim() == "Internal Fields")
							{
								list = new List<KeyValuePair<string, object>>();
								list.Add(new KeyValuePair<string, object>("ID", entityObj.QuestionId));
								internalresult = internalfieldmanagerobj.InternalFieldsGet(list);
								if (internalresult != null)
								{
									if (internalresult.FirstOrDefault() != null)
									{
										list = new List<KeyValuePair<string, object>>();
										list.Add(new KeyValuePair<string, object>("QuestionTypeId", internalresult.FirstOrDefault().QuestionTypeId));
										// Internal-field operators are found through the field's
										// QuestionTypeId. When the field lookup fails, the element
										// is not added.
										OperatorList = OperatorManagerObj.OperatorGet(list);

										if (entityObj.OperatorText == "Is filled" || entityObj.OperatorText == "Is not filled")
										{

											// The count-based lookup takes the same first five
											// arguments as the sample version, followed by the
											// market id.
											List<int> ids = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
											if (ids != null)
											{
												outPut.PanelistIds = ids;
											}
											obj.Add(outPut);
										}
										else
										{
											if (entityObj.OperatorText == "=" || entityObj.OperatorText == "!=")
											{
												if (OperatorList != null)
												{
													switch (OperatorList.FirstOrDefault().QuestionTypeID)
													{
														case (int)QuestionType.Numeric:
														case (int)QuestionType.NumericGrid:
														case (int)QuestionType.Float:
															{
																List<int> ids = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
																if (ids != null)
																{
																	outPut.PanelistIds = ids;
																}
																obj.Add(outPut);
																break;
															}
														case (int)QuestionType.Text:
															List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
															if (ids1 != null)
															{
																outPut.PanelistIds = ids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.Date:
															List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
															if (ids2 != null)
															{
																outPut.PanelistIds = ids2;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.NewCityState:
														case (int)QuestionType.TwoTierPreCoded:
														case (int)QuestionType.MultiSelectTwoTierPreCoded:
															List<int> ids3;
															// Question id 3 uses its answer text and other
															// precoded internal fields use their choice id, in
															// both the equality and non-equality branches.
															if (Convert.ToInt32(entityObj.QuestionId) != 3)
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
															}
															else
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
															}
															if (ids3 != null)
															{
																outPut.PanelistIds = ids3;
															}
															obj.Add(outPut);
															break;
													}
												}
											}
											else
											{
												if (OperatorList != null)
												{
													switch (OperatorList.FirstOrDefault().QuestionTypeID)
													{
														case (int)QuestionType.Numeric:
														case (int)QuestionType.NumericGrid:
														case (int)QuestionType.Float:
															{
																List<int> ids = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
																if (ids != null)
																{
																	outPut.PanelistIds = ids;
																}
																obj.Add(outPut);
																break;
															}
														case (int)QuestionType.Text:
															List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
															if (ids1 != null)
															{
																outPut.PanelistIds = ids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.ChinaCity:
															List<int> chinaids1 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
															if (chinaids1 != null)
															{
																outPut.PanelistIds = chinaids1;
															}
															obj.Add(outPut);
															break;
														case (int)QuestionType.NewCityState:
														case (int)QuestionType.TwoTierPreCoded:
														case (int)QuestionType.MultiSelectTwoTierPreCoded:
															List<int> ids3;
															if (Convert.ToInt32(entityObj.QuestionId) != 3)
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
															}
															else
															{
																ids3 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
															}
															if (ids3 != null)
															{
																outPut.PanelistIds = ids3;
															}
															obj.Add(outPut);
															break;
													}
												}
											}
										}
									}
								}
							}
							else if (intcategoryname.Trim() == "Hybrid")
							{

								// Hybrid elements make one count-based lookup with an empty answer
								// and are added whatever it returns.
								List<int> keys = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
								if (keys != null)
								{
									outPut.PanelistIds = keys;
								}
								obj.Add(outPut);
							}
							else
							{
								// Other categories look up operators by question id alone, with no
								// location-city filter.
								list = new List<KeyValuePair<string, object>>();
								list.Add(new KeyValuePair<string, object>("QuestionId", entityObj.QuestionId));
								OperatorList = OperatorManagerObj.OperatorGet(list);


								if (entityObj.OperatorText == "Is filled" || entityObj.OperatorText == "Is not filled")
								{

									List<int> ids = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), "", entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
									if (ids != null)
									{
										outPut.PanelistIds = ids;
									}
									obj.Add(outPut);
								}

								else
								{
									if (entityObj.OperatorText == "=" || entityObj.OperatorText == "!=")
									{
										if (OperatorList != null)
										{
											switch (OperatorList.FirstOrDefault().QuestionTypeID)
											{
												case (int)QuestionType.Numeric:
												case (int)QuestionType.NumericGrid:
												case (int)QuestionType.Float:
													{
														List<int> ids = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
														if (ids != null)
														{
															outPut.PanelistIds = ids;
														}
														obj.Add(outPut);
														break;
													}
												case (int)QuestionType.Text:
													List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
													if (ids1 != null)
													{
														outPut.PanelistIds = ids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.Date:
													List<int> ids2 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
													if (ids2 != null)
													{
														outPut.PanelistIds = ids2;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.NewCityState:
												case (int)QuestionType.TwoTierPreCoded:
												case (int)QuestionType.MultiSelectTwoTierPreCoded:
													// General-path precoded elements pass the answer
													// choice id in both operator branches.
													List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
													if (ids3 != null)
													{
														outPut.PanelistIds = ids3;
													}
													obj.Add(outPut);
													break;
											}
										}
									}
									else
									{
										if (OperatorList != null)
										{
											switch (OperatorList.FirstOrDefault().QuestionTypeID)
											{
												case (int)QuestionType.Numeric:
												case (int)QuestionType.NumericGrid:
												case (int)QuestionType.Float:
													{
														List<int> ids = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
														if (ids != null)
														{
															outPut.PanelistIds = ids;
														}
														obj.Add(outPut);
														break;
													}
												case (int)QuestionType.Text:
													List<int> ids1 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
													if (ids1 != null)
													{
														outPut.PanelistIds = ids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.ChinaCity:
													List<int> chinaids1 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerText, entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
													if (chinaids1 != null)
													{
														outPut.PanelistIds = chinaids1;
													}
													obj.Add(outPut);
													break;
												case (int)QuestionType.NewCityState:
												case (int)QuestionType.TwoTierPreCoded:
												case (int)QuestionType.MultiSelectTwoTierPreCoded:
													List<int> ids3 = PanelistProfilingDataManagerObj.PanelistByCountCriteriaGet(Convert.ToInt32(entityObj.QuestionId), entityObj.AnswerChoiceId.ToString(), entityObj.OperatorText, entityObj.Category.ToString(), intcategoryname, marketId);
													if (ids3 != null)
													{
														outPut.PanelistIds = ids3;
													}
													obj.Add(outPut);
													break;
											}
										}
									}
								}
							}



						}//foreach ends
					}//inner if ends
				}//outer if ends				
			}
			catch (System.Exception ex)
			{
				// Logged and rethrown, so callers see the failure.
				PMSLIB.ExceptionLogger.Log(ex);
				throw;
			}
			return obj;
		}

		/// <summary>
		/// Hands the routing question for UniqueID to one stored procedure and returns whatever
		/// SqlHelper.ExecuteScalar gives back as a string. The empty starting value is replaced by
		/// that result whenever the call returns. It does not use the element lookups above.
		/// </summary>
		public string GetRoutingSampleIdforPanelist(string UniqueID)
		{
			string sampleId = "";
		
	

			try
			{
				SqlParameter[] _params = new SqlParameter[1];
				// UniqueID is the only parameter and is passed as given.
				_params[0] = new SqlParameter("@UniqueID", UniqueID);


				SqlCommand _cmd = new SqlCommand("GetRoutingSampleIdforPanelist");
				_cmd.CommandType = System.Data.CommandType.StoredProcedure;
				_cmd.Parameters.AddRange(_params);

				SqlHelper _helper = new SqlHelper();
				 sampleId = _helper.ExecuteScalar(_cmd);
				

			}

			catch (System.Exception ex)
			{
				// The exception is logged and rethrown, so the caller never receives the empty
				// starting value because of a failed call.
				PMSLIB.ExceptionLogger.Log(ex);
				throw;
			}
			return sampleId;

		}

		#endregion
	}//Class ends
}
