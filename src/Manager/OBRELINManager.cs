/*
 * Static helpers that run stored procedures and shape their results, plus several integration
 * routines built on them. The generic methods turn a list of name-value pairs into input
 * parameters. They return the rows as entities or a DataTable, or return a scalar string, an int,
 * a boolean or an output parameter's value. Most of them share one static SqlHelper, while a few
 * create their own. Built on these are config key lookups, integration input saves, API list
 * reads, a settings read, partner feed saves, two-step project creation and an encrypted
 * project-ID string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PMSBL;
using PMSBL.Entity;
using PMSDAL;
using PMSBL.Entity.Report;
using System.Transactions;
using System.Web;
using System.Xml;
using PMSLIB;
using PMSBL.QueryString;

namespace PMSBL.Manager
{
    public class OBRELINManager
    {
        /// <summary>
        /// Created once with the class and shared by every caller of the static methods that use
        /// it, instead of being created per call.
        /// </summary>
        static SqlHelper sqlHelper = new SqlHelper();
        #region Execute Procedure

        /// <summary>
        /// Maps all returned rows and keeps only the first. With no rows it returns default(T),
        /// which is null for a class and a zero-valued instance for a struct.
        /// </summary>
        public static T GetEntityFromProcedure<T>(string procedureName, List<KeyValuePair<string, string>> paramList) where T : new()
        {
            List<T> LstResult = sqlHelper.GetDataTable(procedureName, paramList).ConvertToList<T>();
            if (LstResult.Count > 0)
                return LstResult[0];
            else
                return default(T);
        }

        public static List<T> GetListFromProcedure<T>(string procedureName, List<KeyValuePair<string, string>> paramList) where T : new()
        {
            List<T> LstResult = sqlHelper.GetDataTable(procedureName, paramList).ConvertToList<T>();
            return LstResult;
        }

        /// <summary>
        /// A null paramList runs the procedure with no parameters; otherwise each pair becomes an
        /// input parameter with a string value.
        /// </summary>
        public static bool ExecuteQuery(string procedureName, List<KeyValuePair<string, string>> paramList)
        {
            SqlCommand command = new SqlCommand(procedureName);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            if (paramList != null)
            {
                foreach (var item in paramList)
                {
                    command.Parameters.Add(new SqlParameter(item.Key, item.Value));
                }
            }
            return sqlHelper.ExecuteQuery(command);
        }

        /// <summary>
        /// Takes int-valued pairs. The scalar comes back as a string and Convert.ToInt32 parses it:
        /// "42" gives 42, a null string gives 0, and text that is not a whole number throws
        /// FormatException.
        /// </summary>
        public static int ExecuteQueryForIntegerOutput(string procedureName, List<KeyValuePair<string, int>> paramList)
        {
            SqlCommand command = new SqlCommand(procedureName);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            if (paramList != null)
            {
                foreach (var item in paramList)
                {
                    command.Parameters.Add(new SqlParameter(item.Key, item.Value));
                }
            }
            return Convert.ToInt32(sqlHelper.ExecuteScalar(command));
        }

        public static string ExecuteScalar(string procedureName, List<KeyValuePair<string, string>> paramList)
         {
            SqlCommand command = new SqlCommand(procedureName);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            if (paramList != null)
            {
                foreach (var item in paramList)
                {
                    command.Parameters.Add(new SqlParameter(item.Key, item.Value));
                }
            }
            return sqlHelper.ExecuteScalar(command);
        }

        /// <summary>
        /// Adds the input pairs, then one extra parameter named outputParam that the procedure can
        /// fill. After the call, that parameter's Value is read back and turned into a string.
        /// </summary>
        public static string GetOutputValueFromProcedure(string procedureName, List<KeyValuePair<string, string>> paramList, string outputParam)
        {
            SqlCommand command = new SqlCommand(procedureName);
            if (paramList != null)
            {
                foreach (var item in paramList)
                {
                    command.Parameters.Add(new SqlParameter(item.Key, item.Value));
                }
            }
            // It is InputOutput, so a value is also sent in; here that value is null. A text
            // parameter that comes back needs a size, so it is given the largest.
            SqlParameter technicalDetailsOutput = new SqlParameter(outputParam, null);
            technicalDetailsOutput.Direction = ParameterDirection.InputOutput;
            technicalDetailsOutput.Size = -1;
            command.Parameters.Add(technicalDetailsOutput);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            // The output value is only there after this call runs, so it must come before the read
            // below; the boolean it returns is not used.
            sqlHelper.ExecuteQuery(command);
            return technicalDetailsOutput.Value.ToStringSafe();
        }

        public static DataTable GetDataTableFromProcedure(string procedureName, List<KeyValuePair<string, string>> paramList)
        {
            DataTable result = new DataTable();
            SqlCommand command = new SqlCommand(procedureName);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            // Uses a new SqlHelper rather than the shared static one, and the empty table assigned
            // first is replaced by the helper's result.
            SqlHelper retrunvalue = new SqlHelper();
            if (paramList != null)
            {
                foreach (var item in paramList)
                {
                    command.Parameters.Add(new SqlParameter(item.Key, item.Value));
                }
            }
            result = retrunvalue.GetDataTable(command);
            return result;
        }

        #endregion

        #region Get Value from Key in Collection
        /// <summary>
        /// Compares keys after lowercasing and trimming both sides, so " PortalURL " matches
        /// "portalurl". The first match wins, and an empty string means no key matched.
        /// </summary>
        public static string GetValueFromKey(List<PMSBL.Entity.Integration_Configuration> fromList, string Key)
        {
            var itemToReturn = fromList.FirstOrDefault(c => c.KeyName.ToLower().Trim() == Key.ToLower().Trim());
            if (itemToReturn == null)
                return string.Empty;
            return itemToReturn.KeyValue;
        }
        /// <summary>
        /// Same case-insensitive, trimmed lookup over market configuration entries.
        /// </summary>
        public static string GetValueFromKey_MarketConfig(List<PMSBL.Entity.Integration_MarketConfiguration> fromList, string Key)
        {
            var itemToReturn = fromList.FirstOrDefault(c => c.KeyName.ToLower().Trim() == Key.ToLower().Trim());
            if (itemToReturn == null)
                return string.Empty;
            return itemToReturn.KeyValue;
        } 
        #endregion

        public static bool SaveIntegrationInputInfo(string InputZipFileName, string ExtractFilePath)
        {
            // @IsProceed and @IsDiscarded are given only a BigInt type, with no value set here.
            SqlParameter[] sqlParam = new SqlParameter[] { 
                new SqlParameter("@InputZipFileName", InputZipFileName),      
                new SqlParameter("@ExtractFilePath", ExtractFilePath),      
                new SqlParameter("@IsProceed", SqlDbType.BigInt),
                new SqlParameter("@IsDiscarded", SqlDbType.BigInt),
                };
            SqlCommand command = new SqlCommand("dbo.API_SaveIntegrationInputInfo");
            command.CommandType = System.Data.CommandType.StoredProcedure;
            command.Parameters.AddRange(sqlParam);
            return new SqlHelper().ExecuteQuery(command);
        }


        public static List<Integration_Apilist> FetchIntegration_APIListDB(int surveyID)
        {
            List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
            param.Add(new KeyValuePair<string, string>("@SampleID", Convert.ToString(surveyID)));
            var FR = new List<PMSBL.Entity.Integration_Apilist>();
            FR = OBRELINManager.GetListFromProcedure<PMSBL.Entity.Integration_Apilist>("dbo.API_ApilistGet", param);
            return FR;
        }
        #region Common Functions
        /// <summary>
        /// Asks for three settings keys in one comma-separated string but returns only the Value of
        /// the first row that comes back, or an empty string when none do.
        /// </summary>
        public static string GetPanelStationUrl()
        {
            string SettingsKeyNameMultipleList = "InternalSurveyUrl,PushNotificationMessage,PortalURL";

            List<Settings> SettingsListMultipleListResult = new List<Settings>();
            SettingsManager setMngrMultipleList = new SettingsManager();
            Settings SettingInfoMultipleList = new Settings();

            SettingInfoMultipleList.Key = SettingsKeyNameMultipleList;
            SettingsListMultipleListResult = setMngrMultipleList.SettingsMultipleValueGet(SettingInfoMultipleList);

            if (SettingsListMultipleListResult != null && SettingsListMultipleListResult.Count > 0)
                return SettingsListMultipleListResult[0].Value;
            else
                return string.Empty;
        }
        #endregion
        #region Partner Request Handler Save Methods

        /// <summary>
        /// ADO.NET sends a DataTable value as a table-valued parameter, so the columns of dtFeed
        /// must match the table type expected by the procedure named in stpName.
        /// </summary>
        public void SaveCompleteFeed(string ClientID, DataTable dtFeed, string panelistCRUDOperationType, string stpName)
        {
            SqlParameter[] sqlParam = new SqlParameter[] { 
                new SqlParameter("@ClientID", ClientID),      
                new SqlParameter("@UpdateOperationType", panelistCRUDOperationType),      
                new SqlParameter("@Integration_BAPartnerApiDataMap_UsType", dtFeed),   
                };
            SqlCommand command = new SqlCommand(stpName);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            command.Parameters.AddRange(sqlParam);
            new SqlHelper().ExecuteQuery(command);
        }

        /// <summary>
        /// Saves the project twice through the given procedure: first with StepID 1, whose returned
        /// ID is written into project, then with StepID 3 carrying that ID. The caller's object
        /// keeps that ID; the entity returned by the second save replaces only the local parameter.
        /// </summary>
        public void AddProject(PMSBL.Entity.Project project, string stpName)
        {
            ProjectManager StudyManagerobj = new ProjectManager();
            StudyManagerobj.AppendGetSetAfterProcName = true;
            project.StepID = 1;
            project.ID = StudyManagerobj.API_Save(project, stpName, new string[] { "CompletesPercentage", "ProjectNameWithID" }).ID;// integer project ID
            project.StepID = 3;
            project= StudyManagerobj.API_Save(project, stpName, new string[] { "CompletesPercentage", "ProjectNameWithID" });
        }
        #endregion
        #region External Vendor Services
        /// <summary>
        /// Looks up a project ID for UniqueId, prefixes it with "PID=" and encrypts the result, so
        /// a scalar of "57" becomes the encrypted form of "PID=57".
        /// </summary>
        public static string GetProjetIdByUniqueId(string UniqueId)
        {
           string  RetStr = string.Empty;
            try
            {
                SqlParameter[] sqlParam = new SqlParameter[] 
            { 
                new SqlParameter("@UniqueId", UniqueId)
               
            };

                SqlCommand command = new SqlCommand("API_GetProjectIdByUniqueId");
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.AddRange(sqlParam);

                

                var helper = new SqlHelper();
                // Failures in the query or the encryption are logged here, and the method returns
                // whatever RetStr held when the failure happened, starting from an empty string.
                try
                {
                    RetStr = helper.ExecuteScalar(command);
                    RetStr = "PID=" + RetStr;
                    RetStr = PMSLIB.EncryptedQueryString.Encrypt(RetStr);
                }
                catch (Exception ex)
                {
                    ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                
            }
            catch (Exception ex)
            {
                // Errors raised outside the inner try, such as while building the command, are
                // rethrown to the caller.
                throw ex;
            }
            
            return RetStr;
        }

        #endregion
    }
}
