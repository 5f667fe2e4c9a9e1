/*
 * Gives the application its campaign operations against SQL Server stored procedures, on top of a
 * generic parent-child persistence base for the Campaign entity. The constructors set up that
 * base: an inherited flag, one child mapping to the CampaignQuestionnaire table, and optionally
 * one of three inherited field-exclusion lists. The static Exclude groups supply ready-made arrays
 * for those lists. Most other methods follow one path: build a stored-procedure SqlCommand, attach
 * parameters, run it through a new SqlHelper, then turn the resulting DataTable, scalar or output
 * parameters into string pairs, entities, counts or a bool. The inherited exclusion lists are the
 * only state the methods share, and SavePECampaign overwrites the save list on every call.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;
using System.Transactions;
using PMSLIB;

#endregion USING DIRECTIVES

namespace PMSBL.Manager
{
    /// <summary>
    /// Campaign manager built on BaseParentChildEntity&lt;Campaign&gt;. The inherited Save and the
    /// exclusion lists handle generic persistence, and every other method here names its own stored
    /// procedure. Each method creates its own SqlCommand and SqlHelper, so no command or parameter
    /// object carries over from one call to the next.
    /// </summary>
    public class CampaignManager : BaseParentChildEntity<Campaign>
    {
        #region Constructor

        /// <summary>
        /// Only sets the inherited flag and the questionnaire child mapping. All three exclusion
        /// lists keep whatever the base class gives them.
        /// </summary>
        public CampaignManager()
        {
            // Both constructors set this inherited flag, so every instance has it on whichever
            // constructor ran.
            AppendGetSetAfterProcName = true;
            // The single child entry pairs the entity property CampaignQuestionnaire, keyed by the
            // parent's ID column, with the CampaignId column of the CampaignQuestionnaire table.
            // The child side names no entity field, only its database column.
            ChildEntityInfoList = new List<ChildEntityInfo> 
            {
                new ChildEntityInfo()
                   {
                        ParentProperty = new FieldMapping()
                                            {
                                                EntityFieldName =  "CampaignQuestionnaire",
                                                DatabaseFieldName =  "ID"                                                
                                            },
                        ChildProperty = new FieldMapping()
                                    {
                                        EntityFieldName = null,
                                        DatabaseFieldName = "CampaignId"
                                    },
                       TableName = "CampaignQuestionnaire"                      
                    }
            };

        }

        /// <summary>
        /// The enum value decides which one inherited list receives the array. For example,
        /// ExcludeGetForAM with ExcludeGroup1 fills ExcludedFieldsForGet and leaves ExcludedFields
        /// and ExcludedFieldsForSave as they were.
        /// </summary>
        public CampaignManager(string[] excludeParameter, Enumerations.ExcludeFieldType excludeFieldType)
        {
            AppendGetSetAfterProcName = true;
            // A null array skips every assignment, so all three lists stay at their base-class
            // values.
            if (excludeParameter != null)
            {
                if (excludeFieldType == Enumerations.ExcludeFieldType.ExcludeGet)
                {
                    // The array reference is stored, not copied, so later edits to the caller's
                    // array show up in this list.
                    this.ExcludedFields = excludeParameter;
                }
                if (excludeFieldType == Enumerations.ExcludeFieldType.ExcludeGetForAM)
                {
                    this.ExcludedFieldsForGet = excludeParameter;
                }
                if (excludeFieldType == Enumerations.ExcludeFieldType.ExcludeSaveForAM)
                {
                     this.ExcludedFieldsForSave = excludeParameter;
                }
            }
            // Same child mapping as the parameterless constructor. The two copies must be changed
            // together if the questionnaire link changes.
            ChildEntityInfoList = new List<ChildEntityInfo> 
            {
                new ChildEntityInfo()
                   {
                        ParentProperty = new FieldMapping()
                                            {
                                                EntityFieldName = "CampaignQuestionnaire" ,
                                                DatabaseFieldName =  "ID"                                                
                                            },
                        ChildProperty = new FieldMapping()
                                    {
                                        EntityFieldName = null,
                                        DatabaseFieldName = "CampaignId"
                                    },
                       TableName = "CampaignQuestionnaire"                      
                    }
            };

        }

        #endregion Constructor

        #region Exluded Fields

        /// <summary>
        /// Each get builds a new array, so a caller that edits the result does not change what the
        /// next caller receives. The group covers display names, link, status, questionnaire,
        /// points, budget and UTM fields.
        /// </summary>
        public static string[] ExcludeGroup1
        {
            get
            {
                return new string[] { "MarketName", "VendorName", "CampaignType", "PixelCode", "Points", "CampaignQuestionnaire", "PreScreenerUrl", "ClientLink", "Status", "BudgetUtilisationInPercent", "UtmSource", "UtmMedium" };
            }
        }

        /// <summary>
        /// Identical to ExcludeGroup1 except that it also names CampaignEndDate, so the end date is
        /// left out as well.
        /// </summary>
        public static string[] ExcludeGroup2
        {
            get
            {
                return new string[] { "MarketName", "VendorName", "CampaignType", "PixelCode", "Points", "CampaignQuestionnaire", "PreScreenerUrl", "ClientLink", "Status", "CampaignEndDate", "BudgetUtilisationInPercent", "UtmSource", "UtmMedium" };
            }
        }

        /// <summary>
        /// Neither ID nor CampaignName appears in this list. Used as an exclusion list, it
        /// therefore keeps those two plus any field it does not name.
        /// </summary>
        public static string[] IDNameGroup
        {
            get
            {
                return new string[] { "MarketId", "MarketName", "VendorId", "VendorName", "CampaignTypeId", "CampaignType", "LeadsRequired", "Cpa", "Loi",
                                      "CampaignStartDate", "CampaignEndDate", "RecruitmentType", "QualityFollowUp", "PreScreener", "PreScreenerUrl",
                                      "SurveyLinkUrl", "ClientLink", "CampaignURL", "Status", "CampaignQuestionnaire", "PixelCode", "Points",
                                      "CampaignQuestionnaire", "CreatedDate", "ModifiedDate", "CreatedBy", "ModifiedBy", "IsActive","CampaignXML"
                };
            }
        }

        /// <summary>
        /// Unlike IDNameGroup, it does not name MarketId, VendorId, CampaignTypeId or CampaignXML.
        /// Used as an exclusion list, it still lets those values through while dropping the
        /// display, link, date and audit fields.
        /// </summary>
        public static string[] GroupForXMLSave
        {
            get
            {
                return new string[] { "MarketName", "VendorName", "CampaignType", "LeadsRequired", "Cpa", "Loi", "CampaignStartDate", "CampaignEndDate", "RecruitmentType", "QualityFollowUp", "PreScreener", "PreScreenerUrl",
                                      "SurveyLinkUrl","SurveyLinkUrl", "ClientLink", "CampaignURL", "Status", "CampaignQuestionnaire", "PixelCode", "Points",
                                      "CampaignQuestionnaire", "CreatedDate", "ModifiedDate", "CreatedBy", "ModifiedBy", "IsActive", "Creator"
                };
            }
        }
        #endregion Exluded Fields

        #region Methods

        /// <summary>
        /// Looks up campaigns of one type through PECampaignIDNameGet and returns each row as the
        /// pair (ID, CampaignName), both as strings. For example, a row with ID 7 becomes the key
        /// "7". The result is an empty list, not null, when nothing comes back.
        /// </summary>
        public List<KeyValuePair<string, string>> CampaignIDNameGet(string campaignType)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {                
                new SqlParameter("@CampaignType", campaignType)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.PECampaignIDNameGet");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            DataTable dtResult = sqlHelper.GetDataTable(sqlComm);
            dtResult = sqlHelper.GetDataTable(sqlComm);
            List<KeyValuePair<string, string>> listCampaigns = new List<KeyValuePair<string, string>>();
            // A null table and a table with zero rows both lead to the same empty list.
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                foreach (DataRow drRow in dtResult.Rows)
                {
                    // Both columns are turned to text with ToString, so a DBNull value becomes an
                    // empty string instead of the row being skipped.
                    listCampaigns.Add(new KeyValuePair<string, string>(drRow["ID"].ToString(), drRow["CampaignName"].ToString()));
                }
            }
            return listCampaigns;
        }

        /// <summary>
        /// Same row-to-pair conversion as CampaignIDNameGet, but calls CampaignNameIdget with no
        /// parameters, so no type or market filter is sent.
        /// </summary>
        public List<KeyValuePair<string, string>> CampaignPBIDNameGet()
        {
            SqlCommand sqlComm = new SqlCommand("dbo.CampaignNameIdget");
            sqlComm.CommandType = CommandType.StoredProcedure;
            SqlHelper sqlHelper = new SqlHelper();
            DataTable dtResult = sqlHelper.GetDataTable(sqlComm);
            dtResult = sqlHelper.GetDataTable(sqlComm);
            List<KeyValuePair<string, string>> listCampaigns = new List<KeyValuePair<string, string>>();
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                foreach (DataRow drRow in dtResult.Rows)
                {
                    listCampaigns.Add(new KeyValuePair<string, string>(drRow["ID"].ToString(), drRow["CampaignName"].ToString()));
                }
            }
            return listCampaigns;
        }

        public List<KeyValuePair<string, string>> CampaignIDNameGetMarketSpecific(string campaignType, byte marketID)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {
                new SqlParameter("@MarketId", marketID),
                new SqlParameter("@CampaignType", campaignType)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.PECampaignIDNameGet");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            DataTable dtResult = sqlHelper.GetDataTable(sqlComm);
            dtResult = sqlHelper.GetDataTable(sqlComm);
            List<KeyValuePair<string, string>> listCampaigns = new List<KeyValuePair<string, string>>();
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                foreach (DataRow drRow in dtResult.Rows)
                {
                    listCampaigns.Add(new KeyValuePair<string, string>(drRow["ID"].ToString(), drRow["CampaignName"].ToString()));
                }
            }
            return listCampaigns;
        }

        /// <summary>
        /// Saves the campaign's core fields through the inherited Save and returns the stored ID.
        /// For example, a saved record with ID 42 returns 42, while an ID of 0 or below returns 0.
        /// </summary>
        public int SavePECampaign(Campaign campaign)
        {
            int CampaignID = 0;
            // Assigning the instance property replaces any save list chosen in the constructor,
            // for this call and for every later save on the same instance. URL, status, client
            // link, pre-screener URL, pixel code and XML each have their own save method below,
            // which is why they are excluded here.
            ExcludedFieldsForSave = new string[] { "LeadsRequired", "Cpa", "Loi", "CampaignStartDate", "CampaignEndDate", "VendorId", "RecruitmentType", 
                                                   "QualityFollowUp", "PreScreener", "PreScreenerUrl", "SurveyLinkUrl", "ClientLink", 
                                                   "PixelCode", "CampaignUrl", "Status","MarketName", "VendorName","CampaignType", "Creator",
                                                   "CampaignXML", "CampaignThemeId", "BudgetUtilisationInPercent", "UtmMedium", "UtmSource"
            };
            // The same list is also passed as the explicit exclusion argument to Save.
            Campaign cmp = Save(campaign, ExcludedFieldsForSave); 
            if (cmp.ID > 0)
            {
                CampaignID = cmp.ID;
            }
            return CampaignID;
        }

        /// <summary>
        /// Writes only the campaign URL for one ID and returns the bool from
        /// SqlHelper.ExecuteQuery.
        /// </summary>
        public bool CampaignURLSave(int campaignID, string campaignURL)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {
                    new SqlParameter("@ID",campaignID),
                    new SqlParameter("@CampaignUrl",campaignURL)                   
                };

            SqlCommand sqlComm = new SqlCommand("dbo.CampaignUrlSave");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteQuery(sqlComm);
        }

        /// <summary>
        /// ModifiedDate comes from this process's local clock (DateTime.Now), not from the database
        /// server. IsPopProfilerEnable defaults to false, so callers that omit it still send an
        /// explicit false.
        /// </summary>
        public bool CampaignStatusSave(int campaignID, byte campaignStatus, short modifiedBy, bool IsPopProfilerEnable=false)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {
                    new SqlParameter("@ID",campaignID),
                    new SqlParameter("@StatusId",campaignStatus), 
                    new SqlParameter("@ModifiedBy",modifiedBy),
                    new SqlParameter("@ModifiedDate",DateTime.Now),
                    new SqlParameter("@IsPopProfilerEnable",IsPopProfilerEnable)
                };

            SqlCommand sqlComm = new SqlCommand("dbo.CampaignStatusSave");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteQuery(sqlComm);
        }

        public bool CampaignStatusSave(int? campaignID, byte campaignStatus)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {
                    new SqlParameter("@ID",campaignID),
                    new SqlParameter("@StatusId",campaignStatus), 
                    new SqlParameter("@ModifiedBy",null),
                    new SqlParameter("@ModifiedDate",DateTime.Now)                    
                };

            SqlCommand sqlComm = new SqlCommand("dbo.CampaignStatusSave");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteQuery(sqlComm);
        }

        /// <summary>
        /// Returns the single value that PBEmailIDsGet yields, as the string produced by
        /// SqlHelper.ExecuteScalar.
        /// </summary>
        public string PBEmailIDsGet()
        {
            string emailIDs = string.Empty;

            SqlCommand sqlComm = new SqlCommand("dbo.PBEmailIDsGet");
            sqlComm.CommandType = CommandType.StoredProcedure;
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteScalar(sqlComm);
        }

        /// <summary>
        /// Same as PBEmailIDsGet, but calls PEEmailIDsGet.
        /// </summary>
        public string PEEmailIDsGet()
        {
            string emailIDs = string.Empty;

            SqlCommand sqlComm = new SqlCommand("dbo.PEEmailIDsGet");
            sqlComm.CommandType = CommandType.StoredProcedure;
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteScalar(sqlComm);
        }

        /// <summary>
        /// Fetches the PE dashboard metrics for one campaign within an optional date range.
        /// </summary>
        public DataTable PECampaignMetricsGet(int campaignID, DateTime dojStart, DateTime dojEnd)
        {
            DataTable dtResult = new DataTable();

            // An unset DateTime (DateTime.MinValue) is sent as DBNull, because MinValue lies
            // outside the range of SQL Server's datetime type. For example, a MinValue start with
            // a real end date sends @StartDate as NULL and @EndDate as given.
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {                
                new SqlParameter("@CampaignId", campaignID),
                new SqlParameter("@StartDate", dojStart.Equals(DateTime.MinValue) ? DBNull.Value : (object)dojStart),
                new SqlParameter("@EndDate", dojEnd.Equals(DateTime.MinValue) ? DBNull.Value : (object)dojEnd)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.CampaignDashboardPEGet");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);

            SqlHelper sqlHelper = new SqlHelper();

            return sqlHelper.GetDataTable(sqlComm);
        }

        /// <summary>
        /// Same parameter handling as PECampaignMetricsGet, including the MinValue-to-NULL dates,
        /// but reads the popup-profiler dashboard procedure.
        /// </summary>
        public DataTable PEPopupProfilerCampaignMetricsGet(int campaignID, DateTime dojStart, DateTime dojEnd)
        {
            DataTable dtResult = new DataTable();

            SqlParameter[] sqlParamterSearch = new SqlParameter[] {                
                new SqlParameter("@CampaignId", campaignID),
                new SqlParameter("@StartDate", dojStart.Equals(DateTime.MinValue) ? DBNull.Value : (object)dojStart),
                new SqlParameter("@EndDate", dojEnd.Equals(DateTime.MinValue) ? DBNull.Value : (object)dojEnd)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.CampaignDashboardPEPopupProfilerGet");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);

            SqlHelper sqlHelper = new SqlHelper();

            return sqlHelper.GetDataTable(sqlComm);
        }

        public DataTable PBHomeDetailsGet(string campaignIDs, short statusId, DateTime startDateOfMonth)
        {
            DataTable dtResult = new DataTable();

            SqlParameter[] sqlParamterSearch = new SqlParameter[] {                
                new SqlParameter("@CampaignTypeId", campaignIDs),
                new SqlParameter("@StatusId", statusId),
                new SqlParameter("@StartDate", startDateOfMonth)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.PBHomeDetailsGet");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);

            SqlHelper sqlHelper = new SqlHelper();

            return sqlHelper.GetDataTable(sqlComm);
        }

        /// <summary>
        /// This function save campaign details in XML in progress.
        /// </summary>
        /// <param name="campaignID"></param>
        /// <param name="campaignURL"></param>
        /// <returns>either status is updated and XML is saved or not </returns>

        public KeyValuePair<bool, string> CampaignXMLSave(int campaignID, string campaignURL, int StatusId)
        {
            // Returns a pair: whether ExecuteQuery succeeded, and the text the procedure writes to
            // @Result. The campaignURL argument is the value stored in @CampaignXML.
            bool Result = false;
            // The procedure name has no schema prefix, so SQL Server resolves it against the
            // connection user's default schema.
            SqlCommand sqlCommand = new SqlCommand("CampaignXMLSave");
            SqlParameter paraCampaignID = new SqlParameter("@ID", SqlDbType.Int);
            sqlCommand.CommandType = CommandType.StoredProcedure;
            paraCampaignID.Value = campaignID;
            sqlCommand.Parameters.Add(paraCampaignID);

            SqlParameter paraCampaignXml = new SqlParameter("@CampaignXML", SqlDbType.NVarChar);
            paraCampaignXml.Value = campaignURL;
            sqlCommand.Parameters.Add(paraCampaignXml);

            // An output string parameter needs an explicit size. 8000 is the most text ADO.NET
            // will read back into @Result.
            SqlParameter paraCampaignResult = new SqlParameter("@Result", SqlDbType.NVarChar, 8000);
            paraCampaignResult.Value = "";
            paraCampaignResult.Direction = ParameterDirection.Output;
            sqlCommand.Parameters.Add(paraCampaignResult);

            // A StatusId of 0 means the caller does not want a status change, so @StatusId is left
            // off and the procedure's default, if it has one, is used.
            if (StatusId != 0)
            {
                SqlParameter paraStatusId = new SqlParameter("@StatusId", SqlDbType.TinyInt);
                paraStatusId.Value = StatusId;
                sqlCommand.Parameters.Add(paraStatusId);
            }
            SqlHelper sqlHelper = new SqlHelper();
            Result = sqlHelper.ExecuteQuery(sqlCommand);
            // The output value is read from the parameter object only after execution, since that
            // is when SqlClient fills it.
            return new KeyValuePair<bool, string>(Result, paraCampaignResult.Value.ToStringSafe());

        }

        /// <summary>
        /// Updates only the client link of one campaign and returns ExecuteQuery's bool.
        /// </summary>
        public bool CampaignClientLinkSave(int campaignID, string ClientLink)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {
                    new SqlParameter("@ID",campaignID),
                    new SqlParameter("@ClientLink",ClientLink),
                };

            SqlCommand sqlCommand = new SqlCommand("CampaignClientLinkSave");
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteQuery(sqlCommand);
        }

        /// <summary>
        /// Updates only the pre-screener URL of one campaign.
        /// </summary>
        public bool CampaignPreScreenerUrlSave(int campaignID, string PreScreenerUrl)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {
                    new SqlParameter("@ID",campaignID),
                    new SqlParameter("@PreScreenerUrl",PreScreenerUrl),
                };

            SqlCommand sqlCommand = new SqlCommand("CampaignPreScreenerUrlSave");
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteQuery(sqlCommand);
        }

        /// <summary>
        /// Updates only the pixel code of one campaign.
        /// </summary>
        public bool CampaignPixelCodeSave(int campaignID, string PixelCode)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {
                    new SqlParameter("@ID",campaignID),
                    new SqlParameter("@PixelCode",PixelCode),
                };

            SqlCommand sqlCommand = new SqlCommand("CampaignPixelCodeSave");
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteQuery(sqlCommand);
        }

        /// <summary>
        /// Lists the campaigns linked to a panelist as CampaignFeaturesRatio entities. It returns
        /// an empty list, not null, when there are no rows.
        /// </summary>
        public List<CampaignFeaturesRatio> PECampaignIDNameGetByPanelistID(int PanelistID)
        {
            List<KeyValuePair<string, string>> listSearchParam = new List<KeyValuePair<string, string>>();
            listSearchParam.Add(new KeyValuePair<string, string>("@PanelistID", PanelistID.ToStringSafe()));
            string procName = "PECampaignIDNameGetForPanelist";

            List<CampaignFeaturesRatio> campaigns = new List<CampaignFeaturesRatio>();

            SqlHelper sqlHelper = new SqlHelper();

            DataTable dtResult = null;
            // Uses the SqlHelper overload that takes a procedure name and string parameter pairs.
            // Assigning inside the condition lets a single test cover both a null table and an
            // empty one.
            if ((dtResult = sqlHelper.GetDataTable(procName, listSearchParam)) != null && dtResult.Rows.Count > 0)
            {
                campaigns = dtResult.ConvertToList<CampaignFeaturesRatio>();
            }
            return campaigns;
        }

        /// <summary>
        /// Returns the panelist's campaign count, or 0 when no row comes back.
        /// </summary>
        public int PECampaignCountGetByPanelistID(int PanelistID)
        {
            List<KeyValuePair<string, string>> listSearchParam = new List<KeyValuePair<string, string>>();
            listSearchParam.Add(new KeyValuePair<string, string>("@PanelistID", PanelistID.ToStringSafe()));
            string procName = "PECampaignCountGetForPanelist";

            int campaignCount = 0;

            SqlHelper sqlHelper = new SqlHelper();

            DataTable dtResult = null;
            if ((dtResult = sqlHelper.GetDataTable(procName, listSearchParam)) != null && dtResult.Rows.Count > 0)
            {
                // Each pass overwrites campaignCount, so the result is the first column of the
                // last row. For example, rows 5 and 8 give 8.
                foreach (DataRow drRow in dtResult.Rows)
                {
                    campaignCount = drRow[0].ToIntSafe();
                }
            }
            return campaignCount;
        }


        /// <summary>
        /// Returns null, not an empty list, when there are no rows, unlike
        /// PECampaignIDNameGetByPanelistID. LanguageId is always assigned from the output
        /// parameter.
        /// </summary>
        public List<CampaignFeaturesRatio> GetCampaignListByPanelist(int PanelistID, out int LanguageId)
        {
            SqlCommand sqlCommand = new SqlCommand("GetCampaignListByPanelist");
            SqlParameter paraPanelistID = new SqlParameter("@PanelistID", SqlDbType.Int);
            sqlCommand.CommandType = CommandType.StoredProcedure;
            paraPanelistID.Value = PanelistID;
            sqlCommand.Parameters.Add(paraPanelistID);

            // The output parameter starts at 0 and is overwritten by whatever the procedure sets.
            SqlParameter paraLanguageId = new SqlParameter("@LanguageId", SqlDbType.Int);
            paraLanguageId.Value = 0;
            paraLanguageId.Direction = ParameterDirection.Output;
            sqlCommand.Parameters.Add(paraLanguageId);

            SqlHelper sqlHelper = new SqlHelper();

            DataTable dtResult = sqlHelper.GetDataTable(sqlCommand);
            List<CampaignFeaturesRatio> campaigns = null;
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                campaigns = dtResult.ConvertToList<CampaignFeaturesRatio>();
            }
            // Read after GetDataTable returns, because SqlClient delivers output values only once
            // the result set has been consumed.
            LanguageId = paraLanguageId.Value.ToIntSafe();
            return campaigns;
        }

        /// <summary>
        /// Only the first row is converted to an entity, and any extra rows are ignored. It returns
        /// null when there are no rows.
        /// </summary>
        public CampaignFeaturesRatio GetPanelistDashboardProgressBarData(int PanelistID)
        {
            SqlCommand sqlCommand = new SqlCommand("GetPanelistDashboardProgressBarData");
            SqlParameter paraPanelistID = new SqlParameter("@PanelistID", SqlDbType.Int);
            sqlCommand.CommandType = CommandType.StoredProcedure;
            paraPanelistID.Value = PanelistID;
            sqlCommand.Parameters.Add(paraPanelistID);

            SqlHelper sqlHelper = new SqlHelper();

            DataTable dtResult = sqlHelper.GetDataTable(sqlCommand);

            CampaignFeaturesRatio campaignFeaturesRatio = null;
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                campaignFeaturesRatio = dtResult.Rows[0].ConvertToEntity<CampaignFeaturesRatio>();
            }
            return campaignFeaturesRatio;
        }


        /// <summary>
        /// Each row adds two pairs: (ID, CampaignName) followed by (PanelistId, CampaignName). For
        /// example, one row with ID 12 and PanelistId 900 yields the keys "12" then "900", both
        /// paired with the same name.
        /// </summary>
        public List<KeyValuePair<string, string>> CampaignForPanelistCampaignId(int PanelistCampaignId)
        {
            DataTable dtResult = new DataTable();

            List<KeyValuePair<string, string>> sqlParamterSearch = new List<KeyValuePair<string, string>> {                
                new KeyValuePair<string, string>("@PanelistCampaignId", PanelistCampaignId.ToStringSafe())
            };


            SqlHelper sqlHelper = new SqlHelper();

            dtResult = sqlHelper.GetDataTable("PECampaignGetForPanelistCampaignId", sqlParamterSearch);

            List<KeyValuePair<string, string>> campaignList = new List<KeyValuePair<string, string>>();
            foreach (DataRow drRow in dtResult.Rows)
            {
                campaignList.Add(new KeyValuePair<string, string>(drRow["ID"].ToString(), drRow["CampaignName"].ToString()));
                campaignList.Add(new KeyValuePair<string, string>(drRow["PanelistId"].ToString(), drRow["CampaignName"].ToString()));
            }

            return campaignList;
        }

        /// <summary>
        /// Runs one of four survey page-load procedures and returns that procedure's output values
        /// as string pairs. It returns null when the procedure does not succeed.
        /// </summary>
        public List<KeyValuePair<string, string>> SurveyPageLoad(List<KeyValuePair<string, object>> list, int mode)
        {
            #region "mode will decide which procedure to execute :"
            //0- SurveyPageLoadMode0 modeType=0 for Filter
            //1- SurveyPageLoadMode1 modeType=4 for Outbound and Others
            //2- SurveyPageLoadMode2 modeType=1 for New User 
            //3- SurveyPageLoadMode3 modeType=3 for Others
            #endregion "Mode end"
            List<KeyValuePair<string, string>> returnPram = null;
            SqlCommand sqlCommand = new SqlCommand();
            sqlCommand.CommandType = CommandType.StoredProcedure;
            // Only modes 0 to 3 set a procedure name, following the mapping in the region comment
            // above.
            if (mode == 0)
            {
                sqlCommand.CommandText = "dbo.SurveyPageLoadMode0";
            }
            else if (mode == 1)
            {
                sqlCommand.CommandText = "dbo.SurveyPageLoadMode1";
            }
            else if (mode == 2)
            {
                sqlCommand.CommandText = "dbo.SurveyPageLoadMode2";
            }
            else if (mode == 3)
            {
                sqlCommand.CommandText = "dbo.SurveyPageLoadMode3";
            }
            // Modes 0 and 2 declare just the @HistoryId output.
            if (mode == 0 | mode == 2)
            {
                SqlParameter paraHistoryId = new SqlParameter("@HistoryId", System.Data.SqlDbType.Int);
                paraHistoryId.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraHistoryId);
            }
            else if (mode == 3)
            {
                // Mode 3 declares the same four outputs as mode 1: @PanelistId, @CampaignId,
                // @LanguageId and @IdForMobile.
                SqlParameter paraPanelistId = new SqlParameter("@PanelistId", System.Data.SqlDbType.Int);
                paraPanelistId.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraPanelistId);

                SqlParameter paraCampaignId = new SqlParameter("@CampaignId", System.Data.SqlDbType.Int);
                paraCampaignId.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraCampaignId);

                SqlParameter paraLanguageId = new SqlParameter("@LanguageId", System.Data.SqlDbType.Int);
                paraLanguageId.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraLanguageId);

                SqlParameter paraIdForMobile = new SqlParameter("@IdForMobile", System.Data.SqlDbType.Int);
                paraIdForMobile.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraIdForMobile);
            }
            else if (mode == 1)
            {
                // Mode 1 output set, identical to mode 3. The success branch below reads these
                // four names for both modes.
                SqlParameter paraPanelistId = new SqlParameter("@PanelistId", System.Data.SqlDbType.Int);
                paraPanelistId.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraPanelistId);

                SqlParameter paraCampaignId = new SqlParameter("@CampaignId", System.Data.SqlDbType.Int);
                paraCampaignId.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraCampaignId);

                SqlParameter paraLanguageId = new SqlParameter("@LanguageId", System.Data.SqlDbType.Int);
                paraLanguageId.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraLanguageId);

                SqlParameter paraIdForMobile = new SqlParameter("@IdForMobile", System.Data.SqlDbType.Int);
                paraIdForMobile.Direction = System.Data.ParameterDirection.Output;
                sqlCommand.Parameters.Add(paraIdForMobile);
            }

            // Caller-supplied pairs are added after the outputs, each key used as the parameter
            // name unchanged and the SQL type inferred from its value. Stored-procedure parameters
            // bind by name, so this order does not matter.
            foreach (KeyValuePair<string, object> todo in list)
            {
                sqlCommand.Parameters.Add(new SqlParameter(todo.Key, todo.Value));
            }

            SqlHelper sqlHelper = new SqlHelper();
            // Output values are read only after a successful execution. Otherwise returnPram stays
            // null.
            if (sqlHelper.ExecuteQuery(sqlCommand))
            {
                if (mode == 0 | mode == 2)
                {
                    returnPram = new List<KeyValuePair<string, string>>();
                    // The returned keys drop the @ prefix, so mode 0 and mode 2 give the single
                    // key "HistoryId".
                    returnPram.Add(new KeyValuePair<string, string>("HistoryId", sqlCommand.Parameters["@HistoryId"].Value.ToStringSafe()));
                }
                else
                {
                    // Modes 1 and 3 return four pairs in a fixed order: PanelistId, CampaignId,
                    // LanguageId, IdForMobile.
                    returnPram = new List<KeyValuePair<string, string>>();
                    returnPram.Add(new KeyValuePair<string, string>("PanelistId", sqlCommand.Parameters["@PanelistId"].Value.ToStringSafe()));
                    returnPram.Add(new KeyValuePair<string, string>("CampaignId", sqlCommand.Parameters["@CampaignId"].Value.ToStringSafe()));
                    returnPram.Add(new KeyValuePair<string, string>("LanguageId", sqlCommand.Parameters["@LanguageId"].Value.ToStringSafe()));
                    returnPram.Add(new KeyValuePair<string, string>("IdForMobile", sqlCommand.Parameters["@IdForMobile"].Value.ToStringSafe()));
                }
            }
            return returnPram;
        }

        /// <summary>
        /// Returns true when CampaignGetByMarketID returns no rows for the market. For example, a
        /// market with no campaigns gives true and any market with rows gives false.
        /// </summary>
        public bool CampaignGetByMarketID(int marketID)
        {
            DataTable dtResult = new DataTable();

            SqlParameter[] sqlParamterSearch = new SqlParameter[] {                
                new SqlParameter("@MarketID", marketID)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.CampaignGetByMarketID");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);

            SqlHelper sqlHelper = new SqlHelper();

            dtResult = sqlHelper.GetDataTable(sqlComm);

            if (dtResult.Rows.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the ProfilerAutomation procedure with no parameters and returns ExecuteQuery's
        /// bool.
        /// </summary>
        public bool RunProfilerScheduler()
        {
            SqlCommand sqlComm = new SqlCommand("dbo.ProfilerAutomation");
            sqlComm.CommandType = CommandType.StoredProcedure;
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteQuery(sqlComm);
        }


        public DataTable getCampaignDetails(string strUTMSource, string strUTMMedium, string strUTMCampaignName)
        {
            DataTable dtResult = new DataTable();

            SqlParameter[] sqlParamterSearch = new SqlParameter[] {                
                new SqlParameter("@CampaignName", strUTMCampaignName),
                new SqlParameter("@UtmMedium", strUTMMedium),
                new SqlParameter("@UtmSource", strUTMSource)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.GetCampaignDetails");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);

            SqlHelper sqlHelper = new SqlHelper();

            return sqlHelper.GetDataTable(sqlComm);
        }

        public DataTable getCampaignDetails(int CampaignId)
        {
            DataTable dtResult = new DataTable();

            SqlParameter[] sqlParamterSearch = new SqlParameter[] {                
                new SqlParameter("@CampaignId", CampaignId)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.GetCampaignDetails");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);

            SqlHelper sqlHelper = new SqlHelper();

            return sqlHelper.GetDataTable(sqlComm);
        }
        
        /// <summary>
        /// Any exception is logged and swallowed. The empty table created at the start is then
        /// returned, so a failure looks the same as no rows.
        /// </summary>
        public DataTable CampaignBudgetUtilization(int campaignid)
        {
            DataTable dtResult = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> listSearchParam = new List<KeyValuePair<string, string>>();
                // The ID travels as a string because this SqlHelper overload takes string
                // parameter pairs.
                listSearchParam.Add(new KeyValuePair<string, string>("@campaignid", campaignid.ToString()));
                string procName = "dbo.getCampaignBudgetUtilisation";

                SqlHelper sqlHelper = new SqlHelper();
                dtResult = sqlHelper.GetDataTable(procName, listSearchParam);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dtResult;
        }

        /// <summary>
        /// marketId is passed as given. Errors are logged, and the empty initial table is returned
        /// in their place.
        /// </summary>
        public DataTable ActivePopupProfiler(String marketId)
        {
            DataTable dtResult = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> listSearchParam = new List<KeyValuePair<string, string>>();
                listSearchParam.Add(new KeyValuePair<string, string>("@MarketId", marketId));
                string procName = "dbo.ActivePopupProfilerGet";

                SqlHelper sqlHelper = new SqlHelper();
                dtResult = sqlHelper.GetDataTable(procName, listSearchParam);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return dtResult;
        }

        /// <summary>
        /// Records browser details for a panelist-campaign click. The ExecuteQuery result is
        /// discarded and exceptions are only logged, so the caller gets no signal of success or
        /// failure.
        /// </summary>
        public void ProfilerClickMobileBrowserInfo(int PanelistCampaignId, string BrowserNameVersion, string BrowserExtraInfo)
        {
            try
            {
                SqlHelper sqlHelper = new SqlHelper();
                SqlParameter sqlPanelistCampaignId = new SqlParameter("@PanelistCampaignId", PanelistCampaignId);
                SqlParameter sqlBrowserNameVersion = new SqlParameter("@BrowserNameVersion", BrowserNameVersion);
                SqlParameter sqlBrowserExtraInfo = new SqlParameter("@BrowserExtraInfo", BrowserExtraInfo);
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.CommandText = "ProfilerClickMobileBrowserInfo";
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.Parameters.Add(sqlPanelistCampaignId);
                sqlCmd.Parameters.Add(sqlBrowserNameVersion);
                sqlCmd.Parameters.Add(sqlBrowserExtraInfo);
                sqlHelper.ExecuteQuery(sqlCmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
        }

        #endregion Methods     

        public List<KeyValuePair<string, string>> CampaignIDNameGet(string campaignType, string strSearchTerm)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {                
                new SqlParameter("@CampaignType", campaignType),
                new SqlParameter("@SearchCampaignTerm", strSearchTerm)
            };

            SqlCommand sqlComm = new SqlCommand("dbo.PECampaignIDNameGet");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            DataTable dtResult = sqlHelper.GetDataTable(sqlComm);
            dtResult = sqlHelper.GetDataTable(sqlComm);
            List<KeyValuePair<string, string>> listCampaigns = new List<KeyValuePair<string, string>>();
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                foreach (DataRow drRow in dtResult.Rows)
                {
                    listCampaigns.Add(new KeyValuePair<string, string>(drRow["ID"].ToString(), drRow["CampaignName"].ToString()));
                }
            }
            return listCampaigns;
        }

        /// <summary>
        /// Asks the CloneCampaign procedure to copy campaign campaignID on behalf of UserId. Only
        /// the bool from ExecuteQuery comes back, not the new campaign's ID.
        /// </summary>
        public bool CloneCampaign(int campaignID, int UserId)
        {
            SqlParameter[] sqlParamterSearch = new SqlParameter[] {
                     new SqlParameter("@ID",campaignID),
                     new SqlParameter("@UserId",UserId)
                };

            SqlCommand sqlComm = new SqlCommand("dbo.CloneCampaign");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(sqlParamterSearch);
            SqlHelper sqlHelper = new SqlHelper();
            return sqlHelper.ExecuteQuery(sqlComm);
        }
    }
}
