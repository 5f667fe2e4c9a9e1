/*
 * Wraps the inherited Get and Save calls for SelectionCriteria records, setting
 * AppendGetSetAfterProcName to true before each one so every call runs with that flag on.
 */
using System.Collections.Generic;
using PMSDAL;
using PMSBL.Entity;


namespace PMSBL.Manager
{
    public class SelectionCriteriaManager : BaseParentChildEntity<SelectionCriteria>
    {
        public SelectionCriteriaManager()
        {

        }
        public List<SelectionCriteria> SelectionCriteriaGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }
    
        public List<SelectionCriteria> SelectionCriteriaGet(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        public SelectionCriteria SelectionCriteriaSave(SelectionCriteria Obj)
        {
            AppendGetSetAfterProcName = true;
            // This assigns an inherited member, so the two names stay on the instance after the
            // call and later calls on this object see them unless they are reset.
            ExcludedFieldsForSave = new string[] { "IsActive", "ProjectID" };
            return Save(Obj, ExcludedFieldsForSave);
        }
    }
}
