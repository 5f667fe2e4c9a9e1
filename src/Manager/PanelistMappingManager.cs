/*
 * Manages panelist mapping records through the generic base entity manager, listing audit and
 * active-flag columns for exclusion on both reads and writes. Each public method sets
 * AppendGetSetAfterProcName before delegating to the base, and saving reduces the base result to a
 * success flag.
 */
using PMSDAL;
using System.Collections.Generic;
using PMSBL.Entity;

namespace PMSBL.Manager
{
    public class PanelistMappingManager:BaseParentChildEntity<PanelistMapping>
    {
        public PanelistMappingManager()
        {
            // The same five audit and status fields are listed for both save and get exclusion.
            this.ExcludedFieldsForSave=new string[] {"CreatedDate", "ModifiedDate", "CreatedBy",
                       "ModifiedBy", "IsActive"};

            this.ExcludedFieldsForGet= new string[] {"CreatedDate", "ModifiedDate", "CreatedBy", 
                "ModifiedBy", "IsActive"};
        }

        public List<PanelistMapping> PanelistMappingGet()
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get();
        }

        public List<PanelistMapping> PanelistMappingGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return base.Get(list);
        }

        public bool PanelistMappingSave(PanelistMapping mappingObj)
        {
            this.AppendGetSetAfterProcName = true;

            var result = base.Save(mappingObj);
            // Success means the base returned an entity with a nonzero ID; a null result and an ID
            // of 0 both give false, so callers cannot tell them apart.
            if (result != null)
            {
                if (result.ID != 0)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

    }
}
