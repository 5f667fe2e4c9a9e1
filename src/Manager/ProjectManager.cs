/*
 * Gives the application's project, sample, panelist, quota and survey-routing features their
 * database access. Most public methods wrap one stored procedure: they build its parameters, run
 * it through a new SqlHelper, and return a DataTable, DataSet, scalar string, int or bool. Project
 * records themselves are saved and loaded through the inherited BaseParentChildEntity<Project>
 * members. The constructor gives those members one child relation to ProjectSample, and each
 * method that calls them first sets the needed instance flags. Most methods catch any exception,
 * log it through ExceptionLogger and return their starting value; a few have no catch, and
 * FilterProjectNameBasedOnRole logs and rethrows. The one multi-step path is ProjectStatusupdate,
 * which records a panelist status, reads an output flag and, when the project is complete, looks
 * up recipients through SMMailIDsGet and mails them a generated template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PMSBL.Entity;
using PMSDAL;
using System.Data.SqlClient;
using System.Data;
using PMSLIB;
using PMSLIB.Enumerations;
using System.Collections.Specialized;


namespace PMSBL.Manager
{
    /// <summary>
    /// Project is the entity type handled by the inherited Save and Get calls. The rest of the
    /// class sends stored procedure commands directly and does not go through the base mapping.
    /// Dispose has an empty body, so wrapping an instance in a using block scopes it but performs
    /// no cleanup.
    /// </summary>
    public class ProjectManager : BaseParentChildEntity<Project>, IDisposable
    {
        /// <summary>
        /// Each new instance rebuilds the same child-relation description, so every ProjectManager
        /// starts with identical base configuration and no other state.
        /// </summary>
        public ProjectManager()
        {
            #region Child Object Creation
            // Describes one relation: rows of table ProjectSample whose ProjectId column matches
            // the parent's ID column, attached through the entity property named ProjectSample.
            // The child-side entity field name is left null and only its database column is given.
            List<ChildEntityInfo> lstChildObjects = new List<ChildEntityInfo>();
            lstChildObjects.Add(
                  new ChildEntityInfo
                  {
                      ParentProperty = new FieldMapping
                      {
                          EntityFieldName = "ProjectSample",
                          DatabaseFieldName = "ID"
                      },
                      ChildProperty = new FieldMapping
                      {
                          EntityFieldName = null,
                          DatabaseFieldName = "ProjectId"
                      },
                      TableName = "ProjectSample"
                  }
              );
            #endregion
            // Stores the one-entry list in the inherited ChildEntityInfoList property; nothing
            // else in this class reads or changes that property afterwards.
            ChildEntityInfoList = lstChildObjects;
        }

        #region Methods For Save and Get Project Information
        /// <summary>
        /// Saves prj through the inherited Save and reduces the outcome to an ID. For example, a
        /// save that yields a project with ID 57 returns 57, while a null result or a project whose
        /// ID is still 0 returns 0, so callers compare against 0 rather than checking for null.
        /// </summary>
        public int ProjectsAdd(Project prj)
        {
            // The two named Project properties are kept out of the save. The array is both stored
            // on the inherited ExcludedFieldsForSave and passed straight to Save on the next call.
            ExcludedFieldsForSave = new[] { "CompletesPercentage", "ProjectNameWithID" };

            // This flag is configured on the instance rather than passed as an argument, so it is
            // assigned immediately before each inherited Save or Get call in this class.
            AppendGetSetAfterProcName = true;
            Project SavedProject = this.Save(prj, ExcludedFieldsForSave);
            // Both conditions are checked because Save can either return no object at all or
            // return an object without an assigned ID.
            if (SavedProject == null || SavedProject.ID == 0)
            {
                return 0;
            }
            // Here 0 means Record Insertion Failed
            return SavedProject.ID;


        }

        public Project ProjectGetByID(int ID)
        {
            // Same flag as in ProjectsAdd, set just before the single-record base Get.
            AppendGetSetAfterProcName = true;
            // The inherited Get does the lookup; its result is returned as is, with no null check
            // here.
            Project project = base.Get(ID);
            return project;
        }


        /// <summary>
        /// Returns the list the inherited parameterless Get produces, after setting the same
        /// instance flag used by the other base calls.
        /// </summary>
        public List<Project> ProjectGetAll()
        {
            AppendGetSetAfterProcName = true;

            return base.Get();
        }


        #endregion

        #region Project Methods

        /// <summary>
        /// Method for get the project status count when loading the Project list
        /// </summary>
        /// <param name="ProjectStatusLive">ProjectStatusLive</param>
        /// <param name="ProjectStatusCompleted">ProjectStatusCompleted</param>
        /// <returns>Returns the project status count</returns>
        public DataTable ProjectStatusCountOnProjectList(string ProjectStatusLive, string ProjectStatusCompleted)
        {
            // Starts as an empty table, so a call that throws returns an empty DataTable rather
            // than null. Most table-returning methods below follow the same pattern.
            DataTable projects = new DataTable();
            try
            {
                // Both status labels travel as string pairs through the name-based GetDataTable
                // overload, unlike the SqlCommand-based methods further down. They are passed
                // exactly as given, with no checks here.
                List<KeyValuePair<string, string>> lst = new List<KeyValuePair<string, string>>();
                lst.Add(new KeyValuePair<string, string>("@ProjectStatusLive", ProjectStatusLive));
                lst.Add(new KeyValuePair<string, string>("@ProjectStatusCompleted", ProjectStatusCompleted));

                SqlHelper objSQLHelper = new SqlHelper();
                // The procedure name includes the dbo schema, unlike a few name-based calls later
                // that pass a bare name.
                projects = objSQLHelper.GetDataTable("dbo.ProjectStatusCountOnList", lst);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }

        /// <summary>
        /// Only prj.ID is sent. A null prj throws when ID is read; the catch logs that exception
        /// and the method returns the empty table.
        /// </summary>
        public DataTable ProjectStatusCountByProjectID(Project prj)
        {
            DataTable projects = new DataTable();
            try
            {
                // The SqlParameter type is inferred from the int value of prj.ID.
                SqlParameter projectID = new SqlParameter("@ProjectId", prj.ID);

                // The command is built without a connection and handed to SqlHelper fully
                // prepared; this is the pattern most methods below use.
                SqlCommand DataCommand = new SqlCommand("dbo.ProjectStatusCountByProjectID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID });
                projects = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }


        /// <summary>
        /// Uses GetDataSet instead of GetDataTable, so the caller receives a DataSet holding
        /// whatever result sets the helper reads back. A new, empty DataSet is returned if the call
        /// throws.
        /// </summary>
        public DataSet ProjectStatusCount_External_Internal_ByProjectID(Project prj)
        {
            DataSet projects = new DataSet();
            try
            {
                SqlParameter projectID = new SqlParameter("@ProjectId", prj.ID);
                SqlCommand DataCommand = new SqlCommand("dbo.ProjectStatusCount_External_Internal_ByProjectID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID });
                // The DataSet created above is replaced by the helper's result only when the call
                // succeeds.
                projects = new SqlHelper().GetDataSet(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }

        public DataTable PanelistToExcelGet(Project prj)
        {
            DataTable projects = new DataTable();
            try
            {
                // Only the project ID is bound, so this call leaves @SampleId and @QuestionIds to
                // whatever the procedure does when they are absent.
                SqlParameter projectID = new SqlParameter("@ProjectId", prj.ID);
                SqlCommand DataCommand = new SqlCommand("dbo.PanelistToExcelGet");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID });
                projects = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }


        /// <summary>
        /// Three-argument export. It adds the sample and a question ID string to the project, using
        /// the same dbo.PanelistToExcelGet procedure as the Project overload.
        /// </summary>
        public DataTable PanelistToExcelGet(int ProjectID, int SampleID, string QuestionIds)
        {
            DataTable projects = new DataTable();
            try
            {
                SqlParameter projectID = new SqlParameter("@ProjectId", ProjectID);
                SqlParameter sampleID = new SqlParameter("@SampleId", SampleID);
                // QuestionIds goes over as one string exactly as the caller built it; no splitting
                // or validation happens in C#.
                SqlParameter questionIds = new SqlParameter("@QuestionIds", QuestionIds);

                SqlCommand DataCommand = new SqlCommand("dbo.PanelistToExcelGet");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID, sampleID, questionIds });
                projects = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }

        /// <summary>
        /// Four-argument export. Adding CategoryId changes more than the parameters: it switches to
        /// a different procedure from the other PanelistToExcelGet overloads.
        /// </summary>
        public DataTable PanelistToExcelGet(int ProjectID, int SampleID, string QuestionIds, int CategoryId)
        {
            DataTable projects = new DataTable();
            try
            {
                SqlParameter projectID = new SqlParameter("@ProjectId", ProjectID);
                SqlParameter sampleID = new SqlParameter("@SampleId", SampleID);
                SqlParameter questionIds = new SqlParameter("@QuestionIds", QuestionIds);
                SqlParameter categoryID = new SqlParameter("@CategoryID", CategoryId);

                // This is the only PanelistToExcelGet overload that calls
                // dbo.Panelisttoexcelget_internalfields3. The parameter name @CategoryID is cased
                // differently from the other parameters.
                SqlCommand DataCommand = new SqlCommand("dbo.Panelisttoexcelget_internalfields3");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID, sampleID, questionIds, categoryID });
                projects = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }

        /// <summary>
        /// Sample-only export. The overload is picked by a single int argument and calls the
        /// BySampleID procedure.
        /// </summary>
        public DataTable PanelistToExcelGet(int sampleID)
        {
            DataTable projects = new DataTable();
            try
            {
                // The local is named projectID, but it carries the sample id into @SampleID.
                SqlParameter projectID = new SqlParameter("@SampleID", sampleID);
                SqlCommand DataCommand = new SqlCommand("dbo.PanelistToExcelGetBySampleID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID });
                projects = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }

        /// <summary>
        /// Method For Get the Project Information By ID
        /// </summary>
        /// <param name="ProjectID">Project ID</param>
        /// <returns>Returns The Project Information</returns>
        public DataTable ProjectGetInformation(string ProjectID)
        {
            // The table stays empty when the lookup throws, which is also what a caller sees for
            // an unknown project.
            DataTable projectinfo = new DataTable();
            List<KeyValuePair<string, string>> lst = new List<KeyValuePair<string, string>>();
            try
            {
                // ProjectID is taken as a string and sent unchanged through the string pair list
                // to a procedure named without a schema prefix.
                lst.Add(new KeyValuePair<string, string>("@ProjectID", ProjectID));
                SqlHelper objSQLHelper = new SqlHelper();
                projectinfo = objSQLHelper.GetDataTable("GetProjectInformation", lst);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projectinfo;
        }

        /// <summary>
        /// Method For Redirect links In Survey
        /// </summary>
        /// <returns>Returns The Redirect Links</returns>
        public DataTable RedirectLink()
        {
            // Parameterless overload of RedirectLink. It runs dbo.ReuseRedirectLinks with no
            // arguments; the two overloads below call the same procedure with one and two
            // parameters.
            DataTable projects = new DataTable();
            try
            {
                SqlHelper objSQLHelper = new SqlHelper();
                // The command is given no parameters, so the procedure falls back on its own
                // defaults, if it declares any.
                SqlCommand DataCommand = new SqlCommand("dbo.ReuseRedirectLinks");
                DataCommand.CommandType = CommandType.StoredProcedure;
                projects = objSQLHelper.GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }
        /// <summary>
        /// Method For Redirect links In Survey Using ID
        /// </summary>
        /// <param name="projectID">projectID  </param>
        /// <returns>Returns The Redirect Links</returns>
        public DataTable RedirectLink(int projectID)
        {
            // Same procedure as the parameterless overload, narrowed by one project.
            DataTable projects = new DataTable();
            try
            {
                // Only @ProjectID is supplied in this overload.
                SqlParameter[] sqlparamRedirect = 
                    { 
                    new SqlParameter("@ProjectID",projectID)
                    };
                SqlCommand DataCommand = new SqlCommand("dbo.ReuseRedirectLinks");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparamRedirect);
                projects = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }
        /// <summary>
        /// Method For Redirect links In Survey Using ID
        /// </summary>
        /// <param name="pID">projectID  </param>
        ///  <param name="projectID">projectid  </param>
        /// <returns>Returns The Redirect Links</returns>
        public DataTable RedirectLink(int pID, int projectID)
        {
            // Two-argument form; argument order matters here.
            DataTable projects = new DataTable();
            try
            {
                // pID goes to @ProjectID and the second argument, named projectID, goes to
                // @ProjectGroupID. For example, RedirectLink(10, 4) sends project 10 and group 4.
                SqlParameter[] sqlparamRedirect = 
                { 
                    new SqlParameter("@ProjectID",pID) ,
                    new SqlParameter("@ProjectGroupID",projectID)
                    
                
                };


                SqlCommand DataCommand = new SqlCommand("dbo.ReuseRedirectLinks");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparamRedirect);
                projects = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }

        /// <summary>
        /// Builds key/value pairs from the first two columns of each row, with column 0 as the key
        /// and column 1 as the value. There is no try/catch here, so a database error propagates to
        /// the caller instead of being logged.
        /// </summary>
        public List<KeyValuePair<string, string>> SurveyTopicBind()
        {
            List<KeyValuePair<string, string>> drpitems = new List<KeyValuePair<string, string>>();
            SqlHelper objSQLHelper = new SqlHelper();
            // Passing null for the parameter list calls the procedure with no arguments.
            DataTable surveytopic = objSQLHelper.GetDataTable("SurveyTopicDetails", null);
            foreach (DataRow dr in surveytopic.Rows)
            {
                // The columns are read by position, so the procedure's column order decides which
                // value is the key. A result with fewer than two columns throws.
                drpitems.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
            }


            return drpitems;
        }

        /// <summary>
        /// Method For Clone Redirect links In Survey
        /// </summary>
        /// <param name="pID">pID</param>
        /// <returns>Returns The clone Links</returns>
        public DataTable CloneLink(int pID)
        {
            // One-parameter form of the clone-links lookup.
            DataTable projects = new DataTable();
            try
            {
                // Only @ProjectID is sent; the two-argument overload below adds @CloneProjectID to
                // the same procedure.
                SqlParameter[] sqlparamRedirect = 
                    { 
                    new SqlParameter("@ProjectID",pID),
              
                    };


                SqlCommand DataCommand = new SqlCommand("dbo.CloneRedirectLinks");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparamRedirect);

                SqlHelper objSQLHelper = new SqlHelper();
                projects = objSQLHelper.GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }


        /// <summary>
        /// Method For CloneRedirect links In Survey Using ID
        /// </summary>
        /// <param name="pID"> projectID </param>
        ///  <param name="cloneProjectID">cloneoprojectid  </param>
        /// <returns>Returns The Redirect Links</returns>
        public DataTable CloneLink(int pID, int cloneProjectID)
        {
            // Two-argument clone lookup; the order of arguments maps directly to the two
            // parameters.
            DataTable projects = new DataTable();
            try
            {
                // pID feeds @ProjectID and cloneProjectID feeds @CloneProjectID. For example,
                // CloneLink(8, 21) sends 8 and 21 respectively.
                SqlParameter[] sqlparamRedirect = 
                { 
                    new SqlParameter("@ProjectID",pID) ,
                    new SqlParameter("@CloneProjectID",cloneProjectID)
                    
                
                };


                SqlCommand DataCommand = new SqlCommand("dbo.CloneRedirectLinks");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparamRedirect);
                projects = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }
        /// <summary>
        /// Method for validation status of user
        /// </summary>
        /// <param name="Uniqueid">projectstatusupdate  </param>
        ///
        /// <returns>Returns the validation status</returns>
        public DataTable UserValidtionstatus(string Uniqueid)
        {
            // Looks up a panelist's validation status by the Uniqueid string. An empty table comes
            // back when the call throws.
            DataTable UValidation = new DataTable();
            try
            {
                // The unique id is sent as a string exactly as received.
                SqlParameter[] sqlparamRedirect = 
                { 
                    new SqlParameter("@Uniqueid",Uniqueid) 
                    
                
                };


                SqlCommand DataCommand = new SqlCommand("dbo.Uservalidationstatusget");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparamRedirect);
                UValidation = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return UValidation;
        }

        /// <summary>
        /// Method for Reuse SRF Detail
        /// </summary>
        /// <param name="projectID">Project Id</param>
        ///
        /// <returns>Returns the validation status</returns>
        public DataTable ReuseSRFDetail(int projectID)
        {
            // Returns the SRF details of an existing project for reuse. The local name mirrors
            // UserValidtionstatus but holds this procedure's rows.
            DataTable UValidation = new DataTable();
            try
            {
                SqlParameter[] sqlparamRedirect = 
                { 
                    new SqlParameter("@ProjectID",projectID) 
                    
                
                };


                // Runs dbo.ReuseExistingProjectSRF with the single project id.
                SqlCommand DataCommand = new SqlCommand("dbo.ReuseExistingProjectSRF");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparamRedirect);
                UValidation = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return UValidation;
        }


        /// <summary>
        /// Filters projects through the inherited Get using name/value pairs whose values stay
        /// objects. Both instance flags are set before the call, and this method does not reset
        /// ExcludedAllOneToManyFieldsForGet afterwards.
        /// </summary>
        public List<Project> ProjectGetAll(List<KeyValuePair<string, object>> list)
        {
            AppendGetSetAfterProcName = true;
            // This flag is set on the base before filtering so that it applies to the Get that
            // follows.
            base.ExcludedAllOneToManyFieldsForGet = true;
            return base.Get(list);
        }



        /// <summary>Method For Filtering Projects
        /// </summary>
        /// <param name="list">The List of Parameters To Filter</param>
        /// <returns>List of Projects</returns>
        public List<Project> FilterProjects(List<KeyValuePair<string, object>> list)
        {
            // Starts with an empty list, which is also the result when no rows match or when the
            // call fails.
            DataTable project = new DataTable();
            List<KeyValuePair<string, string>> lst = new List<KeyValuePair<string, string>>();
            List<Project> projectlist = new List<Project>();
            try
            {
                // Each key and value becomes a string through ToStringSafe because the name-based
                // GetDataTable takes string pairs. For example, a pair holding the int 3 is sent
                // as the text "3".
                foreach (KeyValuePair<string, object> item in list)
                {
                    lst.Add(new KeyValuePair<string, string>(item.Key.ToStringSafe(), item.Value.ToStringSafe()));
                }
                SqlHelper objSQLHelper = new SqlHelper();
                // This flag is set on the instance here, before ConvertToEntityList runs below.
                base.ExcludedAllOneToManyFieldsForGet = true;

                // Here The Table Is Not Sub Project Dependent. So Not using base as 'Base' Automatically Appends The subproject Check
                project = objSQLHelper.GetDataTable("dbo.ProjectGetFilter", lst);
                // Conversion is skipped for an empty table, so the list stays empty.
                // ConvertToEntityList receives null as its second argument.
                if (project.Rows.Count > 0)
                    projectlist = this.ConvertToEntityList<Project>(project, null);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projectlist;

        }



        #endregion

        #region Panelist Methods

        /// <summary>
        /// Method For Get Panelist Status Count By ProjectID
        /// </summary>
        /// <param name="prj">Param of Project</param>
        /// <returns>Returns the Status Count</returns>
        public DataTable PanelistSurveyTestingCount(Project prj)
        {
            // Counts panelists in survey testing for one project. Only prj.ID is read, and a null
            // prj ends in the catch with an empty table.
            DataTable projects = new DataTable();
            try
            {
                // The parameter name here is @ProjectID, while the earlier status-count methods
                // use @ProjectId.
                SqlParameter projectid = new SqlParameter("@ProjectID", prj.ID);
                SqlCommand DataCommand = new SqlCommand("dbo.PanelistSurveyTestingCount");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectid });
                projects = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }


        public DataTable PanelistToExcelGetInExternalSample(int sampleID)
        {
            DataTable panel = new DataTable();
            try
            {
                SqlParameter sampleid = new SqlParameter("@SampleID", sampleID);
                // This call uses the External procedure, not dbo.PanelistToExcelGetBySampleID.
                SqlCommand DataCommand = new SqlCommand("dbo.PanelistToExcelExternalGetBySampleID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { sampleid });
                panel = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return panel;

        }

        #endregion

        #region Project Sample Methods


        //*******************************************************************************
        //Method Name   :   ProjectSampleOverviewGetByProjectID
        //Purpose       :   Method for calling the SP to get the sample details of the project based on the project id
        //Arguments     :   N/A
        //*******************************************************************************
        /// <summary>
        /// Method for get sampel oveview by project id
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <returns>ProjectSample data tabe</returns>
        public DataTable ProjectSampleOverviewGetByProjectID(int projectId)
        {
            // The sample overview table for one project, or an empty table on failure.
            DataTable drDtl = new DataTable();
            try
            {
                // The project id is the only input to dbo.ProjectSampleOverviewGetByProjectID.
                SqlParameter projectID = new SqlParameter("@ProjectId", projectId);
                SqlCommand DataCommand = new SqlCommand("dbo.ProjectSampleOverviewGetByProjectID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID });
                drDtl = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return drDtl;
        }


        //*******************************************************************************
        //Method Name   :   ProjectSampleOverviewGetByVendorID
        //Purpose       :   Method for calling the SP to get the sample details of the project based on the vendor id
        //Arguments     :   N/A
        //*******************************************************************************
        /// <summary>
        /// Method for get sampleoverview by vendor id
        /// </summary>
        /// <param name="VendorKey">Vendor id</param>
        /// <returns>Datatable of sample</returns>
        public DataTable ProjectSampleOverviewGetByVendorID(string VendorKey)
        {
            // Looks up external samples visible to one vendor, keyed by the vendor's GUID string.
            DataTable drDtl = new DataTable();
            try
            {
                SqlCommand DataCommand = new SqlCommand("dbo.GetExternalSampleforAPIVendors");
                DataCommand.CommandType = CommandType.StoredProcedure;
                // The vendor key is sent as a uniqueidentifier, so the string must parse as a
                // GUID. new Guid throws FormatException for a malformed key and
                // ArgumentNullException for null; both are caught and logged, and the empty table
                // is returned.
                DataCommand.Parameters.Add("@VendorKey", SqlDbType.UniqueIdentifier);
                DataCommand.Parameters["@VendorKey"].Value = new Guid(VendorKey);
                drDtl = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return drDtl;
        }

        /// <summary>
        /// Same GUID handling as the vendor-only lookup, narrowed to one project.
        /// </summary>
        public DataTable ProjectSampleOverviewGetByVendorProjectID(string VendorKey, int ProjectId)
        {
            DataTable drDtl = new DataTable();
            try
            {
                SqlCommand DataCommand = new SqlCommand("dbo.GetExtSampleforVendorProject");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.Add("@VendorKey", SqlDbType.UniqueIdentifier);
                DataCommand.Parameters["@VendorKey"].Value = new Guid(VendorKey);
                // AddWithValue infers the SQL type from the int argument, while the vendor key
                // above has its type set explicitly.
                DataCommand.Parameters.AddWithValue("@ProjectId", ProjectId);
                drDtl = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return drDtl;
        }
        /// <summary>
        /// Vendor lookup narrowed by both project and status; all three values must be supplied.
        /// </summary>
        public DataTable ProjectSampleOverviewGetByVendorProjectStatusID(string VendorKey, int ProjectId, int StatusId)
        {
            DataTable drDtl = new DataTable();
            try
            {
                // Calls the ProjectStatus variant of the vendor procedures, which takes both ids.
                SqlCommand DataCommand = new SqlCommand("dbo.GetExtSampleforVendorProjectStatus");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.Add("@VendorKey", SqlDbType.UniqueIdentifier);
                DataCommand.Parameters["@VendorKey"].Value = new Guid(VendorKey);
                DataCommand.Parameters.AddWithValue("@ProjectId", ProjectId);
                DataCommand.Parameters.AddWithValue("@StatusId", StatusId);
                drDtl = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return drDtl;
        }
        /// <summary>
        /// Vendor lookup narrowed by status only, without a project.
        /// </summary>
        public DataTable ProjectSampleOverviewGetByVendorStatusID(string VendorKey, int StatusId)
        {
            DataTable drDtl = new DataTable();
            try
            {
                // The vendor key is converted the same way as in the other vendor lookups before
                // @StatusId is added.
                SqlCommand DataCommand = new SqlCommand("dbo.GetExtSampleforVendorStatus");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.Add("@VendorKey", SqlDbType.UniqueIdentifier);
                DataCommand.Parameters["@VendorKey"].Value = new Guid(VendorKey);
                DataCommand.Parameters.AddWithValue("@StatusId", StatusId);
                drDtl = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return drDtl;
        }
        /// <summary>
        /// Export form of the vendor lookup. It combines vendor, project and status in one call to
        /// a separate Export procedure.
        /// </summary>
        public DataTable ExportByVendorID(string VendorKey, Int32 Projectid, int StatusId)
        {
            DataTable dt = new DataTable();
            try
            {
                SqlCommand DataCommand = new SqlCommand("dbo.GetExternalSampleforAPIVendorsExport");
                DataCommand.CommandType = CommandType.StoredProcedure;

                // Conversion from string to Guid happens while the command is being built, so a
                // bad key fails before any database call and leaves dt empty.
                DataCommand.Parameters.Add("@VendorKey", SqlDbType.UniqueIdentifier);
                DataCommand.Parameters["@VendorKey"].Value = new Guid(VendorKey);
                DataCommand.Parameters.AddWithValue("@Projectid", Projectid);
                DataCommand.Parameters.AddWithValue("@statusid", StatusId);

                dt = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return dt;
        }

        #endregion Y

        # region Get samples

        /// <summary>
        /// Returns per-sample quota rows for a project, or an empty table on failure.
        /// </summary>
        public DataTable GetSamplesQuotaByProjectID(int projectId)
        {
            DataTable samples = new DataTable();
            try
            {
                SqlParameter projectID = new SqlParameter("@ProjectId", projectId);
                SqlCommand DataCommand = new SqlCommand("dbo.GetSamplesQuotaByProjectID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID });
                samples = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return samples;
        }

        #endregion

        #region Get Project Quota

        /// <summary>
        /// Returns project-level quota rows; it differs from GetSamplesQuotaByProjectID only in the
        /// procedure it calls.
        /// </summary>
        public DataTable GetProjectQuotaByProjectID(int projectId)
        {
            DataTable projectQuota = new DataTable();
            try
            {
                SqlParameter projectID = new SqlParameter("@ProjectId", projectId);
                SqlCommand DataCommand = new SqlCommand("dbo.GetProjectQuotaByProjectID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID });
                projectQuota = new SqlHelper().GetDataTable(DataCommand);

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projectQuota;
        }

        # endregion
        #region Get Criteria

        /// <summary>
        /// Criteria for one sample within one project; both ids are required.
        /// </summary>
        public DataTable GetSampleCriteriaByProjectIDSampleID(int projectId, int sampleId)
        {
            DataTable criteria = new DataTable();
            try
            {
                // Both ids are sent together, and their order in the array does not matter because
                // the parameters are bound by name.
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@ProjectId",projectId),
                    new SqlParameter("@SampleId",sampleId)
                
                };

                SqlCommand DataCommand = new SqlCommand("dbo.GetSampleCriteriaByProjectIDSampleID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                criteria = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return criteria;
        }
        #endregion

        /// <summary>Method For ProjectQuotaMonitorStatus
        /// </summary>
        /// <param name="Quotaid">QuotaId </param>
        /// <returns> int Project Quota MonitoringStatus </returns>
        public int GetProjectQuotaMonitorStatus(int Quotaid)
        {
            // A failed call also returns 0, the same value a stored status of 0 produces.
            int ProjectQuotaMonitoringStatus = 0;
            try
            {
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@quotaid",Quotaid)                
                };
                // The procedure name has no dbo prefix, and its parameter @quotaid is lower case.
                SqlCommand DataCommand = new SqlCommand("getProjectQuotaMonitorStatus");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                // ExecuteScalar returns a string here; ToIntSafe turns it into the int result.
                ProjectQuotaMonitoringStatus = new SqlHelper().ExecuteScalar(DataCommand).ToIntSafe();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return ProjectQuotaMonitoringStatus;
        }

        /// <summary>Method to Get the Project Quota Details
        /// </summary>
        /// <param name="ProjectId">Project ID </param>
        /// <param name="QuotaId">QuotaId </param>
        /// <param name="QuotaType">QuotaType </param>
        /// <returns>Use Datatable</returns>
        public DataTable GetProjectQuotaMonitorDetailsProjectIDQuotaID(int ProjectId, int QuotaId, bool QuotaType)
        {
            // Loads monitor details for one project and quota. QuotaType is a bool sent as
            // @QuotaType, so the procedure receives it as a bit.
            DataTable ProjectQuotaMonitorDetails = new DataTable();
            try
            {
                // The three values are bound by name in one array.
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@ProjectId",ProjectId),
                    new SqlParameter("@QuotaId",QuotaId),
                    new SqlParameter("@QuotaType",QuotaType)
                
                };

                SqlCommand DataCommand = new SqlCommand("dbo.GetProjectQuotaMonitorDetailsProjectIDQuotaID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                ProjectQuotaMonitorDetails = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return ProjectQuotaMonitorDetails;
        }

        /// <summary>Method to Get the Project Quota Details
        /// </summary>
        /// <param name="projectId">Project ID </param>
        /// <param name="QuotaId">QuotaId </param>
        /// <returns>Use Datatable</returns>
        public DataTable GetProjectQuotaMonitorCriteriaByProjectIDQuotaID(int projectId, int QuotaId)
        {
            // Criteria rows for the same project and quota pair that the details method uses.
            DataTable ProjectQuotaMonitorCriteria = new DataTable();
            try
            {
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@ProjectId",projectId),
                    new SqlParameter("@QuotaId",QuotaId),                
                };

                SqlCommand DataCommand = new SqlCommand("dbo.GetProjectQuotaMonitorCriteriaByProjectIDQuotaID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                ProjectQuotaMonitorCriteria = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return ProjectQuotaMonitorCriteria;
        }

        /// <summary>Method to DELETE the Project Quota Monitor Details
        /// </summary>
        /// <param name="projectId">Project ID </param>
        /// <param name="QuotaId">QuotaId </param>
        /// <returns>Use Datatable</returns>
        public DataTable DeleteProjectQuotaMonitorByProjectIDQuotaID(int projectId, int QuotaId)
        {
            // The delete goes through GetDataTable, so any rows the procedure selects come back to
            // the caller. An empty table is returned on failure.
            DataTable ProjectQuotaMonitorDetails = new DataTable();
            try
            {
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@ProjectId",projectId),
                    new SqlParameter("@QuotaId",QuotaId)                
                };

                SqlCommand DataCommand = new SqlCommand("dbo.DeleteProjectQuotaMonitorByProjectIDQuotaID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                // The returned table is whatever the delete procedure selects.
                ProjectQuotaMonitorDetails = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return ProjectQuotaMonitorDetails;
        }


        /// <summary>Method to SaveDatatableProjectQuotaMonitorDetails
        /// </summary>
        /// <param name="dt">Data Table Value</param>
        /// <param name="ProjectId">Project ID </param>
        /// <param name="SampleId">Sample ID</param>
        /// <param name="QuotaId">Quota ID</param>
        /// <returns>Use Datatable Return bool value</returns>
        public bool SaveProjectQuotaMonitorDetails(DataTable dt, int ProjectId, int SampleId, int QuotaId)
        {
            // false means dt was null or an exception was logged; otherwise the value from
            // ExecuteQuery is returned.
            bool status = false;
            try
            {
                // A null dt skips everything and returns false without calling the database.
                if (dt != null)
                {
                    // Columns are added in the same order as the values passed to Rows.Add below.
                    // Rows.Add fills columns by position, so reordering either list shifts values
                    // into the wrong columns or fails on type conversion.
                    DataTable ProjectQuotaDetails = new DataTable();
                    ProjectQuotaDetails.Columns.Add("ID", typeof(int));
                    ProjectQuotaDetails.Columns.Add("SampleId", typeof(int));
                    ProjectQuotaDetails.Columns.Add("AnswerChoiceId", typeof(string));
                    ProjectQuotaDetails.Columns.Add("QuestionID", typeof(string));
                    ProjectQuotaDetails.Columns.Add("Criteria", typeof(string));
                    ProjectQuotaDetails.Columns.Add("Options", typeof(string));
                    ProjectQuotaDetails.Columns.Add("AchievedCount", typeof(int));

                    ProjectQuotaDetails.Columns.Add("TotalPanelist", typeof(int));
                    ProjectQuotaDetails.Columns.Add("OperatorText", typeof(string));
                    ProjectQuotaDetails.Columns.Add("Quota", typeof(int));
                    ProjectQuotaDetails.Columns.Add("QlevelCount", typeof(int));
                    ProjectQuotaDetails.Columns.Add("QuestionCategoryId", typeof(int));
                    ProjectQuotaDetails.Columns.Add("CategoryName", typeof(string));
                    ProjectQuotaDetails.Columns.Add("TotalAchievedcount", typeof(int));

                    // The last three columns repeat the project, quota and quota type on every
                    // row, alongside the separate @ProjectID and @QuotaId parameters.
                    ProjectQuotaDetails.Columns.Add("ProjectId", typeof(int));
                    ProjectQuotaDetails.Columns.Add("QuotaId", typeof(int));
                    ProjectQuotaDetails.Columns.Add("QuotaType", typeof(bool));

                    // Copies each source row, converting most values with ToIntSafe or
                    // ToStringSafe. ID and QuotaType are copied as they are, so their source
                    // values must fit int and bool columns. A source row missing any of the
                    // seventeen columns throws ArgumentException, which is caught, leaving status
                    // false.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // TOTALPANELIST is looked up in upper case. DataTable column lookup falls
                        // back to a case-insensitive match, so a source column named TotalPanelist
                        // is still found.
                        ProjectQuotaDetails.Rows.Add(dt.Rows[i]["ID"],
                        dt.Rows[i]["SampleId"].ToIntSafe(),
                        dt.Rows[i]["AnswerChoiceId"].ToStringSafe(),
                        dt.Rows[i]["QuestionID"].ToStringSafe(),
                        dt.Rows[i]["Criteria"].ToStringSafe(),
                        dt.Rows[i]["Options"].ToStringSafe(),
                        dt.Rows[i]["AchievedCount"].ToIntSafe(),

                        dt.Rows[i]["TOTALPANELIST"].ToIntSafe(),
                        dt.Rows[i]["OperatorText"].ToStringSafe(),
                        dt.Rows[i]["Quota"].ToIntSafe(),
                        dt.Rows[i]["QlevelCount"].ToIntSafe(),
                        dt.Rows[i]["QuestionCategoryId"].ToIntSafe(),
                        dt.Rows[i]["CategoryName"].ToStringSafe(),
                        dt.Rows[i]["TotalAchievedcount"].ToIntSafe(),

                        dt.Rows[i]["ProjectId"].ToIntSafe(),
                        dt.Rows[i]["QuotaId"].ToIntSafe(),
                        dt.Rows[i]["QuotaType"]);
                    }
                    // The method's ProjectId, SampleId and QuotaId go as scalar parameters, and
                    // the rebuilt table goes as the fourth.
                    SqlParameter[] sqlparams = {
                        new SqlParameter("@ProjectID",ProjectId),
                        new SqlParameter("@SampleID",SampleId),
                        new SqlParameter("@QuotaId",QuotaId),
                        new SqlParameter("@ProjectQuotaDetailsType",ProjectQuotaDetails)
                    };
                    // Structured marks parameter index 3 as a table-valued parameter carrying the
                    // DataTable. The index must stay in step with the array order above.
                    sqlparams[3].SqlDbType = SqlDbType.Structured;
                    SqlCommand cmd = new SqlCommand("dbo.SaveProjectQuotaMonitorDetails");
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(sqlparams);
                    // ExecuteQuery's bool becomes the method result.
                    status = new SqlHelper().ExecuteQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return status;
        }

        # region Get Nested Criteria
        /// <summary>
        /// Nested criteria come back as a DataSet, so every table the helper returns reaches the
        /// caller; an empty DataSet is returned on failure.
        /// </summary>
        public DataSet GetSampleNestedCriteriaByProjectIDSampleID(int projectId, int sampleId)
        {
            DataSet criteria = new DataSet();
            try
            {
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@ProjectId",projectId),
                    new SqlParameter("@SampleId",sampleId)
                
                };

                SqlCommand DataCommand = new SqlCommand("dbo.GetSampleNestedCriteriaByProjectIDSampleID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                // GetDataSet is used here instead of GetDataTable.
                criteria = new SqlHelper().GetDataSet(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return criteria;
        }
        #endregion

        #region "Project Panelists"

        /// <summary>
        /// Method For Get Panelist Status Count By SampleID
        /// </summary>
        /// <param name="sampleID">sampleID of Project</param>
        /// <returns>Returns the Status Count</returns>
        public DataTable ProjectStatusCountBySampleID(int sampleID)
        {
            // Status counts for one sample; the result is an empty table when the call throws.
            DataTable projects = new DataTable();

            try
            {

                // The local is named projectID, but it holds the sample id bound to @SampleID.
                SqlParameter projectID = new SqlParameter("@SampleID", sampleID);

                SqlCommand DataCommand = new SqlCommand("dbo.ProjectStatusCountBySampleID");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectID });
                projects = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }

        /// <summary> Method For De-Duplication of Projects
        /// </summary>
        /// <param name="RowData">Parameter To Seperate By split</param>
        /// <param name="SplitOn">row data split</param>
        /// <returns>Returns DataTable</returns>
        public DataTable DeDupeProjectsGet(string RowData, string SplitOn)
        {
            // Splits The Rowdata thats passed as paramters based on the split value

            DataTable projects = new DataTable();
            try
            {
                List<KeyValuePair<string, string>> lst = new List<KeyValuePair<string, string>>();
                // No splitting happens in C#; both strings go unchanged to dbo.PrcSplit.
                lst.Add(new KeyValuePair<string, string>("@RowData", RowData));
                lst.Add(new KeyValuePair<string, string>("@SplitOn", SplitOn));
                SqlHelper objSQLHelper = new SqlHelper();
                // Name-based GetDataTable with string pairs, the same as
                // ProjectStatusCountOnProjectList.
                projects = objSQLHelper.GetDataTable("dbo.PrcSplit", lst);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }



        #endregion

        #region Survey And Email Methods

        /// <summary>Method For Get Project With ProjectID and ProjectName
        /// </summary>
        /// <returns>List of ProjectID and ProjectName pairs</returns>
        public List<KeyValuePair<string, string>> ProjectIDNameBind()
        {
            // Get The Data From the Dataset
            // fill it in 
            List<KeyValuePair<string, string>> drpitems = new List<KeyValuePair<string, string>>();
            SqlHelper objSQLHelper = new SqlHelper();
            // There is no try/catch here, so a failure in the procedure call propagates to the
            // caller.
            DataTable project = objSQLHelper.GetDataTable("ProjectIDNameGet", null);
            foreach (DataRow dr in project.Rows)
            {
                // Column 0 becomes the key and column 1 the value, both through ToString.
                drpitems.Add(new KeyValuePair<string, string>(dr[0].ToString(), dr[1].ToString()));
            }
            return drpitems;
        }


        /// <summary>
        /// Method For Get ProjectID and ProjectName To Display in Dashboard
        /// </summary>
        /// <param name="UserID">UserID</param>
        /// <returns>Returns List of Projects</returns>
        public List<Project> ProjectIDNameOnDashboardGet(int UserID)
        {
            // Rows from the procedure are mapped to Project objects through ConvertToList; an
            // error leaves the list empty.
            List<Project> lstProject = new List<Project>();
            try
            {
                SqlCommand DataCommand = new SqlCommand("[ProjectIDNameOnDashboardGet]");
                DataCommand.CommandType = CommandType.StoredProcedure;

                DataTable project = new SqlHelper().GetDataTable(DataCommand);
                // ConvertToList is applied to the table directly rather than through the inherited
                // ConvertToEntityList used in FilterProjects.
                lstProject = project.ConvertToList<PMSBL.Entity.Project>();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return lstProject;
        }

        /// <summary>
        /// Method to get the eligible survey
        /// </summary>
        /// <param name="UniqueID">unique id</param>
        /// <returns>eligible survey</returns>
        public string GetEligibleSurvey(string UniqueID)
        {
            // Returns the scalar string from dbo.RoutingSurvey, or an empty string if the call
            // throws.
            string eligibleSurvey = string.Empty;
            try
            {
                SqlParameter uniqueId = new SqlParameter("@UniqueID", UniqueID);
                SqlCommand DataCommand = new SqlCommand("dbo.RoutingSurvey");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueId });
                // ExecuteScalar returns a string here, so the value is stored as is.
                eligibleSurvey = new SqlHelper().ExecuteScalar(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return eligibleSurvey;
        }


        /// <summary>
        /// Table-returning form of the eligible-survey lookup. It uses the RoutingSurvey_new
        /// procedure rather than RoutingSurvey.
        /// </summary>
        public DataTable GetEligibleSurveys(string UniqueID)
        {
            DataTable eligibleSurvey = new DataTable();
            try
            {
                SqlParameter uniqueId = new SqlParameter("@UniqueID", UniqueID);
                // This call uses a different procedure from GetEligibleSurvey, so its result shape
                // is independent of that method's scalar.
                SqlCommand DataCommand = new SqlCommand("dbo.RoutingSurvey_new");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueId });
                eligibleSurvey = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return eligibleSurvey;
        }


        public string GetPanelistType(string UniqueID, int ProjectID)
        {
            // An empty string is returned if the call throws.
            string PanelistType = string.Empty;
            try
            {
                // Both the unique id and the project id are passed; the procedure name below has
                // no schema prefix.
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@UniqueID",UniqueID),
                    new SqlParameter("@ProjectID",ProjectID)
                
                };
                SqlCommand DataCommand = new SqlCommand("GetPanelistType");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                PanelistType = new SqlHelper().ExecuteScalar(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return PanelistType;
        }

        /// <summary>
        /// Method For Updating The PanelistSurveyStatus.
        /// </summary>
        /// <param name="panel">PanelistSurvey</param>
        /// <returns>Returns The List String</returns>
        public List<string> ProjectStatusupdate(PanelistSurvey panel)
        {
            // Collects the update's result rows flattened into one list of seven strings per row,
            // in column order. Two rows give fourteen entries, with the second row starting at
            // index 7.
            List<string> values = new List<string>();
            try
            {
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@UniqueID",panel.UniqueId),
                    new SqlParameter("@StatusID",panel.PanelistSurveyStatus),
                    new SqlParameter("@ProjectNID",panel.ProjectId)
                
                };
                // @IsProjectComplete is an output bit set by the procedure. It decides further
                // down whether the completion email is sent.
                SqlParameter output =
                    new SqlParameter("@IsProjectComplete", SqlDbType.Bit)
                    {
                        Direction = ParameterDirection.Output,
                        ParameterName = "@IsProjectComplete"
                    };
                SqlCommand DataCommand = new SqlCommand("dbo.ProjectStatusupdate");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                DataCommand.Parameters.Add(output);
                // Output parameter values are filled in only after the result set has been read,
                // so output.Value is checked after GetDataTable returns.
                DataTable projects = new SqlHelper().GetDataTable(DataCommand);
                foreach (DataRow dr in projects.Rows)
                {
                    // Columns 0 to 6 are read by position. A result row with fewer than seven
                    // columns throws IndexOutOfRangeException; the catch logs it, and the entries
                    // added before it are returned.
                    values.Add(dr[0].ToString());
                    values.Add(dr[1].ToString());
                    values.Add(dr[2].ToString());
                    values.Add(dr[3].ToString());
                    values.Add(dr[4].ToString());
                    values.Add(dr[5].ToString());
                    values.Add(dr[6].ToString()); // 6 Added For Project Name.
                }
                // send the notification email only when the status is completed
                if (output.Value.ToBooleanSafe())
                {

                    // send the content to email
                    EmailTemplateManager objTemplateManager = new EmailTemplateManager();
                    EmailManager objEmailManager = new EmailManager();

                    // toemail and toname stay empty unless the lookup below yields addresses, and
                    // an empty toemail skips all email work.
                    string toemail = string.Empty;
                    string toname = string.Empty;

                    // First send the email to the SM of the project
                    #region Get Users
                    string projectmimds = SMMailIDsGet(panel.ProjectId.ToIntSafe());
                    // remove the comma at the end of the list
                    if (!string.IsNullOrEmpty(projectmimds) && projectmimds[projectmimds.Length - 1] == ',')
                        projectmimds = projectmimds.Remove(projectmimds.Length - 1);
                    // After the trailing comma is trimmed, for example "first,second," becomes
                    // "first,second". The whole comma-separated string is then used as a single
                    // to-address argument.
                    if (projectmimds != null && projectmimds != string.Empty)
                    {
                        // All recipients share this one generic name in the #ToName# placeholder.
                        toname = "Team member";
                        toemail = projectmimds.ToStringSafe();
                    }
                    #endregion

                    // send the email only when there are recipients
                    if (toemail != null && toemail != string.Empty)
                    {
                        // Get the Project Completed Template From the databse.
                        List<KeyValuePair<string, object>> lstEmailTemplate = new List<KeyValuePair<string, object>>();
                        // The template is chosen by its stored name through a single name/value
                        // pair.
                        lstEmailTemplate.Add(new KeyValuePair<string, object>("TemplateName", "Project Completed Successfully"));
                        List<EmailTemplate> projectOpsDraftTemplate = objTemplateManager.GetEmailTemplate(lstEmailTemplate);
                        if (projectOpsDraftTemplate != null)
                        {
                            // Generate a temporary template
                            string generatedTemplateId = Convert.ToString(Guid.NewGuid());
                            // A fresh GUID string names a temporary generated copy of the template
                            // for this one send. It is passed to SendMail and deleted afterwards.
                            EmailTemplate template = projectOpsDraftTemplate.FirstOrDefault();
                            // Nothing is sent when generating the temporary template returns
                            // false.
                            if (objTemplateManager.GenerateEmailTemplate(generatedTemplateId, template.Content))
                            {
                                // Placeholders are filled from this dictionary: #ToName# gets the
                                // generic name, #ProjectName# gets values[6] (the seventh column
                                // of the first result row), and #ProjectID# gets the panel's
                                // ProjectId.
                                ListDictionary lstReplacements = new ListDictionary();
                                lstReplacements.Add("#ToName#", toname.ToStringSafe());
                                lstReplacements.Add("#ProjectName#", values[6].ToStringSafe());
                                lstReplacements.Add("#ProjectID#", panel.ProjectId.ToStringSafe());
                                // The template's TextContent is used as the subject line.
                                string subject = template.TextContent;
                                if (toemail.Length > 0)
                                {
                                    objEmailManager.SendMail(toemail.ToStringSafe(), subject, template, lstReplacements, generatedTemplateId);
                                    // The temporary generated template is removed once SendMail
                                    // returns.
                                    objTemplateManager.DeleteGeneratedTemplate(generatedTemplateId);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            // values is filled before any email work, so an exception in the email path still
            // returns the status rows collected above.
            return values;
        }

        /// <summary>
        /// For capturing the each status in the panelist from the indiviual questions
        /// </summary>
        public void capturepaneliststatusfeaturesdetails(PanelistSurvey p, string qid, string anschoiceid, string sampletype)
        {
            try
            {
                // This connection is opened here and disposed when the try block ends, which
                // returns it to the pool.
                using SqlConnection Conn = new SqlHelper().OpenConnection();
                // Unlike the other methods, this one binds the command to a connection it opened
                // itself instead of handing the command to a SqlHelper query method.
                SqlCommand cmd = new SqlCommand("usp_panelistsurveydatacapture", Conn);
                cmd.CommandType = CommandType.StoredProcedure;

                // Six parameters are gathered in a list and then added one at a time; qid,
                // anschoiceid and sampletype go as strings.
                List<SqlParameter> param = new List<SqlParameter>();
                param.Add(new SqlParameter("@UniqueID", p.UniqueId));
                param.Add(new SqlParameter("@StatusID", p.PanelistSurveyStatus));
                param.Add(new SqlParameter("@ProjectNID", p.ProjectId));
                param.Add(new SqlParameter("@QId", qid));
                param.Add(new SqlParameter("@Ansid", anschoiceid));
                param.Add(new SqlParameter("@sampletype", sampletype));

                foreach (SqlParameter p1 in param)
                {
                    cmd.Parameters.Add(p1);
                }
                // The affected-row count is not used, and errors are logged inside the method.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
        }


        /// <summary>
        /// Method For Validating The PanelistSurveyStatus.
        /// </summary>
        /// <param name="panel">PanelistSurvey</param>
        /// <returns>Returns The List String</returns>
        public List<string> ProjectStatusupdateValidation(PanelistSurvey panel)
        {
            // Uses the same seven-column flattening as ProjectStatusupdate but against the
            // validation procedure, with no output parameter and no email.
            List<string> values = new List<string>();
            try
            {
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@UniqueID",panel.UniqueId),
                    new SqlParameter("@StatusID",panel.PanelistSurveyStatus),
                    new SqlParameter("@ProjectNID",panel.ProjectId)
                
                };

                SqlCommand DataCommand = new SqlCommand("dbo.ProjectStatusupdateValidation");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);

                SqlHelper objSQLHelper = new SqlHelper();
                DataTable projects = new DataTable();
                projects = objSQLHelper.GetDataTable(DataCommand);
                // Guards the row loop against a null table from the helper; without it the loop
                // would throw.
                if (projects != null)
                {
                    foreach (DataRow dr in projects.Rows)
                    {
                        values.Add(dr[0].ToString());
                        values.Add(dr[1].ToString());
                        values.Add(dr[2].ToString());
                        values.Add(dr[3].ToString());
                        values.Add(dr[4].ToString());
                        values.Add(dr[5].ToString());
                        values.Add(dr[6].ToString()); // 6 Added For Project Name.
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return values;
        }

        /// <summary>
        /// Method For Validating The PanelistSurveyStatus.
        /// </summary>
        /// <param name="uniqueid">Unique id</param>
        /// <param name="ProjectId">Project id</param>
        /// <param name="Statusid">Status id</param>
        /// <returns>Returns The List String</returns>
        public List<string> ProjectStatusupdateValidation(string uniqueid, int ProjectId, int Statusid)
        {
            // Takes the three values directly instead of a PanelistSurvey, with the same
            // procedure, parameter names and result shape as the overload above.
            List<string> values = new List<string>();
            try
            {
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@UniqueID",uniqueid),
                    new SqlParameter("@StatusID",Statusid),
                    new SqlParameter("@ProjectNID",ProjectId)
                
                };

                SqlCommand DataCommand = new SqlCommand("dbo.ProjectStatusupdateValidation");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);

                SqlHelper objSQLHelper = new SqlHelper();
                DataTable projects = new DataTable();
                projects = objSQLHelper.GetDataTable(DataCommand);
                if (projects != null)
                {
                    foreach (DataRow dr in projects.Rows)
                    {
                        values.Add(dr[0].ToString());
                        values.Add(dr[1].ToString());
                        values.Add(dr[2].ToString());
                        values.Add(dr[3].ToString());
                        values.Add(dr[4].ToString());
                        values.Add(dr[5].ToString());
                        values.Add(dr[6].ToString()); // 6 Added For Project Name.
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return values;
        }


        /// <summary>
        /// Method For Updating The PanelistSurveyStatus.
        /// </summary>
        /// <param name="PanelistSurveyStatusTable">datatable of PanelistSurveyStatus</param>
        /// <returns>Returns The Result Table</returns>
        public DataTable PanelistSurveyStatusupdate(DataTable PanelistSurveyStatusTable)
        {
            // Starts as null, so unlike most readers here a failure returns null rather than an
            // empty table, and callers need a null check.
            DataTable projects = null;
            try
            {
                // The whole DataTable is the value of this single parameter.
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@PanelistSurveyStatusTable",PanelistSurveyStatusTable)
                };

                SqlCommand DataCommand = new SqlCommand("dbo.PanelistSurveyStatusupdate");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                projects = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projects;
        }

        /// <summary>
        /// Method For PanelistSurveySave. for saving the panelist survey values into the table
        /// </summary>
        /// <param name="listPnlsurveyValues">Saving Panelistsurvey table with the list of values into the row.</param>
        /// <returns>Returns the Values saved values</returns>
        public string PanelistSurveySave(List<string> listPnlsurveyValues)
        {
            // Expects at least ten entries in a fixed order: 0 UniqueID, 1 PanelistID, 2
            // SurveyUrl, 3 ProjectID, 4 SampleID, 5 Mode, 6 ClientUrl, 7 BrowserNameVersion, 8
            // BrowserExtraInfo, 9 IsMobilebrowser. A shorter list throws
            // ArgumentOutOfRangeException, which is logged, and an empty string is returned.
            string status = string.Empty;
            try
            {
                SqlParameter[] sqlparams = 
                { 
                    new SqlParameter("@UniqueID", listPnlsurveyValues[0])
                    ,new SqlParameter("@PanelistID", listPnlsurveyValues[1])
                    ,new SqlParameter("@SurveyUrl", listPnlsurveyValues[2])
                    ,new SqlParameter("@ProjectID", listPnlsurveyValues[3])
                    ,new SqlParameter("@SampleID", listPnlsurveyValues[4])
                    ,new SqlParameter("@Mode", listPnlsurveyValues[5])
                    ,new SqlParameter("@ClientUrl", listPnlsurveyValues[6])
                    ,new SqlParameter("@BrowserNameVersion",listPnlsurveyValues[7])
                    ,new SqlParameter("@BrowserExtraInfo",listPnlsurveyValues[8])  
                    ,new SqlParameter("@IsMobilebrowser",listPnlsurveyValues[9])
                };
                SqlCommand DataCommand = new SqlCommand("dbo.PanelistSurveySave");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(sqlparams);
                // Every value goes as a string, and the procedure's scalar comes back as the
                // status string.
                status = new SqlHelper().ExecuteScalar(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return status;
        }
        /// <summary>
        /// Method for getting the url link for authorized panelist
        /// </summary>
        /// <param name="StatusID"> Status id</param>
        /// <param name="UniqueID">Unique id</param>
        /// <returns>Url link</returns>
        public string GetUrlForExternalsample(int StatusID, string UniqueID)
        {
            // Returns the URL string for an external-sample panelist and status, or an empty
            // string if the call throws.
            string eligibleSurvey = string.Empty;
            try
            {
                SqlParameter uniqueId = new SqlParameter("@UniqueID", UniqueID);
                SqlParameter Statusid = new SqlParameter("@StatusID", StatusID);

                SqlCommand DataCommand = new SqlCommand("dbo.GetUrlForExternalsample");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueId, Statusid });
                eligibleSurvey = new SqlHelper().ExecuteScalar(DataCommand);


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return eligibleSurvey;
        }

        /// <summary>
        /// Method for getting the DeDupe Project
        /// </summary>
        /// <param name="ProjectID">Project id</param>
        /// <returns>DeDupe Project</returns>
        public string GetDeDupeProject(int ProjectID)
        {
            // Scalar string from dbo.GetDeDupeProject; empty when the call throws.
            string Project = string.Empty;
            try
            {

                SqlParameter Projectid = new SqlParameter("@ProjectID", ProjectID);
                SqlCommand DataCommand = new SqlCommand("dbo.GetDeDupeProject");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { Projectid });
                Project = new SqlHelper().ExecuteScalar(DataCommand);


            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return Project;
        }

        /// <summary>
        /// Method For Get FinishingPageTemplate
        /// </summary>
        /// <param name="UniqueID">Unique Text</param>
        /// <param name="TemplateTypeID">TemplateTypeID</param>
        /// <returns>Returns Finishing Page Template as string</returns>
        public string GetFinishingPageTemplate(string UniqueID, int TemplateTypeID)
        {
            // Returns the finishing page template text for a panelist and template type as a
            // single scalar string.
            string pagetemplate = string.Empty;
            try
            {
                SqlParameter uniqueid = new SqlParameter("@UniqueID", UniqueID);
                SqlParameter temptypeid = new SqlParameter("@TemplateTypeID", TemplateTypeID);
                SqlCommand DataCommand = new SqlCommand("dbo.GetFinishingPageTemplate");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueid, temptypeid });

                pagetemplate = new SqlHelper().ExecuteScalar(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return pagetemplate;
        }

        /// <summary>
        /// Method For Get the Survey status from the database with panelistsurveystatus tables.the status will be stored for the one who is entered the site
        /// </summary>
        /// <param name="UniqueID">Unique ID</param>
        /// <returns>Returns the Survey status from the database</returns>
        public DataTable GetSurveySatus(string UniqueID)
        {
            // Status rows for the panelist who entered the site; an empty table is returned when
            // the call throws.
            DataTable surveystatus = new DataTable();
            try
            {
                SqlParameter uniqueid = new SqlParameter("@UniqueID", UniqueID);

                SqlCommand DataCommand = new SqlCommand("dbo.GetSurveySatus");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueid });
                surveystatus = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return surveystatus;
        }

        /// <summary>
        /// Method For Get the Survey status from the database with panelistsurveystatus tables.the status will be stored for the one who is entered the site
        /// </summary>
        /// <param name="UniqueID">Unique ID</param>
        /// <returns>Returns the Survey status from the database</returns>
        public DataTable GetSurveySatusIsMobile(string UniqueID, string MobiledeviceManufac, string MobiledeviceModel, string UA_string)
        {
            DataTable surveystatus = new DataTable();
            try
            {
                // The three device strings are passed as received. The five-argument overload
                // further down calls the same procedure and adds @IsMobAppClick.
                SqlParameter uniqueid = new SqlParameter("@UniqueID", UniqueID);
                SqlParameter mobMnfactr = new SqlParameter("@MobiledeviceManufac", MobiledeviceManufac);
                SqlParameter mobModel = new SqlParameter("@MobiledeviceModel", MobiledeviceModel);
                SqlParameter ua_str = new SqlParameter("@UA_string", UA_string);

                SqlCommand DataCommand = new SqlCommand("dbo.GetSurveySatus_Ismobile");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueid, mobMnfactr, mobModel, ua_str });
                surveystatus = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return surveystatus;

        }

        /// <summary>
        /// method to check project is added to email schedule
        /// </summary>
        /// <param name="projectID">Project id</param>
        /// <returns>Email schedule of the project</returns>
        public DataTable IsProjectInEmailSchedule(int projectID)
        {
            // Returns the schedule rows themselves; an empty table results both from no schedule
            // and from a logged error.
            DataTable projecteminschedule = new DataTable();
            try
            {
                SqlParameter projectid = new SqlParameter("@ProjectID", projectID);
                SqlCommand DataCommand = new SqlCommand("dbo.IsProjectInEmailSchedule");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectid });
                projecteminschedule = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projecteminschedule;
        }

        /// <summary>
        /// Method For Sample Criteria ie filtering criteria. For Reuse samples
        /// </summary>
        /// <param name="SampleID">Sample ID As input Paramter</param>
        /// <returns>SampleCreteriaFilter</returns>
        public DataTable FilterCriteriaOfSample(int SampleID)
        {
            // The procedure is named without a schema, and its spelling differs from the method
            // name.
            DataTable FilterCriteria = new DataTable();
            try
            {
                SqlParameter sampleid = new SqlParameter("@SampleID", SampleID);
                SqlCommand DataCommand = new SqlCommand("GetSampleCreteria");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { sampleid });
                FilterCriteria = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return FilterCriteria;
        }

        /// <summary>
        /// method for get completes and terminates url link
        /// </summary>
        /// <param name="SampleID">Sample id</param>
        /// <returns>Datatable of link</returns>
        public DataTable GETSurveyUrl(int SampleID)
        {
            // Completes and terminates links for one sample, held in a local named FilterCriteria.
            DataTable FilterCriteria = new DataTable();
            try
            {
                SqlParameter sampleid = new SqlParameter("@SampleID", SampleID);
                SqlCommand DataCommand = new SqlCommand("GETSurveyUrl");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { sampleid });
                FilterCriteria = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return FilterCriteria;
        }
        /// <summary>
        /// Looks up the same kind of survey URL by unique id instead of sample id.
        /// </summary>
        public DataTable GETSurveyUrlByUniqueid(string uniqueid)
        {
            DataTable FilterCriteria = new DataTable();
            try
            {
                SqlParameter Uniqueid = new SqlParameter("@Uniqueid", uniqueid);
                SqlCommand DataCommand = new SqlCommand("GetSurveyurlbyuniquied");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { Uniqueid });
                FilterCriteria = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return FilterCriteria;
        }


        /// <summary>Method For GetCompletesUrls
        /// </summary>
        /// <param name="UniqueID">Unique Id Of Survey</param>
        /// <returns>Returns the Project Urls Completes</returns>
        public DataTable GetCompletesUrl(string UniqueID)
        {
            // Name-based call with one string pair, returning the completes URLs for a unique id.
            DataTable completeURL = new DataTable();
            List<KeyValuePair<string, string>> lst = new List<KeyValuePair<string, string>>();
            try
            {
                lst.Add(new KeyValuePair<string, string>("@UniqueID", UniqueID));
                SqlHelper objSQLHelper = new SqlHelper();
                completeURL = objSQLHelper.GetDataTable("testing_ProjectUrl", lst);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return completeURL;
        }

        /// <summary>
        /// Method For GetProjectLinksById
        /// </summary>
        /// <param name="ProjectID">Project id</param>
        /// <returns>Project links</returns>
        public DataTable GetProjectLinkbyID(string ProjectID)
        {
            // ProjectID is a string here and is sent as given.
            DataTable projectlinks = new DataTable();
            List<KeyValuePair<string, string>> lst = new List<KeyValuePair<string, string>>();
            try
            {
                lst.Add(new KeyValuePair<string, string>("@ProjectID", ProjectID));
                SqlHelper objSQLHelper = new SqlHelper();
                projectlinks = objSQLHelper.GetDataTable("GetProjectLinkbyID", lst);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return projectlinks;
        }
        #endregion

        /// <summary>
        /// The class declares no fields and each method creates its own SqlHelper, so there is
        /// nothing here to release.
        /// </summary>
        public void Dispose()
        {
            
        }


        #region Method For Get Sample id By UnigueID
        /// <summary>
        /// Method For Get Sample id By UnigueID
        /// </summary>
        /// <param name="uniqueID">Unique id</param>
        /// <returns>Sample id</returns>
        public int GetSampleIDByUniqueID(string uniqueID)
        {
            // Holds the scalar as a string until the end, so both a database value and an empty
            // string pass through the same ToIntSafe conversion.
            string SampleID = string.Empty;
            try
            {
                SqlParameter uniqueId = new SqlParameter("@uniqueID", uniqueID);
                SqlCommand DataCommand = new SqlCommand("dbo.SampleIDByUniqueIDGet");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueId });
                SampleID = new SqlHelper().ExecuteScalar(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            // The string result becomes the int that is returned, including when the call threw.
            return SampleID.ToIntSafe();
        }
        #endregion

        # region Method for Get Group ID

        /// <summary>
        /// Runs the procedure with no parameters and converts its scalar string to an int.
        /// </summary>
        public int ProjectGroupIDGet()
        {
            string groupid = string.Empty;
            try
            {
                SqlCommand DataCommand = new SqlCommand("dbo.ProjectGroupIDGet");
                DataCommand.CommandType = CommandType.StoredProcedure;
                groupid = new SqlHelper().ExecuteScalar(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return groupid.ToIntSafe();
        }
        #endregion


        #region Get All Projects Group

        public DataTable ProjectGroupIDGetALL()
        {
            // Parameterless overload; the string overload below calls the same procedure with
            // @projectgroupid.
            DataTable groupid = new DataTable();
            try
            {
                SqlCommand DataCommand = new SqlCommand("dbo.ProjectGroupIDGetAll");
                DataCommand.CommandType = CommandType.StoredProcedure;
                groupid = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return groupid;
        }
        #endregion


        public DataTable ProjectGroupIDGetALL(string projectgroupid)
        {
            DataTable groupid = new DataTable();
            try
            {
                // The group id is passed as a string in this overload.
                SqlParameter groupId = new SqlParameter("@projectgroupid", projectgroupid);
                SqlCommand DataCommand = new SqlCommand("dbo.ProjectGroupIDGetAll");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { groupId });
                groupid = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return groupid;
        }


        public bool CheckSameMarketInGroup(int marketid, int groupid)
        {
            // status becomes true only when the procedure returns at least one row.
            bool status = false;
            DataTable dt = new DataTable();
            try
            {
                SqlParameter marketId = new SqlParameter("@marketid", marketid);
                SqlParameter groupId = new SqlParameter("@projectgroupid", groupid);
                SqlCommand DataCommand = new SqlCommand("dbo.validatemarketforGroupid");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { marketId,groupId });
                dt = new SqlHelper().GetDataTable(DataCommand);
                // Any row counts as a match; column values are not read.
                if (dt.Rows.Count > 0)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return status;
        }


        public bool CheckIfSampleDrawnForProject(int projectID)
        {
            // Kept as a string so the comparison below decides the result.
            string Status = string.Empty;
            try
            {
                SqlParameter projectid = new SqlParameter("@ProjectID", projectID);
                SqlCommand DataCommand = new SqlCommand("dbo.CheckIfSampleDrawn");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectid });
                Status = new SqlHelper().ExecuteScalar(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            // Only the exact text "1" gives true; "0", an empty string after a logged error, or
            // "True" all give false.
            if (Status == "1")
                return true;
            return false;
        }

        public bool  UpdateClientSurveyURL(int projectID,string url)
        {
            // The result of ExecuteQuery is returned, and false is returned after a logged error.
            bool status = false;

            try
            {
                SqlParameter projectid = new SqlParameter("@ProjectID", projectID);
                SqlParameter urlv = new SqlParameter("@URL", url);
                SqlCommand DataCommand = new SqlCommand("dbo.ClientSurveyURLUpdate");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectid, urlv });
                status = new SqlHelper().ExecuteQuery(DataCommand);
            }
            
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return status;
        }

        /// <summary>
        /// Update IPAddress into SurveyPanelist table.
        /// </summary>
        /// <param name="Uniqueid">Uniqueid</param>
        /// <param name="IPAddress">Latest IPAddress of the panelist</param>
        /// <returns>bool status</returns>
        public bool UpdatePanelistSurveyIPAddress(string Uniqueid, string IPAddress)
        {
            // Saves the latest IP address for the panelist; true or false comes from ExecuteQuery.
            bool status = false;
            try
            {
                SqlParameter uniqueid = new SqlParameter("@Uniqueid", Uniqueid);
                SqlParameter ipaddress = new SqlParameter("@IPAddress", IPAddress);
                SqlCommand DataCommand = new SqlCommand("dbo.PanelistSurveyIPAddresssave");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueid, ipaddress });
                status = new SqlHelper().ExecuteQuery(DataCommand);
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return status;
        }

        /// <summary>
        /// Update Previouspageurl into SurveyPanelist table.
        /// </summary>
        /// <param name="Uniqueid">Uniqueid</param>
        /// <param name="Previouspage">Latest Previouspage URL</param>
        /// <returns>bool status</returns>
        public bool PanelistSurveyPreviouspageurlsave(string Uniqueid, string Previouspage,bool Ishttps)
        {
            // The Ishttps flag is sent as a bit alongside the previous page URL.
            bool status = false;
            try
            {
                SqlParameter uniqueid = new SqlParameter("@Uniqueid", Uniqueid);
                SqlParameter prvpage = new SqlParameter("@Previouspage", Previouspage);
                // A bool value is inferred as a bit parameter.
                SqlParameter ishttps = new SqlParameter("@Ishttps", Ishttps);
                SqlCommand DataCommand = new SqlCommand("dbo.PanelistSurveyPreviouspageurlsave");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueid, prvpage,ishttps });
                status = new SqlHelper().ExecuteQuery(DataCommand);
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return status;
        }

        public bool UserValidationterminate(string Uniqueid)
        {
            // Runs the validation terminate procedure for one unique id and reports ExecuteQuery's
            // result.
            bool status = false;
            try
            {
                SqlParameter uniqueid = new SqlParameter("@Uniqueid", Uniqueid);
                SqlCommand DataCommand = new SqlCommand("dbo.Surveyvalidationterminates");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueid });
                status = new SqlHelper().ExecuteQuery(DataCommand);
            }

            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return status;
        }

        /// <summary>Method For Get the SM Email IDs of the Project
        /// </summary>
        /// <param name="projectID">Project ID</param>
        /// <returns>Concatenated Email IDs</returns>
        public string SMMailIDsGet(int projectID)
        {
            // Returns the scalar string as produced. ProjectStatusupdate strips one trailing comma
            // from it before using it as the recipient list.
            string emailids = string.Empty;
            try
            {
                SqlParameter projectid = new SqlParameter("@ProjectID", projectID);
                SqlCommand DataCommand = new SqlCommand("dbo.SMEmailIDsGet");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectid });
                // An empty string remains when the call throws, which ProjectStatusupdate treats
                // as having no recipients.
                emailids = new SqlHelper().ExecuteScalar(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return (emailids);
        }

        /// <summary>
        /// Method for get the project status
        /// </summary>
        /// <param name="ProjectID">Project ID</param>
        /// <returns>the project status</returns>
        public int ProjectStatusGet(int ProjectID)
        {
            // Returns 0 both on a logged error and when the stored status converts to 0.
            int status = 0;
            try
            {
                SqlParameter projectId = new SqlParameter("@ProjectID", ProjectID);
                SqlCommand DataCommand = new SqlCommand("dbo.GetProjectStatus");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectId });
                status = new SqlHelper().ExecuteScalar(DataCommand).ToIntSafe();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return status.ToIntSafe();
        }
        /// <summary>
        /// Method for the its a test and live link
        /// </summary>
        /// <param name="uniqueid">The unique id</param>
        ///
        /// <returns>Test and live link</returns>
        public int PanelistsurveytestingGet(string uniqueid,int ProjectID=0)
        {
            // ProjectID defaults to 0 so callers may omit it, and 0 is still sent as @ProjectID.
            int ProjectType = 0;
            try
            {
                // Both parameters are always added; the unique id follows the project id in the
                // array.
                SqlParameter projectId = new SqlParameter("@ProjectID", ProjectID);
                SqlParameter unqID = new SqlParameter("@UniqueID", uniqueid);
                SqlCommand DataCommand = new SqlCommand("dbo.PanelistsurveytestingGet");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectId, unqID });
                ProjectType = new SqlHelper().ExecuteScalar(DataCommand).ToIntSafe();                
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return ProjectType.ToIntSafe();
        }
        /// <summary>
        /// Method for getting project redirects single/double/no
        /// </summary>
        /// <param name="ProjectID"> Project id</param>
        /// <returns>Type of redirect</returns>
        public int Projectredirectscheck(int ProjectID)
        {
            // The redirect type comes back as an int through ToIntSafe, and 0 is returned after a
            // logged error.
            int redirecttype = 0;
            try
            {
                SqlParameter projectId = new SqlParameter("@ProjectID", ProjectID);
               
                SqlCommand DataCommand = new SqlCommand("dbo.Projectredirectscheck");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { projectId});
                redirecttype = new SqlHelper().ExecuteScalar(DataCommand).ToIntSafe();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return redirecttype.ToIntSafe();
        }

        /// <summary>
        /// Method For Sample Criteria ie filtering criteria. For Reuse samples
        /// </summary>
        /// <param name="sampleid">Sample ID As input Paramter</param>
        /// <returns>SampleCreteriaFilter</returns>
        public DataTable GetFilterCriteriaByType(int sampleid,  int projectid,  int criteriatype,int reminderID)
        {
            // Four ints are passed together to GetFilterCriteriaForOthers, including the reminder
            // id.
            DataTable FilterCriteria = new DataTable();
            try
            {
                SqlParameter SampleID = new SqlParameter("@SampleID", sampleid);
                SqlParameter ProjectID = new SqlParameter("@ProjectID", projectid);
                SqlParameter CriteriaType = new SqlParameter("@CriteriaType", criteriatype);
                SqlParameter ReminderID = new SqlParameter("@ReminderID", reminderID);
                SqlCommand DataCommand = new SqlCommand("GetFilterCriteriaForOthers");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { SampleID, ProjectID, CriteriaType, ReminderID });
                FilterCriteria = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return FilterCriteria;
        }

        public DataTable GetSurveySatusIsMobile(string UniqueID, string MobiledeviceManufac, string MobiledeviceModel, string UA_string, bool IsMobAppClick)
        {
            // Five-argument overload of GetSurveySatusIsMobile, calling the same procedure as the
            // four-argument one.
            DataTable surveystatus = new DataTable();
            try
            {
                SqlParameter uniqueid = new SqlParameter("@UniqueID", UniqueID);
                SqlParameter mobMnfactr = new SqlParameter("@MobiledeviceManufac", MobiledeviceManufac);
                SqlParameter mobModel = new SqlParameter("@MobiledeviceModel", MobiledeviceModel);
                SqlParameter ua_str = new SqlParameter("@UA_string", UA_string);
                // The only difference from the four-argument overload is this added bool
                // @IsMobAppClick.
                SqlParameter IsMobAppClickbool = new SqlParameter("@IsMobAppClick", IsMobAppClick);

                SqlCommand DataCommand = new SqlCommand("dbo.GetSurveySatus_Ismobile");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { uniqueid, mobMnfactr, mobModel, ua_str, IsMobAppClickbool });
                surveystatus = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return surveystatus;

        }

        /// <summary>
        /// Method for getting endpage links
        /// </summary>
        /// <param name="Projectid">Project id</param>
        /// <returns>Datatable of endpage links</returns>
        public DataTable GetEndpagelinks(int Projectid)
        {
            // Returns the end-page links for a project, or an empty table on failure.
            DataTable EndpageLinks = new DataTable();
            try
            {
                SqlParameter Projectids = new SqlParameter("@Projectid", Projectid);

                SqlCommand DataCommand = new SqlCommand("dbo.Getendpagelinksbyproject");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { Projectids });
                EndpageLinks = new SqlHelper().GetDataTable(DataCommand);
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return EndpageLinks;
        }

        /// <summary>
        /// Method For Get ProjectID and ProjectName To Display in Dashboard
        /// </summary>
        /// <param name="strSearchTerm">Search term</param>
        /// <returns>Returns List of Projects</returns>
        public List<Project> ProjectIDNameOnDashboardGet(string strSearchTerm)
        {
            // Search overload of the dashboard lookup, which calls the bracketed ...Test
            // procedure.
            List<Project> lstProject = new List<Project>();
            try
            {
                SqlCommand DataCommand = new SqlCommand("[ProjectIDNameOnDashboardGetTest]");
                DataCommand.CommandType = CommandType.StoredProcedure;
                // The search term is declared as VarChar with size 100 and is sent as received.
                DataCommand.Parameters.Add("@chvSearchTerm", SqlDbType.VarChar, 100).Value = strSearchTerm;
                DataTable project = new SqlHelper().GetDataTable(DataCommand);
                lstProject = project.ConvertToList<PMSBL.Entity.Project>();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return lstProject;
        }

        public List<Project> FilterProjectNameBasedOnRole(List<Project> lt, string loggedInUserID, int roleID, string RoleName)
        {

            try
            {

                // Holds the projects the user created; these are merged into the access list
                // below.
                List<Project> _notAdminUserslts = new List<Project>();
                List<Project> lts = new List<Project>();
                // Gets SuperAdmin's integer value by turning the enum member into its name and
                // parsing it back, which gives the same number as a direct cast.
                int RoleSuperAdmin = (int)Enum.Parse(typeof(Enumerations.RoleType), ((Enumerations.RoleType)Enumerations.RoleType.SuperAdmin).ToStringSafe());
                // A one-element array, so the Any check below compares each access list against
                // just this id. For example, with UsersAllowAccess "3, 7,12", user "7" matches
                // after trimming, while user "1" does not match "12" because entries are compared
                // whole.
                string[] loggedInUserIDArray = { loggedInUserID };
                // A SuperAdmin roleID returns the caller's own list object unchanged and unsorted;
                // every other role gets a new filtered list.
                if (roleID == RoleSuperAdmin)
                {
                    lts = lt;
                }
                else
                {
                    // Access is granted when the comma-separated UsersAllowAccess lists the user id.
                    // A null UsersAllowAccess throws here.
                    lts = lt.Where(m => loggedInUserIDArray.Any(c => m.UsersAllowAccess.Split(',').Select(u => u.Trim()).Contains(c))).ToList();

                    //Here checking if  someone has enabled individual access to user then i will be alowing 
                    // him to view that project in to list

                    _notAdminUserslts = lt.Where(m => m.CreatedBy == loggedInUserID.ToIntSafe()).ToList();
                    // A project both shared with the user and created by the user is listed once.
                    lts.AddRange(_notAdminUserslts.Except(lts).ToList());

                    // Sorting happens after merging, so shared and own projects are interleaved by
                    // ID. For example, IDs 12 (shared) and 30 (own) come out as 30, 12.
                    lts = lts.OrderByDescending(m1 => m1.ID).ToList();
                }
                return lts;
            }
            catch (Exception ex)
            {
                // Logs with RoleName as extra context and rethrows, so unlike most methods here
                // the caller sees the exception.
                ExceptionLogger.Log(ex, RoleName);
                throw;
            }
        }


        public DataTable GetProjectStatus()
        {
            // There is no try/catch, so any database error propagates to the caller.
            DataTable ProjectDetails = new DataTable();
            SqlCommand DataCommand = new SqlCommand("dbo.API_GetProjectStatus ");
            DataCommand.CommandType = CommandType.StoredProcedure;
            ProjectDetails = new SqlHelper().GetDataTable(DataCommand);
            return ProjectDetails;
        }

        public DataTable SampleQuota(int ProjectId)
        {
            DataTable ProjectDetails = new DataTable();
            // There is no try/catch here either; the single @ProjectId is added through
            // AddWithValue.
            SqlCommand DataCommand = new SqlCommand("dbo.Getsamplequota ");
            DataCommand.CommandType = CommandType.StoredProcedure;
            DataCommand.Parameters.AddWithValue("@ProjectId",ProjectId);            
            ProjectDetails = new SqlHelper().GetDataTable(DataCommand);
            return ProjectDetails;
        }


        public int API_Ratecardget(int IR, int LOI, int Speciality)
        {
            // Returns 0 after a logged error, the same value a zero rate would give.
            int rate = 0;
            try
            {
                SqlParameter obj_IR = new SqlParameter("@IR", IR);
                SqlParameter obj_LOI = new SqlParameter("@LOI", LOI);
                SqlParameter obj_Speciality = new SqlParameter("@Speciality", Speciality);


                SqlCommand DataCommand = new SqlCommand("dbo.API_Ratecardget");
                DataCommand.CommandType = CommandType.StoredProcedure;
                DataCommand.Parameters.AddRange(new SqlParameter[] { obj_IR, obj_LOI, obj_Speciality });
                // IR, LOI and Speciality are sent as ints, and the scalar string is converted to
                // the returned rate.
                rate = new SqlHelper().ExecuteScalar(DataCommand).ToIntSafe();
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return rate.ToIntSafe();
        }

    }
}
