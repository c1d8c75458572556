// Stand-in for SQL Server's client (System.Data.SqlClient) that translates to MariaDB through MySql.Data.
// This file: SqlCommand.
// CommandType.Text: the T-SQL is translated by TSqlTranslator; parameters are bound by name (@Name). A
//   parameter that is Output/InputOutput, or that the batch assigns, is a session user variable @Name set
//   before the batch and read back after it.
// CommandType.StoredProcedure: "[db].[dbo].[X]" -> db.X, "route.X" -> route.X, "dbo.X"/"X" -> X in the
//   connection's database. The procedure's declared parameters are read once from information_schema and
//   cached. The caller's @Name (or Name) goes to the declared parameter p_Name (or, failing that, Name), case
//   does not matter; declared parameters the caller did not send get NULL, and parameters the caller sent that
//   the procedure does not declare are ignored. OUT/INOUT parameters are passed as user variables and read
//   back into SqlParameter.Value (converted to the parameter's SqlDbType) when the call (or its reader) ends.
//   RETURN VALUE convention: MariaDB procedures cannot return a value, so a procedure that has one declares
//   an OUT parameter named p_RETURN_VALUE (INT); the caller's ParameterDirection.ReturnValue parameter gets
//   it. A procedure without p_RETURN_VALUE returns 0, as SQL Server's do by default.
//   A missing procedure raises SqlException 2812 as SQL Server does.
// Result sets come back in order (NextResult). Timeouts: CommandTimeout as in SqlClient (0 = none), surfacing
// as SqlException Number -2.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand : DbCommand, ICloneable
    {
        sealed class ProcParam { public string Name; public bool Out; }
        static readonly ConcurrentDictionary<string, List<ProcParam>> procCache = new ConcurrentDictionary<string, List<ProcParam>>(StringComparer.OrdinalIgnoreCase);

        string text = "";
        int timeout = 30;
        CommandType type = CommandType.Text;
        SqlConnection connection;
        SqlTransaction transaction;
        readonly SqlParameterCollection parameters = new SqlParameterCollection();
        int serverThread;

        public SqlCommand() { }
        public SqlCommand(string cmdText) { text = cmdText ?? ""; }
        public SqlCommand(string cmdText, SqlConnection connection) : this(cmdText) { this.connection = connection; }
        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction) : this(cmdText, connection) { this.transaction = transaction; }

        public override string CommandText { get { return text; } set { text = value ?? ""; } }
        public override int CommandTimeout { get { return timeout; } set { timeout = value; } }
        public override CommandType CommandType { get { return type; } set { type = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlConnection Connection { get { return connection; } set { connection = value; } }
        public new SqlTransaction Transaction { get { return transaction; } set { transaction = value; } }
        public new SqlParameterCollection Parameters { get { return parameters; } }
        protected override DbConnection DbConnection { get { return connection; } set { connection = (SqlConnection)value; } }
        protected override DbTransaction DbTransaction { get { return transaction; } set { transaction = (SqlTransaction)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

        public override void Cancel() { }
        public override void Prepare() { }
        public new SqlParameter CreateParameter() { return new SqlParameter(); }
        protected override DbParameter CreateDbParameter() { return new SqlParameter(); }
        public object Clone()
        {
            SqlCommand c = new SqlCommand(text, connection, transaction) { CommandType = type, CommandTimeout = timeout };
            foreach (SqlParameter p in parameters) c.Parameters.Add((SqlParameter)p.Clone());
            return c;
        }

        public override int ExecuteNonQuery()
        {
            List<KeyValuePair<SqlParameter, string>> outs;
            using (MySqlCommand m = Build(out outs))
            {
                int n;
                try { n = m.ExecuteNonQuery(); }
                catch (Exception e) { throw Fail(e); }
                ReadOutputs(outs);
                return n;
            }
        }

        public override object ExecuteScalar()
        {
            using (SqlDataReader r = ExecuteReader())
            {
                object v = r.Read() && r.FieldCount > 0 ? r.GetValue(0) : null;
                r.Close();
                return v;
            }
        }

        public new SqlDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
        public new SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            List<KeyValuePair<SqlParameter, string>> outs;
            MySqlCommand m = Build(out outs);
            try
            {
                MySqlDataReader r = m.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
                return new SqlDataReader(r, this, outs, (behavior & CommandBehavior.CloseConnection) != 0);
            }
            catch (Exception e) { m.Dispose(); throw Fail(e); }
        }

        /// <summary>Maps the error; after a timeout the server is told to stop the query (KILL QUERY).</summary>
        internal Exception Fail(Exception e)
        {
            Exception x = SqlException.From(e);
            SqlException s = x as SqlException;
            if (s != null && s.Number == -2 && serverThread > 0)
            {
                try
                {
                    using (MySqlConnection k = new MySqlConnection(SqlConnection.Translate(connection.ConnectionString)))
                    using (MySqlCommand kill = new MySqlCommand("KILL QUERY " + serverThread, k))
                    {
                        k.Open();
                        kill.ExecuteNonQuery();
                    }
                }
                catch (Exception) { } // the query may have ended already
            }
            return x;
        }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(behavior); }

        // ------------------------------------------------------------------ building the MariaDB command
        MySqlCommand Build(out List<KeyValuePair<SqlParameter, string>> outs)
        {
            if (connection == null) throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            if (connection.State != ConnectionState.Open) throw new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is " + connection.State + ".");
            MySqlCommand m = new MySqlCommand { Connection = connection.Inner, CommandTimeout = timeout };
            serverThread = connection.Inner.ServerThread;
            SqlTransaction tx = transaction ?? connection.CurrentTransaction;
            if (tx != null) m.Transaction = tx.Inner;
            outs = new List<KeyValuePair<SqlParameter, string>>();
            StringBuilder sql = new StringBuilder();
            if (type == CommandType.StoredProcedure) BuildCall(m, sql, outs);
            else if (type == CommandType.Text) BuildText(m, sql, outs);
            else throw new NotSupportedException("CommandType " + type + " is not supported.");
            m.CommandText = sql.ToString();
            return m;
        }

        void BuildCall(MySqlCommand m, StringBuilder sql, List<KeyValuePair<SqlParameter, string>> outs)
        {
            string db, name;
            TSqlTranslator.SplitProcName(text, out db, out name);
            List<ProcParam> declared = Declared(db, ref name);
            if (declared == null) throw new SqlException("Could not find stored procedure '" + text + "'.", 2812, null);
            SqlParameter ret = null;
            foreach (SqlParameter p in parameters) if (p.Direction == ParameterDirection.ReturnValue) ret = p;
            List<string> args = new List<string>();
            for (int k = 0; k < declared.Count; k++)
            {
                ProcParam d = declared[k];
                SqlParameter p = null;
                if (string.Equals(d.Name, "p_RETURN_VALUE", StringComparison.OrdinalIgnoreCase)) p = ret;
                else
                {
                    List<string> one = new List<string> { d.Name };
                    foreach (SqlParameter c in parameters)
                        if (c.Direction != ParameterDirection.ReturnValue && TSqlTranslator.IndexOfParam(one, c.ParameterName) == 0) { p = c; break; }
                }
                string bind = "@__a" + k;
                bool sendsValue = p != null && (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput);
                if (sendsValue) m.Parameters.AddWithValue(bind, SqlParameter.ToDbValue(p.Value));
                if (!d.Out) { args.Add(sendsValue ? bind : "NULL"); continue; }
                string uv = "@__o" + k;
                sql.Append("SET ").Append(uv).Append(" = ").Append(sendsValue ? bind : "NULL").Append(";\n");
                args.Add(uv);
                if (p != null && p.Direction != ParameterDirection.Input) outs.Add(new KeyValuePair<SqlParameter, string>(p, uv));
            }
            if (ret != null && !outs.Exists(o => o.Key == ret)) ret.Value = 0;
            sql.Append("CALL ").Append(db == null ? "" : Quote(db) + ".").Append(Quote(name)).Append('(').Append(string.Join(", ", args)).Append(')');
        }

        void BuildText(MySqlCommand m, StringBuilder sql, List<KeyValuePair<SqlParameter, string>> outs)
        {
            TSqlTranslator tr = new TSqlTranslator(
                proc =>
                {
                    string db, name;
                    TSqlTranslator.SplitProcName(proc, out db, out name);
                    List<ProcParam> d = Declared(db, ref name);
                    return d == null ? null : d.ConvertAll(x => x.Name);
                },
                var =>
                {
                    int i = parameters.IndexOf(var);
                    return i < 0 ? null : SqlParameter.ToDbValue(parameters[i].Value);
                });
            string source = text;
            sql.Append(OpenDataSource.Load(ref source));
            string body = tr.Translate(source);
            foreach (SqlParameter p in parameters)
            {
                if (p.Direction == ParameterDirection.ReturnValue) { p.Value = DBNull.Value; continue; }
                string bare = SqlParameterCollection.Bare(p.ParameterName);
                if (p.Direction == ParameterDirection.Input && !tr.Assigned.Contains("@" + bare))
                {
                    m.Parameters.AddWithValue("@" + bare, SqlParameter.ToDbValue(p.Value));
                    continue;
                }
                bool sendsValue = p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput;
                if (sendsValue) m.Parameters.AddWithValue("@__in_" + bare, SqlParameter.ToDbValue(p.Value));
                sql.Append("SET @").Append(bare).Append(" = ").Append(sendsValue ? "@__in_" + bare : "NULL").Append(";\n");
                if (p.Direction != ParameterDirection.Input) outs.Add(new KeyValuePair<SqlParameter, string>(p, "@" + bare));
            }
            sql.Append(body);
        }

        static string Quote(string n) { return "`" + n.Replace("`", "``") + "`"; }

        /// <summary>Declared parameters of db.name (db null: the connection's database), null if there is no such procedure.</summary>
        List<ProcParam> Declared(string db, ref string name)
        {
            // MariaDB names stop at 64 characters: a longer name is the procedure CONCAT(LEFT(n, 55), '_', LEFT(MD5(LOWER(n)), 8))
            // where there is one (names that share their first 64 characters), else the name cut at 64 characters.
            if (name.Length > 64)
            {
                string hashed;
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                    hashed = name.Substring(0, 55) + "_" + BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant()))).Replace("-", "").Substring(0, 8).ToLowerInvariant();
                List<ProcParam> h = Declared(db, ref hashed);
                if (h != null) { name = hashed; return h; }
                name = name.Substring(0, 64);
            }
            if (db == null) db = connection.Inner.Database;
            string key = connection.ConnectionString + "|" + db + "." + name;
            List<ProcParam> r;
            if (procCache.TryGetValue(key, out r)) return r;
            using (MySqlCommand q = new MySqlCommand(
                "SELECT p.PARAMETER_NAME, p.PARAMETER_MODE FROM information_schema.ROUTINES r " +
                "LEFT JOIN information_schema.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.ROUTINE_NAME " +
                "AND p.ROUTINE_TYPE = 'PROCEDURE' AND p.ORDINAL_POSITION > 0 " +
                "WHERE r.ROUTINE_SCHEMA = @db AND r.ROUTINE_NAME = @name AND r.ROUTINE_TYPE = 'PROCEDURE' ORDER BY p.ORDINAL_POSITION",
                connection.Inner))
            {
                SqlTransaction tx = transaction ?? connection.CurrentTransaction;
                if (tx != null) q.Transaction = tx.Inner;
                q.Parameters.AddWithValue("@db", db);
                q.Parameters.AddWithValue("@name", name);
                try
                {
                    using (MySqlDataReader rd = q.ExecuteReader())
                    {
                        while (rd.Read())
                        {
                            if (r == null) r = new List<ProcParam>();
                            if (rd.IsDBNull(0)) continue;
                            r.Add(new ProcParam { Name = rd.GetString(0), Out = !string.Equals(rd.GetString(1), "IN", StringComparison.OrdinalIgnoreCase) });
                        }
                    }
                }
                catch (Exception e) { throw SqlException.From(e); }
            }
            if (r != null) procCache[key] = r;
            return r;
        }

        /// <summary>Reads the OUT/INOUT user variables back into the caller's parameters.</summary>
        internal void ReadOutputs(List<KeyValuePair<SqlParameter, string>> outs)
        {
            if (outs == null || outs.Count == 0) return;
            List<string> vars = outs.ConvertAll(o => o.Value);
            using (MySqlCommand q = new MySqlCommand("SELECT " + string.Join(", ", vars), connection.Inner))
            {
                SqlTransaction tx = transaction ?? connection.CurrentTransaction;
                if (tx != null) q.Transaction = tx.Inner;
                try
                {
                    using (MySqlDataReader rd = q.ExecuteReader())
                    {
                        if (!rd.Read()) return;
                        for (int i = 0; i < outs.Count; i++) outs[i].Key.Value = outs[i].Key.FromDb(rd.GetValue(i));
                    }
                }
                catch (Exception e) { throw SqlException.From(e); }
            }
        }
    }
}
