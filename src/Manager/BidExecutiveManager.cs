/*
 * Reads every row of the BidExecutive table through a SQL helper and returns the rows as a list of
 * BidExecutive objects.
 */
using System;
using System.Collections.Generic;
using PMSDAL;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;

namespace PMSBL.Manager
{
    public class BidExecutiveManager : BaseParentChildEntity<BidExecutive>
    {

        public BidExecutiveManager()
        {
            
        }

        public List<BidExecutive> GetExecutiveList()
        {
            List<BidExecutive> BidExecutivelist = new List<BidExecutive>();
            DataTable dt = new DataTable();
            try
            {

                // The query has no filter, so the result holds every row in the table.
                SqlCommand cmd = new SqlCommand("Select * from BidExecutive");
                
                // The helper fills a DataTable, and ConvertToList turns that table into the typed
                // list.
                BidExecutivelist = MyExtensionMethods.ConvertToList<BidExecutive>(new SqlHelper().GetDataTable(cmd));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return BidExecutivelist;

        }
    }
}
