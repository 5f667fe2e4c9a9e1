/*
 * Saves an integration field-constant entity through the base API_Save with a stored procedure the
 * caller names, then returns the saved entity's ID. A null excludedFields array is treated as an
 * empty one, and a null result or an ID of 0 comes back as 0.
 */
using System;
using System.Data.SqlClient;
using PMSDAL;
using PMSBL.Entity;

namespace PMSBL.Manager
{
    public class Integration_FieldConstantManager : BaseParentChildEntity<Integration_FieldConstants>
    {
        public int CallProcedure(Integration_FieldConstants apiFieldConstants, string stpName, string[] excludedFields)
        {
            if (excludedFields == null)
            {
                excludedFields = new string[] { };
            }
            AppendGetSetAfterProcName = true;
            var Id = API_Save(apiFieldConstants,stpName, excludedFields);
            if (Id == null || Id.ID == 0)
                return 0;
            else
                return Convert.ToInt32(Id.ID);
        }
    }
}
