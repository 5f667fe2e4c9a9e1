/*
 * Stores an email address, its encoded form and three retention values through sp_SaveDecodedMail,
 * and reports success as a bool.
 */
using System;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;

namespace PMSBL.Manager
{
    public class EmailDecodeManager
    {
        public bool SaveDecodedEmail(EmailDecode emailDecode)
        {
            bool status = false;
            try
            {
                // A null argument skips the database and returns false. Otherwise the result is
                // whatever SqlHelper.ExecuteQuery reports, and any exception is logged and also
                // yields false.
                if (emailDecode != null)
                {
                    SqlCommand cmd = new SqlCommand("sp_SaveDecodedMail");
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Email", emailDecode.Email);
                    cmd.Parameters.AddWithValue("@EncodedMail", emailDecode.EncodedMail);
                    cmd.Parameters.AddWithValue("@ThirtyDaysRetention", emailDecode.ThirtyDaysRetention);
                    cmd.Parameters.AddWithValue("@sixtyDaysRetention", emailDecode.SixtyDaysRetention);
                    cmd.Parameters.AddWithValue("@ninetyDaysRetention", emailDecode.NinetyDaysRetention);
                    status = new SqlHelper().ExecuteQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return status;
        }
    }
}
