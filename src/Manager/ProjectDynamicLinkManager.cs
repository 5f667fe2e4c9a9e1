/*
 * Bulk-saves and downloads a project's dynamic links. The constructor uses the inherited
 * BaseParentChildEntity settings to register one child mapping for the ProjectDynamicLink table,
 * keyed on ProjectId and ID. ProjectDynamicLinkLSave flattens the entity's ProjectDynamicTableType
 * collection into a table-valued parameter for dbo.ProjectDynamicLinkSave.
 * ProjectDynamicLinksDownload returns the rows from dbo.ProjectDynamicLinkDownload for one
 * project. Both methods return the raw DataTable, or an empty one after a logged exception.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using PMSBL.Entity;
using System.Data.SqlClient;
using System.Data;
using PMSDAL;
using PMSLIB;
namespace PMSBL.Manager
{
    public class ProjectDynamicLinkManager : BaseParentChildEntity<ProjectDynamicLink>
    {

        public ProjectDynamicLinkManager()
            : base()
        {
            // These settings live on the base class and apply to every Get or Save this instance
            // makes through it.
            AppendGetSetAfterProcName = true;
            List<ChildEntityInfo> childEntityInfoList = new List<ChildEntityInfo>();
            childEntityInfoList.Add(new ChildEntityInfo()
            {
                ParentProperty = new FieldMapping() { EntityFieldName = "ProjectDynamicLink", DatabaseFieldName = "ProjectId" },
                ChildProperty = new FieldMapping() { EntityFieldName = null, DatabaseFieldName = "ID" },
                TableName = "ProjectDynamicLink"
            });

            ChildEntityInfoList = childEntityInfoList;
        }


        public DataTable ProjectDynamicLinkLSave(ProjectDynamicLink projectDynamicEntity)
        {
            // ProjectId, DynamicLink, IDsLinkByClient, IsUsed, CreatedBy, CreatedDate
            DataTable dtProjectDynamicTbl = new DataTable();
            // Rows.Add below fills these columns by position, and the server table type is matched
            // by ordinal, so their order must match it. CreatedBy is typed short, so each value
            // must fit in Int16.
            dtProjectDynamicTbl.Columns.Add("ProjectId", typeof(int));
            dtProjectDynamicTbl.Columns.Add("DynamicLink", typeof(string));
            dtProjectDynamicTbl.Columns.Add("IDsLinkByClient", typeof(string));
            dtProjectDynamicTbl.Columns.Add("IsUsed", typeof(bool));
            dtProjectDynamicTbl.Columns.Add("CreatedBy", typeof(short));
            dtProjectDynamicTbl.Columns.Add("CreatedDate", typeof(DateTime));

            DataTable resultTable = new DataTable();
            try
            {

                // A null entity still calls the procedure, with an empty table. A null
                // ProjectDynamicTableType throws inside the loop, which lands in the general catch
                // and returns the empty result table.
                if (projectDynamicEntity != null)
                {
                    foreach (ProjectDynamicLink pdl in projectDynamicEntity.ProjectDynamicTableType)
                    {
                        dtProjectDynamicTbl.Rows.Add(pdl.ProjectId, pdl.DynamicLink, pdl.IDsLinkByClient, pdl.IsUsed, pdl.CreatedBy, pdl.CreatedDate);
                    }

                }

                SqlParameter[] arrParam ={
						new SqlParameter("@ProjectDynamicLinkTbl", dtProjectDynamicTbl)
			};

                SqlCommand sqlComm = new SqlCommand("dbo.ProjectDynamicLinkSave");
                sqlComm.CommandType = CommandType.StoredProcedure;
                // Allows 5000 seconds, well above the 30-second default.
                sqlComm.CommandTimeout = 5000;
                sqlComm.Parameters.AddRange(arrParam);
                SqlHelper _sqlHelper = new SqlHelper();
                // A SqlException is logged and the method returns an empty table,
                // the same as when no rows come back.
                resultTable = _sqlHelper.GetDataTable(sqlComm);
            }
            catch (SqlException sqlEx)
            {
                ExceptionLogger.Log(sqlEx);
            }
            catch (Exception ex)
            { ExceptionLogger.Log(ex); }
            return resultTable;
        }


        /// <summary>
        /// Returns the table from GetDataTable unchanged. After a logged exception it returns the
        /// empty DataTable created at the start.
        /// </summary>
        public DataTable ProjectDynamicLinksDownload(int projectID)
        {

            DataTable dt = new DataTable();
            try
            {
                SqlParameter[] param ={
                                      new SqlParameter("@ProjectId",projectID)                                 
                                  };

                SqlCommand cmd = new SqlCommand("dbo.ProjectDynamicLinkDownload");
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(param);
                SqlHelper objSqlHelper = new SqlHelper();
                dt = objSqlHelper.GetDataTable(cmd);

            }
            catch (Exception ex) { ExceptionLogger.Log(ex); }
            return dt;
        }
    }
}
