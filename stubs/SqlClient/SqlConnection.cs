// Stand-in for SQL Server's client (System.Data.SqlClient) that translates to MariaDB through MySql.Data.
// This file: SqlConnection (over a MySqlConnection) and SqlTransaction.
// Connection strings are SQL Server style and are rewritten for MySql.Data:
//   Data Source / Server / Address = host[,port] (tcp: prefix and \instance dropped; default port 3306, or Port=),
//   Initial Catalog / Database, User ID / UID, Password / PWD, Connect(ion) Timeout, Pooling, Max/Min Pool Size.
//   Integrated Security, MultipleActiveResultSets, Persist Security Info, Application Name, Encrypt etc. are ignored.
//   Always added: Allow User Variables=true (T-SQL variables become session user variables), Convert Zero
//   Datetime=true, CharSet=utf8mb4, SslMode=None, Auto Enlist=false.
// TransactionScope: connections do not enlist (Auto Enlist=false), so a scope is not transactional: each
// statement commits on its own, Complete() and rollback by disposing have no effect on the database.
// SqlConnection.BeginTransaction gives a real MariaDB transaction on that one connection.
// MariaDB 10.6+ names its 3-byte UTF-8 "utf8mb3" (information_schema columns use it), a name MySql.Data 6.9
// does not know; the static constructor registers it as an alias of "utf8" in MySql.Data's private charset map.
// (The server side needs old_mode NO_NULL_COLLATION_IDS, see db/start.sh.)
using System;
using System.Collections;
using System.Data.Common;
using System.Reflection;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : DbConnection, ICloneable
    {
        string connectionString = "";
        MySqlConnection inner = new MySqlConnection();

        static SqlConnection()
        {
            try
            {
                Type map = typeof(MySqlConnection).Assembly.GetType("MySql.Data.MySqlClient.CharSetMap");
                RuntimeHelpers.RunClassConstructor(map.TypeHandle);
                foreach (string field in new[] { "mapping", "maxLengths" })
                {
                    IDictionary d = (IDictionary)map.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    if (d != null && d.Contains("utf8") && !d.Contains("utf8mb3")) d["utf8mb3"] = d["utf8"];
                }
            }
            catch (Exception) { } // another MySql.Data build: nothing to patch
        }

        public SqlConnection() { }
        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        internal MySqlConnection Inner { get { return inner; } }
        internal SqlTransaction CurrentTransaction { get; set; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; inner.ConnectionString = Translate(connectionString); }
        }

        public override string Database { get { return inner.Database; } }
        public override string DataSource { get { return inner.DataSource; } }
        public override string ServerVersion { get { return inner.ServerVersion; } }
        public override ConnectionState State { get { return inner.State; } }
        public override int ConnectionTimeout { get { return inner.ConnectionTimeout; } }

        public override void Open()
        {
            try { inner.Open(); }
            catch (Exception e) { throw SqlException.From(e); }
        }

        public override void Close() { CurrentTransaction = null; inner.Close(); }
        public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }

        public new SqlCommand CreateCommand() { return new SqlCommand { Connection = this }; }
        protected override DbCommand CreateDbCommand() { return CreateCommand(); }

        public new SqlTransaction BeginTransaction() { return BeginTransaction(IsolationLevel.Unspecified); }
        public new SqlTransaction BeginTransaction(IsolationLevel level)
        {
            try
            {
                MySqlTransaction t = level == IsolationLevel.Unspecified ? inner.BeginTransaction() : inner.BeginTransaction(level);
                CurrentTransaction = new SqlTransaction(this, t);
                return CurrentTransaction;
            }
            catch (Exception e) { throw SqlException.From(e); }
        }
        public SqlTransaction BeginTransaction(string transactionName) { return BeginTransaction(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel level) { return BeginTransaction(level); }

        public object Clone() { return new SqlConnection(connectionString); }
        public static void ClearAllPools() { MySqlConnection.ClearAllPools(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { CurrentTransaction = null; inner.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>SQL Server connection string -> MySql.Data connection string.</summary>
        internal static string Translate(string sqlServer)
        {
            DbConnectionStringBuilder src = new DbConnectionStringBuilder { ConnectionString = sqlServer };
            MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder();
            b.Port = 3306;
            foreach (string key in src.Keys)
            {
                string v = Convert.ToString(src[key]);
                switch (key.ToLowerInvariant().Replace(" ", ""))
                {
                    case "datasource": case "server": case "address": case "addr": case "networkaddress": case "host":
                        {
                            string h = v.Trim();
                            if (h.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase)) h = h.Substring(4);
                            int comma = h.IndexOf(',');
                            if (comma >= 0) { b.Port = uint.Parse(h.Substring(comma + 1).Trim()); h = h.Substring(0, comma); }
                            int slash = h.IndexOf('\\');
                            if (slash >= 0) h = h.Substring(0, slash);
                            if (h == "." || h == "(local)" || h.Length == 0) h = "127.0.0.1";
                            b.Server = h;
                            break;
                        }
                    case "port": b.Port = uint.Parse(v); break;
                    case "initialcatalog": case "database": b.Database = v; break;
                    case "userid": case "uid": case "user": case "username": b.UserID = v; break;
                    case "password": case "pwd": b.Password = v; break;
                    case "connecttimeout": case "connectiontimeout": case "timeout": b.ConnectionTimeout = uint.Parse(v); break;
                    case "pooling": b.Pooling = bool.Parse(v); break;
                    case "maxpoolsize": b.MaximumPoolSize = uint.Parse(v); break;
                    case "minpoolsize": b.MinimumPoolSize = uint.Parse(v); break;
                }
            }
            b.AllowUserVariables = true;
            b.ConvertZeroDateTime = true;
            b.CharacterSet = "utf8mb4";
            b.SslMode = MySqlSslMode.None;
            b.AutoEnlist = false;
            return b.ConnectionString;
        }
    }

    public sealed class SqlTransaction : DbTransaction
    {
        readonly SqlConnection connection;
        readonly MySqlTransaction inner;

        internal SqlTransaction(SqlConnection connection, MySqlTransaction inner) { this.connection = connection; this.inner = inner; }
        internal MySqlTransaction Inner { get { return inner; } }

        public new SqlConnection Connection { get { return connection; } }
        protected override DbConnection DbConnection { get { return connection; } }
        public override IsolationLevel IsolationLevel { get { return inner.IsolationLevel; } }

        public override void Commit()
        {
            try { inner.Commit(); } catch (Exception e) { throw SqlException.From(e); }
            finally { if (connection.CurrentTransaction == this) connection.CurrentTransaction = null; }
        }

        public override void Rollback()
        {
            try { inner.Rollback(); } catch (Exception e) { throw SqlException.From(e); }
            finally { if (connection.CurrentTransaction == this) connection.CurrentTransaction = null; }
        }

        public void Rollback(string transactionName) { Rollback(); }
        public void Save(string savePointName) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { if (connection.CurrentTransaction == this) connection.CurrentTransaction = null; inner.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
