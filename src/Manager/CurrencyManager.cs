/*
 * Loads the currency options from dbo.spbindcurrencydropdownlist and maps them to Currency
 * entities with the base class's ConvertToEntityList.
 */
using System.Collections.Generic;
using PMSBL.Entity;
using PMSDAL;
using System.Data;
using System.Data.SqlClient;

namespace PMSBL.Manager
{
    public class CurrencyManager : BaseParentChildEntity<Currency>
    {
        public List<Currency> Loadcurrencydropdown()
        {
            List<Currency> lst = new List<Currency>();

            DataTable dt = new DataTable();
            SqlHelper obj = new SqlHelper();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure; 
            cmd.CommandText = "dbo.spbindcurrencydropdownlist";          
            dt = obj.GetDataTable(cmd);

            // A null or empty table gives an empty list; exceptions are not caught here.
            if (dt != null && dt.Rows.Count > 0)
            {
                lst = ConvertToEntityList<Currency>(dt);
            }
            return lst;
        }
    }
}
