/*
 * Business wrapper for catalogue items. Reads and saves forward to the inherited generic Get and
 * Save, and each sets AppendGetSetAfterProcName on the instance first. Deletion skips the base
 * class and calls the dbo.PSCatalogDelete procedure directly through SqlHelper.
 */
namespace PMSBL.Manager
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using PMSBL.Entity;
    using PMSDAL;
    using PMSLIB;

    public class PSCatalogueManager : BaseParentChildEntity<PSCatalog>
    {
        /// <summary>
        /// MarketName is left out of the save. The method returns true only when Save gives back an
        /// entity whose ID is not 0, so both a null result and an ID of 0 give false.
        /// </summary>
        public bool SavePSCatalog(PSCatalog psCatalog)
        {
            ExcludedFieldsForSave = new string[] { "MarketName" };
            AppendGetSetAfterProcName = true;
            PSCatalog result = Save(psCatalog, ExcludedFieldsForSave);

            if (result != null)
            {
                if (result.ID != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public List<PSCatalog> PSCatalogAllGet()
        {
            AppendGetSetAfterProcName = true;
            return Get();
        }

        public List<PSCatalog> PSCatalogGet(List<KeyValuePair<string, Object>> list)
        {
            AppendGetSetAfterProcName = true;
            return Get(list);
        }

        public PSCatalog PSCatalogValueGet(int ID)
        {
            AppendGetSetAfterProcName = true;
            var collection = Get(ID);
            return collection;
        }

        /// <summary>
        /// Returns true as soon as the procedure call returns without throwing, whatever the
        /// returned table holds. An exception is logged and gives false.
        /// </summary>
        public bool PSCatalogDelete(PSCatalog psCatalog)
        {
            bool blnResult = false;
            List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>();
            try
            {
                keyValues.Add(new KeyValuePair<string, string>("ID", psCatalog.ID.ToString()));
                SqlHelper sqlHelper = new SqlHelper();
                var dt_deletePSCatalog = sqlHelper.GetDataTable("dbo.PSCatalogDelete", keyValues);
                blnResult = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return blnResult;
        }

        /// <summary>
        /// Filters on ItemName alone; every other property of pscatalog is ignored.
        /// </summary>
        public List<PSCatalog> PSCatalogValueGet(PSCatalog pscatalog)
        {
            AppendGetSetAfterProcName = true;
            return Get("ItemName", pscatalog.ItemName);
        }
    }
}
