/*
 * Saves an Emails_SYMELOR record through the base class Save, setting AppendGetSetAfterProcName to
 * true first.
 */
using System;
using PMSBL.Entity;
using PMSDAL;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class EmailManager_SYMELOR : BaseParentChildEntity<Emails_SYMELOR>
    {
        public Emails_SYMELOR EmailSave(Emails_SYMELOR Object)
        {
            AppendGetSetAfterProcName = true;
            return Save(Object);
        }
    }
}
