/*
 * Gives access to Module records through the inherited Get, with or without name/value filter
 * pairs. AppendGetSetAfterProcName is set to true before each call.
 */
using System.Collections.Generic;
using PMSBL.Entity;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class ModuleManager : BaseParentChildEntity<Module>
    {
        public ModuleManager() { }
		#region Get
		public List<Module> ModuleGet()
		{
			this.AppendGetSetAfterProcName = true;
			return Get();
		}
		public List<Module> ModuleGet(List<KeyValuePair<string, object>> list)
		{
			this.AppendGetSetAfterProcName = true;
			return Get(list);
		}
		#endregion
    }
}
