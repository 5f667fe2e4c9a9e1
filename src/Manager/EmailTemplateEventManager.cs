/*
 * Lists email template events through the base class Get, either unfiltered or with key-value
 * filters.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using PMSBL;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class EmailTemplateEventManager : BaseParentChildEntity<EmailTemplateEvent>
    {
        public EmailTemplateEventManager()
        {
            // Set once in the constructor, so TableName is left out of every Get made through this
            // manager.
            ExcludedFieldsForGet = new string[] { "TableName" };
        }

        public List<EmailTemplateEvent> GetEmailTemplateEvent()
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            return this.Get();
        }

        public List<EmailTemplateEvent> GetEmailTemplateEvent(List<KeyValuePair<string, object>> list)
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            return this.Get(list);
        }

    }

    
}
