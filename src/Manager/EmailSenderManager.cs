/*
 * Reads email sender records in two ways. The first is the base class Get, with or without
 * key-value filters. The second calls the dbo.EmailSenderGet stored procedure directly with a
 * single filter parameter. The three lookup methods build the same command and differ only in the
 * parameter they add, and each maps just the first returned row to an EmailSender.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL;
using PMSBL.Entity;
using PMSDAL;
using PMSBL.Entity.Report;

using System.Web;

using PMSBL.QueryString;


namespace PMSBL.Manager
{
    public class EmailSenderManager : BaseParentChildEntity<EmailSender>
    {

        public EmailSenderManager()
        {

        }

        public List<EmailSender> EmailSenderGet()
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            return this.Get();
        }

        public List<EmailSender> EmailSenderGet(List<KeyValuePair<string, object>> list)
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            return this.Get(list);
        }


        public EmailSender GetBySenderID(string ID)
        {
            SqlHelper datahelper = new SqlHelper();
            EmailSender retrunvalue = null;
            SqlCommand command = new SqlCommand("dbo.EmailSenderGet");
            command.CommandType = System.Data.CommandType.StoredProcedure;
            if (ID != null)
            {
                command.Parameters.Add(new SqlParameter("@ID", ID));
            }
            DataTable dt = datahelper.GetDataTable(command);
            if (dt != null && dt.Rows.Count > 0)
            {
                retrunvalue = dt.Rows[0].ConvertToEntity<EmailSender>();
            }
            return retrunvalue;
        }

        public EmailSender GetBySenderName(string SenderName)
        {
            SqlHelper datahelper = new SqlHelper();
            EmailSender retrunvalue = null;
            SqlCommand command = new SqlCommand("dbo.EmailSenderGet");
            command.CommandType = System.Data.CommandType.StoredProcedure;
            if (SenderName != null)
            {
                command.Parameters.Add(new SqlParameter("@SenderName", SenderName));
            }
            DataTable dt = datahelper.GetDataTable(command);
            if (dt != null && dt.Rows.Count > 0)
            {
                retrunvalue = dt.Rows[0].ConvertToEntity<EmailSender>();
            }
            return retrunvalue;
        }

        public EmailSender GetByEmail(string SenderEmail)
        {
            SqlHelper datahelper = new SqlHelper();
            EmailSender retrunvalue = null;
            SqlCommand command = new SqlCommand("dbo.EmailSenderGet");
            command.CommandType = System.Data.CommandType.StoredProcedure;
            if (SenderEmail != null)
            {
                command.Parameters.Add(new SqlParameter("@SenderEmail", SenderEmail));
            }
            DataTable dt = datahelper.GetDataTable(command);
            if (dt != null && dt.Rows.Count > 0)
            {
                retrunvalue = dt.Rows[0].ConvertToEntity<EmailSender>();
            }
            return retrunvalue;
        }

        
    }
}
