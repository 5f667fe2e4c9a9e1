/*
 * Tests staff users, roles, role permissions and the group and module lookups through their
 * managers. Users come from TestData.NewUser with the password "Secret1", as the login checks
 * show, and roles from the local NewRole. Most tests follow one record through create, login or
 * lookup, edit and delete, checking each change in several read methods. The group, module and
 * module-group assertions depend on the starting rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using PMSDAL;
using Xunit;
using static PMSBL.Tests.TestData;

namespace PMSBL.Tests
{
    /// <summary>
    /// Staff users, roles with their modules, permissions and groups. Modules, module groups, user
    /// groups (3 "Bid Team" and 4 "Sales" handle RFPs) and roles and responsibilities are starting
    /// rows (db/data.sql).
    /// </summary>
    public class AdminUserTests
    {
        /// <summary>
        /// RoleSave returns the saved Role rather than a flag. A non-zero ID shows it was inserted;
        /// the unique name keeps runs from colliding.
        /// </summary>
        static Role NewRole(string moduleIds)
        {
            Role role = new RoleManager().RoleSave(new Role { RoleName = Unique("Role "), Description = "test role", ModuleIds = moduleIds, TemplateCategory = "Internal", IsActive = true });
            Assert.NotEqual(0, role.ID);
            return role;
        }

        [Fact]
        public void UserLogsInOnlyWithTheRightPassword()
        {
            Role role = NewRole("1");
            UserManager manager = new UserManager();
            User user = NewUser(1, role.ID);
            // A match returns a list holding the user, with the role's name and template category
            // filled in. No match returns null, not an empty list.
            User loggedIn = manager.UserGetByIdPassword(user.Email, "Secret1").Single();
            Assert.Equal(user.ID, loggedIn.ID);
            Assert.Equal(role.RoleName, loggedIn.RoleName);
            Assert.Equal("Internal", loggedIn.RoleTemplateCategory);
            // The password check is case-sensitive: "secret1" does not match "Secret1".
            Assert.Null(manager.UserGetByIdPassword(user.Email, "secret1"));
            Assert.Null(manager.UserGetByIdPassword(user.Email, "Wrong"));

            Assert.Contains(manager.UsersGet(), u => u.ID == user.ID);
            Assert.Contains(manager.FilterUsersGet(), u => u.ID == user.ID);
            Assert.Equal(user.ID, manager.UsersGet(Filter("RoleID", role.ID)).Single().ID);
            // CheckRoleUserRelation is true while any user holds the role and false once that user
            // is deleted, as shown at the end of this test.
            Assert.True(manager.CheckRoleUserRelation(role.ID));
            // SaveUser refuses a second user with an email that is already in use and returns
            // false.
            Assert.False(new UserManager().SaveUser(new User { FirstName = "Twin", Email = user.Email, Password = "x", IsActive = true }));

            user.LastName = "Renamed";
            // With a null password the update keeps the stored one, so the login below with
            // "Secret1" still succeeds.
            user.Password = null;
            Assert.True(manager.SaveUser(user));
            Assert.Equal("Renamed", manager.UserGetByIdPassword(user.Email, "Secret1").Single().LastName);

            // After Deleteuser the email lookup returns null and login fails.
            Assert.True(manager.Deleteuser(user.ID));
            Assert.Null(manager.UsersGet(user.Email));
            Assert.Null(manager.UserGetByIdPassword(user.Email, "Secret1"));
            Assert.False(manager.CheckRoleUserRelation(role.ID));
        }

        [Fact]
        public void ExpiredPasswordIsReplacedByANewOne()
        {
            UserManager manager = new UserManager();
            User user = NewUser();
            Assert.True(manager.CheckPassword(user.ID, "Secret1"));
            Assert.False(manager.CheckPassword(user.ID, "Other"));

            // PasswordExpiry returns a message rather than a flag. Reusing the current password is
            // refused and nothing changes; a different one is stored, so "Secret2" then passes
            // both checks.
            Assert.Equal("New password must differ from the current password", manager.PasswordExpiry(user.ID, "Secret1"));
            Assert.Equal("Password changed", manager.PasswordExpiry(user.ID, "Secret2"));
            Assert.True(manager.CheckPassword(user.ID, "Secret2"));
            Assert.NotNull(manager.UserGetByIdPassword(user.Email, "Secret2"));
        }

        [Fact]
        public void BidExecutivesAreTheUsersOfTheRfpGroups()
        {
            UserManager manager = new UserManager();
            // NewUser(3) puts the user in group 3, an RFP group, so only that user is listed as a
            // bid executive. NewUser(2) puts the user in "Project Management".
            User executive = NewUser(3);
            User other = NewUser(2);
            Assert.Contains(manager.FillbidexecutivenamefromDB(), u => u.ID == executive.ID);
            Assert.DoesNotContain(manager.FillbidexecutivenamefromDB(), u => u.ID == other.ID);
            Assert.Contains(manager.FillbidexecutiveByGroupname().Select(), r => Convert.ToInt32(r["ID"]) == executive.ID && r["GroupName"].ToString() == "Bid Team");
            Assert.Equal("Project Management", manager.GroupNameSelectByUserId(other.ID).Rows[0]["GroupName"]);

            // Both UserManager and RoleManager list all four starting user groups.
            Assert.Equal(4, manager.GetGroupName().Rows.Count);
            RoleManager roles = new RoleManager();
            Assert.Equal(4, roles.GetGroupName().Rows.Count);
            // GetGroupNameRFP returns only the groups marked for RFPs, in the order Bid Team,
            // Sales.
            Assert.Equal(new[] { "Bid Team", "Sales" }, roles.GetGroupNameRFP().Select().Select(r => r["GroupName"].ToString()));
            Assert.Contains(roles.GetGroupNameOnly().Select(), r => r["GroupName"].ToString() == "Administrators");
        }

        [Fact]
        public void HealthSightUserIsSavedApart()
        {
            string email = Unique("hs") + "@pms.local";
            UserManager manager = new UserManager();
            // SaveHsUser writes to the separate HSuser table, which is checked with direct SQL.
            // ExecuteScalar returns the count as a string, so one row reads "1".
            Assert.True(manager.SaveHsUser(new User { FirstName = "HS", Email = email, Password = "pw", RoleName = "Client", IsActive = true }));
            SqlCommand count = new SqlCommand("SELECT COUNT(*) FROM HSuser WHERE Email = @Email AND RoleName = 'Client'");
            count.Parameters.AddWithValue("@Email", email);
            Assert.Equal("1", new SqlHelper().ExecuteScalar(count));

            string staff = Unique("staff") + "@pms.local";
            // An ordinary staff user is saved through SaveUser and found by email in the users
            // list.
            Assert.True(manager.SaveUser(new User { FirstName = "Staff", LastName = "Tester", Email = staff, Password = "pw", IsActive = true }));
            Assert.Single(manager.UsersGet(staff));
        }

        [Fact]
        public void RoleKeepsTheModulesItIsSavedWith()
        {
            RoleManager manager = new RoleManager();
            // The module list "3, 1," is normalised on save: spaces and the trailing comma are
            // dropped and the ids are sorted, giving "1,3".
            Role role = NewRole("3, 1,");
            Assert.Equal("1,3", role.ModuleIds);
            Assert.Equal("1,3", manager.RolesGet(Filter("ID", role.ID)).Single().ModuleIds);
            // ModuleGet filtered by RoleId returns the role's modules, here in the order Users,
            // Markets.
            Assert.Equal(new[] { "Users", "Markets" }, new ModuleManager().ModuleGet(Filter("RoleId", role.ID)).Select(m => m.ModuleName));

            // RoleSave on a role that already has an ID updates it, replacing its module list with
            // "9".
            role.ModuleIds = "9";
            role.Description = "changed";
            manager.RoleSave(role);
            Role saved = manager.RolesGet(Filter("ID", role.ID)).Single();
            Assert.Equal("9", saved.ModuleIds);
            Assert.Equal("changed", saved.Description);
            Assert.Contains(manager.RolesGet(), r => r.ID == role.ID);
            Assert.Contains(new UserManager().GetUserRole().Select(), r => r["RoleName"].ToString() == role.RoleName);

            Assert.True(manager.DeleteRole(role.ID));
            // RolesGet can return null, so an empty list stands in before checking the deleted
            // role is gone.
            Assert.DoesNotContain(manager.RolesGet() ?? new List<Role>(), r => r.ID == role.ID);
        }

        [Fact]
        public void PermissionIsOneRowPerRoleAndModule()
        {
            Role role = NewRole("1,2");
            RolePermissionManager manager = new RolePermissionManager();
            // A second save for the same role and module updates the one row instead of adding
            // another. Single finds one row with CanEdit true.
            Assert.True(manager.RolePermissionSave(new RolePermission { RoleId = role.ID, ModuleId = 2, CanView = true, IsActive = true }));
            Assert.True(manager.RolePermissionSave(new RolePermission { RoleId = role.ID, ModuleId = 2, CanView = true, CanEdit = true, IsActive = true }));
            RolePermission permission = manager.RolePermissionGet(Filter("RoleId", role.ID)).Single();
            Assert.True(permission.CanEdit);
            Assert.Contains(manager.RolePermissionGet(), p => p.ID == permission.ID);

            Assert.Contains(new ModuleGroupManager().ModuleGroupGet(), g => g.GroupName == "Administration");
            // Module group 4 in the starting rows is "Bids".
            Assert.Equal("Bids", new ModuleGroupManager().ModuleGroupGet(Filter("ID", 4)).Single().GroupName);
            Assert.Contains(new ModuleManager().ModuleGet(), m => m.ModuleName == "Reports" && m.ModuleGroupId == 3);
            Assert.Contains(new RoleAndResponsibilityManager().GetRolesandResponsibility().Select(), r => r["RolesAndResponsibilities"].ToString() == "Data processing");
        }
    }
}
