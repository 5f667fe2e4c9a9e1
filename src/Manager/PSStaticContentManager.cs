/*
 * Static-content manager that uses only the inherited generic entity behaviour and adds no
 * members.
 */
namespace PMSBL.Manager
{
    using PMSBL.Entity;

    public class PSStaticContentManager : BaseParentChildEntity<PSStaticContent>
    {
    }
}
