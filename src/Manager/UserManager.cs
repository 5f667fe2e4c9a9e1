/*
 * Exposes user data to the rest of the business layer by two routes. One route passes key/value
 * filters or a User entity to the inherited Get and Save. The other builds stored procedure
 * commands directly and runs them through SqlHelper, shaping the result as a bool, a string, a
 * DataTable or a User list. Each inherited call is preceded by setting AppendGetSetAfterProcName
 * to true. ExcludedFieldsForGet and ExcludedFieldsForSave are instance fields, so a value set by
 * one method stays in place for later calls on the same manager. Most direct-SQL methods log any
 * exception through ExceptionLogger and return a default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using PMSBL.Entity;
using PMSLIB;
using PMSDAL;
using System.Data.SqlClient;
using System.Data;


namespace PMSBL.Manager
{
    public class UserManager : BaseParentChildEntity<User>
    {

        public UserManager()
        {
            // This is the default save exclusion for a new manager. SaveUser and SaveHsUser each
            // overwrite it with their own list.
            this.ExcludedFieldsForSave = new string[] { "RoleName" };
        }
        /// <summary>
        /// Any exception thrown by the library call is logged and swallowed, so nothing escapes to
        /// the caller.
        /// </summary>
        public void BLExceptionTestng()
        {
            try
            {
                PMSLIBCommon.ExceptionTestng();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            
        }

        /// <summary>
        /// Gets the User object for email and pwd 
        /// </summary>
        ///
        /// <returns>A list of User objects</returns>
        public List<User> UserGetByIdPassword(string email, string pwd)
        {
            // The filter names are passed as given to the inherited Get, which receives both email
            // and password as criteria in a single call.
            List<KeyValuePair<string, object>> param = new List<KeyValuePair<string, object>>();
            param.Add(new KeyValuePair<string, object>("Email", email));
            param.Add(new KeyValuePair<string, object>("Password", pwd));
            // Every inherited Get or Save in this class is preceded by setting this flag to true.
            this.AppendGetSetAfterProcName = true;
            return this.Get(param);
        }

        /// <summary>
        /// Gets the user object
        /// </summary>
        ///
        /// <returns>A list of User objects</returns>
        public List<User> UsersGet()
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get();
        }

        /// <summary>
        /// Gets the user object
        /// </summary>
        ///
        /// <returns>A list of User objects</returns>
        public List<User> FilterUsersGet()
        {
            // The exclusion list is never reset. Later Get calls on the same instance, such as
            // UsersGet, still omit these five fields.
            ExcludedFieldsForGet = new String[]{"CreatedDate", "ModifiedDate", "CreatedBy", "ModifiedBy", "IsActive"};
            this.AppendGetSetAfterProcName = true;
            return this.Get();
        }

        /// <summary>
        /// Gets the user object for email 
        /// </summary>
        ///
        /// <returns>A list of User objects</returns>
        public List<User> UsersGet(string email)
        {
            List<KeyValuePair<string, object>> param = new List<KeyValuePair<string, object>>();
            param.Add(new KeyValuePair<string, object>("Email", email));
            this.AppendGetSetAfterProcName = true;
            return this.Get(param);
        }

        /// <summary>
        /// Gets the user object for filters
        /// </summary>
        ///
        /// <returns>A list of User objects</returns>
        public List<User> UsersGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get(list);
        }

        /// <summary>
        /// Saves the user object
        /// </summary>
        ///
        /// <param name="user" type="User">
        ///     <para>
        ///         The updated user object
        ///     </para>
        /// </param>
        /// <returns>True - if the call succeeds 
        /// False - if the call fails</returns>
        public bool SaveUser(User user)
        {
            // This replaces the constructor's RoleName-only list. The same array is also passed
            // explicitly to Save.
            ExcludedFieldsForSave = new string[]{"RoleTemplateCategory" , "RoleName", "SmTeamMemberName" };
            this.AppendGetSetAfterProcName = true;
            User returnUser = this.Save(user, ExcludedFieldsForSave);
            // Success requires a non-null result with a nonzero ID. For example, a returned user
            // with ID 42 gives true, while ID 0 or null gives false.
            if (returnUser != null)
            {
                if (returnUser.ID != 0)
                    return true;
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// The ID is sent as a string and the returned table is ignored. True therefore means only
        /// that no exception was thrown, not that a row was deleted.
        /// </summary>
        public bool Deleteuser(int userId)
        {
            bool retVal = false;
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();

            try
            {
                param.Add(new KeyValuePair<string, string>("ID", userId.ToString()));
                SqlHelper sqlHelper = new SqlHelper();
                sqlHelper.GetDataTable("dbo.UserDelete", param);
                retVal = true;
            }
            catch (Exception ex)
            {
                retVal = false;
                ExceptionLogger.Log(ex);
            }

            return retVal;
        }


        /// <summary>
        /// Checks whether any user has the given role
        /// </summary>
        public bool CheckRoleUserRelation(int RoleId)
        {


            bool retVal = false;
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();

            try
            {
                // The parameter name here carries the "@" prefix, whereas Deleteuser passes "ID"
                // without it. SqlHelper receives each name exactly as written.
                param.Add(new KeyValuePair<string, string>("@RoleID", RoleId.ToString()));
                SqlHelper sqlHelper = new SqlHelper();
                DataTable dt = sqlHelper.GetDataTable("dbo.UserGet", param);
                // Any returned row means at least one user has the role. A null table, zero rows
                // or a logged exception all yield false, so a failed query looks the same as an
                // unused role.
                if (dt != null && dt.Rows.Count > 0)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }

            }
            catch (Exception ex)
            {
                retVal = false;
                ExceptionLogger.Log(ex);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the procedure's scalar result as a string. If the call throws, the exception is
        /// logged and string.Empty is returned.
        /// </summary>
        public string PasswordExpiry(int userId, string Password)
        {
            string _val = string.Empty;
            try
            {
                SqlParameter[] Param ={ new SqlParameter("@UserId", userId) 
                                        ,new SqlParameter("@Password", Password) 
                                       };
                SqlCommand Command = new SqlCommand("dbo.Passwordexipry");
                Command.CommandType = CommandType.StoredProcedure;
                Command.Parameters.AddRange(Param);
                

                SqlHelper sqlHelper = new SqlHelper();
                _val = sqlHelper.ExecuteScalar(Command);
                return _val;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return _val;
        }

        /// <summary>
        /// A match means the procedure returned at least one row for this user and password. No
        /// rows, a null table or an exception all give false.
        /// </summary>
        public bool CheckPassword(int UserId, string Pwd)
        {
            bool isMatch = false;
            try
            {
                SqlParameter[] Param ={ new SqlParameter("@UserId", UserId), new SqlParameter("@Password", Pwd) };
                SqlCommand Command = new SqlCommand("dbo.CheckPassword");
                Command.CommandType = CommandType.StoredProcedure;
                Command.Parameters.AddRange(Param);
                DataTable data = new SqlHelper().GetDataTable(Command);
                if (data != null && data.Rows.Count > 0)
                {
                    isMatch = true;
                }
                else
                {
                    isMatch = false;
                }
            }
            catch (Exception ex)
            {
                isMatch = false;
                ExceptionLogger.Log(ex);
            }
            return isMatch;
        }
        /// <summary>
        /// This method has no try/catch, so database errors propagate to the caller, unlike the
        /// neighbouring methods. With no rows it returns an empty list rather than null.
        /// </summary>
        public List<User> FillbidexecutivenamefromDB()
        {
            List<User> _objUSerttt = new List<User>();

            DataTable dt = new DataTable();
            SqlHelper objhelper = new SqlHelper();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "dbo.spgetbidexecutivename";

            dt = objhelper.GetDataTable(cmd);
            if (dt != null && dt.Rows.Count > 0)
            {
                _objUSerttt = this.ConvertToEntityList<User>(dt, null);
            }

            return _objUSerttt;

        }
        /// <summary>
        /// If the call throws, the caller receives the empty DataTable created above rather than
        /// null.
        /// </summary>
        public DataTable FillbidexecutiveByGroupname()
        {
            DataTable dt = new DataTable();
            try
            {

                SqlCommand cmd = new SqlCommand("spGetbidexecutiveGroupname");
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper objhelper = new SqlHelper();
                dt = objhelper.GetDataTable(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;

        }
        /// <summary>
        /// The user id is bound with AddWithValue, so its SQL type is inferred from the int
        /// argument.
        /// </summary>
        public DataTable GroupNameSelectByUserId(int UserId)
        {
            DataTable dt = new DataTable();
            try
            {

                SqlCommand cmd = new SqlCommand("GroupNameByUserId");
                cmd.Parameters.AddWithValue("@UserId", UserId);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper objhelper = new SqlHelper();
                dt = objhelper.GetDataTable(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;

        }
        public DataTable GetGroupName()
        {
            DataTable dt = new DataTable();
            try
            {

                SqlCommand cmd = new SqlCommand("UserGroupsGet");
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper objhelper = new SqlHelper();
                dt = objhelper.GetDataTable(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;

        }

        /// <summary>
        /// Save Hs User
        /// </summary>
        public bool SaveHsUser(User user)
        {
            // Redirects this save to the HSuser table; the previous table name is restored
            // afterwards, so a later SaveUser on the same manager writes to its own table.
            var previousTableName = TableName;
            TableName = "HSuser";

            // Unlike SaveUser, this list leaves out RoleName and includes ModifiedBy and
            // ModifiedDate, so the HSuser save sends a different set of fields.
            ExcludedFieldsForSave = new string[] { "RoleTemplateCategory","ModifiedBy","ModifiedDate"
                                                  , "SmTeamMemberName" };
            this.AppendGetSetAfterProcName = true;
            User returnUser = this.Save(user, ExcludedFieldsForSave);
            TableName = previousTableName;
            // Uses the same success rule as SaveUser: true only for a non-null result with a
            // nonzero ID.
            if (returnUser != null)
            {
                if (returnUser.ID != 0)
                    return true;
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Gets the user roles
        /// </summary>
        ///
        /// <returns>A table of user roles</returns>
        public DataTable GetUserRole()
        {
            // Follows the same pattern as the group lookups. An exception is logged and an empty
            // DataTable is returned.
            DataTable dt = new DataTable();
            try
            {

                SqlCommand cmd = new SqlCommand("dbo.getUserRoles");
                cmd.CommandType = CommandType.StoredProcedure;
                SqlHelper objhelper = new SqlHelper();
                dt = objhelper.GetDataTable(cmd);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;

        }
    }
}
