/*
 * Loads and saves account-entity data through named stored procedures run by SqlHelper, and turns
 * result rows into AccountEntity objects with the ConvertToEntity and ConvertToEntityList helpers
 * inherited from BaseParentChildEntity. Each method builds its own SqlHelper and command, so the
 * methods share no state and can be called in any order. The two read methods fall back to a
 * default entity or an empty list when no rows come back. The save method hands the procedure's
 * whole DataSet to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSBL.Entity;
using PMSDAL;

namespace PMSBL.Manager
{
    public class AccountEntityManager : BaseParentChildEntity<AccountEntity>
    {
        public AccountEntityManager()
        { }

        /// <summary>
        /// Returns only the first row of spLoadFieldsbasedonAccountEntity as an entity, ignoring
        /// any extra rows; when the table is null or empty the caller gets the freshly constructed
        /// AccountEntity rather than null.
        /// </summary>
        public PMSBL.Entity.AccountEntity autofillbasedonaccountentity(int accountentityid)
        {

            PMSBL.Entity.AccountEntity _accountentityentity = new PMSBL.Entity.AccountEntity();
            DataTable dt = new DataTable();
            List<KeyValuePair<string, string>> _params = new List<KeyValuePair<string, string>>();

            // The id travels as a string inside a key/value pair, so 42 is sent as "42".
            _params.Add(new KeyValuePair<string, string>("@accountentityid", accountentityid.ToStringSafe()));

            dt = new PMSDAL.SqlHelper().GetDataTable("dbo.spLoadFieldsbasedonAccountEntity", _params);

            if (dt != null && dt.Rows.Count > 0)
            {
                _accountentityentity = ConvertToEntity<PMSBL.Entity.AccountEntity>(dt.Rows[0]);
            }

            return _accountentityentity;
        }

        /// <summary>
        /// Returns every row of SPgetaccountentitydetails, which is called with no parameters; a
        /// null or empty table yields the empty list created here.
        /// </summary>
        public List<PMSBL.Entity.AccountEntity> FillaccountentityfromDB()
        {
            PMSBL.Entity.AccountEntity _accountentityentity = new PMSBL.Entity.AccountEntity();
            List<PMSBL.Entity.AccountEntity> _accountentityentitylist = new List<PMSBL.Entity.AccountEntity>();
            DataTable dt = new DataTable();

            SqlCommand cmd = new SqlCommand();
            PMSDAL.SqlHelper objSQLHelper = new PMSDAL.SqlHelper();

            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.CommandText = "dbo.SPgetaccountentitydetails";


            dt = objSQLHelper.GetDataTable(cmd);

            if (dt != null && dt.Rows.Count > 0)
            {
                _accountentityentitylist = ConvertToEntityList<PMSBL.Entity.AccountEntity>(dt);
            }

            return _accountentityentitylist;
        }
        /// <summary>
        /// Any exception is logged and then rethrown to the caller.
        /// </summary>
        public DataSet SaveRfpClient(AccountEntityRequest request)
        {
            DataSet ds = new DataSet();
            try
            {
                SqlCommand cmd = new SqlCommand();
                PMSDAL.SqlHelper objSQLHelper = new PMSDAL.SqlHelper();

                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.CommandText = "dbo.SaveRfpClientDetails";

                // Thirteen request values map one-to-one onto procedure parameters, with
                // PhoneNumber sent under the name @PhoneNo; each name must match a parameter of
                // SaveRfpClientDetails.
                SqlParameter[] _param = new SqlParameter[] {    new SqlParameter("@OriginParentName",request.OriginParentName),
                    new SqlParameter("@AccountManager",request.AccountManager),
                    new SqlParameter("@ADLead",request.ADLead),
                    new SqlParameter("@AccountFocus",request.AccountFocus),
                    new SqlParameter("@City",request.City),
                    new SqlParameter("@ClientName",request.ClientName),
                    new SqlParameter("@OfficeLocation",request.OfficeLocation),
                    new SqlParameter("@EmailId",request.EmailId),
                    new SqlParameter("@CreatedBy",request.CreatedBy),
                    new SqlParameter("@Region",request.Region),
                      new SqlParameter("@SalesOwner",request.SalesOwner),
                          new SqlParameter("@Designation",request.Designation),
                          new SqlParameter("@PhoneNo",request.PhoneNumber)
                };
                cmd.Parameters.AddRange(_param);
                // All result sets the procedure returns come back together in this DataSet.
                ds = objSQLHelper.GetDataSet(cmd);

            }
            catch (Exception ex)
            { PMSLIB.ExceptionLogger.Log(ex); throw; }
            return ds;
        }
    }
}
