/*
 * Reads and writes entity objects through stored procedures whose names are built from a table
 * name, using reflection to map result columns to properties and properties to parameters. The
 * read path builds a "Get" command, fills a DataTable, turns each row into an entity with
 * ConvertToEntity, and then loads related child objects described by ChildEntityInfoList,
 * recursing through GetFilteredEntityList. The save path in SaveEntity runs in two passes around
 * one procedure call: first it builds parameters from scalar properties and one-to-one child keys,
 * then it uses the key in the first returned row to save child collections through SaveEntityList.
 * Exclusion lists, the table prefix, the naming flag and the custom procedure are instance state
 * set before a call and read during it, so one instance carries its settings from call to call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Transactions;
using PMSBL.Entity;
using PMSDAL;
using PMSLIB;

namespace PMSBL.Manager
{
    /// <summary>
    /// Generic repository over T. One instance is configured through its properties and child map,
    /// and each Get, Save or Delete call reads that configuration at the moment it runs.
    /// </summary>
    public class BaseParentChildEntity<T> where T : BaseEntity, new()
    {
        /// <summary>
        /// Each entry links a parent property, given as a plain or dot-separated trail, to the
        /// child's key field and child table. When the list is null, every child lookup, child save
        /// and child-property skip is bypassed and only scalar columns are mapped.
        /// </summary>
        protected List<ChildEntityInfo> ChildEntityInfoList { get; set; }

        /// <summary>
        /// Base of every generated procedure name. The parameterless constructor sets it to the
        /// short name of T, and the table-name constructor sets it to the argument.
        /// </summary>
        protected string TableName { get; set; }
        string _TableNamePrefix = "";
        /// <summary>
        /// The setter prepends the value to the current TableName every time it runs, so setting
        /// "A" and then "B" on table "Order" gives "BAOrder". The getter returns only the last
        /// value. The same prefix is also placed in front of child table names when collections are
        /// loaded or saved.
        /// </summary>
        public string TableNamePrefix
        {
            get
            {
                return _TableNamePrefix;
            }
            set
            {
                TableName = value + TableName;
                _TableNamePrefix = value;
            }
        }

        protected List<FieldMapping> FieldMapping { get; set; }

        /// <summary>
        /// Applies to both reads and saves. Entries are compared case-insensitively against the
        /// full property trail, for example "Orders.Total" for a nested property.
        /// </summary>
        public string[] ExcludedFields { get; set; }

        /// <summary>
        /// Names of child properties that ConvertToEntity must not load. Get(string[]) stores its
        /// argument here, so the setting stays in force for later reads on the same instance.
        /// </summary>
        public string[] ExcludedFieldsForGet { get; set; }

        /// <summary>
        /// Checked by SaveEntity and ConvertToSqlParameterCollection. Every Save and API_Save
        /// overload overwrites it before saving, so a value set beforehand is replaced.
        /// </summary>
        public string[] ExcludedFieldsForSave { get; set; }

        /// <summary>
        /// When this is set, ConvertToEntity leaves generic collection properties unfilled. When
        /// this flag and the one-to-one flag are both set, the whole child-loading loop is skipped.
        /// </summary>
        public bool ExcludedAllOneToManyFieldsForGet { get; set; }

        /// <summary>
        /// When this is set, ConvertToEntity leaves non-generic child object properties unfilled.
        /// </summary>
        public bool ExcludedAllOneToOneFieldsForGet { get; set; }

        /// <summary>
        /// Controls whether Save and API_Save wrap the work in a TransactionScope. The
        /// parameterless constructor leaves it false, and the table-name constructor sets it to
        /// true.
        /// </summary>
        public bool ApplyTransaction { get; set; }

        /// <summary>
        /// Chooses the name form: with "Order", true gives "OrderGet"/"OrderSave" and false gives
        /// "GetOrder"/"SaveOrder". SaveEntityList always builds its delete procedure as "Delete"
        /// plus the table name.
        /// </summary>
        public bool AppendGetSetAfterProcName { get; set; }

        /// <summary>
        /// When this is non-empty, it replaces the generated name in the Get overloads that take
        /// filters, in the parameterless Get(string), and in the paged Get. GetCount, SaveEntity
        /// and GetFilteredEntityList still use the generated names.
        /// </summary>
        public string CustomProcedure { get; set; }

        /// <summary>
        /// These are added only when CustomProcedure is set, and they are added before the filter
        /// parameters. Each value is passed as a string.
        /// </summary>
        public List<KeyValuePair<string, string>> UserDefinedSPParameter { get; set; }

        SqlHelper sqlHelper = new SqlHelper();

        /// <summary>
        /// Takes the part after the last dot of T's full name. For a nested type the result keeps
        /// the "+" form, such as "Outer+Inner". ApplyTransaction stays false here.
        /// </summary>
        public BaseParentChildEntity()
        {
            string[] entityName = typeof(T).FullName.Split('.');

            TableName = entityName[entityName.Length - 1];
        }

        /// <summary>
        /// Used by derived classes whose table name differs from the type name. This constructor
        /// also turns transactions on for Save and API_Save.
        /// </summary>
        protected BaseParentChildEntity(string tableName)
        {
            TableName = tableName;

            ApplyTransaction = true;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so TableName comes from T and transactions stay
        /// off.
        /// </summary>
        public BaseParentChildEntity(List<ChildEntityInfo> childEntityInfoList)
            : this()
        {
            try
            {
                ChildEntityInfoList = childEntityInfoList;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Chains to the table-name constructor, so ApplyTransaction is true for instances built
        /// this way.
        /// </summary>
        public BaseParentChildEntity(string tableName, List<ChildEntityInfo> childEntityInfoList)
            : this(tableName)
        {
            try
            {
                ChildEntityInfoList = childEntityInfoList;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Looks up by a single filter named "ID". The result is the first matching row, or null
        /// when nothing matches.
        /// </summary>
        public virtual T Get(int id)
        {
            return Get(id, TableName);
        }

        public virtual List<T> Get(string field, object value)
        {
            return Get(field, value, TableName);
        }

        protected virtual T Get(int id, string tableName)
        {
            // The parameter name is passed exactly as "ID" with no "@"; the procedure's parameter
            // must accept this name.
            List<T> getEntityList = Get(new KeyValuePair<string, object>("ID", id), tableName);
            
            // The list overload returns null rather than an empty list when no rows match, which
            // is why both checks are needed.
            if (getEntityList != null && getEntityList.Count > 0)
            {
                return getEntityList[0];
            }

            return null;
        }

        /// <summary>
        /// Wraps one field/value pair into the list overload, so the field name becomes the
        /// SqlParameter name unchanged.
        /// </summary>
        protected virtual List<T> Get(string field, object value, string tableName)
        {
            return Get(new KeyValuePair<string, object>(field, value), tableName);
        }

        public virtual List<T> Get(List<KeyValuePair<string, object>> filterList)
        {
            return Get(filterList, TableName);
        }

        /// <summary>
        /// Puts the single filter into a one-element list so that every filtered read goes through
        /// the same method.
        /// </summary>
        public virtual List<T> Get(KeyValuePair<string, object> filter, string tableName)
        {
            List<KeyValuePair<string, object>> filterList = new List<KeyValuePair<string, object>>();
            filterList.Add(filter);

            return Get(filterList, tableName);
        }

        /// <summary>
        /// Shared filtered read. It builds the procedure name, lets CustomProcedure replace it,
        /// adds the filter pairs as parameters, fills a table and converts the rows. The result is
        /// null when no rows come back, so callers must test for null and not for an empty list.
        /// </summary>
        public virtual List<T> Get(List<KeyValuePair<string, object>> filterList, string tableName)
        {
            T entity = new T();

            DataTable table;
            SqlCommand getCommand;

            if (AppendGetSetAfterProcName)
            {
                getCommand = new SqlCommand(tableName + "Get");
            }
            else
            {
                getCommand = new SqlCommand("Get" + tableName);
            }

            // Replacing the command here drops the generated name entirely. The user-defined
            // parameters go in first and the filters are appended after them.
            if (CustomProcedure != null && CustomProcedure != string.Empty)
            {
                getCommand = new SqlCommand(CustomProcedure);

                if (UserDefinedSPParameter != null)
                {
                    foreach (KeyValuePair<string, string> item in UserDefinedSPParameter)
                    {
                        getCommand.Parameters.Add(new SqlParameter(item.Key, item.Value));
                    }
                }
            }

            getCommand.CommandType = CommandType.StoredProcedure;

            foreach (KeyValuePair<string, object> keyValuePair in filterList)
            {
                // Keys are used as parameter names exactly as given, so callers decide whether to
                // include "@".
                getCommand.Parameters.Add(new SqlParameter(keyValuePair.Key, keyValuePair.Value));
            }

            // This call sits outside the try block, so database errors reach the caller. Only
            // conversion errors below are logged and turned into a null result.
            table = new SqlHelper().GetDataTable(getCommand);

            try
            {
                if (table.Rows.Count > 0)
                {
                    // ConvertToEntityList logs row errors itself and returns the rows converted so
                    // far, so this may return a partial list.
                    return ConvertToEntityList<T>(table);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return null;
        }

        /// <summary>
        /// Wraps one filter into a list for the counting overload.
        /// </summary>
        public virtual int GetCount(KeyValuePair<string, object> filter, string tableName)
        {
            List<KeyValuePair<string, object>> filterList = new List<KeyValuePair<string, object>>();
            filterList.Add(filter);

            return GetCount(filterList, tableName);
        }

        /// <summary>
        /// Runs the same "Get" procedure as the reads, not a separate count procedure, and takes
        /// ExecuteScalar's value. CustomProcedure is ignored here.
        /// </summary>
        public virtual int GetCount(List<KeyValuePair<string, object>> filterList, string tableName)
        {
            SqlCommand getCommand;

            if (AppendGetSetAfterProcName)
            {
                getCommand = new SqlCommand(tableName + "Get");
            }
            else
            {
                getCommand = new SqlCommand("Get" + tableName);
            }
            getCommand.CommandType = CommandType.StoredProcedure;

            foreach (KeyValuePair<string, object> keyValuePair in filterList)
            {
                getCommand.Parameters.Add(new SqlParameter(keyValuePair.Key, keyValuePair.Value));
            }

            Int32 count = 0;
            try
            {
                // ToIntSafe converts the scalar. Any exception is logged and the method returns 0,
                // so a failed call and an empty result give the same answer.
                count = new SqlHelper().ExecuteScalar(getCommand).ToIntSafe();

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return count;
        }

        /// <summary>
        /// Reads with no filter parameters, using TableName.
        /// </summary>
        public virtual List<T> Get()
        {
            return Get(TableName);
        }

        public virtual List<T> Get(string[] excludedFields)
        {
            // Stores the exclusions on the instance before reading, so they also apply to every
            // later read until they are replaced.
            ExcludedFieldsForGet = excludedFields;

            return Get(TableName);
        }

        /// <summary>
        /// Unfiltered read with the same naming, custom-procedure and null-on-empty rules as the
        /// filtered overload, but no filter parameters are added.
        /// </summary>
        protected virtual List<T> Get(string tableName)
        {
            DataTable table;
            SqlCommand getCommand;

            if (AppendGetSetAfterProcName)
            {
                getCommand = new SqlCommand(tableName + "Get");
            }
            else
            {
                getCommand = new SqlCommand("Get" + tableName);
            }

            if (CustomProcedure != null && CustomProcedure != string.Empty)
            {
                getCommand = new SqlCommand(CustomProcedure);

                if (UserDefinedSPParameter != null)
                {
                    foreach (KeyValuePair<string, string> item in UserDefinedSPParameter)
                    {
                        getCommand.Parameters.Add(new SqlParameter(item.Key, item.Value));
                    }
                }
            }

            getCommand.CommandType = CommandType.StoredProcedure;

            // As in the filtered overload, database errors propagate and only conversion errors
            // are caught below.
            table = new SqlHelper().GetDataTable(getCommand);

            try
            {
                if (table.Rows.Count > 0)
                {
                    return ConvertToEntityList<T>(table);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return null;
        }


        /// <summary>
        /// Saves T under TableName. The save exclusions are replaced by a fixed one-entry list
        /// before SaveEntity runs. Exceptions are logged and swallowed, so on failure the caller
        /// gets back the entity it passed in.
        /// </summary>
        public virtual T Save(T entity)
        {
            try
            {
                if (ApplyTransaction)
                {
                    // If SaveEntity throws, Complete is never reached and disposing the scope
                    // rolls back every command issued inside it, including child saves.
                    using (var scope = new TransactionScope())
                    {
                        ExcludedFieldsForSave = new[] { "CampaignThemeId" };
                        entity = SaveEntity(entity, TableName);
                        scope.Complete();
                    }
                }
                else
                {
                    ExcludedFieldsForSave = new[] { "CampaignThemeId" };
                    entity = SaveEntity(entity, TableName);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return entity;
        }

        /// <summary>
        /// Same flow as Save(T) but with caller-supplied exclusions. Passing null clears the save
        /// exclusions for this and later saves.
        /// </summary>
        public virtual T Save(T entity, string[] excludedFields)
        {
            try
            {
                if (ApplyTransaction)
                {
                    using (var scope = new TransactionScope())
                    {
                        ExcludedFieldsForSave = excludedFields;
                        entity = SaveEntity(entity, TableName);
                        scope.Complete();
                    }
                }
                else
                {
                    ExcludedFieldsForSave = excludedFields;
                    entity = SaveEntity(entity, TableName);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return entity;
        }

        /// <summary>
        /// Saves one entity of any BaseEntity type and recurses for its child collections. The
        /// first pass builds the parameters, the procedure runs, and the second pass saves generic
        /// children using the key from the returned row. parentEntityTrail is the dotted path of
        /// this entity inside the root entity; it selects which ChildEntityInfoList entries apply
        /// at this level. parentDBField and parentValue add the foreign key to the parent.
        /// </summary>
        public virtual U SaveEntity<U>(U entity, string tableName, string parentEntityTrail = null, string parentDBField = null, int parentValue = 0, bool IsM2MRelation = false, FieldMapping M2MRelationInfo = null) where U : BaseEntity, new()
        {
            Type entityType = typeof(U);
            SqlCommand cmd;

            if (AppendGetSetAfterProcName)
            {
                cmd = new SqlCommand(tableName + "Save");
            }
            else
            {
                cmd = new SqlCommand("Save" + tableName);
            }
            cmd.CommandType = CommandType.StoredProcedure;


            try
            {              

                // For a many-to-many link only one property is sent, named by M2MRelationInfo. The
                // entity's other properties are not passed to the procedure.
                if (!IsM2MRelation)
                {
                    ConvertToSqlParameterCollection(entity, cmd.Parameters, parentEntityTrail);
                }
                else
                {
                    PropertyInfo pinfo = entityType.GetProperty(M2MRelationInfo.EntityFieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                    if (pinfo != null)
                    {
                        object propValue = pinfo.GetValue(entity, null);
                        cmd.Parameters.AddWithValue("@" + M2MRelationInfo.DatabaseFieldName, propValue);
                    }
                }


                // Adds the parent's key under the child's foreign-key column name. Root saves
                // leave parentDBField empty, so nothing is added for them.
                if (!String.IsNullOrWhiteSpace(parentDBField))
                {
                    cmd.Parameters.AddWithValue("@" + parentDBField, parentValue);
                }
                
                if (ChildEntityInfoList != null)
                {
                    foreach (var item in ChildEntityInfoList)
                    {
                        // The exclusion test uses the entry's full trail, so excluding "Address"
                        // skips both the one-to-one key parameter and the collection save for that
                        // entry.
                        if (!IsExcludedPropertyForSave(item.ParentProperty.EntityFieldName))
                        {
                            // At the root only entries without a dot apply. Dotted entries belong
                            // to nested entities and are handled when SaveEntityList recurses with
                            // a trail.
                            if (String.IsNullOrWhiteSpace(parentEntityTrail))
                            {
                                if (!item.ParentProperty.EntityFieldName.Contains('.'))
                                {
                                    //this is to handle only one to one
                                    PropertyInfo modelProp = entityType.GetProperty(item.ParentProperty.EntityFieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                                    if (modelProp != null)
                                    {
                                        // For a single child object, the child's key value is
                                        // passed under the parent's column name. For example,
                                        // entry Address/AddressID with child property ID and
                                        // entity.Address.ID = 12 gives @AddressID = 12.
                                        if (!modelProp.PropertyType.IsGenericType)
                                        {
                                            // Unlike the parent lookup, this lookup has no
                                            // IgnoreCase flag, so the child field name must match
                                            // the property's casing exactly.
                                            PropertyInfo childModelProp = modelProp.PropertyType.GetProperty(item.ChildProperty.EntityFieldName);
                                            BaseEntity childModel = (BaseEntity)modelProp.GetValue(entity, null);

                                            // When the child object is null or lacks the key
                                            // property, no parameter is added and the procedure's
                                            // default for it applies.
                                            if (null != childModelProp && childModel != null)
                                            {
                                                object propValue = childModelProp.GetValue(childModel, null);
                                                cmd.Parameters.AddWithValue("@" + item.ParentProperty.DatabaseFieldName, propValue);
                                            }
                                        }
                                        else if (item.EnableSmartDBCallingForSave)
                                        {
                                            MethodInfo getConvertToTable = GetType().GetMethod("ConvertToTable");
                                            DataTable childTable = new DataTable();
                                            object childModel = modelProp.GetValue(entity, null);

                                            // ConvertToTable is generic, so it is closed over the
                                            // list's element type and called through reflection on
                                            // this instance.
                                            childTable = getConvertToTable.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { childModel }) as DataTable;

                                            SqlParameter param = new SqlParameter("@" + item.ParentProperty.EntityFieldName, childTable);
                                            param.SqlDbType = SqlDbType.Structured;
                                            cmd.Parameters.Add(param);
                                        }
                                    }
                                }
                            }
                            else if (item.ParentProperty.EntityFieldName.Contains(parentEntityTrail))
                            {
                                if (!item.ParentProperty.EntityFieldName.Replace(parentEntityTrail + ".", "").Contains('.'))
                                {
                                    //this is to handle only one to one
                                    PropertyInfo modelProp = entityType.GetProperty(item.ParentProperty.EntityFieldName.Replace(parentEntityTrail + ".", ""), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                                    if (modelProp != null)
                                    {
                                        if (!modelProp.PropertyType.IsGenericType)
                                        {
                                            PropertyInfo childModelProp = modelProp.PropertyType.GetProperty(item.ChildProperty.EntityFieldName);
                                            BaseEntity childModel = (BaseEntity)modelProp.GetValue(entity, null);

                                            if (null != childModelProp && childModel != null)
                                            {
                                                object propValue = childModelProp.GetValue(childModel, null);
                                                cmd.Parameters.AddWithValue("@" + item.ParentProperty.DatabaseFieldName, propValue);
                                            }
                                        }

                                        // Unlike the root branch, this test is a separate if and
                                        // not an else-if, so it is evaluated even after the
                                        // non-generic case above has run.
                                        if (item.EnableSmartDBCallingForSave)
                                        {
                                            MethodInfo getConvertToTable = GetType().GetMethod("ConvertToTable");
                                            DataTable childTable = new DataTable();
                                            object childModel = modelProp.GetValue(entity, null);

                                            childTable = getConvertToTable.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { childModel }) as DataTable;

                                            SqlParameter param = new SqlParameter("@" + item.ParentProperty.EntityFieldName, childTable);
                                            param.SqlDbType = SqlDbType.Structured;
                                            cmd.Parameters.Add(param);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                throw;
            }
            // The procedure runs only when building parameters succeeded; an error there is logged
            // and rethrown above. The second pass depends on its first row carrying the parent key.
            DataTable returnTable = new SqlHelper().GetDataTable(cmd);

            try
            {
                if (ChildEntityInfoList != null)
                {
                    foreach (var item in ChildEntityInfoList)
                    {
                        if (!IsExcludedPropertyForSave(item.ParentProperty.EntityFieldName))
                        {
                            if (String.IsNullOrWhiteSpace(parentEntityTrail))
                            {
                                if (!item.ParentProperty.EntityFieldName.Contains('.'))
                                {
                                    PropertyInfo modelProp = entityType.GetProperty(item.ParentProperty.EntityFieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                    // Only generic collections without smart saving are saved
                                    // here, after the parent procedure has run, because they need
                                    // the key that the procedure returns.
                                    if (modelProp != null && modelProp.PropertyType.IsGenericType && !item.EnableSmartDBCallingForSave)
                                    {
                                        #region Save generic childs                            
                                        // If the procedure returns no rows, no parent key is
                                        // available and the child collections are not saved at
                                        // all.
                                        if (returnTable.Rows.Count > 0)
                                        {
                                            // The key is read from the column named by the parent
                                            // field's DatabaseFieldName in the first returned row,
                                            // and ToIntSafe converts it to an int.
                                            Int32 parentTableKeyValue = returnTable.Rows[0][item.ParentProperty.DatabaseFieldName].ToIntSafe();

                                            // SaveEntityList is invoked through reflection so that
                                            // it can be closed over the collection's element type.
                                            // The argument order must match its parameter list:
                                            // list, table, trail, parent column, parent value, M2M
                                            // flag, M2M mapping.
                                            MethodInfo convertToEntityList = GetType().GetMethod("SaveEntityList");
                                            if (item.IsManytoManyRelation)
                                            {
                                                // The entry's own EntityFieldName becomes the child
                                                // trail, so nested entries such as "Orders.Lines"
                                                // apply when the orders are saved. The prefixed
                                                // child table name picks the Save and Delete
                                                // procedures.
                                                convertToEntityList.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { modelProp.GetValue(entity, null), TableNamePrefix.ToStringSafe() + item.TableName, item.ParentProperty.EntityFieldName, item.ChildProperty.DatabaseFieldName, parentTableKeyValue, true, item.ManytoManyChildProperty });
                                            }
                                            else
                                            {
                                                // In a one-to-many save each child is sent with all
                                                // of its own properties plus the parent key under
                                                // ChildProperty.DatabaseFieldName.
                                                convertToEntityList.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { modelProp.GetValue(entity, null), TableNamePrefix.ToStringSafe() + item.TableName, item.ParentProperty.EntityFieldName, item.ChildProperty.DatabaseFieldName, parentTableKeyValue, false, null });
                                            }
                                        }

                                        #endregion
                                    }
                                }
                            }
                            else if (item.ParentProperty.EntityFieldName.Contains(parentEntityTrail))
                            {
                                if (!item.ParentProperty.EntityFieldName.Replace(parentEntityTrail + ".", "").Contains('.'))
                                {
                                    PropertyInfo modelProp = entityType.GetProperty(item.ParentProperty.EntityFieldName.Replace(parentEntityTrail + ".", ""), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                    if (modelProp != null && modelProp.PropertyType.IsGenericType && !item.EnableSmartDBCallingForSave)
                                    {
                                        #region Save generic childs                            
                                        if (returnTable.Rows.Count > 0)
                                        {
                                            Int32 parentTableKeyValue = returnTable.Rows[0][item.ParentProperty.DatabaseFieldName].ToIntSafe();

                                            MethodInfo convertToEntityList = GetType().GetMethod("SaveEntityList");
                                            if (item.IsManytoManyRelation)
                                            {
                                                convertToEntityList.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { modelProp.GetValue(entity, null), TableNamePrefix.ToStringSafe() + item.TableName, item.ParentProperty.EntityFieldName, item.ChildProperty.DatabaseFieldName, parentTableKeyValue, true, item.ManytoManyChildProperty });
                                            }
                                            else
                                            {
                                                convertToEntityList.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { modelProp.GetValue(entity, null), TableNamePrefix.ToStringSafe() + item.TableName, item.ParentProperty.EntityFieldName, item.ChildProperty.DatabaseFieldName, parentTableKeyValue, false, null });
                                            }
                                        }

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                if (Transaction.Current != null)
                {
                    throw;
                }
            }

            try
            {
                // Only a root save (empty trail) rebuilds the entity from the returned row, which
                // also reloads its children through ConvertToEntity. Nested saves return the
                // object they were given.
                if (returnTable.Rows.Count > 0 && parentEntityTrail.ToStringSafe() == "")
                {
                    return ConvertToEntity<U>(returnTable.Rows[0]);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return entity;
        }


        /// <summary>
        /// Same flow as Save(T, string[]) but the procedure name is passed in directly. Errors are
        /// logged through the ex.Log extension with the declaring type, then swallowed.
        /// </summary>
        public virtual T API_Save(T entity,string stpName, string[] excludedFields)
        {
            try
            {
                if (ApplyTransaction)
                {
                    using (var scope = new TransactionScope())
                    {
                        ExcludedFieldsForSave = excludedFields;
                        entity = API_SaveEntity(entity, stpName);
                        scope.Complete();
                    }
                }
                else
                {
                    ExcludedFieldsForSave = excludedFields;
                    entity = API_SaveEntity(entity, stpName);
                }
            }
            catch (Exception ex)
            {

                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }

            return entity;
        }

        /// <summary>
        /// Mirrors SaveEntity except that the parent command uses stpName exactly as given; both
        /// branches of the naming flag produce the same command. Child collections are still saved
        /// through SaveEntityList, so their procedures keep the generated "Save" plus table names.
        /// </summary>
        public virtual U API_SaveEntity<U>(U entity,string stpName, string parentEntityTrail = null, string parentDBField = null, int parentValue = 0, bool IsM2MRelation = false, FieldMapping M2MRelationInfo = null) where U : BaseEntity, new()
        {
            Type entityType = typeof(U);
            SqlCommand cmd;

            if (AppendGetSetAfterProcName)
            {
                cmd = new SqlCommand(stpName);
            }
            else
            {
                cmd = new SqlCommand(stpName);
            }
            cmd.CommandType = CommandType.StoredProcedure;


            try
            {

                // As in SaveEntity, a many-to-many call sends only the single mapped property.
                if (!IsM2MRelation)
                {
                    ConvertToSqlParameterCollection(entity, cmd.Parameters, parentEntityTrail);
                }
                else
                {
                    PropertyInfo pinfo = entityType.GetProperty(M2MRelationInfo.EntityFieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                    if (pinfo != null)
                    {
                        object propValue = pinfo.GetValue(entity, null);
                        cmd.Parameters.AddWithValue("@" + M2MRelationInfo.DatabaseFieldName, propValue);
                    }
                }


                if (!String.IsNullOrWhiteSpace(parentDBField))
                {
                    cmd.Parameters.AddWithValue("@" + parentDBField, parentValue);
                }

                if (ChildEntityInfoList != null)
                {
                    foreach (var item in ChildEntityInfoList)
                    {
                        // The child-parameter pass below uses the same trail and exclusion rules
                        // as SaveEntity, so changes to one usually need to be repeated in the
                        // other.
                        if (!IsExcludedPropertyForSave(item.ParentProperty.EntityFieldName))
                        {
                            if (String.IsNullOrWhiteSpace(parentEntityTrail))
                            {
                                if (!item.ParentProperty.EntityFieldName.Contains('.'))
                                {
                                    //this is to handle only one to one
                                    PropertyInfo modelProp = entityType.GetProperty(item.ParentProperty.EntityFieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                                    if (modelProp != null)
                                    {
                                        if (!modelProp.PropertyType.IsGenericType)
                                        {
                                            PropertyInfo childModelProp = modelProp.PropertyType.GetProperty(item.ChildProperty.EntityFieldName);
                                            BaseEntity childModel = (BaseEntity)modelProp.GetValue(entity, null);

                                            if (null != childModelProp && childModel != null)
                                            {
                                                object propValue = childModelProp.GetValue(childModel, null);
                                                cmd.Parameters.AddWithValue("@" + item.ParentProperty.DatabaseFieldName, propValue);
                                            }
                                        }
                                        else if (item.EnableSmartDBCallingForSave)
                                        {
                                            MethodInfo getConvertToTable = GetType().GetMethod("ConvertToTable");
                                            DataTable childTable = new DataTable();
                                            object childModel = modelProp.GetValue(entity, null);

                                            childTable = getConvertToTable.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { childModel }) as DataTable;

                                            SqlParameter param = new SqlParameter("@" + item.ParentProperty.EntityFieldName, childTable);
                                            param.SqlDbType = SqlDbType.Structured;
                                            cmd.Parameters.Add(param);
                                        }
                                    }
                                }
                            }
                            else if (item.ParentProperty.EntityFieldName.Contains(parentEntityTrail))
                            {
                                if (!item.ParentProperty.EntityFieldName.Replace(parentEntityTrail + ".", "").Contains('.'))
                                {
                                    //this is to handle only one to one
                                    PropertyInfo modelProp = entityType.GetProperty(item.ParentProperty.EntityFieldName.Replace(parentEntityTrail + ".", ""), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                                    if (modelProp != null)
                                    {
                                        if (!modelProp.PropertyType.IsGenericType)
                                        {
                                            PropertyInfo childModelProp = modelProp.PropertyType.GetProperty(item.ChildProperty.EntityFieldName);
                                            BaseEntity childModel = (BaseEntity)modelProp.GetValue(entity, null);

                                            if (null != childModelProp && childModel != null)
                                            {
                                                object propValue = childModelProp.GetValue(childModel, null);
                                                cmd.Parameters.AddWithValue("@" + item.ParentProperty.DatabaseFieldName, propValue);
                                            }
                                        }

                                        if (item.EnableSmartDBCallingForSave)
                                        {
                                            MethodInfo getConvertToTable = GetType().GetMethod("ConvertToTable");
                                            DataTable childTable = new DataTable();
                                            object childModel = modelProp.GetValue(entity, null);

                                            childTable = getConvertToTable.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { childModel }) as DataTable;

                                            SqlParameter param = new SqlParameter("@" + item.ParentProperty.EntityFieldName, childTable);
                                            param.SqlDbType = SqlDbType.Structured;
                                            cmd.Parameters.Add(param);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                throw;
            }
            // As in SaveEntity, this call is reached only when building parameters succeeded. The
            // second pass depends on the first returned row carrying the parent key.
            DataTable returnTable = new SqlHelper().GetDataTable(cmd);

            try
            {
                if (ChildEntityInfoList != null)
                {
                    foreach (var item in ChildEntityInfoList)
                    {
                        if (!IsExcludedPropertyForSave(item.ParentProperty.EntityFieldName))
                        {
                            if (String.IsNullOrWhiteSpace(parentEntityTrail))
                            {
                                if (!item.ParentProperty.EntityFieldName.Contains('.'))
                                {
                                    PropertyInfo modelProp = entityType.GetProperty(item.ParentProperty.EntityFieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                    if (modelProp != null && modelProp.PropertyType.IsGenericType && !item.EnableSmartDBCallingForSave)
                                    {
                                        #region Save generic childs                            
                                        if (returnTable.Rows.Count > 0)
                                        {
                                            // The parent key comes from the first returned row of
                                            // the procedure named by stpName, so that procedure
                                            // must return the key column.
                                            Int32 parentTableKeyValue = returnTable.Rows[0][item.ParentProperty.DatabaseFieldName].ToIntSafe();

                                            MethodInfo convertToEntityList = GetType().GetMethod("SaveEntityList");
                                            if (item.IsManytoManyRelation)
                                            {
                                                convertToEntityList.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { modelProp.GetValue(entity, null), TableNamePrefix.ToStringSafe() + item.TableName, item.ParentProperty.EntityFieldName, item.ChildProperty.DatabaseFieldName, parentTableKeyValue, true, item.ManytoManyChildProperty });
                                            }
                                            else
                                            {
                                                convertToEntityList.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { modelProp.GetValue(entity, null), TableNamePrefix.ToStringSafe() + item.TableName, item.ParentProperty.EntityFieldName, item.ChildProperty.DatabaseFieldName, parentTableKeyValue, false, null });
                                            }
                                        }

                                        #endregion
                                    }
                                }
                            }
                            else if (item.ParentProperty.EntityFieldName.Contains(parentEntityTrail))
                            {
                                if (!item.ParentProperty.EntityFieldName.Replace(parentEntityTrail + ".", "").Contains('.'))
                                {
                                    PropertyInfo modelProp = entityType.GetProperty(item.ParentProperty.EntityFieldName.Replace(parentEntityTrail + ".", ""), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                                    if (modelProp != null && modelProp.PropertyType.IsGenericType && !item.EnableSmartDBCallingForSave)
                                    {
                                        #region Save generic childs                            
                                        if (returnTable.Rows.Count > 0)
                                        {
                                            Int32 parentTableKeyValue = returnTable.Rows[0][item.ParentProperty.DatabaseFieldName].ToIntSafe();

                                            MethodInfo convertToEntityList = GetType().GetMethod("SaveEntityList");
                                            if (item.IsManytoManyRelation)
                                            {
                                                convertToEntityList.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { modelProp.GetValue(entity, null), TableNamePrefix.ToStringSafe() + item.TableName, item.ParentProperty.EntityFieldName, item.ChildProperty.DatabaseFieldName, parentTableKeyValue, true, item.ManytoManyChildProperty });
                                            }
                                            else
                                            {
                                                convertToEntityList.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0]).Invoke(this, new[] { modelProp.GetValue(entity, null), TableNamePrefix.ToStringSafe() + item.TableName, item.ParentProperty.EntityFieldName, item.ChildProperty.DatabaseFieldName, parentTableKeyValue, false, null });
                                            }
                                        }

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                if (Transaction.Current != null)
                {
                    throw;
                }
            }

            try
            {
                // Root calls return the entity rebuilt from the returned row; nested calls return
                // the input object.
                if (returnTable.Rows.Count > 0 && parentEntityTrail.ToStringSafe() == "")
                {
                    return ConvertToEntity<U>(returnTable.Rows[0]);
                }
            }
            catch (Exception ex)
            {
                ex.Log(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            }

            return entity;
        }



        /// <summary>
        /// Saves each item with the current exclusions and no TransactionScope, whatever
        /// ApplyTransaction says, unless the caller already has one open.
        /// </summary>
        public virtual List<T> Save(List<T> entityList)
        {
            return SaveEntityList(entityList, TableName);
        }

        /// <summary>
        /// Saves a list of entities under one table, passing the same parent trail and key to each.
        /// For many-to-many links it first deletes every existing link for the parent and then
        /// inserts the current set. A null list deletes (when M2M is set) and saves nothing; an
        /// empty list behaves the same way.
        /// </summary>
        public virtual List<U> SaveEntityList<U>(List<U> entityList, string tableName, string parentEntityTrail = null, string parentDBField = null, int parentValue = 0, bool IsM2MRelation = false, FieldMapping M2MRelationInfo = null) where U : BaseEntity, new()
        {
            try
            {
                if (IsM2MRelation)
                {
                    // The delete procedure is always "Delete" plus the table name, whatever
                    // AppendGetSetAfterProcName says, and it is given only the parent key.
                    SqlCommand deleteCommand = new SqlCommand("Delete" + tableName);
                    deleteCommand.CommandType = CommandType.StoredProcedure;

                    deleteCommand.Parameters.AddWithValue("@" + parentDBField, parentValue);
                    new SqlHelper().ExecuteQuery(deleteCommand);
                }
                if (entityList != null)
                {
                    foreach (var item in entityList)
                    {
                        // Each item is saved on its own. If one throws, the items after it are not
                        // saved.
                        SaveEntity(item, tableName, parentEntityTrail, parentDBField, parentValue, IsM2MRelation, M2MRelationInfo);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
                // Rethrows only inside an ambient transaction, so that all earlier items roll back
                // with it. Without one the list is returned as if saved.
                if (Transaction.Current != null)
                {
                    throw;
                }
            }

            return entityList;
        }

        /// <summary>
        /// A soft delete: the row stays in the table and only IsActive is cleared.
        /// </summary>
        public virtual void Delete(T entity)
        {
            Delete(entity, TableName);
        }

        protected virtual void Delete(T entity, string tableName)
        {
            // Changing IsActive on the object also changes the caller's instance, since the same
            // reference is passed in and saved.
            entity.IsActive = false;

            // This call goes through SaveEntity without a TransactionScope, and it uses whatever
            // save exclusions are currently set.
            SaveEntity(entity, tableName);
        }

        /// <summary>
        /// Loads child rows by string filters and converts them with the given trail, so nested
        /// child entries match. ConvertToEntity calls it through reflection by name. It returns
        /// null on no rows or on any error, never an empty list.
        /// </summary>
        public virtual List<U> GetFilteredEntityList<U>(List<KeyValuePair<string, string>> filters, string tableName, string parentEntityTrail = null) where U : BaseEntity, new()
        {
            List<U> entityList = new List<U>();
            SqlCommand getCommand;

            if (AppendGetSetAfterProcName)
            {
                getCommand = new SqlCommand(tableName + "Get");
            }
            else
            {
                getCommand = new SqlCommand("Get" + tableName);
            }
            getCommand.CommandType = CommandType.StoredProcedure;

            try
            {
                if (filters != null)
                {
                    foreach (KeyValuePair<string, string> keyValue in filters)
                    {
                        // Filter keys are DatabaseFieldName values, and they are used as parameter
                        // names without adding "@".
                        getCommand.Parameters.Add(new SqlParameter(keyValue.Key, keyValue.Value));
                    }
                }
                DataTable table = new SqlHelper().GetDataTable(getCommand);

                if (table.Rows.Count > 0)
                {
                    return ConvertToEntityList<U>(table, parentEntityTrail);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return null;
        }

        /// <summary>
        /// Builds one entity from a row in two passes. First each column is matched
        /// case-insensitively to a property and converted into it. Then every configured child is
        /// loaded, either through another procedure call or, with smart calling, from prefixed
        /// columns of the same row. parentEntityTrail is this entity's dotted path, used to match
        /// ChildEntityInfoList entries.
        /// </summary>
        public virtual U ConvertToEntity<U>(DataRow tableRow, string parentEntityTrail = null, String smartDBCallingPrefix = null) where U : BaseEntity, new()
        {
            Type entityType = typeof(U);

            U entity = new U();

            foreach (DataColumn tableColumn in tableRow.Table.Columns)
            {
                string tableColumnName = tableColumn.ColumnName;

                PropertyInfo modelProp;

                // With smart calling, a child's columns come in the parent's row as
                // "Prefix.Column". For example, prefix "Address" and column "Address.City" map to
                // property City.
                if (String.IsNullOrWhiteSpace(smartDBCallingPrefix))
                {
                    modelProp = entityType.GetProperty(tableColumn.ColumnName.ToLower(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                }
                else if (tableColumn.ColumnName.Contains(smartDBCallingPrefix + "."))
                {
                    modelProp = entityType.GetProperty(tableColumn.ColumnName.Replace(smartDBCallingPrefix + ".", "").ToLower(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                }
                else
                {
                    // No property has an empty name, so columns without the prefix find nothing
                    // and are skipped for this child.
                    modelProp = entityType.GetProperty("", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                }

                if (modelProp != null)
                {
                    ChildEntityInfo childEntityInfo = null;


                    // The trail is the property path from the root, for example "Orders.Customer",
                    // and it is used to ask whether the property is a configured child.
                    string currentEntityTrail = String.IsNullOrWhiteSpace(parentEntityTrail) ? modelProp.Name : parentEntityTrail + "." + modelProp.Name;

                    if (ChildEntityInfoList != null)
                    {
                        childEntityInfo = GetChildProperty(currentEntityTrail);
                    }

                    // Columns whose property is a configured child are not copied as scalars; they
                    // are filled by the child loop below.
                    if (childEntityInfo == null)
                    {
                        object obj = tableRow[tableColumnName];

                        // Nullable properties accept DBNull as null. For a non-nullable property,
                        // Convert.ChangeType on DBNull throws, and ConvertToEntityList catches
                        // that error, so the row is dropped along with the rows after it.
                        if (Nullable.GetUnderlyingType(modelProp.PropertyType) != null)
                        {
                            if (obj is DBNull)
                            {
                                obj = null;
                            }
                            else
                            {
                                obj = Convert.ChangeType(obj, Nullable.GetUnderlyingType(modelProp.PropertyType));
                            }
                        }
                        else
                        {
                            obj = Convert.ChangeType(obj, modelProp.PropertyType);
                        }

                        modelProp.SetValue(entity, obj, null);
                    }
                }
            }




            if (ChildEntityInfoList != null)
            {
                // The loop is skipped only when both exclusion flags are set; otherwise each kind
                // is checked separately below.
                if (!ExcludedAllOneToManyFieldsForGet || !ExcludedAllOneToOneFieldsForGet)
                {
                    foreach (var item in ChildEntityInfoList)
                    {
                        //Get the associated child model from parent model:
                        string childModelPropName = item.ParentProperty.EntityFieldName;

                        if (!IsExcludedPropertyFroGet(childModelPropName))
                        {
                            if (parentEntityTrail != null)
                            {
                                // Removes the trail and then every dot, so entry "Orders.Customer"
                                // under trail "Orders" becomes "Customer".
                                childModelPropName = childModelPropName.Replace(parentEntityTrail, "");
                                childModelPropName = childModelPropName.Replace(".", "");
                            }

                            PropertyInfo modelProp = entityType.GetProperty(childModelPropName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                            if (modelProp != null)
                            {
                                //When the method recursively construct child object, we need to pass this value as actual trail for the current model.
                                string currentEntityTrail = String.IsNullOrWhiteSpace(parentEntityTrail) ? modelProp.Name : parentEntityTrail + "." + modelProp.Name;

                                object childModelValue = null;

                                List<KeyValuePair<string, string>> filterList = new List<KeyValuePair<string, string>>();
                                // The child is found by matching its key column to this row's
                                // value in the parent's column. For example, AddressID = 7 in the
                                // row with child field ID gives the filter ("ID", "7").
                                KeyValuePair<string, string> filter = new KeyValuePair<string, string>(item.ChildProperty.DatabaseFieldName, tableRow[item.ParentProperty.DatabaseFieldName].ToString());
                                filterList.Add(filter);

                                if (item.IsExtendedOnetoOneRelation)
                                {
                                    // An extended one-to-one relation adds a second filter whose
                                    // value is read from this row's column of the same name, so
                                    // the row must contain that column.
                                    filter = new KeyValuePair<string, string>(item.ExtendedOnetoOneChildProperty.DatabaseFieldName, tableRow[item.ExtendedOnetoOneChildProperty.DatabaseFieldName].ToString());
                                    filterList.Add(filter);
                                }


                                MethodInfo getFilteredEntityListMethod = GetType().GetMethod("GetFilteredEntityList");

                                if (!modelProp.PropertyType.IsGenericType)
                                {
                                    // A null foreign key in the row means there is no child, so
                                    // the property is left at its default and no call is made.
                                    if (!ExcludedAllOneToOneFieldsForGet && tableRow[item.ParentProperty.DatabaseFieldName] != DBNull.Value)
                                    {

                                        if (item.EnableSmartDBCalling)
                                        {
                                            // Smart calling swaps the method to ConvertToEntity
                                            // and builds the child from the same row, with no
                                            // further database call.
                                            getFilteredEntityListMethod = GetType().GetMethod("ConvertToEntity");

                                            // The prefix defaults to the child type's name and is
                                            // overridden by SmartDBCallingPrefix when that is set.
                                            string prefix = modelProp.PropertyType.Name;
                                            if (!String.IsNullOrWhiteSpace(item.SmartDBCallingPrefix))
                                            {
                                                prefix = item.SmartDBCallingPrefix;
                                            }


                                            childModelValue = getFilteredEntityListMethod.MakeGenericMethod(modelProp.PropertyType).Invoke(this, new object[] { tableRow, currentEntityTrail, prefix });
                                        }
                                        else
                                        {
                                            // One-to-one lookups use item.TableName without
                                            // TableNamePrefix and keep only the first returned
                                            // row.
                                            object entityList = getFilteredEntityListMethod.MakeGenericMethod(modelProp.PropertyType).Invoke(this, new object[] { filterList, item.TableName, currentEntityTrail });

                                            if (entityList != null && ((IList)entityList).Count > 0)
                                            {
                                                childModelValue = ((IList)entityList)[0];
                                            }
                                        }
                                        //Assign the value
                                        modelProp.SetValue(entity, childModelValue, null);
                                    }
                                }
                                else
                                {
                                    if (!ExcludedAllOneToManyFieldsForGet)
                                    {
                                        // Collections use the prefixed table name. Because
                                        // GetFilteredEntityList returns null when no rows match,
                                        // the property becomes null rather than an empty list.
                                        childModelValue = getFilteredEntityListMethod.MakeGenericMethod(modelProp.PropertyType.GetGenericArguments()[0])
                                                                                    .Invoke(this, new object[] { filterList, TableNamePrefix.ToStringSafe() + item.TableName, currentEntityTrail });

                                        //Assign the value
                                        modelProp.SetValue(entity, childModelValue, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return entity;
        }


        /// <summary>
        /// Converts every row with the same trail. On an exception it logs and returns the entities
        /// converted so far, so a bad row drops itself and all rows after it.
        /// </summary>
        public virtual List<U> ConvertToEntityList<U>(DataTable table, string parentEntityTrail = null) where U : BaseEntity, new()
        {
            List<U> entityList = new List<U>();

            try
            {
                foreach (DataRow row in table.Rows)
                {
                    U entity = ConvertToEntity<U>(row, parentEntityTrail);
                    entityList.Add(entity);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return entityList;
        }

        /// <summary>
        /// Builds a one-row table whose columns are the object's public properties, with nullable
        /// types unwrapped. Null values are stored as DBNull.
        /// </summary>
        protected virtual DataTable ConvertToDataTable(object obj)
        {
            PropertyInfo[] properties = obj.GetType().GetProperties();

            DataTable dataTable = new DataTable();

            foreach (PropertyInfo pInfo in properties)
            {
                dataTable.Columns.Add(pInfo.Name, Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType);
            }

            DataRow dataRow = dataTable.NewRow();

            foreach (PropertyInfo pInfo in properties)
            {
                dataRow[pInfo.Name] = pInfo.GetValue(obj, null) ?? DBNull.Value;
            }

            dataTable.Rows.Add(dataRow);

            return dataTable;
        }

        /// <summary>
        /// Adds one parameter per public property of obj, skipping properties that are configured
        /// children or excluded for save. Both checks use the dotted trail (for example
        /// "Orders.Total"), but the parameter itself is named by the bare property name. Errors are
        /// logged and the collection is returned with the parameters added up to that point.
        /// </summary>
        protected virtual SqlParameterCollection ConvertToSqlParameterCollection(object obj, SqlParameterCollection sqlParameterCollection, string parentEntityTrail = null)
        {
            PropertyInfo[] properties = obj.GetType().GetProperties();

            try
            {
                foreach (PropertyInfo pInfo in properties)
                {
                    if (ChildEntityInfoList != null)
                    {
                        if (IsChildProperty((parentEntityTrail == null) ? pInfo.Name : parentEntityTrail + "." + pInfo.Name))
                        {
                            continue;
                        }
                    }
                    if (!IsExcludedPropertyForSave((parentEntityTrail == null) ? pInfo.Name : parentEntityTrail + "." + pInfo.Name))
                    {
                        string type = "";

                        // Nullable types are reduced to their underlying name, so DateTime and
                        // DateTime? both take the DateTime branch.
                        if (pInfo.PropertyType.IsGenericType && pInfo.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            type = pInfo.PropertyType.GetGenericArguments()[0].Name;
                        }
                        else
                        {
                            type = pInfo.PropertyType.Name;
                        }


                        if (type == "DateTime")
                        {
                            // DateTime parameters are typed explicitly as SqlDbType.DateTime and
                            // named without "@". The value is assigned as read from the property.
                            sqlParameterCollection.Add(new SqlParameter(pInfo.Name, SqlDbType.DateTime));

                            sqlParameterCollection[pInfo.Name].Value = pInfo.GetValue(obj, null);
                        }
                        else if (pInfo.GetValue(obj, null) != null)
                        {
                            sqlParameterCollection.AddWithValue("@" + pInfo.Name, pInfo.GetValue(obj, null));
                        }
                        else
                        {
                            sqlParameterCollection.AddWithValue("@" + pInfo.Name, DBNull.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }
            return sqlParameterCollection;
        }

        /// <summary>
        /// Case-insensitive match of the full trail against each entry's parent field. Callers must
        /// ensure ChildEntityInfoList is not null.
        /// </summary>
        protected virtual bool IsChildProperty(string propertyName)
        {
            if (ChildEntityInfoList.Where(o => o.ParentProperty.EntityFieldName.ToLower() == propertyName.ToLower()).Count() > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A property counts as excluded when it is listed in either the save list or the shared
        /// list. Comparison is case-insensitive and applies to the whole trail.
        /// </summary>
        protected virtual bool IsExcludedPropertyForSave(string propertyName)
        {
            if (ExcludedFieldsForSave != null)
            {
                foreach (string item in ExcludedFieldsForSave)
                {
                    if (item.ToLower() == propertyName.ToLower())
                    {
                        return true;
                    }
                }
            }

            if (ExcludedFields != null)
            {
                foreach (string item in ExcludedFields)
                {
                    if (item.ToLower() == propertyName.ToLower())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as the save check, but it reads the get list together with the shared list.
        /// </summary>
        protected virtual bool IsExcludedPropertyFroGet(string propertyName)
        {
            if (ExcludedFieldsForGet != null)
            {
                foreach (string item in ExcludedFieldsForGet)
                {
                    if (item.ToLower() == propertyName.ToLower())
                    {
                        return true;
                    }
                }
            }

            if (ExcludedFields != null)
            {
                foreach (string item in ExcludedFields)
                {
                    if (item.ToLower() == propertyName.ToLower())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// SingleOrDefault returns null when there is no match and throws when two entries share
        /// the same name ignoring case, so parent field names must be unique.
        /// </summary>
        protected virtual ChildEntityInfo GetChildProperty(string propertyName)
        {
            return ChildEntityInfoList.Where(o => o.ParentProperty.EntityFieldName.ToLower() == propertyName.ToLower()).SingleOrDefault();
        }

        /// <summary>
        /// Turns a list into a table whose columns follow TypeDescriptor's property order, with
        /// nullable types unwrapped, as needed for a structured parameter. The values array is
        /// reused for every row, which works because Rows.Add copies the values into a new row.
        /// </summary>
        public virtual DataTable ConvertToTable<U>(IList<U> data)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(U));
            DataTable table = new DataTable();

            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                if (Nullable.GetUnderlyingType(prop.PropertyType) != null)
                {
                    table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType));
                }
                else
                {
                    table.Columns.Add(prop.Name, prop.PropertyType);
                }

            }

            object[] values = new object[props.Count];

            foreach (U item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }

                table.Rows.Add(values);
            }

            return table;
        }

        #region paging

        /// <summary>
        /// Paged form of Get(field, value); PageNumber and PageSize are passed to SqlHelper, not to
        /// the procedure as filters.
        /// </summary>
        public virtual List<T> Get(string field, object value, int PageNumber, int PageSize)
        {
            return Get(field, value, TableName, PageNumber, PageSize);
        }

        protected virtual List<T> Get(string field, object value, string tableName, int PageNumber, int PageSize)
        {
            return Get(new KeyValuePair<string, object>(field, value), tableName, PageNumber, PageSize);
        }

        public virtual List<T> Get(KeyValuePair<string, object> filter, string tableName, int PageNumber, int PageSize)
        {
            List<KeyValuePair<string, object>> filterList = new List<KeyValuePair<string, object>>();
            filterList.Add(filter);

            return Get(filterList, tableName,PageNumber,PageSize);
        }

        /// <summary>
        /// Same naming, custom-procedure and filter rules as the unpaged list overload. Only the
        /// SqlHelper call differs, taking the page number and size.
        /// </summary>
        public virtual List<T> Get(List<KeyValuePair<string, object>> filterList, string tableName, int PageNumber, int PageSize)
        {
            T entity = new T();

            DataTable table;
            SqlCommand getCommand;

            if (AppendGetSetAfterProcName)
            {
                getCommand = new SqlCommand(tableName + "Get");
            }
            else
            {
                getCommand = new SqlCommand("Get" + tableName);
            }

            if (CustomProcedure != null && CustomProcedure != string.Empty)
            {
                getCommand = new SqlCommand(CustomProcedure);

                if (UserDefinedSPParameter != null)
                {
                    foreach (KeyValuePair<string, string> item in UserDefinedSPParameter)
                    {
                        getCommand.Parameters.Add(new SqlParameter(item.Key, item.Value));
                    }
                }
            }

            getCommand.CommandType = CommandType.StoredProcedure;

            foreach (KeyValuePair<string, object> keyValuePair in filterList)
            {
                getCommand.Parameters.Add(new SqlParameter(keyValuePair.Key, keyValuePair.Value));
            }

            // As in the unpaged read, errors from this call reach the caller, and an empty page
            // returns null.
            table = new SqlHelper().GetDataTable(getCommand, PageNumber,PageSize);

            try
            {
                if (table.Rows.Count > 0)
                {
                    return ConvertToEntityList<T>(table);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            }

            return null;
        }

        #endregion

        #region Qlib Basepage

     


        /// <summary>
        /// Reads every question from a fixed procedure and maps columns by name without reflection.
        /// On any error it logs and returns the questions read so far, possibly none.
        /// </summary>
        public List<Question> QlibquestionGET()
        {
            DataSet ds = new DataSet();
            Question objQuestionBE = new Question();
            List<Question> QuestionList = new List<Question>();

            try
            {
                SqlCommand getCommand;
                getCommand = new SqlCommand("dbo.Questionget");                
                getCommand.CommandType = CommandType.StoredProcedure;
                // Only the first table of the returned set is used, so a procedure that returns no
                // tables makes this line throw, and the error is caught below.
                DataTable table = new SqlHelper().GetDataSet(getCommand).Tables[0];

                foreach (DataRow dr in table.Rows)
                {
                    // The "as Nullable<int>" cast yields null for DBNull or a non-int value, and
                    // Convert.ToInt32 of that null gives 0. ID goes through Convert.ToInt16, so
                    // values outside the short range throw.
                    QuestionList.Add(new Question
                    {
                        ID = Convert.ToInt16(dr["id"]),

                        OldFeatureID = Convert.ToInt32(dr["oldfeatureid"] as Nullable<int>),
                        QuestionName = Convert.ToString(dr["questionname"]),
                        QuestionText = Convert.ToString(dr["questiontext"]),

                        QuestionCategory = Convert.ToString(dr["QuestionCategory"]),
                        QuestionType = Convert.ToString(dr["QuestionType"]),
                        QuestionCategoryId = Convert.ToByte(dr["questioncategoryid"])
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.Log(ex);
            } 

            return QuestionList;
        }

 


        #endregion
    }
}
