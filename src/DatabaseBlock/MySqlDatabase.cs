/*
 * Runs MySQL commands for one connection string, following the same pattern as the SQL Server
 * Database class. Each execute method opens a new MySqlConnection through GetConnection, builds a
 * command with GetCommand or a MySqlDataAdapter, adds the caller's parameters, runs the command
 * and disposes command and connection on return. Parameter arrays are plain arrays rather than
 * params, so calls without parameters pass null. The name, connection string and command
 * dictionary are set once in the constructor and not changed by this class afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CMFNET.CommonLibrary;
using MySql.Data.MySqlClient;

namespace SMSCenter.DatabaseBlock
{
    public class MySqlDatabase : MarshalByRefObject
    {
        //---------------------------------------------------------------------------
        private readonly string m_Name;
        /// <summary>
        /// Handed unchanged to every new MySqlConnection; errors in it surface only when a
        /// connection opens.
        /// </summary>
        private readonly string m_ConnectionString;
        /// <summary>
        /// Named command texts held for callers; the execute methods here take their text as an
        /// argument and do not consult it.
        /// </summary>
        private readonly Dictionary<string, string> m_Commands;
        //---------------------------------------------------------------------------
        /// <summary>
        ///     Yapıcı fonksiyon.
        /// </summary>
        /// <param name="name">Adı</param>
        /// <param name="connectionString">Bağlantı dizecesi</param>
        /// <param name="commands">Komutlar</param>
        public MySqlDatabase(string name, string connectionString, IDictionary<string, string> commands)
        {
            m_Name = name;
            m_ConnectionString = connectionString;
            // Stored as a copy, so later changes to the caller's dictionary are not seen; a null
            // argument throws ArgumentNullException.
            m_Commands = new Dictionary<string, string>(commands);
        }
        //---------------------------------------------------------------------------

        #region Properties

        public string Name
        {
            get { return m_Name; }
        }
        public string ConnectionString
        {
            get { return m_ConnectionString; }
        }
        public Dictionary<string, string> Commands
        {
            // Exposes the internal dictionary rather than a copy, so one caller's edits are
            // visible to all.
            get { return m_Commands; }
        }
        #endregion
        //---------------------------------------------------------------------------

        #region Private Methods

        //---------------------------------------------------------------------------
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting lease never expires while the application domain
            // lives.
            return null;
        }
        #endregion
        //---------------------------------------------------------------------------

        #region Public Methods

        public MySqlConnection GetConnection()
        {
            // A new connection starts Closed, so it is opened here. The caller owns the open
            // connection and must dispose it, as the execute methods do with using.
            MySqlConnection connection = new MySqlConnection(ConnectionString);
            if ((connection.State == ConnectionState.Closed) || (connection.State == ConnectionState.Broken))
            {
                connection.Open();
            }

            // Ping asks the server for a reply over the open connection. When it returns false,
            // Open is called a second time before the connection is handed back.
            if (!connection.Ping())
            {
                connection.Open();
            }

            return connection;
        }

        /// <summary>
        /// Every command starts with a 180-second limit; ExecuteNonQueryTimeoutless replaces it
        /// after this call.
        /// </summary>
        public MySqlCommand GetCommand(MySqlConnection mySqlConnection)
        {
            MySqlCommand command = mySqlConnection.CreateCommand();
            command.CommandTimeout = 180;
            return command;
        }

        /// <summary>
        /// The reader is valid only inside function, and once function returns the reader, command
        /// and connection are closed. A null function still runs the command, with its side
        /// effects, but reads no rows.
        /// </summary>
        public void ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior, MySqlParameter[] mysqlParameters, Action<MySqlDataReader> function = null)
        {
            using (MySqlConnection sqlConnection = GetConnection())
            {
                using (MySqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    // Null skips parameters; each MySqlParameter is added as given, so names must
                    // match the placeholders in commandText.
                    if (mysqlParameters != null)
                    {
                        foreach (MySqlParameter sqlParameter in mysqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    using (MySqlDataReader sqlDataReader = sqlCommand.ExecuteReader(commandBehavior))
                    {
                        try
                        {
                            if (function != null)
                            {
                                function(sqlDataReader);
                            }
                        }
                        finally
                        {
                            // Runs even when function throws, so the reader is closed before the
                            // exception leaves the method.
                            sqlDataReader.Close();
                        }
                    }
                }
            }
        }

        public object ExecuteScalar(string commandText, CommandType commandType, MySqlParameter[] mysqlParameters)
        {
            using (MySqlConnection sqlConnection = GetConnection())
            {
                using (MySqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    if (mysqlParameters != null)
                    {
                        foreach (MySqlParameter sqlParameter in mysqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    // Returns the first column of the first row: null when no rows come back, and
                    // DBNull.Value for a NULL value.
                    return sqlCommand.ExecuteScalar();
                }
            }
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType, MySqlParameter[] mysqlParameters)
        {
            using (MySqlConnection sqlConnection = GetConnection())
            {
                using (MySqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    if (mysqlParameters != null)
                    {
                        foreach (MySqlParameter sqlParameter in mysqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    // Returns the affected-row count the server reports for the statement.
                    return sqlCommand.ExecuteNonQuery();
                }
            }
        }

        public int ExecuteNonQueryTimeoutless(string commandText, CommandType commandType, MySqlParameter[] mysqlParameters)
        {
            using (MySqlConnection sqlConnection = GetConnection())
            {
                using (MySqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    // Zero removes the time limit. Unlike the SQL Server version, the caller
                    // cannot pass a different value.
                    sqlCommand.CommandTimeout = 0;
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    if (mysqlParameters != null)
                    {
                        foreach (MySqlParameter sqlParameter in mysqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    return sqlCommand.ExecuteNonQuery();
                }
            }
        }

        public DataTable ExecuteDataTable(string commandText, CommandType commandType, MySqlParameter[] mysqlParameter)
        {
            using (MySqlConnection sqlConnection = GetConnection())
            {
                // The adapter's own SelectCommand is used, so GetCommand's 180-second timeout is
                // not applied here; the initializer only sets its command type.
                using (MySqlDataAdapter sqlDataAdapter = new MySqlDataAdapter(commandText, sqlConnection) { SelectCommand = { CommandType = commandType } })
                {
                    if (mysqlParameter != null && mysqlParameter.Length > 0)
                    {
                        for (int i = 0; i < mysqlParameter.Length; i++)
                        {
                            sqlDataAdapter.SelectCommand.Parameters.Add(mysqlParameter[i]);
                        }
                    }
                    DataTable dataTable = new DataTable();
                    // Fill loads the first result set into the table on the already open
                    // connection, which the using block then closes.
                    sqlDataAdapter.Fill(dataTable);
                    return dataTable;
                }
            }
        }

        public DataTable ExecuteDataTableWithIdentity(string commandText, CommandType commandType, MySqlParameter[] mysqlParameter, string identityColName, int IdentitySeed, int IdentityStep)
        {
            using (MySqlConnection sqlConnection = GetConnection())
            {
                using (MySqlDataAdapter sqlDataAdapter = new MySqlDataAdapter(commandText, sqlConnection) { SelectCommand = { CommandType = commandType } })
                {
                    if (mysqlParameter != null && mysqlParameter.Length > 0)
                    {
                        for (int i = 0; i < mysqlParameter.Length; i++)
                        {
                            sqlDataAdapter.SelectCommand.Parameters.Add(mysqlParameter[i]);
                        }
                    }

                    DataTable dataTable = new DataTable();

                    // Added before Fill so it precedes the query's columns and numbers each filled
                    // row from the seed by the step; seed 1 and step 2 give 1, 3, 5.
                    DataColumn colIdentity = new DataColumn(identityColName)
                    {
                        AutoIncrement = true,
                        AutoIncrementSeed = IdentitySeed,
                        AutoIncrementStep = IdentityStep,
                        DataType = typeof(int)
                    };
                    dataTable.Columns.Add(colIdentity);

                    sqlDataAdapter.Fill(dataTable);
                    return dataTable;
                }
            }
        }

        public DataSet ExecuteDataSet(string commandText, CommandType commandType, MySqlParameter[] mysqlParameter)
        {
            using (MySqlConnection sqlConnection = GetConnection())
            {
                using (MySqlDataAdapter sqlDataAdapter = new MySqlDataAdapter(commandText, sqlConnection) { SelectCommand = { CommandType = commandType } })
                {
                    if (mysqlParameter != null && mysqlParameter.Length > 0)
                    {
                        for (int i = 0; i < mysqlParameter.Length; i++)
                        {
                            sqlDataAdapter.SelectCommand.Parameters.Add(mysqlParameter[i]);
                        }
                    }
                    DataSet dataSet = new DataSet();
                    // Each result set becomes a separate table, named Table, Table1 and so on in
                    // order.
                    sqlDataAdapter.Fill(dataSet);
                    return dataSet;
                }
            }
        }

        #endregion
        //---------------------------------------------------------------------------
    }
}
