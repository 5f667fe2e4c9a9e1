/*
 * Exposes the inherited data-access behaviour for QuestionType entities, adding no members.
 */
using PMSDAL;
using System.Data.SqlClient;
using PMSBL.Entity;

namespace PMSBL.Manager
{
    public class QuestionTypeManager : BaseParentChildEntity<PMSBL.Entity.QuestionType>
    {
       
    }
}
