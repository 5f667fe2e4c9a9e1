/*
 * Wraps the stored procedures behind panelist incentive points: incentive exports as DataTables,
 * saving earned points, redemptions, sweepstakes entries, bulk uploads of voucher codes and
 * offline incentives through table-valued parameters, and history reads for web and mobile APIs.
 * Each method builds either a SqlCommand or a list of string key/value pairs and hands it to a new
 * SqlHelper. The database call runs inside a try block whose catch logs the exception with the
 * declaring type. The method then returns its initial value (an empty DataTable, false or 0)
 * instead of throwing. Apart from the child-entity settings made in the constructor, no state is
 * shared, so the methods need no particular call order.
 */
#region Namespaces

#region System Defined Namespaces
using System;
using System.Collections.Generic;
using PMSDAL;
using PMSBL.Entity;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Transactions;

#endregion

#region Application Defined Name spaces
using PMSDAL.Utils;
#endregion
#endregion

namespace PMSBL.Manager
{
    /// <summary>
    /// Inherits parent/child entity handling from BaseParentChildEntity and adds the procedure
    /// wrappers below.
    /// </summary>
    public class PanelistIncentiveManager : BaseParentChildEntity<PanelistIncentive>
    {
        /// <summary>
        /// Configures the base class before any method runs: it sets the AppendGetSetAfterProcName
        /// flag and registers one child-entity mapping.
        /// </summary>
        public PanelistIncentiveManager()
            : base()
        {
            AppendGetSetAfterProcName = true;

            List<ChildEntityInfo> lstChildEntityInfo = new List<ChildEntityInfo>();

            // Maps the entity field "PanelistIncentive" to the database column PanelistId, and the
            // child key to column ID in table PanelistIncentive; the child side has no entity
            // field name.
            lstChildEntityInfo.Add(new ChildEntityInfo()
            {
                ParentProperty = new FieldMapping() { EntityFieldName = "PanelistIncentive", DatabaseFieldName = "PanelistId" },
                ChildProperty = new FieldMapping() { EntityFieldName = null, DatabaseFieldName = "ID" },
                TableName = "PanelistIncentive"
            });

            this.ChildEntityInfoList = lstChildEntityInfo;
        }

        /// <summary>
        /// Month-based export. Both values travel as strings through the key/value overload of
        /// GetDataTable, so fromMonth reaches dbo.PanelistIncentivesToExcelGet as text in whatever
        /// format the caller passes. On an exception the empty table created first is returned, so
        /// callers cannot tell a failure from a month with no rows.
        /// </summary>
        public DataTable PanelistIncemtivesToExcelConvert(string marketId, string fromMonth)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> myKeyValuePairList = new List<KeyValuePair<string, string>>();
                myKeyValuePairList.Add(new KeyValuePair<string, string>("@MarketID", marketId));
                myKeyValuePairList.Add(new KeyValuePair<string, string>("@FromMonth", fromMonth));
                dt = new SqlHelper().GetDataTable("dbo.PanelistIncentivesToExcelGet", myKeyValuePairList);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dt;
        }

        public DataTable PanelistIncemtivesToExcelConvert(string marketId, DateTime dateFrom, DateTime dateTo)
        {
            DataTable dt = new DataTable();
            try
            {
                SqlParameter[] myPrams = { 
                                           new SqlParameter("@MarketID", marketId),
                                           new SqlParameter("@FromDate", dateFrom),
                                           new SqlParameter("@ToDate", dateTo)
                                        };

                SqlCommand myComm = new SqlCommand("dbo.PanelistIncentivesToExcelGet");
                myComm.CommandType = CommandType.StoredProcedure;
                myComm.Parameters.AddRange(myPrams);
                dt = new SqlHelper().GetDataTable(myComm);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dt;
        }

        /// <summary>
        /// Same shape as the month-based export but reads dbo.PanelistOfflineIncentivesToExcelGet;
        /// an empty table also signals a logged failure.
        /// </summary>
        public DataTable PanelistOfflineIncentivesToExcelConvert(string marketId, string fromMonth)
        {
            DataTable dt = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> myKeyValuePairList = new List<KeyValuePair<string, string>>();
                myKeyValuePairList.Add(new KeyValuePair<string, string>("@MarketID", marketId));
                myKeyValuePairList.Add(new KeyValuePair<string, string>("@FromMonth", fromMonth));
                dt = new SqlHelper().GetDataTable("dbo.PanelistOfflineIncentivesToExcelGet", myKeyValuePairList);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dt;
        }


        /// <summary>
        /// Runs the separate _Demo1 procedure with no parameters and returns its rows, or an empty
        /// table if the call throws.
        /// </summary>
        public DataTable PanelistIncemtivesToExcelConvertDemo()
        {
            DataTable dt = new DataTable();
            try
            {
                SqlCommand myComm = new SqlCommand("dbo.PanelistIncentivesToExcelGet_Demo1");
                myComm.CommandType = CommandType.StoredProcedure;
                dt = new SqlHelper().GetDataTable(myComm);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dt;
        }

        /// <summary>
        /// Redeems points against a catalogue item. The result is whatever ExecuteQuery reports; it
        /// stays false if the call throws.
        /// </summary>
        public bool PanelistRedemptionSave(PanelistIncentive pnlInc)
        {
            bool isSuccess = false;
            SqlParameter[] myParms = { new SqlParameter("@PanelistId", pnlInc.PanelistId),
                                        new SqlParameter("@Points", pnlInc.Points),
                                        new SqlParameter("@PSCatalogueId", pnlInc.PSCatalogueId),
                                        new SqlParameter("@CreatedBy", pnlInc.CreatedBy)
                                     };

            // The command is built before the try, so only the execution itself is covered by the
            // logging catch.
            SqlCommand myCom = new SqlCommand("dbo.PanelistIncentivesRedeem");
            myCom.CommandType = CommandType.StoredProcedure;
            myCom.Parameters.AddRange(myParms);

            try
            {
                isSuccess = new SqlHelper().ExecuteQuery(myCom);

            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }

            return isSuccess;
        }

        /// <summary>
        /// Records a sweepstakes entry. Unlike the redemption save, it returns the procedure's
        /// result set rather than a bool, so callers read any outcome from the rows.
        /// </summary>
        public DataTable PanelistSweepStakesave(int Panelistid, int Points,int Createdby)
        {
            DataTable dtb = new DataTable();

            SqlParameter[] myParms = { 
                                       new SqlParameter("@PanelistId", Panelistid),
                                       new SqlParameter("@Points", Points),
                                       new SqlParameter("@CreatedBy", Createdby)
                                    };

            SqlCommand myCom = new SqlCommand("dbo.PanelistIncentivesSweepstakes");
            myCom.CommandType = CommandType.StoredProcedure;
            myCom.Parameters.AddRange(myParms);

            try
            {
                dtb = new SqlHelper().GetDataTable(myCom);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dtb;
        }
        /// <summary>
        /// PanelistId is converted to a string because the key/value list only carries strings. The
        /// procedure name is passed without the dbo prefix that the other calls use.
        /// </summary>
        public DataTable PanelistIncentivesHistoryGet(int PanelistId)
        {
            DataTable dtb = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> myKeyValuePairList = new List<KeyValuePair<string, string>>();
                myKeyValuePairList.Add(new KeyValuePair<string, string>("@PanelistId", PanelistId.ToString()));
                dtb = new SqlHelper().GetDataTable("PanelistIncentivesHistoryGet", myKeyValuePairList);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dtb;
        }


        /// <summary>
        /// Parameterless overload: it calls the same export procedure without supplying any
        /// parameters.
        /// </summary>
        public DataTable PanelistIncemtivesToExcelConvert()
        {
            DataTable dt = new DataTable();
            try
            {
                SqlCommand myComm = new SqlCommand("dbo.PanelistIncentivesToExcelGet");
                myComm.CommandType = CommandType.StoredProcedure;
                dt = new SqlHelper().GetDataTable(myComm);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dt;
        }


        /// <summary>
        /// Bulk-saves voucher codes. It returns the integer found in the first cell of the
        /// procedure's result, or 0 when there are no rows or the call fails.
        /// </summary>
        public int PanelistIncentiveExcelSave(PanelistIncentive pnlInc)
        {
            DataTable myTable = new DataTable();
            // Column order and types must match what the procedure expects for
            // @PanelistVoucherCodeTable, because Rows.Add below fills the columns by position.
            myTable.Columns.Add("ID", typeof(int));
            myTable.Columns.Add("Email", typeof(string));
            myTable.Columns.Add("MobileNo", typeof(string));
            myTable.Columns.Add("VoucherCode", typeof(string));
            myTable.Columns.Add("Pin", typeof(string));
            myTable.Columns.Add("Amount", typeof(decimal));
            myTable.Columns.Add("ExpiryDate", typeof(DateTime));
            myTable.Columns.Add("PSCatalogueId", typeof(int));
            int myThresshold = 0;
            DataTable dtbPnlVouchers = new DataTable();
            try
            {
                // A null pnlInc is not an error here: an empty table is still sent to the
                // procedure.
                if (pnlInc != null)
                {
                    foreach (PanelistVoucherCode myPVC in pnlInc.PanelistVoucherCode)
                    {
                        // Values go in the same order as the columns declared above; for example,
                        // the sixth value, Amount, lands in the decimal column.
                        myTable.Rows.Add(myPVC.ID, myPVC.Email, myPVC.MobileNo, myPVC.VoucherCode, myPVC.Pin, myPVC.Amount, myPVC.ExpiryDate, myPVC.PSCatalogueID);
                    }
                }
                SqlParameter[] myParms = { new SqlParameter("@PanelistVoucherCodeTable", myTable) };
                SqlCommand myCom = new SqlCommand("dbo.PanelistIncentiveExcelSave");
                myCom.CommandType = CommandType.StoredProcedure;
                myCom.Parameters.AddRange(myParms);
                dtbPnlVouchers = new SqlHelper().GetDataTable(myCom);
                if (dtbPnlVouchers != null && dtbPnlVouchers.Rows.Count > 0)
                {
                    // Only the first column of the first row is read. A result of one row holding
                    // 250 returns 250; extra rows or columns are ignored.
                    myThresshold = dtbPnlVouchers.Rows[0][0].ToIntSafe();
                }
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return myThresshold;
        }

        /// <summary>
        /// Bulk-saves offline incentive points as a three-column table (ID, PanelistID, Points)
        /// together with the creator's id, and returns the ExecuteQuery result.
        /// </summary>
        public bool PanelistOfflineIncentiveExcelSave(PanelistIncentive pnlInc)
        {
            bool status = false;
            DataTable myTable = new DataTable();
            myTable.Columns.Add("ID", typeof(int));
            myTable.Columns.Add("PanelistID", typeof(int));
            myTable.Columns.Add("Points", typeof(int));

            try
            {
                if (pnlInc != null)
                {
                    foreach (PanelistOfflineIncentives pOInc in pnlInc.listPanelistOfflineIncentives)
                    {
                        myTable.Rows.Add(pOInc.ID, pOInc.PanelistID, pOInc.Points);
                    }
                }
                // pnlInc.CreatedBy is read here even on the null path; a null pnlInc therefore
                // throws at this point, the catch logs it, and false is returned.
                SqlParameter[] myParms = { new SqlParameter("@PanelistOfflineIncentivesTable", myTable),
                                         new SqlParameter("@CreatedBy", pnlInc.CreatedBy)
                                       };
                SqlCommand myCom = new SqlCommand("dbo.PanelistOfflineIncentiveExcelSave");
                myCom.CommandType = CommandType.StoredProcedure;
                myCom.Parameters.AddRange(myParms);
                status = new SqlHelper().ExecuteQuery(myCom);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return status;
        }

        public bool PanelistIncentivesSave(PanelistIncentive pnlInc)
        {
            bool isSuccess = false;
            SqlParameter[] myParms = { new SqlParameter("@PanelistId", pnlInc.PanelistId),
                                        new SqlParameter("@PointsEarned", pnlInc.Points),
                                        new SqlParameter("@TransactionDate", pnlInc.TransactionDate),
                                        new SqlParameter("@CampaignID", pnlInc.CampaignID),
                                        new SqlParameter("@PSCatalogueId", pnlInc.PSCatalogueId),
                                        new SqlParameter("@ProjectID", pnlInc.ProjectID),
                                        new SqlParameter("@CreatedBy", pnlInc.CreatedBy),
                                        new SqlParameter("@ModifiedBy", pnlInc.ModifiedBy),
                                        new SqlParameter("@ModifiedDate", pnlInc.ModifiedDate),
                                        new SqlParameter("@SampleID", pnlInc.SampleID)
                                     };

            SqlCommand myCom = new SqlCommand("dbo.PanelistIncentivesSave");
            myCom.CommandType = CommandType.StoredProcedure;
            myCom.Parameters.AddRange(myParms);
           
            try
            {
                isSuccess = new SqlHelper().ExecuteQuery(myCom);
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns the panelist's incentive rows and fills two ref values from output parameters of
        /// the same procedure call.
        /// </summary>
        public DataTable GetPanelistIncentivesHistoryforWebAPI(int PanelistId, ref bool IsMobileVerified, ref int thresholdpoints)
        {
            DataTable dtb = new DataTable();
            try
            {

                SqlParameter paramPanelistID = new SqlParameter("@PanelistId", PanelistId);

                // Output parameters need an explicit SqlDbType and direction, since no input value
                // exists to infer the type from.
                SqlParameter paramIsMobileVerified = new SqlParameter("@IsMobileVerified", SqlDbType.Bit);
                paramIsMobileVerified.Direction = ParameterDirection.Output;

                SqlParameter paramThreshold = new SqlParameter("@thresholdPoints", SqlDbType.Int);
                paramThreshold.Direction = ParameterDirection.Output;

                SqlCommand myComm = new SqlCommand();
                myComm.CommandText = "GetPanelistIncentivesWebAPI";
                myComm.CommandType = CommandType.StoredProcedure;
                myComm.Parameters.Add(paramPanelistID);
                myComm.Parameters.Add(paramIsMobileVerified);
                myComm.Parameters.Add(paramThreshold);

                dtb = new SqlHelper().GetDataTable(myComm);

                // The output values are read only after GetDataTable returns. If the call throws,
                // both ref arguments keep the values the caller passed in.
                IsMobileVerified = paramIsMobileVerified.Value.ToBooleanSafe();
                thresholdpoints = paramThreshold.Value.ToIntSafe();
            }
            catch (Exception ex)
            {
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }
            return dtb;
        }

        public bool PanelistRedemptionSaveforMobileAPI(PanelistIncentive pnlInc, ref string ErrorMessage)
        {
            bool isSuccess = false;
            SqlParameter[] myParms = { new SqlParameter("@PanelistId", pnlInc.PanelistId),
                                        new SqlParameter("@Points", pnlInc.Points),
                                        new SqlParameter("@PSCatalogueId", pnlInc.PSCatalogueId),
                                        new SqlParameter("@CreatedBy", pnlInc.CreatedBy),
                                     };

            // The output message is limited to 500 characters by the declared VarChar size.
            SqlParameter paramErrorMessage = new SqlParameter("@ErrorMessage", SqlDbType.VarChar, 500);
            paramErrorMessage.Direction = ParameterDirection.Output;

            SqlCommand myCom = new SqlCommand("dbo.spPanelistRedemptionSaveMobileAPI");
            myCom.CommandType = CommandType.StoredProcedure;
            myCom.Parameters.AddRange(myParms);
            myCom.Parameters.Add(paramErrorMessage);

            try
            {
                isSuccess = new SqlHelper().ExecuteQuery(myCom);
                ErrorMessage = paramErrorMessage.Value.ToStringSafe();
                // Any non-empty message overrides a successful execution. For example,
                // ExecuteQuery returns true, but the procedure writes a message about insufficient
                // points, so the method returns false and the caller gets the text through
                // ErrorMessage.
                if (ErrorMessage.Length > 0)
                {
                    isSuccess = false; //If Error will return false 
                }

            }
            catch (Exception ex)
            {
                // If the call throws before the message is read, ErrorMessage keeps the caller's
                // value and false is returned.
                ex.Log(MethodBase.GetCurrentMethod().DeclaringType);
            }

            return isSuccess;
        }
    }
}
