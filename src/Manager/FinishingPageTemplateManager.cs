/*
 * Saves and reads finishing page templates through the base class. It also loads template content
 * for one language as a DataTable from dbo.FinishingPageTemplateContentGet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class FinishingPageTemplateManager : BaseParentChildEntity<FinishingPageTemplate>,IDisposable
    {
        public FinishingPageTemplateManager()
        {
            
        }

        public bool FinishingPageTemplateSave(FinishingPageTemplate fpt)
        {
            // MarketID is left out of the save. The list is reassigned on each call, replacing
            // anything set earlier on this instance.
            ExcludedFieldsForSave = new string[] { "MarketID" };//// Set the Save Excluded Fields
            AppendGetSetAfterProcName = true;
            // A null result from Save counts as failure; any other returned object counts as
            // success.
            if (Save(fpt, ExcludedFieldsForSave) == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public List<FinishingPageTemplate> GetFinishingPageTemplate(List<KeyValuePair<string, object>> list)
        {
            //// Expects this set for AfterSave event.
            AppendGetSetAfterProcName = true;
            return this.Get(list);
        }
        public DataTable SurveyEndContentTemplateGet(int LanguageID)
        {
            List<KeyValuePair<string, string>> sqlParam = new List<KeyValuePair<string, string>>() 
                { 
                    new KeyValuePair<string, string>("@LanguageID", LanguageID.ToString())  
                };
            // A new helper is created for each call, and LanguageID is sent in its string form.
            return new SqlHelper().GetDataTable("dbo.FinishingPageTemplateContentGet", sqlParam);
        }

        public void Dispose()
        {
        }

    }
}
