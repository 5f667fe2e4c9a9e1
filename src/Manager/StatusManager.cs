/*
 * Exposes the inherited entity operations for Status and adds nothing of its own.
 */
#region Namespaces


using PMSBL.Entity;

#endregion Namespaces

namespace PMSBL.Manager
{
    public class StatusManager : BaseParentChildEntity<Status>
    {
        public StatusManager()
        {
        }
    }
}
