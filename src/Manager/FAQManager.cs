/*
 * Reads FAQ entries either as entities through the filtered base class Get or as a raw DataTable
 * from the dbo.FAQGet procedure for one category.
 */
using System.Collections.Generic;
using PMSBL.Entity;
using System.Data.SqlClient;
using System.Data;
using PMSDAL;

namespace PMSBL.Manager
{
    public class FAQManager : BaseParentChildEntity<FAQ>
    {
        public FAQManager()
        {

        }
        public List<FAQ> GetFAQ(List<KeyValuePair<string, object>> list)
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            return this.Get(list);
        }

        /// <summary>
        /// No exception is caught here, so database errors reach the caller. On success, the empty
        /// table created first is replaced by the helper's result.
        /// </summary>
        public DataTable FAQGet(int faqCategoryID)
        {
            DataTable result = new DataTable();
            SqlParameter[] sqlParam = new SqlParameter[] 
                { 
                    new SqlParameter("@FAQCategoryID", faqCategoryID)  
                };
            SqlCommand command = new SqlCommand("dbo.FAQGet");
            command.CommandType = System.Data.CommandType.StoredProcedure;
            command.Parameters.AddRange(sqlParam);
            var helper = new SqlHelper();
            result = helper.GetDataTable(command);
            return result;
        }

    }
}
