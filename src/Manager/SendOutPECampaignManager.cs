/*
 * Wraps the stored procedures behind PE campaign send-outs. These create a send-out record, add a
 * campaign's panelists to it by filter or from an explicit ID table, store encrypted IDs, load
 * panelists and mail placeholders, and record sent and opened mail. Each method builds a
 * stored-procedure SqlCommand, runs it through a new PMSDAL.SqlHelper, and returns the result
 * DataTable, the helper's bool, or a value read from the first cell. No state is kept between
 * calls. Every method except PECampaignSendOutCountBySendOutID logs and rethrows exceptions; that
 * one logs and returns an empty table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSLIB;

namespace PMSBL.Manager
{
    public class SendOutPECampaignManager : BaseParentChildEntity<PMSBL.Entity.SendOutPECampaign>
    {
        public SendOutPECampaignManager()
        {

        }

        /// <summary>
        /// Saves the PE send-out for the campaign's panelists within the given range. 
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable PanelistCampaignPESendOutSave(int sendOutPEID, int campaignID, int maxReminderSent, DateTime dojStart, DateTime dojEnd, bool filledCampaign)
        {
            DataTable result = new DataTable();
            try
            {
                // Sentinel values become SQL NULL: a maxReminderSent of -1, and a dojStart or
                // dojEnd equal to DateTime.MinValue, the default of an unset DateTime. A call with
                // (-1, MinValue, MinValue) therefore sends NULL for all three. The (object) casts
                // give both branches of each conditional a common type with DBNull.Value.
                SqlParameter[] param = { 
                                           new SqlParameter("@SendOutPECampaignID", sendOutPEID), 
                                           new SqlParameter("@CampaignID", campaignID),  
                                           new SqlParameter("@FilledCampaign", filledCampaign), 
                                           new SqlParameter("@ReminderCount", maxReminderSent.Equals(-1) ? DBNull.Value : (object)maxReminderSent), 
                                           new SqlParameter("@DOJStart", dojStart.Equals(DateTime.MinValue) ? DBNull.Value : (object)dojStart), 
                                           new SqlParameter("@DOJEnd", dojEnd.Equals(DateTime.MinValue) ? DBNull.Value : (object)dojEnd), 
                                           new SqlParameter("@CreatedDate", DateTime.Now) 
                                       };

                SqlCommand sqlComm = new SqlCommand("dbo.PanelistCampaignPESendOutSave");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().GetDataTable(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                // Rethrown after logging, so callers must handle the failure themselves.
                throw;
            }

            return result;
        }
        /// <summary>
        /// Unlike PanelistCampaignPESendOutSave, this takes no reminder or join-date conditions;
        /// the panelists come from the dtFilteredPanelistID table.
        /// </summary>
        public DataTable PEAdhocSendOutSave(int sendOutPEID, int campaignID, DataTable dtFilteredPanelistID)
        {
            DataTable result = new DataTable();
            try
            {
                SqlParameter[] param = { 
                                           new SqlParameter("@SendOutPECampaignID", sendOutPEID), 
                                           new SqlParameter("@CampaignID", campaignID),                                           
                                           new SqlParameter("@CreatedDate", DateTime.Now), 
                                           new SqlParameter("@PanelistIDs", dtFilteredPanelistID)
                                       };
                // param[3] is @PanelistIDs, and it must be marked Structured for the DataTable to
                // go as a table-valued parameter. Reordering the array would mark the wrong
                // parameter.
                param[3].SqlDbType = SqlDbType.Structured;
                SqlCommand sqlComm = new SqlCommand("dbo.PanelistCampaignPEAdhocSendOutSave");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().GetDataTable(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }
        // Saves encrypted IDs.
        public bool EncryptedIDSave(DataTable dtEncryptedID)
        {
            bool result = false;
            try
            {
                SqlParameter[] param = { 
                                           new SqlParameter("@EncryptedIDTable", dtEncryptedID),                                            
                                       };
                // The table's columns must match the table type the procedure declares for this
                // parameter.
                param[0].SqlDbType = SqlDbType.Structured;

                SqlCommand sqlComm = new SqlCommand("dbo.PanelistCampaignEncryptedIDSave");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().ExecuteQuery(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }


        public int SendOutSave(int campaignID, int createdBy, int sendOutID)
        {
            int result = 0;
            try
            {
                SqlParameter[] param = { 
                                           new SqlParameter("@ID", sendOutID), 
                                           new SqlParameter("@CampaignID", campaignID), 
                                           new SqlParameter("@CreatedDate", DateTime.Now), 
                                           new SqlParameter("@CreatedBy", createdBy) 
                                       };

                SqlCommand sqlComm = new SqlCommand("dbo.SendOutPECampaignSave");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                var tempTribe = new PMSDAL.SqlHelper().GetDataTable(sqlComm);                
                if (tempTribe != null && tempTribe.Rows.Count > 0)
                {
                    // Convert.ToInt32 throws on a DBNull cell; the exception is logged and
                    // rethrown.
                    result = Convert.ToInt32(tempTribe.Rows[0][0]);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Gets panelist list for specific campaign & send-out.
        /// </summary>        
        /// <returns>DataTable</returns>
        public DataTable SendOutPanelistListGet(int campaignID, int sendOutPEID)
        {
            DataTable result = new DataTable();
            try
            {
                SqlParameter[] param = { 
                                           new SqlParameter("@CampaignID", campaignID), 
                                           new SqlParameter("@SendOutPEID", sendOutPEID)
                                       };

                SqlCommand sqlComm = new SqlCommand("dbo.SendOutPanelistGet");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().GetDataTable(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Gets panelist placeholders by email campaign.
        /// </summary>        
        /// <returns>DataTable</returns>
        public DataTable SendOutPEMailPlaceholdersGet(int emailID)
        {
            DataTable result = new DataTable();
            try
            {
                SqlParameter[] param = { 
                                           new SqlParameter("@EmailId", emailID)                                         
                                       };

                SqlCommand sqlComm = new SqlCommand("dbo.PESendOutMailPlaceholdersGet");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().GetDataTable(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Gets Panelist list for scheduled on specific date within range. 
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable PanelistForScheduleGet(int SampleID)
        {
            // The helper is built outside the try, so an exception from its constructor propagates
            // without being logged.
            PMSDAL.SqlHelper dbHelper = new PMSDAL.SqlHelper();
            DataTable result = new DataTable();
            try
            {
                SqlCommand sqlComm = new SqlCommand("dbo.PanelistForScheduleGet");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.Add(new SqlParameter("@SampleID", SampleID));
                result = dbHelper.GetDataTable(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Saves to records which candidate's mail is sent.
        /// </summary>
        /// <returns>bool</returns>  
        public bool SendOutEmailSentResultSave(int emailScheduleID, DataTable dtPanelistCampaignID, bool status)
        {
            bool result = false;
            try
            {
                SqlParameter[] param = { 
                                           new SqlParameter("@EmailScheduleID", emailScheduleID), 
                                           new SqlParameter("@Result", status),
                                           new SqlParameter("@PanelistCampaignIDs", dtPanelistCampaignID)
                                       };
                // @PanelistCampaignIDs sits at index 2 and goes as a table-valued parameter, so
                // one call carries the status for the whole table of IDs.
                param[2].SqlDbType = SqlDbType.Structured;

                SqlCommand sqlComm = new SqlCommand("dbo.SendOutEmailSentResultSave");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().ExecuteQuery(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Same parameters and flow as SendOutEmailSentResultSave; only the stored procedure
        /// differs.
        /// </summary>
        public bool SendOutEmailSentResultSave_SYMELOR(int emailScheduleID, DataTable dtPanelistCampaignID, bool status)
        {
            bool result = false;
            try
            {
                SqlParameter[] param = { 
                                           new SqlParameter("@EmailScheduleID", emailScheduleID), 
                                           new SqlParameter("@Result", status),
                                           new SqlParameter("@PanelistCampaignIDs", dtPanelistCampaignID)
                                       };
                param[2].SqlDbType = SqlDbType.Structured;

                SqlCommand sqlComm = new SqlCommand("dbo.SendOutEmailSentResultSave_SYMELOR");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().ExecuteQuery(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Saves to records which candidate's mail is opened.
        /// </summary>
        /// <returns>bool</returns>  
        public bool IsEmailOpenedUpdatePE(int panelistCampaignID)
        {
            bool result = false;
            try
            {
                SqlParameter[] param = { 
                                           new SqlParameter("@PanelistCampaignID", panelistCampaignID)                                          
                                       };

                SqlCommand sqlComm = new SqlCommand("dbo.IsEmailOpenedUpdatePE");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().ExecuteQuery(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }

        public DataTable PanelistIDBySendOut(int sendoutID)
        {
            // As in PanelistForScheduleGet, the helper is created before the try, so a failure
            // there is not logged.
            PMSDAL.SqlHelper dbHelper = new PMSDAL.SqlHelper();

            DataTable result = new DataTable();
            try
            {
                SqlParameter[] param = { new SqlParameter("@SendOutID", sendoutID) };

                SqlCommand sqlComm = new SqlCommand("dbo.PanelistIDBySendOutGet");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = dbHelper.GetDataTable(sqlComm);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }

            return result;
        }

        public DataTable PECampaignSendOutCountBySendOutID(int SendOutID)
        {
            DataTable result = new DataTable();
            try
            {
                SqlParameter[] param = { new SqlParameter("@SendOutID", SendOutID) };

                SqlCommand sqlComm = new SqlCommand("dbo.PECampaignSendOutCountBySendOutID");
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.Parameters.AddRange(param);
                result = new PMSDAL.SqlHelper().GetDataTable(sqlComm);
            }
            catch (Exception ex)
            {
                // Unlike the other methods in this class, errors are logged and swallowed. A
                // failed query returns the empty DataTable created above, which looks the same as
                // a send-out with no rows.
                ExceptionLogger.Log(ex);
            }

            return result;
        }

    }
}
