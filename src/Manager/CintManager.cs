/*
 * Looks up a project id for a unique id through a stored procedure and returns it as an encrypted
 * query-string value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSDAL;

namespace PMSBL.Manager
{
    public class CintManager
    {
        /// <summary>
        /// A scalar result such as 123 becomes "PID=123" and is then passed to
        /// EncryptedQueryString.Encrypt. If the lookup or the encryption throws, the inner catch
        /// logs it against the declaring type, and the method returns ProjectId as it stood at that
        /// point, which is the empty string when the lookup itself failed.
        /// </summary>
        public string GetProjetIdByUniqueId(string UniqueId)
        {
            string ProjectId = string.Empty;
            try
            {
                SqlParameter[] parameters = new SqlParameter[1]{
                                    new SqlParameter("@UniqueId",UniqueId)
                                    };
                SqlCommand cmd = new SqlCommand("API_GetProjectIdByUniqueId");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(parameters);
                SqlHelper helper = new SqlHelper();
                try
                {
                    ProjectId = helper.ExecuteScalar(cmd);
                    ProjectId = "PID=" + ProjectId;
                    ProjectId = PMSLIB.EncryptedQueryString.Encrypt(ProjectId);
                }

                catch (Exception ex)
                {
                    ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return ProjectId;
        }
    }
}
