/*
 * Wraps the generic base entity manager for panelist campaign records and adds one direct
 * stored-procedure call. The get and save methods set AppendGetSetAfterProcName on the instance
 * before delegating to the base, so the flag stays set for later base calls on the same instance.
 * GetDOIReminderMailsData builds its own command, runs it through SqlHelper and returns both the
 * result set and an output string.
 */
using PMSBL.Entity;
using PMSDAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class PanelistCampaignManager : BaseParentChildEntity<PanelistCampaign>
    {
        public PanelistCampaignManager()
        { }
        public List<PanelistCampaign> PanelistCampaignGet()
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get();
        }

        public List<PanelistCampaign> PanelistCampaignGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get(list);
        }
        public PanelistCampaign PanelistCampaignSave(PanelistCampaign Obj)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Save(Obj);
        }
        /// <summary>
        /// PortalUrl is passed by ref and overwritten with the procedure's output value, while the
        /// DataSet holds the result sets the procedure returns.
        /// </summary>
        public DataSet GetDOIReminderMailsData(ref string PortalUrl)
        {
            DataSet ds = new DataSet();
            try
            {
                // Create output parameter
                SqlParameter outPutParameter = new SqlParameter("@PortalUrl", SqlDbType.VarChar, 400);
                // Marked as output so the procedure can fill it; the declared size of 400 bounds
                // the URL text that comes back.
                outPutParameter.Direction = ParameterDirection.Output;

                // Command
                SqlCommand spCommand = new SqlCommand();
                spCommand.CommandType = CommandType.StoredProcedure;
                spCommand.CommandText = @"spGetDOIReminderMailsData";
                spCommand.Parameters.Add(outPutParameter);

                SqlHelper sh = new SqlHelper();
                // The output parameter is read only after this call, because ADO.NET fills output
                // values once the command has run.
                ds = sh.GetDataSet(spCommand);

                // SetValue
                PortalUrl = outPutParameter.Value.ToStringSafe();
            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }
    }
}
