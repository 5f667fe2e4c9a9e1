/*
 * Runs SQL commands and stored procedures against connection strings named in the config file.
 * Every call goes through Prepare, which opens the connection and turns null input values into
 * DBNull unless told not to. Reads then go through Fill, which fills a DataSet and returns its
 * first table. Each call uses its own connection, disposed when the call ends, and detaches the
 * command afterwards so it can be run again. Only OpenConnection and CloseConnection share the
 * connection field, and they are meant to be called in that order.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace PMSDAL
{
    /// <summary>
    /// Runs commands and stored procedures on the database named by the connection string
    /// "PMSConnectionString" of the config file. Errors reach the caller as SqlException.
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// The connection string used by every call except GetDataTablerussia.
        /// </summary>
        public const string ConnectionName = "PMSConnectionString";

        /// <summary>
        /// The panelist site of the Russian market logs in against its own database.
        /// </summary>
        public const string RussiaConnectionName = "PMSRussiaConnectionString";

        /// <summary>
        /// Looks the name up in the config file's connectionStrings section and throws
        /// ConfigurationErrorsException when it is absent, so a missing entry fails before any
        /// connection is made.
        /// </summary>
        static string GetConnectionString(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
            {
                throw new ConfigurationErrorsException("The connection string " + name + " is missing from the config file.");
            }
            return settings.ConnectionString;
        }

        /// <summary>
        /// Set only by OpenConnection; the other methods open and dispose their own local
        /// connection and never touch this field.
        /// </summary>
        SqlConnection connection;

        /// <summary>
        /// Opens this helper's own connection, for callers that run their own commands on it, and
        /// returns it; CloseConnection closes it.
        /// </summary>
        public SqlConnection OpenConnection()
        {
            connection = new SqlConnection(GetConnectionString(ConnectionName));
            connection.Open();
            return connection;
        }

        public void CloseConnection()
        {
            if (connection != null)
            {
                connection.Close();
            }
        }

        public DataSet GetDataSet(SqlCommand command)
        {
            // Returns the whole DataSet with every result set of the command, because the table
            // Fill returns still belongs to it.
            return Fill(command, ConnectionName, 0, 0, true).DataSet;
        }

        public DataTable GetDataTable(SqlCommand command)
        {
            return Fill(command, ConnectionName, 0, 0, true);
        }

        /// <summary>
        /// One page of the result: rows (pageNumber - 1) * pageSize onwards, at most pageSize.
        /// </summary>
        public DataTable GetDataTable(SqlCommand command, int pageNumber, int pageSize)
        {
            // Page numbers start at 1. Page 3 with a size of 20 skips 40 rows and reads 20, and
            // page 0 or below is treated as page 1. A pageSize of 0 or less reads every row.
            return Fill(command, ConnectionName, Math.Max(pageNumber - 1, 0) * pageSize, pageSize, true);
        }

        /// <summary>
        /// Runs the command as it is, without turning null parameter values into DBNull, so that a
        /// parameter left null takes the procedure's default.
        /// </summary>
        public DataTable GetDataTableWithoutNullCommand(ref SqlCommand command)
        {
            return Fill(command, ConnectionName, 0, 0, false);
        }

        public DataTable GetDataTable<TValue>(string procedureName, List<KeyValuePair<string, TValue>> parameters)
        {
            return Fill(CreateCommand(procedureName, parameters), ConnectionName, 0, 0, true);
        }

        public DataTable GetDataTable(string procedureName, SqlParameter[] parameters)
        {
            SqlCommand command = new SqlCommand(procedureName);
            command.CommandType = CommandType.StoredProcedure;
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }
            return Fill(command, ConnectionName, 0, 0, true);
        }

        public DataTable GetDataTablerussia<TValue>(string procedureName, List<KeyValuePair<string, TValue>> parameters)
        {
            return Fill(CreateCommand(procedureName, parameters), RussiaConnectionName, 0, 0, true);
        }

        public DataSet GetDataSet<TValue>(string procedureName, List<KeyValuePair<string, TValue>> parameters)
        {
            return Fill(CreateCommand(procedureName, parameters), ConnectionName, 0, 0, true).DataSet;
        }

        /// <summary>
        /// True once the command has run; a failure throws.
        /// </summary>
        public bool ExecuteQuery(SqlCommand command)
        {
            // Always returns true, because a failure surfaces as an exception from ExecuteNonQuery
            // rather than as false.
            ExecuteNonQuery(command);
            return true;
        }

        public int ExecuteNonQuery(SqlCommand command)
        {
            // A fresh connection for each call, closed by the using block even when the command
            // throws.
            using (SqlConnection connection = new SqlConnection(GetConnectionString(ConnectionName)))
            {
                Prepare(command, connection, true);
                try
                {
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    // Detaches the command so the caller can run it again; otherwise it would keep
                    // a disposed connection.
                    command.Connection = null;
                }
            }
        }

        /// <summary>
        /// The first column of the first row as text; an empty string when there is none.
        /// </summary>
        public string ExecuteScalar(SqlCommand command)
        {
            using (SqlConnection connection = new SqlConnection(GetConnectionString(ConnectionName)))
            {
                Prepare(command, connection, true);
                try
                {
                    // Convert.ToString turns both a missing row (null) and a DBNull value into an
                    // empty string.
                    return Convert.ToString(command.ExecuteScalar());
                }
                finally
                {
                    command.Connection = null;
                }
            }
        }

        static SqlCommand CreateCommand<TValue>(string procedureName, List<KeyValuePair<string, TValue>> parameters)
        {
            SqlCommand command = new SqlCommand(procedureName);
            command.CommandType = CommandType.StoredProcedure;
            if (parameters != null)
            {
                foreach (KeyValuePair<string, TValue> parameter in parameters)
                {
                    // A null value is sent as DBNull, and AddWithValue infers the SQL type from
                    // the value's runtime type.
                    command.Parameters.AddWithValue(parameter.Key, (object)parameter.Value ?? DBNull.Value);
                }
            }
            return command;
        }

        static void Prepare(SqlCommand command, SqlConnection connection, bool nullAsDBNull)
        {
            if (nullAsDBNull)
            {
                foreach (SqlParameter parameter in command.Parameters)
                {
                    // Output parameters are left alone; input and input-output parameters left
                    // null are sent as DBNull.
                    if (parameter.Value == null && parameter.Direction != ParameterDirection.Output)
                    {
                        parameter.Value = DBNull.Value;
                    }
                }
            }
            command.Connection = connection;
            // Opened before the adapter runs, so Fill finds the connection open and leaves the
            // closing to the using block.
            connection.Open();
        }

        static DataTable Fill(SqlCommand command, string connectionName, int startRecord, int maxRecords, bool nullAsDBNull)
        {
            DataSet dataSet = new DataSet();
            using (SqlConnection connection = new SqlConnection(GetConnectionString(connectionName)))
            using (SqlDataAdapter adapter = new SqlDataAdapter(command))
            {
                Prepare(command, connection, nullAsDBNull);
                try
                {
                    if (maxRecords > 0)
                    {
                        // The adapter still reads the skipped rows from the server and discards
                        // them; only the returned rows are added to the table named "Table".
                        adapter.Fill(dataSet, startRecord, maxRecords, "Table");
                    }
                    else
                    {
                        adapter.Fill(dataSet);
                    }
                }
                finally
                {
                    command.Connection = null;
                }
            }
            // A command that returns no result set still yields an empty table, so callers never
            // get null.
            if (dataSet.Tables.Count == 0)
            {
                dataSet.Tables.Add(new DataTable());
            }
            return dataSet.Tables[0];
        }
    }
}
