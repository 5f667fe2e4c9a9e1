/*
 * Reads and saves selection-criteria-others records. Most methods delegate to the inherited
 * generic Get and Save, and one calls a stored procedure directly that also takes a project quota
 * monitor's name. Each delegating method sets AppendGetSetAfterProcName on the instance first.
 * Nothing resets the flag, so it stays true for later calls on the same object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PMSLIB;
namespace PMSBL.Manager
{
    public class SelectionCriteriaOthersManager : BaseParentChildEntity<PMSBL.Entity.SelectionCriteriaOthers>
    {
        public SelectionCriteriaOthersManager()
        {

        }
        /// <summary>
        /// Gets the selection criteria.
        /// </summary>
        /// <returns></returns>
        public List<PMSBL.Entity.SelectionCriteriaOthers> SelectionCriteriaGet()
        {
            // The flag is set right before the inherited Get, so it is in place whichever public
            // method runs first on this instance.
            this.AppendGetSetAfterProcName = true;
            return Get();

        }

        /// <summary>
        /// Gets the SCO by the provided filter condition.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>List.</returns>
        public List<PMSBL.Entity.SelectionCriteriaOthers> SelectionCriteriaOthersGet(List<KeyValuePair<string, object>> list)
        {
            this.AppendGetSetAfterProcName = true;
            // The key/value pairs go unchanged to the inherited Get as its filter; this method
            // adds no filtering of its own.
            return Get(list);
        }

        /// <summary>
        /// Saves the SCO by the object.
        /// </summary>
        /// <param name="Obj">The object.</param>
        /// <returns>The saved object.</returns>
        public PMSBL.Entity.SelectionCriteriaOthers SelectionCriteriaOthersSave(PMSBL.Entity.SelectionCriteriaOthers Obj)
        {
            this.AppendGetSetAfterProcName = true;
            // IsActive is stored on the instance as an excluded field name and passed to Save with
            // the entity; the array stays on the instance after the call.
            this.ExcludedFieldsForSave = new string[] { "IsActive" };
            return Save(Obj, this.ExcludedFieldsForSave);
        }

        /// <summary>
        /// Saves SelectionCriteriaOthers with quota monitor adjustment.
        /// </summary>
        /// <param name="ObjSCO"></param>
        /// <param name="objPQM"></param>
        /// <returns></returns>
        public int SelectionCriteriaOthersSaveWithQuotaMonitor(PMSBL.Entity.SelectionCriteriaOthers ObjSCO, PMSBL.Entity.ProjectQuotaMonitor objPQM)
        {
            // From objPQM only Name is sent; no other property of the quota monitor reaches the
            // procedure.
            SqlParameter[] list = {
                                   new SqlParameter("@ID",ObjSCO.ID),
                                   new SqlParameter("@SampleId",ObjSCO.SampleId),
                                   new SqlParameter("@ProjectID",ObjSCO.ProjectId),
                                   new SqlParameter("@CriteriaType",ObjSCO.CriteriaType),
                                   new SqlParameter("@CombinedFinalExpression ",ObjSCO.CombinedFinalExpression),
                                   new SqlParameter("@CreatedBy", ObjSCO.CreatedBy),
                                   new SqlParameter("@CreatedDate",ObjSCO.CreatedDate),
                                   new SqlParameter("@ModifiedBy", ObjSCO.ModifiedBy),
                                   new SqlParameter("@ModifiedDate",ObjSCO.ModifiedDate),
                                   new SqlParameter("@ProjectQuotaName",objPQM.Name)
            };
            SqlCommand sqlComm = new SqlCommand("dbo.SelectionCriteriaOthersSaveWithQuotaMonitor");
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddRange(list);
            // Convert.ToInt32 turns a null scalar into 0, so an empty result reads as 0, while a
            // DBNull scalar throws. There is no catch here, so any failure reaches the caller.
            var result = Convert.ToInt32(new PMSDAL.SqlHelper().ExecuteScalar(sqlComm));
            return result;
        }



    }
}
