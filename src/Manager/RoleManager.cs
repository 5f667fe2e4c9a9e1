/*
 * Manages roles through the parent-child base class and a few direct stored-procedure calls. The
 * constructor registers Module as a many-to-many child of a role. The role get and save methods
 * turn on AppendGetSetAfterProcName before calling the inherited Get or Save. The group lookups
 * run a named procedure through SqlHelper, log any exception, and then return whatever DataTable
 * they hold.
 */
using BL = PMSBL;
using PMSDAL;
using PMSLIB;
using PMSBL.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class RoleManager : BaseParentChildEntity<Role>
    {
        public RoleManager()
        {
            //adding the child entities
            List<ChildEntityInfo> childEntityInfoList = new List<ChildEntityInfo>();
            // A role's RoleModule property is filled from Module rows through a many-to-many link.
            // ModuleId on the link is matched to the module ID.
            childEntityInfoList.Add(new ChildEntityInfo
            {
                ParentProperty = new FieldMapping { EntityFieldName = "RoleModule", DatabaseFieldName = "ID" },
                ChildProperty = new FieldMapping { EntityFieldName = null, DatabaseFieldName = "ID" },
                TableName = "Module", IsManytoManyRelation = true,
                ManytoManyChildProperty = new FieldMapping { EntityFieldName = "ID", DatabaseFieldName = "ModuleId" }
            });

            ChildEntityInfoList = childEntityInfoList;
        }
        public   List<Role> RolesGet()
        {
            // The flag is set on each call because it lives on the instance. This class never
            // resets it.
            this.AppendGetSetAfterProcName = true;
            return Get();
        }

        /// <summary>
        /// The key/value pairs are handed to the inherited Get as its search criteria.
        /// </summary>
        public List<Role> RolesGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return Get(list);
        }

        public Role RoleSave(Role role)
        {
            this.AppendGetSetAfterProcName = true;
            Role roleEntity = new Role();
            // The returned role is whatever the inherited Save gives back. That may be null, so
            // callers should check it.
            roleEntity = this.Save(role);
            if (roleEntity != null)
            {
                int roleId = roleEntity.ID;
            }
            return roleEntity;
        }
       /// <summary>
       /// Runs RoleDelete with the role ID passed as a string parameter named "ID". Returns true
       /// when the call finishes without an exception, and false after logging one.
       /// </summary>
       public bool DeleteRole(int RoleId)
        {
            bool isSucess = false;
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            try
            {
                list.Add(new KeyValuePair<string, string>("ID", RoleId.ToString()));
                SqlHelper helper = new SqlHelper();
                DataTable dt = helper.GetDataTable("dbo.RoleDelete", list);
                isSucess = true;
            }
            catch (Exception ex)
            {
                isSucess = false;
                ExceptionLogger.Log(ex);
            }
            return isSucess;

        }
       public DataTable GetGroupName()
       {
           // If the call throws, this empty table with no columns is what gets returned.
           DataTable dt = new DataTable();
           try
           {                               
               //Create SQL Cmd - Executing "UserGroupsGet"
               SqlCommand cmd = new SqlCommand("UserGroupsGet");
               cmd.CommandType = CommandType.StoredProcedure;               
               //Execute Query
               dt = new SqlHelper().GetDataTable(cmd);
           }
           catch (Exception ex)
           {
               ExceptionLogger.Log(ex);
           }

           return dt;
       }

       public DataTable GetGroupNameRFP()
       {
           // Same pattern as GetGroupName but runs UserGroupsGetRFP. On failure it returns an
           // empty table.
           DataTable dt = new DataTable();
           try
           {
               //Create SQL Cmd - Executing "UserGroupsGetRFP"
               SqlCommand cmd = new SqlCommand("UserGroupsGetRFP");
               cmd.CommandType = CommandType.StoredProcedure;
               //Execute Query
               dt = new SqlHelper().GetDataTable(cmd);
           }
           catch (Exception ex)
           {
               ExceptionLogger.Log(ex);
           }

           return dt;
       }

       public DataTable GetGroupNameOnly()
       {
           // Same pattern again with GetGroupNameOnly. A failure leaves this empty table as the
           // result.
           DataTable dt = new DataTable();
           try
           {
               //Create SQL Cmd - Executing "GetGroupNameOnly"
               SqlCommand cmd = new SqlCommand("GetGroupNameOnly");
               cmd.CommandType = CommandType.StoredProcedure;
               //Execute Query
               dt = new SqlHelper().GetDataTable(cmd);
           }
           catch (Exception ex)
           {
               ExceptionLogger.Log(ex);
           }

           return dt;
       }
    }
    /// <summary>
    /// Holds only an empty constructor and declares no other members.
    /// </summary>
    public class sampleonlysave
    {
        public sampleonlysave()
        { }
    }
}
