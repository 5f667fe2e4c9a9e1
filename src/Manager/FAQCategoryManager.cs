/*
 * Lists FAQ categories through the base class Get, either unfiltered or filtered by the given
 * key-value pairs, turning on AppendGetSetAfterProcName before each call.
 */
using System.Collections.Generic;
using PMSBL.Entity;
using System.Data.SqlClient;
using PMSDAL;

namespace PMSBL.Manager
{
    public class FAQCategoryManager : BaseParentChildEntity<FAQCategory>
    {

        public FAQCategoryManager()
        {

        }
        public List<FAQCategory> GetFAQCategoy()
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            return this.Get();
        }

        public List<FAQCategory> GetFAQCategoy(List<KeyValuePair<string, object>> list)
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            return this.Get(list);
        }


    }
}
