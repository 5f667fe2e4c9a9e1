/*
 * Reads and writes email schedule data, mostly through SQL Server stored procedures. The
 * schedule-entity methods at the top go through the inherited Get and Save. They use the instance
 * fields ExcludedFieldsForSave, ExcludedFieldsForGet and AppendGetSetAfterProcName, so settings
 * changed by one call stay on the object for later calls. Every other method builds a SqlCommand
 * of type StoredProcedure and runs it through a new PMSDAL.SqlHelper. Those methods fall into
 * three groups: loaders that join schedule rows to sender rows, placeholder and panelist reads,
 * and status or result updates that report a bool. Error handling varies by method: some log and
 * swallow, some log and rethrow, and the rest let exceptions through.
 */
using PMSBL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Transactions;

namespace PMSBL.Manager
{
    /// <summary>
    /// Relies on the base class for Get, Save, ConvertToEntity and ConvertToEntityList. All other
    /// database work bypasses that base and talks to PMSDAL.SqlHelper directly, so the exclusion
    /// lists and the proc-name flag only affect the first four methods.
    /// </summary>
    public class EmailScheduleManager : BaseParentChildEntity<EmailSchedule>
    {
        /// <summary>
        /// Sets both exclusion lists to IsActive and IsEmailScheduled, so base Get and Save calls
        /// made through this instance skip those two columns by default. EmailScheduleForPESave
        /// later replaces the save list on this same instance with a longer one.
        /// </summary>
        public EmailScheduleManager()
        {
            ExcludedFieldsForSave = new string[] { "IsActive", "IsEmailScheduled" };
            ExcludedFieldsForGet = new string[] { "IsActive", "IsEmailScheduled" };
        }

        #region Method(s)


        /// <summary>
        /// Sets AppendGetSetAfterProcName before delegating to the inherited Get, which chooses the
        /// procedure. Nothing in this class resets the flag, so it stays true for every later base
        /// call on the instance.
        /// </summary>
        public List<EmailSchedule> EmailScheduleGet()
        {
            this.AppendGetSetAfterProcName = true;
            return Get();
        }

        /// <summary>
        /// Works like the parameterless overload but passes the caller's name/value pairs to Get
        /// unchanged, as filter criteria. An empty list is forwarded as is.
        /// </summary>
        public List<EmailSchedule> EmailScheduleGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return Get(list);
        }
        /// <summary>
        /// Success means only that the base Save returned a non-null object. The returned object is
        /// then discarded, so a caller that needs values generated by the database must read the
        /// schedule again.
        /// </summary>
        public bool EmailScheduleSave(EmailSchedule Object)
        {
            this.AppendGetSetAfterProcName = true;
            if (this.Save(Object) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the same proc-name flag as the other entity methods, then saves with an explicit
        /// exclusion list. That list leaves out batch size, frequency, the seven weekday flags,
        /// TimeFrame, FromTime, ToTime and IsActive, so this save leaves those schedule settings
        /// out of the columns it sends.
        /// </summary>
        public bool EmailScheduleForPESave(EmailSchedule emailSchedule)
        {
            this.AppendGetSetAfterProcName = true;
            // This assignment overwrites the instance field, not just a local list. A later
            // EmailScheduleSave still writes these fields: the base Save(T) sets its own exclusions.
            ExcludedFieldsForSave = new string[] { "EmailPerBatch", "FrequencyInMinutes", "SendOnMonday", "SendOnTuesday", "SendOnWednesday", "SendOnThursday", "SendOnFriday", "SendOnSaturday", "SendOnSunday", "TimeFrame", "FromTime", "ToTime", "IsActive" };
            // Uses the two-argument Save, which receives the list directly. The success rule
            // matches EmailScheduleSave: true only when Save returns something non-null.
            if (this.Save(emailSchedule, ExcludedFieldsForSave) != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Saves through a procedure the caller names, sending eight fields with AddWithValue, so
        /// each parameter's SQL type is inferred from the property value. Success means the first
        /// returned row converts to a non-null entity. Any exception is logged and swallowed, and
        /// the method returns false. This includes an empty result, where Rows[0] throws.
        /// </summary>
        public bool EmailScheduleForIntegrationSave(EmailSchedule emailSchedule, string spname)
        {
            bool isSaved = false;
            try
            {
                SqlCommand iCmd = new SqlCommand();
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                // spname is used exactly as given, with no default. A null or wrong name surfaces
                // as an exception at execution, which the catch below turns into false.
                iCmd.CommandText = spname;
                iCmd.Parameters.AddWithValue("@EmailRowId", emailSchedule.EmailRowId);
                iCmd.Parameters.AddWithValue("@BatchStartTime", emailSchedule.BatchStartTime);
                iCmd.Parameters.AddWithValue("@CreatedBy", emailSchedule.CreatedBy);
                iCmd.Parameters.AddWithValue("@CreatedDate", emailSchedule.CreatedDate);
                iCmd.Parameters.AddWithValue("@ReminderDate", emailSchedule.ReminderDate);
                iCmd.Parameters.AddWithValue("@ReminderCount", emailSchedule.ReminderCount);
                iCmd.Parameters.AddWithValue("@SamplePageType", emailSchedule.SamplePageType);
                iCmd.Parameters.AddWithValue("@ProjectID", emailSchedule.ProjectID);
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                // This new table is replaced at once by the helper's result. If the helper returns
                // null, dt.Rows throws and the catch handles it.
                DataTable dt = new DataTable();
                dt = iSQlHelper.GetDataTable(iCmd);
                // The two extra arguments are passed as null. The converted entity is used only
                // for this null check and is then dropped.
                if (this.ConvertToEntity<EmailSchedule>(dt.Rows[0], null, null) != null)
                {
                    isSaved = true;
                }

            }
            catch (Exception e)
            {
                PMSLIB.ExceptionLogger.Log(e);
            }
            return isSaved;
        }
        /// <summary>
        /// Loads schedules for one batch start time from dbo.EmailSchedulePEGet. The DateTime is
        /// passed as is, not through ToStringSafe as the EmailScheduleData loaders do. No exception
        /// handling is present, so helper failures reach the caller.
        /// </summary>
        public List<EmailSchedule> EmailScheduleForPEGet(DateTime batchStartTime)
        {
            List<EmailSchedule> emailScheduleList = new List<EmailSchedule>();

            SqlParameter[] param = new SqlParameter[] {
                new SqlParameter("@BatchStartTime",batchStartTime)

            };
            SqlCommand cmd = new SqlCommand("dbo.EmailSchedulePEGet");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(param);
            PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
            DataTable dt = sqlHelper.GetDataTable(cmd);
            // A null table and a table with zero rows both return the empty list created above, so
            // callers always get a list, never null.
            if (dt != null && dt.Rows.Count > 0)
                emailScheduleList = dt.ConvertToList<EmailSchedule>();
            return emailScheduleList;
        }

        /// <summary>
        /// Identical to EmailScheduleForPEGet except for the procedure name,
        /// dbo.EmailSchedulePEGet_SYMELOR. Parameters, the empty-list rule and the lack of a catch
        /// are the same, so changes to one usually belong in both.
        /// </summary>
        public List<EmailSchedule> EmailScheduleForPEGet_SYMELOR(DateTime batchStartTime)
        {
            List<EmailSchedule> emailScheduleList = new List<EmailSchedule>();

            SqlParameter[] param = new SqlParameter[] {
                new SqlParameter("@BatchStartTime",batchStartTime)

            };
            SqlCommand cmd = new SqlCommand("dbo.EmailSchedulePEGet_SYMELOR");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(param);
            PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
            DataTable dt = sqlHelper.GetDataTable(cmd);
            if (dt != null && dt.Rows.Count > 0)
                emailScheduleList = dt.ConvertToList<EmailSchedule>();
            return emailScheduleList;
        }

        #region Communique

        /// <summary>
        /// Same shape as EmailScheduleForPEGet but reads communique schedules from
        /// dbo.EmailScheduleCommuniqueGet. An empty list comes back for a null or empty table, and
        /// exceptions propagate.
        /// </summary>
        public List<EmailSchedule> EmailScheduleForCommuniqueGet(DateTime batchStartTime)
        {
            List<EmailSchedule> emailScheduleList = new List<EmailSchedule>();

            SqlParameter[] param = new SqlParameter[] {
                new SqlParameter("@BatchStartTime",batchStartTime)

            };
            SqlCommand cmd = new SqlCommand("dbo.EmailScheduleCommuniqueGet");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(param);
            PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
            DataTable dt = sqlHelper.GetDataTable(cmd);
            if (dt != null && dt.Rows.Count > 0)
                emailScheduleList = dt.ConvertToList<EmailSchedule>();
            return emailScheduleList;
        }

        /// <summary>
        /// Uses the helper overload that takes a procedure name and string pairs, so SampleID goes
        /// as text: for example, 42 is sent as "42". Zero rows or any logged and swallowed
        /// exception both give an empty list, so callers cannot tell "no panelists" from "query
        /// failed".
        /// </summary>
        public List<Panelist> PanelistGetBySampleID(int SampleID)
        {
            List<Panelist> panelist = new List<Panelist>();
            DataTable dtPanel = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> criteria = new List<KeyValuePair<string, string>>();
                criteria.Add(new KeyValuePair<string, string>("@SampleID", SampleID.ToString()));
                dtPanel = new PMSDAL.SqlHelper().GetDataTable("dbo.PanelistGetBySampleID", criteria);
                // A null table from the helper would throw here. The catch absorbs it, giving the
                // same empty result as zero rows.
                if (dtPanel.Rows.Count > 0)
                {
                    // panelist is replaced only after ConvertToEntityList finishes. If conversion
                    // throws, the method still returns the empty list created at the top, not a
                    // partial one.
                    panelist = this.ConvertToEntityList<Panelist>(dtPanel, null);
                    return panelist;
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return panelist;
        }


        /// <summary>
        /// Returns the helper's table directly. The DataTable created at the start is discarded.
        /// There is no null or row check and no catch, so callers get whatever GetDataTable
        /// produces, or its exception.
        /// </summary>
        public DataTable CommuniquePlaceholdersGet(int emailID)
        {
            DataTable result = new DataTable();

            SqlParameter[] param = new SqlParameter[] {
                new SqlParameter("@EmailId",emailID)
            };
            SqlCommand cmd = new SqlCommand("dbo.EmailCommuniqueMailPlaceholdersGet");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(param);
            PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
            result = sqlHelper.GetDataTable(cmd);
            return result;
        }

        public bool CommuniqueEmailSentResultSave(int emailScheduleID, DataTable dtPanelistCommuniqueID, bool status)
        {
            SqlParameter[] param = new SqlParameter[] {
                new SqlParameter("@EmailScheduleID",emailScheduleID),
                new SqlParameter("@Result",status),
                new SqlParameter("@PanelistCommuniqueIDs",dtPanelistCommuniqueID),
            };
            // Only index 2 is marked Structured, which sends the DataTable as a table-valued
            // parameter. The array must keep the table in third place, because moving it would
            // apply Structured to the wrong parameter.
            param[2].SqlDbType = System.Data.SqlDbType.Structured;
            SqlCommand cmd = new SqlCommand("dbo.EmailCommuniqueEmailSentResultSave");
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddRange(param);
            PMSDAL.SqlHelper sqlHelper = new PMSDAL.SqlHelper();
            // Returns ExecuteQuery's bool unchanged. No catch is present, so execution errors
            // propagate instead of becoming false.
            bool output = sqlHelper.ExecuteQuery(cmd);
            return output;
        }

        #endregion

        /// <summary>
        /// Follows the pattern shared by all the EmailScheduleData loaders below. The procedure
        /// returns a DataSet whose first table holds EmailScheduleData rows and whose second holds
        /// EmailSender rows. Each schedule row is then given the sender whose SenderEmail matches
        /// its own. This variant is keyed by a communique ID instead of a batch time.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetEmailcommuniquetest(int Emailcommuniqueid, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {


                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.[EmailScheduleDataGetemailcommuniquetest]");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@Emailcommuniqueid", Emailcommuniqueid));
                // The enum is sent as its underlying integer, so renumbering EmailType members
                // changes what every procedure here receives.
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                // Tables[0] and Tables[1] are positional. If the procedure returns fewer result
                // sets, the indexer throws rather than returning null, and the catch logs and
                // rethrows. The null checks do not cover that case.
                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        // The sender table is read only when schedule rows exist. If it is empty,
                        // every row keeps emailSender unset but the schedule list is still
                        // returned.
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            // The sender rows are converted once per call and shared by every
                            // schedule row, not queried per row.
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                // Find returns the first sender with an exactly equal,
                                // case-sensitive SenderEmail, or null. For example, with rows "A"
                                // and "B" and senders "A", "A", "b", row one gets the first "A"
                                // and row two gets null, because "b" differs in case.
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                // The bare throw keeps the original stack trace after logging. An empty returned
                // list therefore always means "no rows", never "failed".
                throw;
            }
            return esdList;
        }
        public List<EmailScheduleData> EmailScheduleDataGet(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {
                
                    PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                    SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGet");
                    iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                    // Sends whatever ToStringSafe returns instead of the DateTime itself, so the
                    // parameter's SQL type follows that return value. How the procedure interprets
                    // the time depends on that conversion.
                    iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                    iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                    DataSet ds = iSQlHelper.GetDataSet(iCmd);
                    if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                    {
                        esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                        if (esdList != null && esdList.Count > 0)
                        {
                            if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                            {
                                var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                                foreach (var esdRow in esdList)
                                {
                                    esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                                }
                            }
                        }
                    }
                

            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }
        /// <summary>
        /// Same as EmailScheduleDataGet but calls dbo.EmailScheduleDataGet_SYMELOR. Parameters, the
        /// two-table layout and the sender join are unchanged.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGet_SYMELOR(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGet_SYMELOR");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }

        public List<EmailScheduleData> EmailScheduleDataGetRedemption(PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGet");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }
        /// <summary>
        /// From here through EmailScheduleDataGetabove5000, the loaders differ from
        /// EmailScheduleDataGet only in procedure name. Which rows each returns is decided inside
        /// its procedure, not by anything in this method.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetabove1000(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                // The procedure name is the only thing that separates this call from the batch
                // loader above. Parameter names and order are the same.
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetabove1000");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }
        /// <summary>
        /// Same as EmailScheduleDataGetabove1000 apart from the procedure name,
        /// dbo.EmailScheduleDataGetabove2000. It uses the default command timeout.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetabove2000(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                // Changing the two-table contract in this procedure would break the Tables[1]
                // sender join below, as it would for every loader in the family.
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetabove2000");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }
        /// <summary>
        /// Same pattern against dbo.EmailScheduleDataGetabove3000, with the same parameters and
        /// log-and-rethrow handling.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetabove3000(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetabove3000");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }


        /// <summary>
        /// Another procedure-name-only variant, dbo.EmailScheduleDataGetabove3001. The C# side is
        /// identical to the above3000 loader.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetabove3001(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetabove3001");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }


        /// <summary>
        /// Procedure-name-only variant for dbo.EmailScheduleDataGetabove5000, still on the default
        /// command timeout.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetabove5000(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetabove5000");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }
        /// <summary>
        /// Reads from dbo.[EmailScheduleScheduledDataGet]. The square brackets only quote the
        /// identifier, and parameters and result handling match EmailScheduleDataGet.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleScheduledDataGet(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.[EmailScheduleScheduledDataGet]");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }
        /// <summary>
        /// Bracket-quoted variant of the scheduled loader for
        /// dbo.[EmailScheduleScheduledDataGetabove3000]. The rest is unchanged.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleScheduledDataGetabove3000(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.[EmailScheduleScheduledDataGetabove3000]");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }


        /// <summary>
        /// This loader and each one through EmailScheduleDataGetSafeCount raise CommandTimeout to
        /// 4800 seconds, which is 80 minutes, against the SqlCommand default of 30 seconds.
        /// Otherwise the pattern matches EmailScheduleDataGet.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetOBRELIN(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetOBRELIN");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                // The timeout is set between the two parameter additions. This order has no
                // effect, because CommandTimeout applies when the command executes.
                iCmd.CommandTimeout = 4800;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }

        /// <summary>
        /// Same as EmailScheduleDataGetOBRELIN, including the 80-minute timeout, but calls
        /// dbo.EmailScheduleDataGetOBRELIN_australia.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetOBRELIN_Aus(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetOBRELIN_australia");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.CommandTimeout = 4800;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }
        /// <summary>
        /// Same as EmailScheduleDataGetOBRELIN but calls dbo.EmailScheduleDataGetOBRELIN_indonesia.
        /// The timeout and sender join are unchanged.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetOBRELIN_Indonesia(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetOBRELIN_indonesia");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.CommandTimeout = 4800;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }

        /// <summary>
        /// Same as EmailScheduleDataGetOBRELIN but calls dbo.EmailScheduleDataGetOBRELIN_Remaining,
        /// with the same long timeout.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetOBRELIN_Remaining(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetOBRELIN_Remaining");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.CommandTimeout = 4800;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }

        /// <summary>
        /// Procedure-name-only variant with the 4800-second timeout, calling
        /// dbo.EmailScheduleDataGetCint.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetCint(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetCint");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.CommandTimeout = 4800;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }
        /// <summary>
        /// Procedure-name-only variant with the 4800-second timeout, calling
        /// dbo.EmailScheduleDataGetFulcrum.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetFulcrum(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetFulcrum");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.CommandTimeout = 4800;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }

        /// <summary>
        /// Last of the long-timeout loaders, calling dbo.EmailScheduleDataGetSafeCount. Parameters
        /// and result handling are unchanged.
        /// </summary>
        public List<EmailScheduleData> EmailScheduleDataGetSafeCount(DateTime batchStartTime, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGetSafeCount");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@BatchStartTime", batchStartTime.ToStringSafe()));
                iCmd.CommandTimeout = 4800;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }

        /// <summary>
        /// Runs dbo.PointsExpiration for one market and returns ExecuteQuery's bool. There is no
        /// input check or catch, so helper exceptions reach the caller.
        /// </summary>
        public bool PointsExpiration(int Marketid)
        {
            PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
            SqlParameter[] param = new SqlParameter[] {
                new SqlParameter("@Marketid",Marketid),

            };
            SqlCommand iCmd = new SqlCommand("dbo.PointsExpiration");
            iCmd.CommandType = System.Data.CommandType.StoredProcedure;
            iCmd.Parameters.AddRange(param);
            return iSQlHelper.ExecuteQuery(iCmd);

        }
        public List<EmailScheduleData> EmailScheduleDataGetPointsExpiry(PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGet");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }

        public List<EmailScheduleData> EmailScheduleDataGettest(int Sampleid, PMSLIB.Enumerations.EmailType SenderType)
        {
            List<EmailScheduleData> esdList = new List<EmailScheduleData>();
            try
            {

                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailScheduleDataGettest");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@Sampleid", Sampleid));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));

                DataSet ds = iSQlHelper.GetDataSet(iCmd);
                if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    esdList = ds.Tables[0].ConvertToList<EmailScheduleData>();
                    if (esdList != null && esdList.Count > 0)
                    {
                        if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                        {
                            var emailSenders = ds.Tables[1].ConvertToList<EmailSender>();
                            foreach (var esdRow in esdList)
                            {
                                esdRow.emailSender = emailSenders.Find(p => p.SenderEmail == esdRow.SenderEmail);
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
                throw;
            }
            return esdList;
        }

        /// <summary>
        /// Returns the helper's table for one sample without null checks or a catch, so an empty
        /// table, null or an exception passes straight to the caller.
        /// </summary>
        public DataTable PanelistForScheduleGet(int SampleID)
        {



            PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
            SqlCommand iCmd = new SqlCommand("dbo.PanelistForScheduleGet");
            iCmd.CommandType = System.Data.CommandType.StoredProcedure;
            iCmd.Parameters.Add(new SqlParameter("@SampleID", SampleID));
            return iSQlHelper.GetDataTable(iCmd);
        }

        /// <summary>
        /// Returns null, not an empty table, when SenderType is Unknown, and then skips the
        /// database entirely. Callers must null-check before reading rows.
        /// </summary>
        public DataTable PlaceHolderDataGet(int ID, PMSLIB.Enumerations.EmailType SenderType)
        {
            DataTable dt = null;
            if (SenderType != PMSLIB.Enumerations.EmailType.Unknown)
            {
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.PlaceHolderDataGet");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@ID", ID));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));
                dt = iSQlHelper.GetDataTable(iCmd);
            }

            return dt;
        }
        /// <summary>
        /// Same Unknown guard and null result as PlaceHolderDataGet, but calls
        /// dbo.PlaceHolderDataGet_SYMELOR.
        /// </summary>
        public DataTable PlaceHolderDataGet_SYMELOR(int ID, PMSLIB.Enumerations.EmailType SenderType)
        {
            DataTable dt = null;
            if (SenderType != PMSLIB.Enumerations.EmailType.Unknown)
            {
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.PlaceHolderDataGet_SYMELOR");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@ID", ID));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));
                dt = iSQlHelper.GetDataTable(iCmd);
            }

            return dt;
        }
        /// <summary>
        /// Calls a procedure whose name, dbo.PointsExpiry_split, differs from the method's. The
        /// table comes back raw with no checks.
        /// </summary>
        public DataTable PointExpiryDataGet(int MarketId)
        {

            PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
            SqlCommand iCmd = new SqlCommand("dbo.PointsExpiry_split");
            iCmd.CommandType = System.Data.CommandType.StoredProcedure;
            iCmd.Parameters.Add(new SqlParameter("@MarketID", MarketId));
            return iSQlHelper.GetDataTable(iCmd);
        }
        /// <summary>
        /// Companion read for the same market ID from dbo.PointsExpirypanelist, also returned
        /// unchecked.
        /// </summary>
        public DataTable PointExpiryPanelistGet(int MarketId)
        {

            PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
            SqlCommand iCmd = new SqlCommand("dbo.PointsExpirypanelist");
            iCmd.CommandType = System.Data.CommandType.StoredProcedure;
            iCmd.Parameters.Add(new SqlParameter("@MarketID", MarketId));
            return iSQlHelper.GetDataTable(iCmd);
        }
        public DataTable PlaceHolderDataGetOBRELIN(int ID, PMSLIB.Enumerations.EmailType SenderType, int client = 0)
        {
            DataTable dt = null;
            if (SenderType != PMSLIB.Enumerations.EmailType.Unknown)
            {
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.PlaceHolderDataGetOBRELIN");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@ID", ID));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));
                // For example, client 5 sends @ID, @SenderType and @Client, while 0 or a negative
                // value sends only the first two. The procedure's own handling of an absent
                // @Client then applies.
                if (client > 0)
                {
                    iCmd.Parameters.AddWithValue("@Client", client);
                }
                dt = iSQlHelper.GetDataTable(iCmd);
            }

            return dt;
        }
        /// <summary>
        /// Treats "nothing to mark" as success: a null or empty table, or an Unknown sender type,
        /// returns true without a database call. A null sp selects dbo.PlaceHolderDataStatusUpdate,
        /// so callers can route the same three parameters to another procedure.
        /// </summary>
        public bool PlaceHolderDataStatusUpdate(DataTable dtPlaceHolder, PMSLIB.Enumerations.EmailType SenderType, int EmailScheduleID,string sp = null)
        {
            bool result = true;
            if (dtPlaceHolder != null && dtPlaceHolder.Rows.Count > 0 && SenderType != PMSLIB.Enumerations.EmailType.Unknown)
            {
                result = false;
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                if (sp == null)
                {
                    sp = "dbo.PlaceHolderDataStatusUpdate";
                }
                SqlCommand iCmd = new SqlCommand(sp);
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                // The DataTable goes as @IDTable without an explicit SqlDbType. SqlParameter
                // infers Structured from a DataTable value, unlike CommuniqueEmailSentResultSave,
                // which sets it by index.
                iCmd.Parameters.Add(new SqlParameter("@IDTable", dtPlaceHolder));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));
                iCmd.Parameters.Add(new SqlParameter("@EmailScheduleID", EmailScheduleID));

                // Once the guard passes, the result is whatever ExecuteQuery returns. No catch is
                // present, so failures propagate rather than becoming false.
                result = iSQlHelper.ExecuteQuery(iCmd);
            }

            return result;
        }
        public bool PlaceHolderDataStatusUpdate_SYMELOR(DataTable dtPlaceHolder, PMSLIB.Enumerations.EmailType SenderType, int EmailScheduleID)
        {
            // Same rule as the non-SYMELOR overload: no rows or an Unknown sender type returns true
            // without touching the database.
            bool result = true;
            if (dtPlaceHolder != null && dtPlaceHolder.Rows.Count > 0 && SenderType != PMSLIB.Enumerations.EmailType.Unknown)
            {
                result = false;
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                // The procedure name is fixed: unlike the non-SYMELOR overload, there is no sp
                // argument for choosing another one.
                SqlCommand iCmd = new SqlCommand("dbo.PlaceHolderDataStatusUpdate_SYMELOR");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@IDTable", dtPlaceHolder));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));
                iCmd.Parameters.Add(new SqlParameter("@EmailScheduleID", EmailScheduleID));

                result = iSQlHelper.ExecuteQuery(iCmd);
            }
            return result;
        }
        /// <summary>
        /// Unlike the placeholder updates, this method has no guard: it always calls the database,
        /// even for an Unknown sender type. The initial true is always overwritten by ExecuteQuery.
        /// A null spname selects dbo.SampleStatusUpdate.
        /// </summary>
        public bool SampleStatusUpdate(PMSLIB.Enumerations.EmailType SenderType, int EmailRowId,string spname=null)
        {
            bool result = true;
            
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                if (spname == null)
                {
                    spname = "dbo.SampleStatusUpdate";
                }
                SqlCommand iCmd = new SqlCommand(spname);
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));
                iCmd.Parameters.Add(new SqlParameter("@EmailRowId", EmailRowId));

                result = iSQlHelper.ExecuteQuery(iCmd);
            

            return result;
        }

        public bool PlaceHolderDataStatusUpdate(DataTable dtPlaceHolder, PMSLIB.Enumerations.EmailType SenderType, int EmailScheduleID,int EmailRowId, string sp = null)
        {
            bool result = true;
            if (dtPlaceHolder != null && dtPlaceHolder.Rows.Count > 0 && SenderType != PMSLIB.Enumerations.EmailType.Unknown)
            {
                result = false;
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                if (sp == null)
                {
                    sp = "dbo.PlaceHolderDataStatusUpdate";
                }
                SqlCommand iCmd = new SqlCommand(sp);
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@IDTable", dtPlaceHolder));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));
                iCmd.Parameters.Add(new SqlParameter("@EmailScheduleID", EmailScheduleID));
                iCmd.Parameters.Add(new SqlParameter("@EmailRowID", EmailRowId));

                result = iSQlHelper.ExecuteQuery(iCmd);
            }

            return result;
        }
        /// <summary>
        /// Four-parameter form of the fixed-procedure SYMELOR update. The guard rule is the same:
        /// an empty table or Unknown type returns true with no database call.
        /// </summary>
        public bool PlaceHolderDataStatusUpdate_SYMELOR(DataTable dtPlaceHolder, PMSLIB.Enumerations.EmailType SenderType, int EmailScheduleID,int EmailRowId)
        {
            bool result = true;
            if (dtPlaceHolder != null && dtPlaceHolder.Rows.Count > 0 && SenderType != PMSLIB.Enumerations.EmailType.Unknown)
            {
                result = false;
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.PlaceHolderDataStatusUpdate_SYMELOR");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@IDTable", dtPlaceHolder));
                iCmd.Parameters.Add(new SqlParameter("@SenderType", ((int)SenderType)));
                iCmd.Parameters.Add(new SqlParameter("@EmailScheduleID", EmailScheduleID));
                iCmd.Parameters.Add(new SqlParameter("@EmailRowID", EmailRowId));
                result = iSQlHelper.ExecuteQuery(iCmd);
            }
            return result;
        }
        /// <summary>
        /// Uses the opposite default from the placeholder updates: when IsBatchSent is false, it
        /// returns false with no database call. So false can mean either "not sent" or "update
        /// failed". A null sp selects dbo.EmailSchedulerStatusUpdate.
        /// </summary>
        public bool EmailSchedulerStatusUpdate(bool IsBatchSent, int EmailScheduleID, string sp = null)
        {
            bool result = false;

            if (IsBatchSent)
            {
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                if (sp == null)
                {
                    sp = "dbo.EmailSchedulerStatusUpdate";
                }
                SqlCommand iCmd = new SqlCommand(sp);
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@EmailScheduleID", EmailScheduleID));
                result = iSQlHelper.ExecuteQuery(iCmd);
            }


            return result;
        }
        /// <summary>
        /// Same rule as EmailSchedulerStatusUpdate (false when IsBatchSent is false), but always
        /// calls dbo.EmailSchedulerStatusUpdate_SYMELOR.
        /// </summary>
        public bool EmailSchedulerStatusUpdate_SYMELOR(bool IsBatchSent, int EmailScheduleID)
        {
            bool result = false;

            if (IsBatchSent)
            {
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailSchedulerStatusUpdate_SYMELOR");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.Parameters.Add(new SqlParameter("@EmailScheduleID", EmailScheduleID));
                result = iSQlHelper.ExecuteQuery(iCmd);
            }
            return result;
        }

        /// <summary>
        /// Raises CommandTimeout to 20000 seconds, about 5 hours 33 minutes. The catch only
        /// rethrows, so the DataSet is returned only on success, and no failure is logged here.
        /// </summary>
        public DataSet PBResponseRateAlert()
        {
            DataSet ds = null;
            try
            {
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.PBResponseRateAlert");
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
                iCmd.CommandTimeout = 20000;
                ds = iSQlHelper.GetDataSet(iCmd);
            }
            catch (Exception)
            {
                throw;
            }

            return ds;
        }
        /// <summary>
        /// Writes a log entry through dbo.EmailSchedulelogSave, building its 25 parameters
        /// directly. The constructor's exclusion lists therefore do not apply, and IsEmailScheduled
        /// is sent even though base saves skip it. Success means the first returned row converts to
        /// an entity.
        /// </summary>
        public bool EmailScheduleLogSave(EmailSchedule Object)
        {
            EmailSchedule curSchedule = null;
            try
            {
                SqlParameter[] param = new SqlParameter[] {
                new SqlParameter("@ID",Object.ID),
                new SqlParameter("@EmailRowId",Object.EmailRowId),
                new SqlParameter("@EmailPerBatch",Object.EmailPerBatch),
                new SqlParameter("@FrequencyInMinutes",Object.FrequencyInMinutes),
                new SqlParameter("@SendOnMonday",Object.SendOnMonday),
                new SqlParameter("@SendOnTuesday",Object.SendOnTuesday),
                new SqlParameter("@SendOnWednesday",Object.SendOnWednesday),
                new SqlParameter("@SendOnThursday",Object.SendOnThursday),
                new SqlParameter("@SendOnFriday",Object.SendOnFriday),
                new SqlParameter("@SendOnSaturday",Object.SendOnSaturday),
                new SqlParameter("@SendOnSunday",Object.SendOnSunday),
                new SqlParameter("@TimeFrame",Object.TimeFrame),
                new SqlParameter("@FromTime",Object.FromTime),
                new SqlParameter("@ToTime",Object.ToTime),
                new SqlParameter("@BatchStartTime",Object.BatchStartTime),
                new SqlParameter("@CreatedBy",Object.CreatedBy),
                new SqlParameter("@CreatedDate",Object.CreatedDate),
                new SqlParameter("@ModifiedBy",Object.ModifiedBy),
                new SqlParameter("@ModifiedDate",Object.ModifiedDate),
                new SqlParameter("@IsEmailScheduled",Object.IsEmailScheduled),
                new SqlParameter("@ReminderDate",Object.ReminderDate),
                new SqlParameter("@ReminderCount",Object.ReminderCount),
                new SqlParameter("@SamplePageType",Object.SamplePageType),
                new SqlParameter("@CombinedFinalExpression",Object.CombinedFinalExpression),
                new SqlParameter("@ProjectID",Object.ProjectID)
                };
                PMSDAL.SqlHelper iSQlHelper = new PMSDAL.SqlHelper();
                SqlCommand iCmd = new SqlCommand("dbo.EmailSchedulelogSave");
                // Parameters are added before CommandType is set. The order does not matter, since
                // both are read when the helper executes the command.
                iCmd.Parameters.AddRange(param);
                iCmd.CommandType = System.Data.CommandType.StoredProcedure;
               

                // If the procedure fails or returns no row, the catch only logs and curSchedule
                // stays null, so the method returns false.
                curSchedule = iSQlHelper.GetDataTable(iCmd).Rows[0].ConvertToEntity<EmailSchedule>();
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            // curSchedule is only used for this null check. The converted row is not returned, so
            // callers learn success or failure but not the stored values.
            if (curSchedule != null)
            {
                return true;
            }
            else
            {
                return false;
            }
            }
        #endregion

    }
}
