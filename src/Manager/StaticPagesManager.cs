/*
 * Manages static page records. Saves and filtered reads go through the inherited entity helper,
 * while the page-name, page-ID and delete calls go to PMSDAL.SqlHelper directly. The constructor
 * configures the instance: it lists entity fields left out of saves and describes how the Market
 * and Country properties link to child tables, so every later call on that instance relies on this
 * setup. The inherited-call wrappers set AppendGetSetAfterProcName first, and the direct calls
 * pass string key/value pairs.
 */
#region NameSpaces

using System;
using System.Collections.Generic;

using PMSBL.Entity;

#endregion NameSpaces

namespace PMSBL.Manager
{
    public class StaticPagesManager : BaseParentChildEntity<StaticPages>
    {
        #region Constructor

        public StaticPagesManager()
        {
            // These four fields are left out when the entity is saved; SaveStaticPages passes this
            // same array to Save.
            this.ExcludedFieldsForSave = new string[] { "CreatedByName", "LanguageName", "Display", "LanguageCulture" };

            //////define child entity informations
            var lstCareerEntityInfo = new List<ChildEntityInfo> {
                /*Child entity information of all mutually exclusive child properties*/
                new ChildEntityInfo { ParentProperty = new FieldMapping { EntityFieldName = "Market", DatabaseFieldName = "MarketID" }, ChildProperty = new FieldMapping { EntityFieldName = "ID", DatabaseFieldName = "ID" }, TableName = "Market" },
                new ChildEntityInfo { ParentProperty = new FieldMapping { EntityFieldName = "Country", DatabaseFieldName = "CountryID" }, ChildProperty = new FieldMapping { EntityFieldName = "ID", DatabaseFieldName = "ID" }, TableName = "Country" }
            };
            // Each mapping pairs a parent property with its database column (Market with MarketID,
            // Country with CountryID) and with the child's ID field and table name.
            this.ChildEntityInfoList = lstCareerEntityInfo;
        }

        #endregion Constructor

        #region Methods

        public bool SaveStaticPages(StaticPages staticPages)
        {
            this.AppendGetSetAfterProcName = true;
            var IsSavedSuccessfully = this.Save(staticPages, ExcludedFieldsForSave);
            // Success means Save returned an entity with a non-zero ID; null and ID 0 both count
            // as failure.
            if (IsSavedSuccessfully == null || (IsSavedSuccessfully != null && IsSavedSuccessfully.ID == 0))
                return false;
            return true;
        }

        public List<StaticPages> GetStaticPages(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get(list);
        }

        public List<StaticPages> StaticPagesGet()
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get();
        }

        /// <summary>
        /// Passes the single filter ParentID = 0 to the inherited Get.
        /// </summary>
        public List<StaticPages> ParentStaticPagesGet()
        {
            var list = new List<KeyValuePair<string, object>>();
            list.Add(new KeyValuePair<string, object>("ParentID", 0));
            this.AppendGetSetAfterProcName = true;
            return this.Get(list);
        }

        /// <summary>
        /// Returns only rows whose IsActive is true, through the same filtered Get.
        /// </summary>
        public List<StaticPages> StaticPagesGetPortal()
        {
            var list = new List<KeyValuePair<string, object>>();
            list.Add(new KeyValuePair<string, object>("IsActive", true));
            this.AppendGetSetAfterProcName = true;
            return this.Get(list);
        }

        /// <summary>
        /// Unlike the delete method, this lookup and StaticPagesByID have no try/catch, so helper
        /// or conversion exceptions reach the caller unlogged. The market ID and page name are
        /// passed as strings.
        /// </summary>
        public List<StaticPages> StaticPagesByPageName(string ID, string PageName)
        {
            var list = new List<KeyValuePair<string, string>>();

            {
                list.Add(new KeyValuePair<string, string>("MarketID", ID));
                list.Add(new KeyValuePair<string, string>("PageName", PageName));
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                return h.GetDataTable("StaticPagesGetPageName", list).ConvertToList<StaticPages>(); ;
            }
        }

        public List<StaticPages> StaticPagesByID(string ID, string PageId)
        {
            var list = new List<KeyValuePair<string, string>>();

            {
                list.Add(new KeyValuePair<string, string>("MarketID", ID));
                list.Add(new KeyValuePair<string, string>("PageID", PageId));
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                return h.GetDataTable("StaticPagesGetID", list).ConvertToList<StaticPages>(); ;
            }
        }

        /// <summary>
        /// This method will delete a static pages
        /// </summary>
        /// <param name="StaticPageId"></param>
        /// <returns></returns>
        public bool StaticPagesDelete(int StaticPageId)
        {
            bool isDeleted = false;
            var list = new List<KeyValuePair<string, string>>();
            try
            {
                list.Add(new KeyValuePair<string, string>("ID", StaticPageId.ToString()));
                PMSDAL.SqlHelper h = new PMSDAL.SqlHelper();
                // The returned table is not examined; isDeleted is true whenever the call
                // completes without throwing.
                var result = h.GetDataTable("dbo.StaticPagesDelete", list);
                isDeleted = true;
            }
            catch (System.Exception exception)
            {
                isDeleted = false;
                PMSLIB.ExceptionLogger.Log(exception);
            }
            return isDeleted;
        }

        #endregion Methods
    }
}
