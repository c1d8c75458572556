/*
 * Runs SQL Server commands against one connection string through ADO.NET. Every execute method
 * follows the same path: GetConnection opens a new connection, GetCommand or a SqlDataAdapter
 * builds a command on it, the caller's parameters are attached, and the command runs. The using
 * blocks then dispose the command and connection before the method returns, so no connection is
 * held between calls. Reader variants pass the live SqlDataReader to a callback that must finish
 * reading inside the call, while the DataTable and DataSet variants buffer every row in memory.
 * The name, connection string and command dictionary are fixed at construction and shared by all
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.DatabaseBlock
{
    /// <summary>
    ///     Sql Server dataProvider.
    /// </summary>
    public class Database : MarshalByRefObject
    {
        //---------------------------------------------------------------------------
        private readonly string m_Name;
        /// <summary>
        /// Passed unchanged to each new SqlConnection. It is not checked here, so a bad string only
        /// shows up when GetConnection opens a connection.
        /// </summary>
        private readonly string m_ConnectionString;
        /// <summary>
        /// Named command texts kept for callers; none of the execute methods here read it, since
        /// each takes its command text as an argument.
        /// </summary>
        private readonly Dictionary<string, string> m_Commands;
        //---------------------------------------------------------------------------
        /// <summary>
        ///     Yapıcı fonksiyon.
        /// </summary>
        /// <param name="name">Adı</param>
        /// <param name="connectionString">Bağlantı dizecesi</param>
        /// <param name="commands">Komutlar</param>
        public Database(string name, string connectionString, IDictionary<string, string> commands)
        {
            m_Name = name;
            m_ConnectionString = connectionString;
            // Copying the caller's dictionary means later changes to that dictionary do not reach
            // this instance. The copy uses the default case-sensitive string comparer, whatever
            // comparer the source had, and a null argument makes the Dictionary constructor throw
            // ArgumentNullException.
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
            // Returns the internal dictionary itself, not a copy, so entries one caller adds or
            // removes are visible to every other user of this instance.
            get { return m_Commands; }
        }
        #endregion
        //---------------------------------------------------------------------------

        #region Private Methods

        //---------------------------------------------------------------------------
        public override object InitializeLifetimeService()
        {
            // Returning null gives the remoting lease no expiry, so a proxy to this object stays
            // valid for the life of the application domain instead of lapsing after the default
            // lease time.
            return null;
        }
        #endregion
        //---------------------------------------------------------------------------

        #region Public Methods

        public SqlConnection GetConnection()
        {
            // A freshly built SqlConnection starts Closed, so this opens it. The caller owns the
            // returned open connection and must dispose it; the using blocks in each execute
            // method do this. Open throws SqlException when the server cannot be reached or the
            // login fails, before any command is built.
            SqlConnection connection = new SqlConnection(ConnectionString);
            if ((connection.State == ConnectionState.Closed) || (connection.State == ConnectionState.Broken))
            {
                connection.Open();
            }
            return connection;
        }

        public SqlCommand GetCommand(SqlConnection sqlConnection)
        {
            SqlCommand command = sqlConnection.CreateCommand();
            // 180 seconds replaces ADO.NET's 30-second default for every command made here. The
            // Timeoutless variants overwrite it afterwards, so their assignment must come after
            // this call.
            command.CommandTimeout = 180;
            return command;
        }

        /// <summary>
        /// Runs the command and hands the open reader to function. The reader and connection are
        /// closed as soon as function returns, so function must read everything it needs inside the
        /// call and must not keep the reader. With a null function the command still runs, so its
        /// side effects happen, but no rows are read.
        /// </summary>
        public void ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior, SqlParameter[] sqlParameters, Action<SqlDataReader> function = null)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                // Built after the connection is open because the command is bound to that
                // connection.
                using (SqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    // Null means no parameters. SqlParameterCollection.Add rejects a parameter
                    // object that already belongs to another command's collection, so each call
                    // needs its own parameter instances.
                    if (sqlParameters != null)
                    {
                        foreach (SqlParameter sqlParameter in sqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    // commandBehavior is passed straight through. With CloseConnection the reader
                    // also closes the connection, which the enclosing using block would do anyway.
                    using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader(commandBehavior))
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
                            // Closing in finally also runs when function throws. The exception
                            // still leaves the method, but only after the reader, command and
                            // connection are released.
                            sqlDataReader.Close();
                        }
                    }
                }
            }
        }

        public void ExecuteReaderTimeoutless(string commandText, CommandType commandType, CommandBehavior commandBehavior, SqlParameter[] sqlParameters, Action<SqlDataReader> function = null)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                using (SqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    // Zero lifts the time limit entirely, so the command waits until the server
                    // finishes or the connection drops.
                    sqlCommand.CommandTimeout = 0;
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    if (sqlParameters != null)
                    {
                        foreach (SqlParameter sqlParameter in sqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader(commandBehavior))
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
                            sqlDataReader.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row. An empty result set gives null and a SQL NULL
        /// gives DBNull.Value, so callers must tell the two apart before casting. params lets
        /// callers list parameters inline or pass none.
        /// </summary>
        public object ExecuteScalar(string commandText, CommandType commandType, params SqlParameter[] sqlParameters)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                using (SqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    if (sqlParameters != null)
                    {
                        foreach (SqlParameter sqlParameter in sqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    return sqlCommand.ExecuteScalar();
                }
            }
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType, params SqlParameter[] sqlParameters)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                using (SqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    if (sqlParameters != null)
                    {
                        foreach (SqlParameter sqlParameter in sqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    // Returns the row count the server reports as affected; a SELECT returns -1.
                    return sqlCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// commandTimeout defaults to 0, meaning no limit, and a caller can pass a finite number of
        /// seconds, for example 600 for ten minutes. Unlike ExecuteNonQuery the array is not
        /// params, so calls without parameters pass null.
        /// </summary>
        public int ExecuteNonQueryTimeoutless(string commandText, CommandType commandType, SqlParameter[] sqlParameters, int commandTimeout = 0)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                using (SqlCommand sqlCommand = GetCommand(sqlConnection))
                {
                    sqlCommand.CommandTimeout = commandTimeout;
                    sqlCommand.CommandText = commandText;
                    sqlCommand.CommandType = commandType;
                    if (sqlParameters != null)
                    {
                        foreach (SqlParameter sqlParameter in sqlParameters)
                        {
                            sqlCommand.Parameters.Add(sqlParameter);
                        }
                    }
                    return sqlCommand.ExecuteNonQuery();
                }
            }
        }

        public DataTable ExecuteDataTable(string commandText, CommandType commandType, params SqlParameter[] sqlParameter)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                // The adapter creates its own SelectCommand instead of using GetCommand, so the
                // 180-second timeout does not apply and ADO.NET's 30-second default holds. The
                // initializer sets the command type on that inner command.
                using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(commandText, sqlConnection) { SelectCommand = { CommandType = commandType } })
                {
                    // A null or empty array adds nothing to the command.
                    if (sqlParameter != null && sqlParameter.Length > 0)
                    {
                        for (int i = 0; i < sqlParameter.Length; i++)
                        {
                            sqlDataAdapter.SelectCommand.Parameters.Add(sqlParameter[i]);
                        }
                    }
                    DataTable dataTable = new DataTable();
                    // Fill runs the query on the already open connection and leaves it open, and
                    // the using block closes it. Only the first result set is loaded into the
                    // DataTable.
                    sqlDataAdapter.Fill(dataTable);
                    return dataTable;
                }
            }
        }

        public DataTable ExecuteDataTableTimeoutless(string commandText, CommandType commandType, SqlParameter[] sqlParameter, int commandTimeout = 0)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(commandText, sqlConnection) { SelectCommand = { CommandType = commandType } })
                {
                    // Set after the adapter is built because its SelectCommand only exists from
                    // then on; 0 means no limit.
                    sqlDataAdapter.SelectCommand.CommandTimeout = commandTimeout;
                    if (sqlParameter != null && sqlParameter.Length > 0)
                    {
                        for (int i = 0; i < sqlParameter.Length; i++)
                        {
                            sqlDataAdapter.SelectCommand.Parameters.Add(sqlParameter[i]);
                        }
                    }
                    DataTable dataTable = new DataTable();
                    sqlDataAdapter.Fill(dataTable);
                    return dataTable;
                }
            }
        }

        public DataTable ExecuteDataTableWithIdentity(string commandText, CommandType commandType, SqlParameter[] sqlParameter, string identityColName, int IdentitySeed, int IdentityStep)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(commandText, sqlConnection) { SelectCommand = { CommandType = commandType } })
                {
                    if (sqlParameter != null && sqlParameter.Length > 0)
                    {
                        for (int i = 0; i < sqlParameter.Length; i++)
                        {
                            sqlDataAdapter.SelectCommand.Parameters.Add(sqlParameter[i]);
                        }
                    }

                    DataTable dataTable = new DataTable();

                    // Added before Fill so the table already holds this column, and Fill appends
                    // the result columns after it. Each filled row gets the next value: seed 100
                    // and step 10 number three rows 100, 110, 120.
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

        public DataSet ExecuteDataSet(string commandText, CommandType commandType, params SqlParameter[] sqlParameter)
        {
            using (SqlConnection sqlConnection = GetConnection())
            {
                using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(commandText, sqlConnection) { SelectCommand = { CommandType = commandType } })
                {
                    if (sqlParameter != null && sqlParameter.Length > 0)
                    {
                        for (int i = 0; i < sqlParameter.Length; i++)
                        {
                            sqlDataAdapter.SelectCommand.Parameters.Add(sqlParameter[i]);
                        }
                    }
                    DataSet dataSet = new DataSet();
                    // Each result set becomes its own table, named Table, Table1, Table2 and so on
                    // in order.
                    sqlDataAdapter.Fill(dataSet);
                    return dataSet;
                }
            }
        }

        #endregion
        //---------------------------------------------------------------------------
    }
}
