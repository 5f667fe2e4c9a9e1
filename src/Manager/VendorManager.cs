/*
 * Serves vendor and partner data to the business layer. Vendors are read and saved through the
 * inherited Get and Save. Helper methods run stored procedures through SqlHelper and turn each
 * result row into a string pair built from its first two columns, typically an id and a name. The
 * "po_mode" app setting decides whether partners come from a project-specific procedure or from
 * the general partner list. Only DeleteVendor catches exceptions; every other method lets database
 * errors reach the caller.
 */
using System;
using System.Collections.Generic;
using PMSBL.Entity;
using PMSLIB;
using System.Data.SqlClient;
using System.Data;
using PMSDAL;
namespace PMSBL.Manager
{
    public class VendorManager : BaseParentChildEntity<Vendor>
    {
        public VendorManager() { }
        /// <summary>
        /// Stores the given procedure name in the inherited CustomProcedure field.
        /// </summary>
        public VendorManager(string SpName)
        {
            CustomProcedure = SpName;
        }
      
        /// <summary>
        /// Each row becomes the pair (column 0, column 1) as strings, in row order. A null table
        /// gives an empty list.
        /// </summary>
        public List<KeyValuePair<string, string>> GetSeedValue()
        {
            List<KeyValuePair<string, string>> kvpObject = new List<KeyValuePair<string, string>>();

            SqlHelper dp = new SqlHelper();
            SqlCommand cm = new SqlCommand("dbo.VendorIdNameGet");
            cm.CommandType = CommandType.StoredProcedure;
            DataTable dt = dp.GetDataTable(cm);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    kvpObject.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
                }
            }
            return kvpObject;
        }

        public List<KeyValuePair<string, string>> getpartners(string projectid)
        {
            // The "po_mode" key must be present, because ToString is called on the setting's
            // value. The comparison below is an exact, case-sensitive match on "ON", so "on" takes
            // the else branch.
            string _po_mode = System.Configuration.ConfigurationManager.AppSettings["po_mode"].ToString();
            List<KeyValuePair<string, string>> kvpObject = new List<KeyValuePair<string, string>>();
            if (_po_mode == "ON")
            {
                SqlHelper dp = new SqlHelper();
                SqlCommand cm = new SqlCommand("dbo.usp_Get_po_patnername");
                cm.CommandType = CommandType.StoredProcedure;
                cm.Parameters.Add(new SqlParameter("@Projectid", projectid));
                DataTable dt = dp.GetDataTable(cm);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        kvpObject.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
                    }
                }
                return kvpObject;
            }
            else
            {
                // When po_mode is not "ON", the project id is ignored and the general partner list
                // is returned instead.
                kvpObject = GetSeedValueOfPartners(0);
                return kvpObject;
            }
            }

        public List<KeyValuePair<string, string>> GetSeedValueOfPartners(int MarketId)
        {
            List<KeyValuePair<string, string>> kvpObject = new List<KeyValuePair<string, string>>();
            
            SqlHelper dp = new SqlHelper();
            SqlCommand cm = new SqlCommand("dbo.PartnersIdNameGet");
            cm.CommandType = CommandType.StoredProcedure;
            cm.Parameters.Add(new SqlParameter("@MarketId", null));
            DataTable dt = dp.GetDataTable(cm);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    kvpObject.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
                }
            }
            return kvpObject;
        }

        /// <summary>
        /// Returns the same procedure name that GetSeedValue calls, without the "dbo." schema
        /// prefix.
        /// </summary>
        public static string GetSPNameGroup1
        {
            get
            {
                return "VendorIdNameGet";
            }

        }
        /// <summary>
        /// Gets the Vendor objects
        /// </summary>
        /// 
        /// <returns>A list of Vendor objects</returns>
        public List<Vendor> VendorGet()
        {
            this.AppendGetSetAfterProcName = true;
            return this.Get();
        }

        /// <summary>
        /// Saves the vendor object
        /// </summary>
        /// <param name="vendor" type="Vendor">
        ///     <para>
        ///         The updated vendor object
        ///     </para>
        /// </param>
        /// <returns>True - if the call succeeds 
        /// False - if the call fails</returns>
        public bool SaveVendor(Vendor vendor)
        {
            this.AppendGetSetAfterProcName = true;
            // A saved vendor whose ID is still 0 is reported as failure. Any nonzero ID counts as
            // success.
            if (Save(vendor).ID == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Delete a Vendor
        /// </summary>
        /// <param name="vendor"></param>
        /// <returns>True if successful
        /// False in case of failure</returns>
        public bool DeleteVendor(Vendor vendor)
        {
            bool status = false;
            // Besides the ID, the delete passes the vendor's ModifiedDate and ModifiedBy. The
            // result is whatever ExecuteQuery returns, or false if it throws.
            SqlParameter[] param ={ new SqlParameter("@ID", vendor.ID)
									
									 ,new SqlParameter("@ModifiedDate", vendor.ModifiedDate)
									,new SqlParameter("@ModifiedBy", vendor.ModifiedBy)
                                    };
            SqlCommand cm = new SqlCommand("dbo.VendorDelete");
            cm.CommandType = CommandType.StoredProcedure;

            cm.Parameters.AddRange(param);
            try
            {
                status = new SqlHelper().ExecuteQuery(cm);
            }
            catch (Exception ex)
            {

                ExceptionLogger.Log(ex);
            }
            return status;
        }
        /// <summary>
        /// Vendor Search by name
        /// </summary>
        public List<Vendor> VendorSearchByName(List<KeyValuePair<string, object>> list)
        {
            // This method does not set AppendGetSetAfterProcName. It runs with whatever value the
            // instance already holds, for example true after VendorGet.
            return Get(list);
           
        }
        /// <summary>
        /// Get Utm Source Details.
        /// </summary>
        public List<KeyValuePair<string, string>> GetUtmSourceDetails()
        {
            List<KeyValuePair<string, string>> kvpObject = new List<KeyValuePair<string, string>>();
            SqlHelper dp = new SqlHelper();
            SqlCommand cm = new SqlCommand("dbo.GetUtmSourceMedium");
            cm.CommandType = CommandType.StoredProcedure;
            // The procedure returns two result sets: sources are read from the first table here,
            // and mediums from the second in GetUtmMediumDetails. Each method runs the procedure
            // again on its own.
            DataTable dt = dp.GetDataSet(cm).Tables[0];
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    kvpObject.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
                }
            }
            return kvpObject;
        }

        /// <summary>
        /// Get Utm Medium Details.
        /// </summary>
        public List<KeyValuePair<string, string>> GetUtmMediumDetails()
        {
            List<KeyValuePair<string, string>> kvpObject = new List<KeyValuePair<string, string>>();
            SqlHelper dp = new SqlHelper();
            SqlCommand cm = new SqlCommand("dbo.GetUtmSourceMedium");
            cm.CommandType = CommandType.StoredProcedure;
            DataTable dt = dp.GetDataSet(cm).Tables[1];
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    kvpObject.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
                }
            }
            return kvpObject;
        }

        /// <summary>
        /// Get project id existance.
        /// </summary>
        public List<KeyValuePair<string, string>> isprojectexist(string projectid)
        {
            List<KeyValuePair<string, string>> kvpObject = new List<KeyValuePair<string, string>>();
            SqlHelper dp = new SqlHelper();
            SqlCommand cm = new SqlCommand("dbo.usp_projectexist");
            cm.CommandType = CommandType.StoredProcedure;
            cm.Parameters.Add(new SqlParameter("@pid", projectid));
            DataTable dt = dp.GetDataTable(cm);
            // The list is filled only when the first column of the first row converts to 1 through
            // ToIntSafe. Each row then maps column 0 to itself; for example, a single row holding
            // 1 yields [("1","1")], while any other value yields an empty list.
            if (dt.Rows[0].ItemArray[0].ToIntSafe() == 1)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    kvpObject.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[0].ToString()));
                }
            }
            return kvpObject;
        }
    }

}
