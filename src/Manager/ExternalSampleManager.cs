/*
 * Stores and reads external vendor sample records for projects. ExternalSampleSave copies each
 * entity property into a parameter of dbo.ExternalSampleSave and returns the helper's scalar
 * result as a string. The two read methods return raw DataTables from their procedures. Every
 * method catches and logs its own exceptions, so a failure gives callers an empty string or an
 * empty table instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL;
using PMSBL.Entity;
using PMSDAL;
using PMSBL.Entity.Report;
using System.Transactions;
using System.Web;
using PMSLIB;
using PMSBL.QueryString;


namespace PMSBL.Manager
{
    public class ExternalSampleManager : BaseParentChildEntity<ExternalSample>,IDisposable
    {
        public ExternalSampleManager()
        {
            // Set once here rather than in each method, so it holds for every base-class operation
            // on this instance.
            AppendGetSetAfterProcName = true;
            // Registers a single child mapping that ties the ExternalSample property to the ID
            // column on both the parent and child side, with no child entity field name.
            List<ChildEntityInfo> ChildEntityInfoList = new List<ChildEntityInfo>()
             { 
                 new ChildEntityInfo() {ParentProperty=new FieldMapping(){EntityFieldName="ExternalSample",DatabaseFieldName="ID"},
                                                   ChildProperty = new FieldMapping(){EntityFieldName=null,DatabaseFieldName="ID"},
                                                   TableName = "ExternalSample" }
                    };
            this.ChildEntityInfoList = ChildEntityInfoList;
        }

        /// <summary>
        /// Returns an empty string when the entity is null or when the procedure call throws; the
        /// exception is logged, not rethrown.
        /// </summary>
        public string ExternalSampleSave(ExternalSample externalSample)
        {
            string retvalue = string.Empty;
            try
            {
                if (externalSample != null)
                {
                    // Parameter names mostly mirror property names. The exceptions are
                    // @ExternalVendorclientqualityfaillink, which takes clientqualityfail, and
                    // @ExternalVendorpanelduplicatelink, which takes panelduplicatelink.
                    SqlParameter[] sqlParam = new SqlParameter[] 
                    { 
                        new SqlParameter("@ExternalVendorId", externalSample.ExternalVendorId),
                        new SqlParameter("@SampleName", externalSample.SampleName),
                        new SqlParameter("@ExternalVendorCompletesLink", externalSample.ExternalVendorCompletesLink),
                        new SqlParameter("@ExternalVendorQuotaFullLink", externalSample.ExternalVendorQuotaFullLink),
                        new SqlParameter("@ExternalVendorTerminatesLink", externalSample.ExternalVendorTerminatesLink),
                        new SqlParameter("@ExternalVendorclientqualityfaillink", externalSample.clientqualityfail),
                        new SqlParameter("@ExternalVendorpanelduplicatelink", externalSample.panelduplicatelink),
                        new SqlParameter("@ResponseNeeded", externalSample.ResponseNeeded),
                        new SqlParameter("@StatusId", externalSample.StatusId),
                        new SqlParameter("@CreatedDate", externalSample.CreatedDate),
                        new SqlParameter("@CreatedBy", externalSample.CreatedBy),
                        new SqlParameter("@ModifiedDate", externalSample.ModifiedDate),
                        new SqlParameter("@ModifiedBy", externalSample.ModifiedBy),
                        new SqlParameter("@IsActive", externalSample.IsActive),
                        new SqlParameter("@ProjectId", externalSample.ProjectId),
                        new SqlParameter("@IsReverseSampling", externalSample.IsReverseSampling),
			            new SqlParameter("@PartnerUrl", externalSample.PartnerUrl),
                         new SqlParameter("@ProjectSampleId", externalSample.ProjectSampleId),
                         new SqlParameter("@UniqueidStatic", externalSample.UniqueidStatic),
                         new SqlParameter("@IsRedirectToPartner", externalSample.IsRedirectToPartner),
                         new SqlParameter("@CostPerInterview", externalSample.CostPerInterview)
                    };
                    SqlCommand command = new SqlCommand("dbo.ExternalSampleSave");
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.AddRange(sqlParam);
                    var helper = new SqlHelper();
                    // The helper already returns a string, so its result is passed back unchanged.
                    retvalue = helper.ExecuteScalar(command);
                    
                }
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return retvalue;
        }
        /// <summary>
        /// ProjectSampleID goes to dbo.ExternalSampleGet as a string pair. On any exception, the
        /// empty DataTable created at the start is what gets returned.
        /// </summary>
        public DataTable ExternalSampleGet(int ProjectSampleID)
        {
            System.Data.DataTable result = new System.Data.DataTable();
            try
            {
                List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
                param.Add(new KeyValuePair<string, string>("@ProjectSampleID", ProjectSampleID.ToString()));
                var helper = new SqlHelper();
                result = helper.GetDataTable("dbo.ExternalSampleGet", param);
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return result;
        }
        /// <summary>
        /// AddWithValue infers int parameters from VendorID and ProjectId. On success the table is
        /// returned from inside the try; the final return runs only after a logged exception and
        /// gives back the empty table.
        /// </summary>
        public System.Data.DataTable GetExternalVendorSampleDetails(int VendorID, int ProjectId)
        {
            System.Data.DataTable result = new System.Data.DataTable();
            try
            {
                var helper = new SqlHelper();
                SqlCommand command = new SqlCommand("dbo.GetExternalVendorSampleDetails");
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@VendorID", VendorID);
                command.Parameters.AddWithValue("@ProjectId", ProjectId);
                result = helper.GetDataTable(command);
                return result;
            }
            catch (Exception ex)
            {
                PMSLIB.ExceptionLogger.Log(ex);
            }
            return result;
        }
        public void Dispose()
        {
        }
    }
}
