/*
 * Defines thin managers for role permissions, module groups and countries over the inherited
 * entity base. Each method sets the inherited AppendGetSetAfterProcName flag to true just before
 * it delegates to the base Get or Save. Whatever that flag selects in the base therefore applies
 * to every call made here.
 */
using PMSBL.Entity;
using System.Collections.Generic;

namespace PMSBL.Manager
{
    public class RolePermissionManager : BaseParentChildEntity<PMSBL.Entity.RolePermission>
    {
        public RolePermissionManager()
        {
        }

        public List<RolePermission> RolePermissionGet()
        {

            this.AppendGetSetAfterProcName = true;
            return this.Get();
        }

        /// <summary>
        /// The key-value list is passed to the base Get exactly as the caller built it.
        /// </summary>
        public List<RolePermission> RolePermissionGet(List<KeyValuePair<string, object>> list)
        {

            this.AppendGetSetAfterProcName = true;
            return this.Get(list);
        }

        public bool RolePermissionSave(RolePermission rolePermissionObj)
        {
            this.AppendGetSetAfterProcName = true;
            this.Save(rolePermissionObj);
            // True comes back whenever Save completes without throwing.
            return true;
        }
    }

    public class ModuleGroupManager : BaseParentChildEntity<PMSBL.Entity.ModuleGroup>
    {
        public ModuleGroupManager()
        {
        }

        public List<ModuleGroup> ModuleGroupGet()
        {

            this.AppendGetSetAfterProcName = true;
            return this.Get();
        }

        public List<ModuleGroup> ModuleGroupGet(List<KeyValuePair<string, object>> list)
        {

            this.AppendGetSetAfterProcName = true;
            return this.Get(list);
        }
    }

    public class CountryManager : BaseParentChildEntity<PMSBL.Entity.Country>
    {
        public CountryManager()
        {
        }

        public List<Country> GetCountry()
        {

            this.AppendGetSetAfterProcName = true;
            return this.Get();
        }
    }
}
