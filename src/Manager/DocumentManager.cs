/*
 * Gives DocumentsLibrary records the inherited data access of BaseParentChildEntity without adding
 * members of its own.
 */
using PMSBL.Entity;
using PMSDAL;
using System.Data.SqlClient;


namespace PMSBL.Manager
{
    public class DocumentManager : BaseParentChildEntity<DocumentsLibrary>
    {      
    }
}
