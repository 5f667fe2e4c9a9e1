/*
 * Adds an empty parameterless constructor to this partial manager class, so all setup comes from
 * the BaseParentChildEntity base.
 */
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public partial class HybrideCriteriaExpressionElementsManager : BaseParentChildEntity<HybrideCriteriaExpressionElements>
    {
        public HybrideCriteriaExpressionElementsManager()
        {

        }
    }
}
