/*
 * Reads and saves bid records through stored procedures, and mails a rendered client page once an
 * HS bid is saved. Each method builds a SqlCommand, binds its values and runs it through a new
 * PMSDAL.SqlHelper, and the class keeps no fields of its own. The save methods flatten a Bid and
 * its child lists into DataTables, pass them as table-valued parameters along with boolean flags,
 * and read the bid id and a revision id back through output parameters. CreateBidTable and
 * CreateOthercostTable supply the column layouts that several of these saves share.
 * SaveHSRfpDetails sends every table in one call and, on success, looks up the creator's address
 * and calls SendMail, which downloads the page and sends it through a client built by
 * GetSmtpClient. Most methods rethrow failures, while some log or discard them and return a fixed
 * value.
 */
using PMSBL.Entity;
using PMSLIB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Text;
using System.Threading;

namespace PMSBL.Manager
{
    public class BidManager : BaseParentChildEntity<Bid>, IDisposable
    {
        /// <summary>
        /// Returns the single value that getUniqueId yields for the given numeric bid id, typed as
        /// the string the helper's ExecuteScalar gives back. Any failure is rethrown to the caller.
        /// </summary>
        public string GetUniqueId(int BidId)
        {
            string bidid = null;
            try
            {
                SqlCommand cmd = new SqlCommand("getUniqueId");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@BidId", BidId);
                bidid = new PMSDAL.SqlHelper().ExecuteScalar(cmd);

            }
            catch (Exception ex)
            {
                // Rethrows the same exception object, so the caller gets the original type and
                // message, but the stack trace now starts here.
                throw ex;
            }
            return bidid;
        }


        /// <summary>
        /// Runs spDeleteBid for one bid and returns the boolean that the helper's ExecuteQuery
        /// reports. Exceptions are rethrown, so a false result can only come from the helper itself
        /// and never from a caught error.
        /// </summary>
        public bool DeleteBid(int bidid)
        {
            bool result;
            try
            {
                SqlCommand cmd = new SqlCommand("spDeleteBid");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@BidId", bidid);
                result = new PMSDAL.SqlHelper().ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// Sends only the bid id to spchangebidstatus. The status the bid moves to is therefore
        /// decided inside the procedure, not here.
        /// </summary>
        public bool ChangeBidStatus(int bidid)
        {
            bool result;
            try
            {
                SqlCommand cmd = new SqlCommand("spchangebidstatus");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@BidId", bidid);
                result = new PMSDAL.SqlHelper().ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Looks up RFP data by the bid's string unique id rather than its numeric id. The empty
        /// table created first is replaced by the helper's result, and failures are rethrown.
        /// </summary>
        public DataTable getRfpDetails(string uniqueid)
        {
            DataTable dt = new DataTable();
            try
            {
                SqlCommand cmd = new SqlCommand("getRfpDetails");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@UniqueId", uniqueid);
                dt = new PMSDAL.SqlHelper().GetDataTable(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Returns the DataSet that the helper fills from spGetBid for one bid, so callers see
        /// every result set the procedure returns. Failures are rethrown.
        /// </summary>
        public DataSet GetBidDetails(int bidid)
        {
            DataSet ds = new DataSet();
            try
            {
                SqlCommand cmd = new SqlCommand("spGetBid");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@Bidid", bidid);
                ds = new PMSDAL.SqlHelper().GetDataSet(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// Unlike the lookups above, this method logs errors and discards them. An empty list can
        /// therefore mean either that the user has no accessible bids or that the call failed.
        /// </summary>
        public List<Bid> ChkBidAccess(int UserID)
        {
            List<Bid> lstAudience = new List<Bid>();
            try
            {
                SqlCommand cmd = new SqlCommand("spChkUsrAccessToBid");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@UserID", UserID);
                // ConvertToList maps the returned rows onto Bid objects, and its list replaces the
                // empty one created above.
                lstAudience = new PMSDAL.SqlHelper().GetDataTable(cmd).ConvertToList<Bid>();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return lstAudience;
        }

        /// <summary>
        /// Save the BidDetails and Audience details
        /// </summary> 
        public int SaveBasicBidDetails(Bid bidobj, List<BidAudience> lstaudobj, bool BidFlag , bool BidAudienceFlag , ref int revisionid)
        {
            // Saves the bid header and its audience list in one procedure call. BidFlag and
            // BidAudienceFlag go through unchanged as @BidFlag and @BidAudienceFlag. The method
            // returns the BIDID output value, and revisionid is overwritten with the RevisionId
            // the procedure hands back.
            int bidid = 0;
            try
            {
                SqlCommand cmd = new SqlCommand("spSaveBidBasicDetails_test");
                cmd.CommandType = CommandType.StoredProcedure;

                // The header uses the shared 34-column layout, but this method fills only the
                // first 28 positions. Rows.Add leaves the trailing columns, RatecardGenpop through
                // ProfitMargin, at their default value, which is DBNull here.
                DataTable dtBid = CreateBidTable();
                DataTable dtBidaud = new DataTable();
                dtBidaud.Columns.Add("ID", typeof(int));
                dtBidaud.Columns.Add("BidID", typeof(int));
                dtBidaud.Columns.Add("AudienceID", typeof(int));

                // If the bid is null, the header table is sent with no rows, and only the audience
                // rows and the flags reach the procedure.
                if (bidobj != null)
                {
                    // Values are matched by position: the Nth argument lands in the Nth column of
                    // CreateBidTable, so adding or reordering a Bid property means changing both
                    // together. Each value is converted to its column's type, so MethodologyID is
                    // stored as a string. A value that cannot be converted makes Rows.Add throw,
                    // which is rethrown below.
                    dtBid.Rows.Add(bidobj.BidID, bidobj.AccountEntityID, bidobj.BidExecutiveID, bidobj.OppurtunityName, bidobj.MethodologyID,
                        bidobj.TypeOfStudyID, bidobj.RfpDescription, bidobj.CurrencyID, bidobj.CostingTemplateID, bidobj.RateCardID, bidobj.CreatedBy, bidobj.CreatedDate,
                        bidobj.ModifiedBy, bidobj.ModifiedDate, bidobj.TermsandConditionsID, bidobj.UniqueId, bidobj.BidStatusID, bidobj.IsActive, bidobj.Comments,
                        bidobj.AllowAccessTo, bidobj.ShowGrandTotal, bidobj.ShowCompositeCPI, bidobj.OfficeLocation, bidobj.ClientName, bidobj.ShowDataCollectionCosts,
                        bidobj.ClientFileName, bidobj.OtherActivitiesComments, bidobj.CurrencyConversioRate);
                }

                if (lstaudobj != null)
                {
                    foreach (BidAudience obj in lstaudobj)
                    {
                        // ID and BidID are sent as 0 for every row, so only AudienceID varies. A
                        // null list sends the table with no rows.
                        dtBidaud.Rows.Add(0, 0, obj.AudienceID);
                    }
                }

                // Structured marks the DataTable as a table-valued parameter. Its columns are
                // matched to the server-side table type by position, so the order set above
                // matters more than the column names.
                SqlParameter param = new SqlParameter("Bidtable", dtBid);
                param.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param);

                SqlParameter param1 = new SqlParameter("BidAudience", dtBidaud);
                param1.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param1);

                cmd.Parameters.AddWithValue("@BidFlag", BidFlag);
                cmd.Parameters.AddWithValue("@BidAudienceFlag", BidAudienceFlag);
                // BIDID is output-only and carries no input value. It is read back once the call
                // has returned.
                SqlParameter mySqlparm = new SqlParameter("BIDID", SqlDbType.Int);
                mySqlparm.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(mySqlparm);

                // RevisionId is InputOutput: the caller's value goes in and is replaced by
                // whatever the procedure leaves in it. For example, if the caller passes 3 and the
                // procedure sets it to 4, revisionid is 4 after the method returns.
                SqlParameter mySqlparm1 = new SqlParameter("@RevisionId", revisionid);
                mySqlparm1.SqlDbType = SqlDbType.Int;
                mySqlparm1.Direction = ParameterDirection.InputOutput;
                cmd.Parameters.Add(mySqlparm1);

                // The boolean from ExecuteQuery is not used here. Success means only that no
                // exception was thrown, and the method's result comes from the output parameter.
                new PMSDAL.SqlHelper().ExecuteQuery(cmd);
                bidid = mySqlparm.Value.ToIntSafe();
                revisionid = mySqlparm1.Value.ToIntSafe();
            }
            catch (Exception ex)
            { throw ex; }
            return bidid;
        }

        /// <summary>
        /// Builds an empty table whose 34 columns give the column order for every Bidtable
        /// parameter sent from this class. Callers add rows by position, so this order and each
        /// Rows.Add that fills it must change together. BIDStatusID and IsActive are byte columns,
        /// so values outside 0–255 make Rows.Add throw.
        /// </summary>
        private DataTable CreateBidTable()
        {
            DataTable resultTable = new DataTable()
            {
                Columns = {
                        {"BidID", typeof(int)},
                        {"AccountEntityID", typeof(int)},
                        {"BidExecutiveID", typeof(int)},
                        {"OppurtunityName", typeof(string)},
                        {"MethodologyID",typeof(string)},
                        {"TypeOfStudyID", typeof(int)},
                        {"RFPDescription", typeof(string)},
                        {"CurrencyID", typeof(int)},
                        {"CostingTemplateID", typeof(int)},
                        {"RateCardID", typeof(int)},
                        {"CreatedBy", typeof(int)},
                        {"CreatedDate", typeof(DateTime)},
                        {"ModifiedBy", typeof(int)},
                        {"ModifiedDate", typeof(DateTime)},
                        {"TermsandConditionsID", typeof(int)},
                        {"UniqueId",typeof(string)},
                        {"BIDStatusID",typeof(byte)},
                        {"IsActive", typeof(byte)},
                        {"Comments",typeof(string)},
                        {"AllowAccessTo",typeof(string)},
                        {"ShowGrandTotal",typeof(bool)},
                        {"ShowCompositeCPI",typeof(bool)},
                        {"OfficeLocation",typeof(int)},
                        {"ClientName",typeof(string)},
                        {"ShowDataCollectionCosts",typeof(bool)},
                        {"ClientFileName",typeof(string)},
                        {"OtherActivitiesComments",typeof(string)},
                     {"CurrencyConversioRate",typeof(decimal)},
                        {"RatecardGenpop",typeof(int)},
                        {"RatecardB2B",typeof(int)},
                        {"SalesOwner",typeof(int)},
                        {"StudyForm",typeof(int)},
                        {"TargetList",typeof(bool)},
                        {"ProfitMargin",typeof(int)}
               
                    }
            };
            return resultTable;
        }



        /// <summary>
        /// Builds the 16-column layout for cost lines used by the other-costs, full-service and HS
        /// saves. The HS path appends a BidID column after FieldTime, so these 16 must keep their
        /// order.
        /// </summary>
        private DataTable CreateOthercostTable()
        {
            DataTable resultTable = new DataTable()
            {
                Columns ={ 
                    {"CostID", typeof(int)},
                    {"NumberOfMarkets",typeof(int)},
                    {"NumberOfWords",typeof(int)},
                    {"CostPerMarket",typeof(decimal)},
                    {"ToolID",typeof(int)},
                    {"ComplexityID",typeof(int)}, 
                    {"CostTypeID",typeof(int)},
                    {"TranslationText",typeof(string)},
                    {"NoOfCompletes", typeof(int)},
                    {"PerCompleteCost", typeof(decimal)},
                    {"NoOfOpenEnds", typeof(int)},
                    {"CostPerCodeOrOpenEnd", typeof(decimal)},
                    {"NoOfBanners", typeof(int)},
                    {"CostPerBanner", typeof(decimal)},
                    {"TotalCost", typeof(decimal)},
                    {"FieldTime", typeof(string)}
                    }
            };
            return resultTable;
        }

        /// <summary>
        /// Save the StandardTemplate for each Market with audience details and Vendor Cost Detailsfor each BidMarket
        /// </summary> 
        public int saveBidVendorDataCollectionCosts(Bid bidobj, List<StandardTemplate> lststndtmp, List<BidvendorCost> lstvendr, bool BidFlag, bool StandardtmpFlag, bool vendorFlag, ref int ReviseId)
        {
            // Saves the header, the standard template rows and the vendor cost rows in one call,
            // and passes three flags unchanged. ReviseId is sent in and overwritten with the
            // procedure's value, and the BIDID output becomes the return value.
            int bidid = 0;
            try
            {
                // This header fills 30 positions, RatecardGenpop and RatecardB2B included.
                // SalesOwner, StudyForm, TargetList and ProfitMargin are left at DBNull.
                DataTable dtBidHeader = CreateBidTable();

                DataTable dtStndTmp = new DataTable();
                dtStndTmp.Columns.Add("ID", typeof(int));
                dtStndTmp.Columns.Add("BidID", typeof(int));
                // MarketID is a byte column in this table but an int column in the HS template
                // table. A market id above 255 therefore fails Rows.Add here, which throws an
                // ArgumentException, while the same id is accepted on the HS path.
                dtStndTmp.Columns.Add("MarketID", typeof(byte));
                dtStndTmp.Columns.Add("AudienceId", typeof(int));
                dtStndTmp.Columns.Add("AudienceSegment", typeof(string));
                dtStndTmp.Columns.Add("IR", typeof(string));
                dtStndTmp.Columns.Add("CompletesRequired", typeof(string));
                dtStndTmp.Columns.Add("Feasibility", typeof(string));
                dtStndTmp.Columns.Add("LOIinminutes", typeof(string));
                dtStndTmp.Columns.Add("CPI", typeof(string));
                dtStndTmp.Columns.Add("TotalCosts", typeof(string));
                dtStndTmp.Columns.Add("FieldTime", typeof(string));
                dtStndTmp.Columns.Add("TableName", typeof(string));

                // The 18 vendor cost columns are in the same order as the vendor table in
                // SaveHSRfpDetails. Margin is a byte column, so each margin must be between 0 and
                // 255.
                DataTable dtBidvendor = new DataTable();
                dtBidvendor.Columns.Add("VendorCostID", typeof(int));
                dtBidvendor.Columns.Add("MarketID", typeof(int));
                dtBidvendor.Columns.Add("VendorID", typeof(int));
                dtBidvendor.Columns.Add("CompletesRequired", typeof(string));
                dtBidvendor.Columns.Add("CompletesFeasible", typeof(string));
                dtBidvendor.Columns.Add("CurrencyID", typeof(int));
                dtBidvendor.Columns.Add("CPI", typeof(string));
                dtBidvendor.Columns.Add("TotalCost", typeof(decimal));
                dtBidvendor.Columns.Add("BIDID", typeof(int));
                dtBidvendor.Columns.Add("LOI", typeof(string));
                dtBidvendor.Columns.Add("CPI_BA", typeof(string));
                dtBidvendor.Columns.Add("MethodologyId", typeof(int));
                dtBidvendor.Columns.Add("ir", typeof(string));
                dtBidvendor.Columns.Add("AudienceId", typeof(int));
                dtBidvendor.Columns.Add("Margin", typeof(byte));
                dtBidvendor.Columns.Add("TotalCostVendor", typeof(decimal));
                dtBidvendor.Columns.Add("vendorCompletesFeasible", typeof(string));
                dtBidvendor.Columns.Add("AudienceSegment", typeof(string));

                if (bidobj != null)
                {
                    dtBidHeader.Rows.Add(bidobj.BidID, bidobj.AccountEntityID, bidobj.BidExecutiveID, bidobj.OppurtunityName, bidobj.MethodologyID,
                       bidobj.TypeOfStudyID, bidobj.RfpDescription, bidobj.CurrencyID, bidobj.CostingTemplateID, bidobj.RateCardID, bidobj.CreatedBy, bidobj.CreatedDate,
                       bidobj.ModifiedBy, bidobj.ModifiedDate, bidobj.TermsandConditionsID, bidobj.UniqueId, bidobj.BidStatusID, bidobj.IsActive, bidobj.Comments,
                       bidobj.AllowAccessTo, bidobj.ShowGrandTotal, bidobj.ShowCompositeCPI, bidobj.OfficeLocation, bidobj.ClientName, bidobj.ShowDataCollectionCosts, 
                       bidobj.ClientFileName, bidobj.OtherActivitiesComments, bidobj.CurrencyConversioRate, bidobj.RatecardGenpop, bidobj.RatecardB2B);
                }
                // A null list and an empty list give the same result: the template table is still
                // sent, just with no rows.
                if (lststndtmp != null && lststndtmp.Count > 0)
                {
                    foreach (StandardTemplate obj in lststndtmp)
                    {
                        dtStndTmp.Rows.Add(obj.ID, obj.BIDid, obj.MarketID, obj.AudienceId, obj.AudienceSegment, obj.IR, obj.CompletesRequired, obj.Feasibility,
                            obj.LOIinminutes, obj.CPI, obj.TotalCosts, obj.FieldTime, obj.TableName);
                    }
                }
                if (lstvendr != null)
                {
                    foreach (BidvendorCost obj in lstvendr)
                    {
                        // BidID comes from each cost object rather than from the header, so each
                        // row carries whatever bid id the caller set on it.
                        dtBidvendor.Rows.Add(obj.VendorCostID, obj.MarketID, obj.VendorID, obj.CompletesRequired, obj.CompletesFeasible, obj.CurrencyID, obj.CPI,
                            obj.TotalCost, obj.BidID, obj.LOI, obj.CPI_BA, obj.MethodologyId, obj.Ir, obj.AudienceId, obj.Margin, obj.TotalCostVendor, obj.VendorCompletesFeasible, obj.AudienceSegment);
                    }
                }
                SqlCommand cmd = new SqlCommand("spSaveBidVendorDataCollectionCosts_test");
                cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter param = new SqlParameter("Bidtable", dtBidHeader);
                param.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param);

                SqlParameter param1 = new SqlParameter("@StandardTemplatetable", dtStndTmp);
                param1.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@BidVendorCost", dtBidvendor);
                param2.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param2);

                cmd.Parameters.AddWithValue("@BidFlag", BidFlag);
                cmd.Parameters.AddWithValue("@StandardtmpFlag", StandardtmpFlag);
                cmd.Parameters.AddWithValue("@vendorFlag", vendorFlag);

                SqlParameter mySqlparm = new SqlParameter("@BIDID", SqlDbType.Int);
                mySqlparm.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(mySqlparm);

                SqlParameter mySqlparm1 = new SqlParameter("@RevisionId", ReviseId);
                mySqlparm1.SqlDbType = SqlDbType.Int;
                mySqlparm1.Direction = ParameterDirection.InputOutput;
                cmd.Parameters.Add(mySqlparm1);

                // The boolean result is not used. The output values below are valid only because
                // the call returned without throwing.
                new PMSDAL.SqlHelper().ExecuteQuery(cmd);
                bidid = mySqlparm.Value.ToIntSafe();
                ReviseId = mySqlparm1.Value.ToIntSafe();
            }
            catch (Exception ex)
            { throw ex; }
            return bidid;
        }

        /// <summary>
        /// Save the other costs for Non Standard Tab
        /// </summary> 
        public int SaveBidOtherCosts(Bid bidobj, List<OtherCosts> lstothr, bool BidFlag, bool othrcstFlag, ref int Reviseid)
        {
            // Saves the header together with the cost lines for the non-standard tab. othrcstFlag
            // is sent as @OthercostFlag. The header again fills 28 positions and leaves the last
            // six columns at DBNull.
            int bidid = 0;
            try
            {
                SqlCommand cmd = new SqlCommand("spSaveBidOtherCosts_test");
                cmd.CommandType = CommandType.StoredProcedure;
                DataTable dtBidHeader = CreateBidTable();
                DataTable dtothercosts = CreateOthercostTable();

                if (bidobj != null)
                {
                    dtBidHeader.Rows.Add(bidobj.BidID, bidobj.AccountEntityID, bidobj.BidExecutiveID, bidobj.OppurtunityName, bidobj.MethodologyID,
                      bidobj.TypeOfStudyID, bidobj.RfpDescription, bidobj.CurrencyID, bidobj.CostingTemplateID, bidobj.RateCardID, bidobj.CreatedBy, bidobj.CreatedDate,
                      bidobj.ModifiedBy, bidobj.ModifiedDate, bidobj.TermsandConditionsID, bidobj.UniqueId, bidobj.BidStatusID, bidobj.IsActive, bidobj.Comments,
                      bidobj.AllowAccessTo, bidobj.ShowGrandTotal, bidobj.ShowCompositeCPI, bidobj.OfficeLocation, bidobj.ClientName, bidobj.ShowDataCollectionCosts, bidobj.ClientFileName,
                      bidobj.OtherActivitiesComments,bidobj.CurrencyConversioRate);
                }
                if (lstothr != null && lstothr.Count > 0)
                {
                    foreach (OtherCosts obj in lstothr)
                    {
                        // The values follow CreateOthercostTable's 16 columns in order, and the
                        // TotalCost column takes obj.TotalCost. The full-service save reads
                        // obj.TotalCosts for the same column.
                        dtothercosts.Rows.Add(obj.CostID, obj.NumberOfMarkets, obj.NumberOfWords, obj.CostPermarket,
                           obj.ToolID, obj.ComplexityID, obj.CostTypeID, obj.TranslationText, obj.NoOfCompletes, obj.PerCompleteCost,
                           obj.NoOfOpenends, obj.CostPerCodeOrOpenEnd, obj.NoOfBanners, obj.CostPerBanner, obj.TotalCost, obj.FieldTime);
                    }
                }

                SqlParameter param = new SqlParameter("Bidtable", dtBidHeader);
                param.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param);

                SqlParameter param1 = new SqlParameter("othercoststable", dtothercosts);
                param1.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param1);

                cmd.Parameters.AddWithValue("@BidFlag", BidFlag);
                cmd.Parameters.AddWithValue("@OthercostFlag", othrcstFlag);
                SqlParameter mySqlparm = new SqlParameter("BIDID", SqlDbType.Int);
                mySqlparm.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(mySqlparm);

                SqlParameter mySqlparm1 = new SqlParameter("@RevisionId", Reviseid);
                mySqlparm1.SqlDbType = SqlDbType.Int;
                mySqlparm1.Direction = ParameterDirection.InputOutput;
                cmd.Parameters.Add(mySqlparm1);

                new PMSDAL.SqlHelper().ExecuteQuery(cmd);
                bidid = mySqlparm.Value.ToIntSafe();
                Reviseid = mySqlparm1.Value.ToIntSafe();
            }
            catch (Exception ex)
            { throw ex; }
            return bidid;
        }

        /// <summary>
        /// Save the BidDetails in the final Table and create the RFP for the Opportunity
        /// </summary> 
        public int SaveFullServiceBidFinalDetails(Bid bidobj, List<BidDocumentLibrary> lstdoc, List<OtherCosts> lstothr, List<RolesandResponsibilities> lstrolesandResp,
            bool BidFlag, bool BidDocFlag, bool fieldtimeflag, bool RRflag, ref int ReviseId, ref List<String> lst)
        {
            // Saves the header, cost lines, document links and role assignments in one call. The
            // procedure also returns rows with an email column, and each address is appended to
            // the caller's list. The bid id and revision id come back through output parameters,
            // as in the other saves.
            int bidid = 0;
            try
            {
                SqlCommand cmd = new SqlCommand("spSaveFullServiceBidFinalDetails_test");
                cmd.CommandType = CommandType.StoredProcedure;
                DataTable dtBidHeader = CreateBidTable();
                DataTable dtothercosts = CreateOthercostTable();
                DataTable dtdoc = new DataTable();
                dtdoc.Columns.Add("ID", typeof(int));
                dtdoc.Columns.Add("BidID", typeof(int));
                dtdoc.Columns.Add("DocumentsLinkID", typeof(int));

                // The role table has three columns: ID, the role id and whether it is a BA role.
                // Rows are added only when the list is non-empty.
                DataTable dtRoleandResp = new DataTable();
                dtRoleandResp.Columns.Add("ID", typeof(int));
                dtRoleandResp.Columns.Add("RolesAndResponsbilitiesID", typeof(int));
                dtRoleandResp.Columns.Add("IsBArole", typeof(bool));

                if (bidobj != null)
                {
                    dtBidHeader.Rows.Add(bidobj.BidID, bidobj.AccountEntityID, bidobj.BidExecutiveID, bidobj.OppurtunityName, bidobj.MethodologyID,
                      bidobj.TypeOfStudyID, bidobj.RfpDescription, bidobj.CurrencyID, bidobj.CostingTemplateID, bidobj.RateCardID, bidobj.CreatedBy, bidobj.CreatedDate,
                      bidobj.ModifiedBy, bidobj.ModifiedDate, bidobj.TermsandConditionsID, bidobj.UniqueId, bidobj.BidStatusID, bidobj.IsActive, bidobj.Comments,
                       bidobj.AllowAccessTo, bidobj.ShowGrandTotal, bidobj.ShowCompositeCPI, bidobj.OfficeLocation, bidobj.ClientName, bidobj.ShowDataCollectionCosts, bidobj.ClientFileName, 
                       bidobj.OtherActivitiesComments, bidobj.CurrencyConversioRate);
                }

                if (lstothr != null && lstothr.Count > 0)
                {
                    foreach (OtherCosts obj in lstothr)
                    {
                        // The TotalCost column takes obj.TotalCosts here, while SaveBidOtherCosts
                        // reads obj.TotalCost.
                        dtothercosts.Rows.Add(obj.CostID, obj.NumberOfMarkets, obj.NumberOfWords, obj.CostPermarket,
                            obj.ToolID, obj.ComplexityID, obj.CostTypeID, obj.TranslationText, obj.NoOfCompletes, obj.PerCompleteCost,
                            obj.NoOfOpenends, obj.CostPerCodeOrOpenEnd, obj.NoOfBanners, obj.CostPerBanner, obj.TotalCosts, obj.FieldTime);
                    }
                }
                if (lstdoc != null)
                {
                    foreach (BidDocumentLibrary obj in lstdoc)
                    {
                        // BidID is sent as 0 for every document row; only ID and DocumentsLinkID
                        // come from the caller.
                        dtdoc.Rows.Add(obj.ID, 0, obj.DocumentsLinkID);
                    }
                }
                if (lstrolesandResp != null && lstrolesandResp.Count > 0)
                {
                    foreach (RolesandResponsibilities obj in lstrolesandResp)
                    {
                        dtRoleandResp.Rows.Add(obj.ID, obj.RolesAndResponsibilitiesid, obj.IsBArole);
                    }
                }
                SqlParameter param = new SqlParameter("@Bidtable", dtBidHeader);
                param.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param);

                SqlParameter param1 = new SqlParameter("@othercoststable", dtothercosts);
                param1.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param1);

                SqlParameter param2 = new SqlParameter("@BidDocumentsLibrarytable", dtdoc);
                param2.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param2);

                SqlParameter param3 = new SqlParameter("@Bidroleandresponsibility", dtRoleandResp);
                param3.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param3);

                cmd.Parameters.AddWithValue("@BidFlag", BidFlag);
                cmd.Parameters.AddWithValue("@BidDocFlag", BidDocFlag);
                // The fieldtimeflag argument is what binds @othrcstFlag, so callers set that
                // procedure flag through fieldtimeflag.
                cmd.Parameters.AddWithValue("@othrcstFlag", fieldtimeflag);
                cmd.Parameters.AddWithValue("@BidRRFlag", RRflag);

                SqlParameter mySqlparm = new SqlParameter("BIDID", SqlDbType.Int);
                mySqlparm.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(mySqlparm);

                SqlParameter mySqlparm1 = new SqlParameter("@RevisionId", ReviseId);
                mySqlparm1.SqlDbType = SqlDbType.Int;
                mySqlparm1.Direction = ParameterDirection.InputOutput;
                cmd.Parameters.Add(mySqlparm1);
                // GetDataTable is used instead of ExecuteQuery because the procedure's rows are
                // needed for the email list.
                PMSDAL.SqlHelper objsql = new PMSDAL.SqlHelper();
                DataTable dtfieldtime = new DataTable();

                dtfieldtime = objsql.GetDataTable(cmd);
                // Every returned row adds its email value to lst, with duplicates kept and
                // existing entries untouched. lst must therefore be non-null whenever rows come
                // back; a null list makes Add throw, and that exception is rethrown.
                if (dtfieldtime != null && dtfieldtime.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtfieldtime.Rows)
                    {
                        lst.Add(dr["email"].ToStringSafe());
                    }
                }

                // The output values are read only after GetDataTable has returned.
                bidid = mySqlparm.Value.ToIntSafe();
                ReviseId = mySqlparm1.Value.ToIntSafe();
            }
            catch (Exception ex)
            { throw ex; }
            return bidid;
        }

        /// <summary>
        /// Save the BidDetails and create the RFP for the Opportunity in case of Sample Only
        /// </summary> 
        public int SaveSampleOnlyBidFinalDetails(Bid bidobj, List<BidDocumentLibrary> lstdoc, bool BidFlag, bool BidDocFlag, ref int ReviseId, ref List<String> lst)
        {
            // Runs the sample-only version of the final save. Only the header and the document
            // links are sent, together with @BidFlag and @BidDocFlag. The procedure can return
            // rows with an email column, which go back through lst, and the bid and revision ids
            // come back through output parameters.
            DataTable dt = new DataTable();
            int bidid = 0;
            try
            {
                SqlCommand cmd = new SqlCommand("spSaveSampleOnlyBidFinalDetails_test");
                cmd.CommandType = CommandType.StoredProcedure;
                DataTable dtBidHeader = CreateBidTable();
                DataTable dtdoc = new DataTable();
                dtdoc.Columns.Add("ID", typeof(int));
                dtdoc.Columns.Add("BidID", typeof(int));
                dtdoc.Columns.Add("DocumentsLinkID", typeof(int));

                if (bidobj != null)
                {
                    dtBidHeader.Rows.Add(bidobj.BidID, bidobj.AccountEntityID, bidobj.BidExecutiveID, bidobj.OppurtunityName, bidobj.MethodologyID,
                      bidobj.TypeOfStudyID, bidobj.RfpDescription, bidobj.CurrencyID, bidobj.CostingTemplateID, bidobj.RateCardID, bidobj.CreatedBy, bidobj.CreatedDate,
                      bidobj.ModifiedBy, bidobj.ModifiedDate, bidobj.TermsandConditionsID, bidobj.UniqueId, bidobj.BidStatusID, bidobj.IsActive, bidobj.Comments,
                       bidobj.AllowAccessTo, bidobj.ShowGrandTotal, bidobj.ShowCompositeCPI, bidobj.OfficeLocation, bidobj.ClientName, bidobj.ShowDataCollectionCosts, 
                       bidobj.ClientFileName, bidobj.OtherActivitiesComments, bidobj.CurrencyConversioRate);
                }

                if (lstdoc != null)
                {
                    foreach (BidDocumentLibrary obj in lstdoc)
                    {
                        // As in the full-service save, BidID is sent as 0 and only ID and
                        // DocumentsLinkID come from the caller.
                        dtdoc.Rows.Add(obj.ID, 0, obj.DocumentsLinkID);
                    }
                }
                SqlParameter param = new SqlParameter("@Bidtable", dtBidHeader);
                param.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param);

                SqlParameter param2 = new SqlParameter("@BidDocumentsLibrarytable", dtdoc);
                param2.SqlDbType = SqlDbType.Structured;
                cmd.Parameters.Add(param2);

                cmd.Parameters.AddWithValue("@BidFlag", BidFlag);
                cmd.Parameters.AddWithValue("@BidDocFlag", BidDocFlag);
                SqlParameter mySqlparm = new SqlParameter("BIDID", SqlDbType.Int);
                mySqlparm.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(mySqlparm);

                SqlParameter mySqlparm1 = new SqlParameter("@RevisionId", ReviseId);
                mySqlparm1.SqlDbType = SqlDbType.Int;
                mySqlparm1.Direction = ParameterDirection.InputOutput;
                cmd.Parameters.Add(mySqlparm1);

                dt = new PMSDAL.SqlHelper().GetDataTable(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // lst is replaced with a new list only when rows come back. With no rows, the
                    // caller's list is left exactly as it was; with rows, anything it held before
                    // is dropped, unlike the full-service save, which appends.
                    lst = new List<string>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        lst.Add(dr["email"].ToStringSafe());
                    }
                }
                bidid = mySqlparm.Value.ToIntSafe();
                ReviseId = mySqlparm1.Value.ToIntSafe();
            }
            catch (Exception ex)
            { throw ex; }
            return bidid;
        }
        public bool UpdateAllowAccessForBid(int Bidid, string AllowaccessTo)
        {
            bool result;

            try
            {
                SqlCommand cmd = new SqlCommand("spUpdateAllowAccessForBid");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@UID", Bidid);
                cmd.Parameters.AddWithValue("@Allowaccessto", AllowaccessTo);
                result = new PMSDAL.SqlHelper().ExecuteQuery(cmd);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                result = false;
            }
            return result;

        }
        /// <summary>
        /// Returns the scalar that spGetBidAccessDetails yields for the id, as a string. Unlike
        /// UpdateAllowAccessForBid, this method rethrows failures.
        /// </summary>
        public string GetBidAccessDetails(int UID)
        {
            string AccesDetails;

            try
            {
                SqlCommand cmd = new SqlCommand("spGetBidAccessDetails");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@UID", UID);
                AccesDetails = new PMSDAL.SqlHelper().ExecuteScalar(cmd);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return AccesDetails;

        }

        /// <summary>
        /// Holds nothing to release, because every method creates and drops its own command and
        /// helper. Wrapping the manager in using only calls this empty method.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Saves one or more HS bids together with all their child tables in a single procedure
        /// call, then emails the client page to the bid's creator. It returns true when the save
        /// procedure returns any row. Every exception is logged and discarded; one thrown before
        /// the save gives false. A null list throws inside the try, is logged, and gives false.
        /// </summary>
        public bool SaveHSRfpDetails(List<BidDetails> objRFPBid)
        {
            bool IsBidSaved = false;
            try
            {
                // Bidid and OppurtunityName are taken from the header rows added in the loop. They
                // are used only for the email after the save.
                int Bidid = 0;
                string OppurtunityName = string.Empty;
                DataTable dtBid = CreateBidTable();

                //modification for HS
                dtBid.Columns["CreatedBy"].DataType = typeof(string);
                // CreatedBy has just been retyped to string, which DataColumn allows only while
                // the table has no rows, so that step must stay before any Rows.Add. Two more
                // columns are appended, bringing the total to 36 to match the 36 values each model
                // adds below.
                dtBid.Columns.Add("BidUniqueId", typeof(string));
                dtBid.Columns.Add("EmailId", typeof(string));

                DataTable dtAudience = new DataTable();
                dtAudience.Columns.Add("ID", typeof(int));
                dtAudience.Columns.Add("BidID", typeof(int));
                dtAudience.Columns.Add("AudienceID", typeof(int));

                // This template table has 19 columns, adding RC, IC, PMfee, IsOtherPhysician,
                // TableId and IsIncluded to the layout used by saveBidVendorDataCollectionCosts.
                // Its MarketID is an int column.
                DataTable dtStndTmp = new DataTable();
                dtStndTmp.Columns.Add("ID", typeof(int));
                dtStndTmp.Columns.Add("BidID", typeof(int));
                dtStndTmp.Columns.Add("MarketID", typeof(int));
                dtStndTmp.Columns.Add("AudienceId", typeof(int));
                dtStndTmp.Columns.Add("AudienceSegment", typeof(string));
                dtStndTmp.Columns.Add("IR", typeof(string));
                dtStndTmp.Columns.Add("CompletesRequired", typeof(string));
                dtStndTmp.Columns.Add("Feasibility", typeof(string));
                dtStndTmp.Columns.Add("LOIinminutes", typeof(string));
                dtStndTmp.Columns.Add("CPI", typeof(string));
                dtStndTmp.Columns.Add(new DataColumn("RC", typeof(string)));
                dtStndTmp.Columns.Add(new DataColumn("IC", typeof(string)));
                dtStndTmp.Columns.Add(new DataColumn("PMfee", typeof(string)));
                dtStndTmp.Columns.Add(new DataColumn("IsOtherPhysician", typeof(bool)));
                dtStndTmp.Columns.Add("TotalCosts", typeof(string));
                dtStndTmp.Columns.Add("FieldTime", typeof(string));
                dtStndTmp.Columns.Add("TableName", typeof(string));
                dtStndTmp.Columns.Add(new DataColumn("TableId", typeof(int)));
                dtStndTmp.Columns.Add(new DataColumn("IsIncluded", typeof(bool)));

                DataTable dtBidvendor = new DataTable();
                dtBidvendor.Columns.Add("VendorCostID", typeof(int));
                dtBidvendor.Columns.Add("MarketID", typeof(int));
                dtBidvendor.Columns.Add("VendorID", typeof(int));
                dtBidvendor.Columns.Add("CompletesRequired", typeof(string));
                dtBidvendor.Columns.Add("CompletesFeasible", typeof(string));
                dtBidvendor.Columns.Add("CurrencyID", typeof(int));
                dtBidvendor.Columns.Add("CPI", typeof(string));
                dtBidvendor.Columns.Add("TotalCost", typeof(decimal));
                dtBidvendor.Columns.Add("BIDID", typeof(int));
                dtBidvendor.Columns.Add("LOI", typeof(string));
                dtBidvendor.Columns.Add("CPI_BA", typeof(string));
                dtBidvendor.Columns.Add("MethodologyId", typeof(int));
                dtBidvendor.Columns.Add("ir", typeof(string));
                dtBidvendor.Columns.Add("AudienceId", typeof(int));
                dtBidvendor.Columns.Add("Margin", typeof(byte));
                dtBidvendor.Columns.Add("TotalCostVendor", typeof(decimal));
                dtBidvendor.Columns.Add("vendorCompletesFeasible", typeof(string));
                dtBidvendor.Columns.Add("AudienceSegment", typeof(string));

                // BidID is appended after FieldTime, matching the extra value each cost row below
                // adds at the end.
                DataTable dtothercosts = CreateOthercostTable();
                dtothercosts.Columns.Add("BidID", typeof(int));

                DataTable dtdoc = new DataTable();
                dtdoc.Columns.Add("ID", typeof(int));
                dtdoc.Columns.Add("BidID", typeof(int));
                dtdoc.Columns.Add("DocumentsLinkID", typeof(int));

                DataTable dtBidrolersandreps = new DataTable();
                dtBidrolersandreps.Columns.Add("ID", typeof(int));
                dtBidrolersandreps.Columns.Add("RolesAndResponsbilitiesID", typeof(int));
                dtBidrolersandreps.Columns.Add("IsBArole", typeof(bool));
                // Each model adds one header row plus its child rows, and each child row carries
                // that model's BidID. Several bids can therefore go to the procedure in one call
                // and still be told apart.
                foreach (var Bidmodel in objRFPBid)
                {
                    if (Bidmodel != null)
                    {
                        // Each of the 36 values goes to its column by position. UniqueId receives
                        // a new Guid rather than the model's own value, and AllowAccessTo is
                        // joined with commas unless it is null. BidUniqueId and EmailId fill the
                        // two appended columns.
                        dtBid.Rows.Add(
                            Bidmodel.BidID,
                            Bidmodel.AccountEntityID,
                            Bidmodel.BidExecutiveID,
                            Bidmodel.OppurtunityName,
                            Bidmodel.MethodologyID,
                            Bidmodel.TypeOfStudyID,
                            Bidmodel.RfpDescription,
                            Bidmodel.CurrencyID,
                            Bidmodel.CostingTemplateID,
                            Bidmodel.RateCardID,
                            Bidmodel.CreatedBy,
                            Bidmodel.CreatedDate,
                            Bidmodel.ModifiedBy,
                            Bidmodel.ModifiedDate,
                            Bidmodel.TermsandConditionsID,
                            Guid.NewGuid(),
                            Bidmodel.BidStatusID,
                            Bidmodel.IsActive,
                            Bidmodel.Comments,
                            Bidmodel.AllowAccessTo != null ? string.Join(",", Bidmodel.AllowAccessTo) : null,
                            Bidmodel.ShowGrandTotal,
                            Bidmodel.ShowCompositeCPI,
                            Bidmodel.OfficeLocation,
                            Bidmodel.ClientName,
                            Bidmodel.ShowDataCollectionCosts,
                            Bidmodel.ClientFileName,
                            Bidmodel.OtherActivitiesComments,
                            Bidmodel.CurrencyConversioRate,
                            Bidmodel.RatecardGenpop,
                            Bidmodel.RatecardB2B,
                            Bidmodel.SalesOwner,
                            Bidmodel.StudyForm,
                            Bidmodel.TargetList,
                            Bidmodel.ProfitMargin,
                            Bidmodel.BidUniqueId,
                            Bidmodel.EmailId
                            );
                        // These are overwritten for every non-null model. With several models, the
                        // email sent after the save uses the last one's id and name.
                        Bidid = Bidmodel.BidID;
                        OppurtunityName = Bidmodel.OppurtunityName;
                    }

                    if (Bidmodel.BidAudience != null)
                    {
                        foreach (var BidAudiencemodel in Bidmodel.BidAudience)
                        {
                            // The audience row ID is 0, and the bid id is taken from the model so
                            // that rows from different bids stay apart.
                            dtAudience.Rows.Add(
                                0,
                                Bidmodel.BidID,
                                BidAudiencemodel.AudienceID
                                );
                        }
                    }

                    if (Bidmodel.StandardTemplate != null && Bidmodel.StandardTemplate.Count > 0)
                    {
                        foreach (var StandardTemplatemodel in Bidmodel.StandardTemplate)
                        {
                            // Values follow the 19 template columns by position. The model's BidID
                            // replaces any bid id set on the template item.
                            dtStndTmp.Rows.Add(
                                StandardTemplatemodel.ID,
                                Bidmodel.BidID,
                                StandardTemplatemodel.MarketID,
                                StandardTemplatemodel.AudienceId,
                                StandardTemplatemodel.AudienceSegment,
                                StandardTemplatemodel.IR,
                                StandardTemplatemodel.CompletesRequired,
                                StandardTemplatemodel.Feasibility,
                                StandardTemplatemodel.LOIinminutes,
                                StandardTemplatemodel.CPI,
                                StandardTemplatemodel.RC,
                                StandardTemplatemodel.IC,
                                StandardTemplatemodel.PMfee,
                                StandardTemplatemodel.IsOtherPhysician,
                                StandardTemplatemodel.TotalCosts,
                                StandardTemplatemodel.FieldTime,
                                StandardTemplatemodel.TableName,
                                StandardTemplatemodel.TableID,
                                StandardTemplatemodel.IsIncluded);
                        }
                    }

                    if (Bidmodel.BidVendorCost != null)
                    {
                        foreach (var BidvendorCostmodel in Bidmodel.BidVendorCost)
                        {
                            dtBidvendor.Rows.Add(
                                BidvendorCostmodel.VendorCostID,
                                BidvendorCostmodel.MarketID,
                                BidvendorCostmodel.VendorID,
                                BidvendorCostmodel.CompletesRequired,
                                BidvendorCostmodel.CompletesFeasible,
                                BidvendorCostmodel.CurrencyID,
                                BidvendorCostmodel.CPI,
                                BidvendorCostmodel.TotalCost,
                                Bidmodel.BidID,
                                BidvendorCostmodel.LOI,
                                BidvendorCostmodel.CPI_BA,
                                BidvendorCostmodel.MethodologyId,
                                BidvendorCostmodel.Ir,
                                BidvendorCostmodel.AudienceId,
                                BidvendorCostmodel.Margin,
                                BidvendorCostmodel.TotalCostVendor,
                                BidvendorCostmodel.VendorCompletesFeasible,
                                BidvendorCostmodel.AudienceSegment);
                        }
                    }

                    if (Bidmodel.OtherCost != null && Bidmodel.OtherCost.Count > 0)
                    {
                        foreach (var OtherCostsmodel in Bidmodel.OtherCost)
                        {
                            // The final argument fills the appended BidID column. The other 16
                            // follow CreateOthercostTable.
                            dtothercosts.Rows.Add(OtherCostsmodel.CostID, OtherCostsmodel.NumberOfMarkets,
                               OtherCostsmodel.NumberOfWords, OtherCostsmodel.CostPermarket,
                               OtherCostsmodel.ToolID, OtherCostsmodel.ComplexityID, OtherCostsmodel.CostTypeID,
                               OtherCostsmodel.TranslationText, OtherCostsmodel.NoOfCompletes,
                               OtherCostsmodel.PerCompleteCost, OtherCostsmodel.NoOfOpenends,
                               OtherCostsmodel.CostPerCodeOrOpenEnd, OtherCostsmodel.NoOfBanners,
                               OtherCostsmodel.CostPerBanner, OtherCostsmodel.TotalCost,
                               OtherCostsmodel.FieldTime, Bidmodel.BidID);
                        }
                    }

                    if (Bidmodel.BidDocumentLibrary != null && Bidmodel.BidDocumentLibrary.Count > 0)
                    {
                        foreach (var BidDocumentLibrarymodel in Bidmodel.BidDocumentLibrary)
                        {
                            dtdoc.Rows.Add(
                                BidDocumentLibrarymodel.ID,
                                Bidmodel.BidID,
                                BidDocumentLibrarymodel.DocumentsLinkID
                                );
                        }
                    }

                    if (Bidmodel.BidRolesAndResponsibility != null && Bidmodel.BidRolesAndResponsibility.Count > 0)
                    {

                        foreach (var rolemodel in Bidmodel.BidRolesAndResponsibility)
                        {
                            // The ID column receives the model's BidID, followed by the role id
                            // and the BA flag.
                            dtBidrolersandreps.Rows.Add(
                                Bidmodel.BidID,
                                rolemodel.RolesAndResponsibilitiesid,
                                rolemodel.IsBArole
                                );
                        }
                    }

                }

                // AddWithValue with a DataTable value is inferred as a structured, table-valued
                // parameter, so no explicit SqlDbType is set here.
                SqlCommand Cmd = new SqlCommand();
                PMSDAL.SqlHelper objsql = new PMSDAL.SqlHelper();

                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.AddWithValue("@Bidtable", dtBid);
                Cmd.Parameters.AddWithValue("@StandardTemplatetable", dtStndTmp);
                Cmd.Parameters.AddWithValue("@BidAudience", dtAudience);
                Cmd.Parameters.AddWithValue("@BidVendorCost", dtBidvendor);
                Cmd.Parameters.AddWithValue("@BidDocumentLibrary", dtdoc);
                Cmd.Parameters.AddWithValue("@OtherCost", dtothercosts);
                Cmd.Parameters.AddWithValue("@RolesandResponsibilities", dtBidrolersandreps);
                Cmd.CommandText = "dbo.SaveHealthSightRfp";

                // The save counts as successful only if the procedure returns at least one row.
                // The contents of that row are not read.
                if (objsql.GetDataTable(Cmd).Rows.Count > 0)
                {
                    IsBidSaved = true;
                }

                if (IsBidSaved)
                {
                    // Send email to the recipient
                    SqlCommand hsCmd = new SqlCommand();
                    hsCmd.CommandType = CommandType.StoredProcedure;
                    // Looks up the creator of the bid id taken from the last model added to the
                    // header table.
                    hsCmd.Parameters.AddWithValue("@hsBidid", Bidid);
                    hsCmd.CommandText = "dbo.GetHsRfpCreatedBy";

                    DataTable dtCreatedBy = objsql.GetDataTable(hsCmd);
                    if (dtCreatedBy.Rows.Count > 0)
                    {
                        List<string> EmailId = new List<string>();
                        // Only the first column of the first row is used, giving a single
                        // recipient.
                        EmailId.Add(dtCreatedBy.Rows[0][0].ToString());
                        // SendMail catches only SmtpException. A failed page download or a
                        // malformed address throws out to the catch below, which logs it, but
                        // IsBidSaved stays true because the save had already succeeded.
                        SendMail(Bidid.ToString(), EmailId, OppurtunityName);

                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return IsBidSaved;
        }
        /// <summary>
        /// Converts BIDID with ToIntSafe and runs spSaveBidFile through ExecuteScalar. Every
        /// exception is discarded and the method returns true on every path, so the result says
        /// nothing about whether the file was recorded.
        /// </summary>
        public bool SaveHSbidfile(string BIDID, string fileName)
        {
            try
            {
                SqlCommand Cmd = new SqlCommand("spSaveBidFile");
                Cmd.CommandType = CommandType.StoredProcedure;

                Cmd.Parameters.AddWithValue("@BIDID", BIDID.ToIntSafe());
                Cmd.Parameters.AddWithValue("@fileName", fileName);
                new PMSDAL.SqlHelper().ExecuteScalar(Cmd);
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Downloads the client page for the given id and mails it as HTML, one message send per
        /// recipient. Only SmtpException is caught here, so download and address errors reach the
        /// caller.
        /// </summary>
        private void SendMail(string UniqueId, List<string> lst, string opportunityname)
        {
            try
            {
                string strHtml = string.Empty;
                using (System.Net.WebClient wc = new System.Net.WebClient())
                {
                    wc.Encoding = Encoding.UTF8;

                    // The ClientPagePath setting is joined directly to the id, so it must already
                    // end with whatever separator comes before the id. A relative or malformed
                    // result makes the Uri constructor throw.
                    Uri uri = new Uri(System.Configuration.ConfigurationManager.AppSettings["ClientPagePath"] + UniqueId);
                    strHtml = wc.DownloadString(uri);
                }
                var mailobj = new MailMessage();
                mailobj.From = new MailAddress("Example Community – India <india@community.example>");

                mailobj.Subject = "Client Version - " + opportunityname;
                // Three fixed markup fragments are stripped from the page. If the page's markup
                // changes, these replacements simply stop matching and the fragments stay in the
                // mail.
                strHtml = strHtml.Replace("<img src=\"/Images/bg_shadow.jpg\" id=\"bgshadow\" alt=\"bgscr\" />", "");
                strHtml = strHtml.Replace("<img src=\"http://203.0.113.7:9393/Images/logoBA.gif\" alt=\"Example Vendor\"", "");
                strHtml = strHtml.Replace("width=\"500\" height=\"100\" />", "");
                // Every "../../" prefix is rewritten to the ExcelDownloadPath setting, so relative
                // links in the page point at that path inside the mail.
                strHtml = strHtml.Replace("../../", System.Configuration.ConfigurationManager.AppSettings["ExcelDownloadPath"]);
                mailobj.Body = strHtml;
                mailobj.IsBodyHtml = true;

                SmtpClient sender = new SmtpClient();
                // An empty server name selects the branch of GetSmtpClient that reads mail
                // settings from configuration.
                sender = GetSmtpClient("");
                if (lst != null && lst.Count > 0)
                {
                    // Each address is added, sent to and removed at index 0, so the message always
                    // holds exactly one recipient. An SmtpException ends the loop, and later
                    // recipients get nothing.
                    foreach (var toMail in lst)
                    {
                        mailobj.To.Add(new MailAddress(toMail));
                        sender.Send(mailobj);
                        Thread.Sleep(1);
                        mailobj.To.RemoveAt(0);
                    }
                }

            }
            catch (SmtpException)
            {
            }
        }

        /// <summary>
        /// Returns a client for the named server when one is given. Otherwise it builds a client
        /// from stored mail settings: the internal setting first, then the PanelStation setting,
        /// with the test setting overriding both when UseTestMailSetting is true.
        /// </summary>
        public static SmtpClient GetSmtpClient(string SMTPServer)
        {
            if (!string.IsNullOrEmpty(SMTPServer))
            {
                return new SmtpClient(SMTPServer);
            }
            else
            {
                SmtpClient sender = new SmtpClient();
                string SMTPUser = string.Empty, SMTPPassword = string.Empty;
                string MailSetting = string.Empty;
                // These assignments overwrite static fields of PMSLIBCommon on every call, so any
                // other code reading them sees the values loaded here.
                PMSLIBCommon.InterlAppMailSetting = Common.GetSettingValue("InterlAppMailSetting");
                PMSLIBCommon.TestMailSetting = Common.GetSettingValue("TestMailSetting");
                PMSLIBCommon.UseTestMailSetting = Common.GetSettingValue("UseTestMailSetting").ToBooleanSafe();
                // PanelStationMailSetting is not reloaded here. It keeps whatever value it already
                // holds and is used only when the internal setting is empty.
                if (PMSLIBCommon.InterlAppMailSetting != "")
                {
                    MailSetting = PMSLIBCommon.InterlAppMailSetting;
                }
                else if (PMSLIBCommon.PanelStationMailSetting != "")
                {
                    MailSetting = PMSLIBCommon.PanelStationMailSetting;
                }

                if (PMSLIBCommon.UseTestMailSetting)
                    MailSetting = PMSLIBCommon.TestMailSetting;


                // The setting is expected as five key:value pairs separated by semicolons. For
                // example, "Host:h;Port:25;Username:u;Password:p;EnableSsl:true" splits into five
                // parts, which set the host, port, user, password and SSL flag in turn.
                string[] MailSettingValues = MailSetting.Split(';');
                // Any count other than exactly five leaves the client's defaults untouched. An
                // empty setting splits into one part and so configures nothing.
                if (MailSettingValues.Length == 5)
                {
                    foreach (string MailSettingData in MailSettingValues)
                    {
                        // Keys are matched with Contains and tested in order Host, Port, Username,
                        // Password, EnableSsl. Only the text between the first and second colon is
                        // taken as the value, so "Host:a:b" sets the host to "a". A part with no
                        // colon makes GetValue(1) throw.
                        if (MailSettingData.Split(':').GetValue(0).ToString().Contains("Host"))
                        {
                            sender.Host = MailSettingData.Split(':').GetValue(1).ToString();
                        }
                        else if (MailSettingData.Split(':').GetValue(0).ToString().Contains("Port"))
                        {
                            sender.Port = MailSettingData.Split(':').GetValue(1).ToIntSafe();
                        }
                        else if (MailSettingData.Split(':').GetValue(0).ToString().Contains("Username"))
                        {
                            SMTPUser = MailSettingData.Split(':').GetValue(1).ToString();
                        }
                        else if (MailSettingData.Split(':').GetValue(0).ToString().Contains("Password"))
                        {
                            SMTPPassword = MailSettingData.Split(':').GetValue(1).ToString();
                        }
                        else if (MailSettingData.Split(':').GetValue(0).ToString().Contains("EnableSsl"))
                        {
                            sender.EnableSsl = MailSettingData.Split(':').GetValue(1).ToBooleanSafe();
                        }
                    }
                }
                // Credentials are always assigned, even as empty strings when no username or
                // password pair was found.
                sender.Credentials = new System.Net.NetworkCredential(SMTPUser, SMTPPassword);

                return sender;
            }
        }


        /// <summary>
        /// Re-sends the client page email for an existing bid without saving anything. IsBidSaved
        /// is never changed, so the method returns false on every path. Any exception, including
        /// those SendMail lets through, is discarded.
        /// </summary>
        public bool RFPEmailSend(int BIDid, string OpportunityName)
        {
            bool IsBidSaved = false;
            try
            {
                SqlCommand hsCmd = new SqlCommand();
                PMSDAL.SqlHelper objsql = new PMSDAL.SqlHelper();
                hsCmd.CommandType = CommandType.StoredProcedure;
                hsCmd.Parameters.AddWithValue("@hsBidid", BIDid);
                hsCmd.CommandText = "dbo.GetHsRfpCreatedBy";

                DataTable dtCreatedBy = objsql.GetDataTable(hsCmd);
                if (dtCreatedBy.Rows.Count > 0)
                {
                    List<string> EmailId = new List<string>();
                    EmailId.Add(dtCreatedBy.Rows[0][0].ToString());
                    SendMail(BIDid.ToString(), EmailId, OpportunityName);

                }

            }
            catch
            {
            }
            return IsBidSaved;


        }

        /// <summary>
        /// Sends the HS bid id and the new status to spUpdateHSbidStatus. Every exception is
        /// discarded and the method returns true on every path.
        /// </summary>
        public bool UpdateBidStatus(int HsBIDID, int BidStatus)
        {
            try
            {
                SqlCommand Cmd = new SqlCommand("spUpdateHSbidStatus");
                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.AddWithValue("@HsBIDID", HsBIDID);
                Cmd.Parameters.AddWithValue("@BidStatus", BidStatus);
                new PMSDAL.SqlHelper().ExecuteScalar(Cmd);
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Records a follow-up status and remarks for a bid. Every exception is discarded and the
        /// method returns true, so callers cannot tell whether the update ran.
        /// </summary>
        public bool bidfollowup(BidFollowUp obj)
        {

            try
            {
                SqlCommand Cmd = new SqlCommand("spUpdateBidFollowUp");
                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.AddWithValue("@BidId", obj.BidId);
                // The status text is parsed as a BidFollowUpStatus name and sent as its integer
                // value. Enum.Parse also accepts a numeric string such as "2". Text that matches
                // no member throws, and the catch below then skips the update.
                Cmd.Parameters.AddWithValue("@FollowupStatus", (int)(BidFollowUpStatus)Enum.Parse(typeof(BidFollowUpStatus), obj.Status.ToStringSafe()));
                Cmd.Parameters.AddWithValue("@Remarks", obj.Remarks);
                new PMSDAL.SqlHelper().ExecuteScalar(Cmd);
            }
            catch (Exception)
            {
            }
            return true;
        }


    }
}
