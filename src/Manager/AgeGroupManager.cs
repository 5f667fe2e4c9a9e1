/*
 * Returns all age groups through the inherited Get, setting AppendGetSetAfterProcName first so
 * that Get runs with that option on.
 */
using PMSBL.Entity;
using PMSDAL;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class AgeGroupManager : BaseParentChildEntity<AgeGroup>
    {
        public AgeGroupManager()
        { }

        public List<AgeGroup> GetAgeGroup()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }
    }
}
