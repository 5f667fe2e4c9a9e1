/*
 * Holds an application user's name, login e-mail, password text, and role and group data as a
 * serializable record.
 */
using System;

namespace PMSBL.Entity
{
    /// <summary>
    /// Application user.
    /// </summary>
    [Serializable]
    public class User : BaseEntity
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// The id that Enumerations.RoleType values, such as SuperAdmin (1), are compared with.
        /// </summary>
        public int RoleID { get; set; }
        public int GroupId { get; set; }
        public string RoleName { get; set; }
        public string RoleTemplateCategory { get; set; }
        public string SmTeamMemberName { get; set; }
    }
}
