// Stand-in for SQL Server's client (System.Data.SqlClient) that translates to MariaDB through MySql.Data.
// This file: SqlBulkCopy and its column mappings. WriteToServer sends parameterised multi-row INSERTs
// (BatchSize rows each, at most 1000) into the destination table ("dbo.X", "[dbo].[X]", "db.dbo.X" -> X or
// db.X). Mappings by name or ordinal on either side; with no mappings, source column i goes to the table's
// column i, as in SqlClient. Each INSERT commits on its own (no internal transaction). NotifyAfter /
// SqlRowsCopied work; setting Abort stops the copy. BulkCopyTimeout is each INSERT's timeout.
// A value too long for its column (MariaDB 1406) is reported as SQL Server's "Received an invalid column length
// from the bcp client for colid N." and the private field _sortedColumnMappings then holds
// { object[] _items } whose items have { _metadata = { column, length } }, the shape DBJobProvider reads by
// reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    public delegate void SqlRowsCopiedEventHandler(object sender, SqlRowsCopiedEventArgs e);

    public class SqlRowsCopiedEventArgs : EventArgs
    {
        public SqlRowsCopiedEventArgs(long rowsCopied) { RowsCopied = rowsCopied; }
        public long RowsCopied { get; private set; }
        public bool Abort { get; set; }
    }

    [Flags]
    public enum SqlBulkCopyOptions { Default = 0, KeepIdentity = 1, CheckConstraints = 2, TableLock = 4, KeepNulls = 8, FireTriggers = 16, UseInternalTransaction = 32 }

    public sealed class SqlBulkCopyColumnMapping
    {
        public SqlBulkCopyColumnMapping() { SourceOrdinal = -1; DestinationOrdinal = -1; }
        public SqlBulkCopyColumnMapping(string source, string destination) : this() { SourceColumn = source; DestinationColumn = destination; }
        public SqlBulkCopyColumnMapping(int source, string destination) : this() { SourceOrdinal = source; DestinationColumn = destination; }
        public SqlBulkCopyColumnMapping(string source, int destination) : this() { SourceColumn = source; DestinationOrdinal = destination; }
        public SqlBulkCopyColumnMapping(int source, int destination) : this() { SourceOrdinal = source; DestinationOrdinal = destination; }
        public string SourceColumn { get; set; }
        public int SourceOrdinal { get; set; }
        public string DestinationColumn { get; set; }
        public int DestinationOrdinal { get; set; }
    }

    public sealed class SqlBulkCopyColumnMappingCollection : CollectionBase
    {
        public SqlBulkCopyColumnMapping this[int index] { get { return (SqlBulkCopyColumnMapping)List[index]; } }
        public SqlBulkCopyColumnMapping Add(SqlBulkCopyColumnMapping m) { List.Add(m); return m; }
        public SqlBulkCopyColumnMapping Add(string source, string destination) { return Add(new SqlBulkCopyColumnMapping(source, destination)); }
        public SqlBulkCopyColumnMapping Add(int source, string destination) { return Add(new SqlBulkCopyColumnMapping(source, destination)); }
        public SqlBulkCopyColumnMapping Add(string source, int destination) { return Add(new SqlBulkCopyColumnMapping(source, destination)); }
        public SqlBulkCopyColumnMapping Add(int source, int destination) { return Add(new SqlBulkCopyColumnMapping(source, destination)); }
        public bool Contains(SqlBulkCopyColumnMapping m) { return List.Contains(m); }
        public int IndexOf(SqlBulkCopyColumnMapping m) { return List.IndexOf(m); }
        public void Remove(SqlBulkCopyColumnMapping m) { List.Remove(m); }
    }

    public sealed class SqlBulkCopy : IDisposable
    {
        // The shape DBJobProvider reads by reflection after a column-length error.
        sealed class Metadata { public string column; public int length; }
        sealed class MappingItem { Metadata _metadata; public MappingItem(Metadata m) { _metadata = m; } }
        sealed class SortedMappings { object[] _items; public SortedMappings(object[] items) { _items = items; } }
        SortedMappings _sortedColumnMappings;

        readonly SqlConnection connection;
        readonly bool ownsConnection;
        readonly SqlTransaction transaction;

        public SqlBulkCopy(string connectionString) : this(new SqlConnection(connectionString)) { ownsConnection = true; }
        /// <summary>
        /// The options argument is ignored in this stub, so KeepIdentity, CheckConstraints,
        /// TableLock, KeepNulls, FireTriggers and UseInternalTransaction change nothing, unlike
        /// SqlClient, which applies them.
        /// </summary>
        public SqlBulkCopy(string connectionString, SqlBulkCopyOptions options) : this(connectionString) { }
        public SqlBulkCopy(SqlConnection connection) { this.connection = connection; ColumnMappings = new SqlBulkCopyColumnMappingCollection(); BulkCopyTimeout = 30; }
        /// <summary>
        /// The options argument is ignored here as well; only the external transaction is kept.
        /// </summary>
        public SqlBulkCopy(SqlConnection connection, SqlBulkCopyOptions options, SqlTransaction externalTransaction) : this(connection) { transaction = externalTransaction; }

        public string DestinationTableName { get; set; }
        public int BatchSize { get; set; }
        public int BulkCopyTimeout { get; set; }
        public int NotifyAfter { get; set; }
        /// <summary>
        /// EnableStreaming is stored but never read in this stub.
        /// </summary>
        public bool EnableStreaming { get; set; }
        public SqlBulkCopyColumnMappingCollection ColumnMappings { get; private set; }
        public event SqlRowsCopiedEventHandler SqlRowsCopied;

        public void WriteToServer(DataTable table) { WriteToServer(table, 0); }
        public void WriteToServer(DataTable table, DataRowState rowState)
        {
            List<object[]> rows = new List<object[]>();
            foreach (DataRow row in table.Rows)
                if (row.RowState != DataRowState.Deleted && (rowState == 0 || (row.RowState & rowState) != 0)) rows.Add(row.ItemArray);
            Write(ColumnNames(table), rows);
        }

        public void WriteToServer(DataRow[] rows)
        {
            if (rows.Length == 0) return;
            List<object[]> list = new List<object[]>();
            foreach (DataRow row in rows) list.Add(row.ItemArray);
            Write(ColumnNames(rows[0].Table), list);
        }

        public void WriteToServer(IDataReader reader)
        {
            List<string> names = new List<string>();
            for (int i = 0; i < reader.FieldCount; i++) names.Add(reader.GetName(i));
            List<object[]> rows = new List<object[]>();
            // All rows are read into memory before the first INSERT, whatever EnableStreaming
            // says, unlike SqlClient, which can stream from the reader when EnableStreaming is
            // set.
            while (reader.Read()) { object[] v = new object[reader.FieldCount]; reader.GetValues(v); rows.Add(v); }
            Write(names, rows);
        }

        static List<string> ColumnNames(DataTable t)
        {
            List<string> n = new List<string>();
            foreach (DataColumn c in t.Columns) n.Add(c.ColumnName);
            return n;
        }

        void Write(List<string> sourceNames, List<object[]> rows)
        {
            bool opened = false;
            if (connection.State != ConnectionState.Open) { connection.Open(); opened = true; }
            try
            {
                string db, table;
                TSqlTranslator.SplitProcName(DestinationTableName ?? "", out db, out table);
                if (db == null) db = connection.Inner.Database;
                List<KeyValuePair<string, int>> destCols = TableColumns(db, table);
                if (destCols.Count == 0) throw new InvalidOperationException("Cannot access destination table '" + DestinationTableName + "'.");

                // (source ordinal, destination column) pairs
                List<int> src = new List<int>();
                List<KeyValuePair<string, int>> dst = new List<KeyValuePair<string, int>>();
                if (ColumnMappings.Count == 0)
                    for (int i = 0; i < sourceNames.Count && i < destCols.Count; i++) { src.Add(i); dst.Add(destCols[i]); }
                foreach (SqlBulkCopyColumnMapping m in ColumnMappings)
                {
                    int s = m.SourceColumn != null ? sourceNames.FindIndex(x => string.Equals(x, m.SourceColumn, StringComparison.OrdinalIgnoreCase)) : m.SourceOrdinal;
                    if (s < 0 || s >= sourceNames.Count) throw new InvalidOperationException("The given ColumnMapping does not match up with any column in the source or destination.");
                    int d = m.DestinationColumn != null ? destCols.FindIndex(x => string.Equals(x.Key, m.DestinationColumn, StringComparison.OrdinalIgnoreCase)) : m.DestinationOrdinal;
                    if (d < 0 || d >= destCols.Count) throw new InvalidOperationException("The given ColumnMapping does not match up with any column in the source or destination.");
                    src.Add(s); dst.Add(destCols[d]);
                }
                object[] items = new object[dst.Count];
                for (int i = 0; i < dst.Count; i++) items[i] = new MappingItem(new Metadata { column = dst[i].Key, length = dst[i].Value });
                _sortedColumnMappings = new SortedMappings(items);

                StringBuilder head = new StringBuilder("INSERT INTO `").Append(db).Append("`.`").Append(table).Append("` (");
                for (int i = 0; i < dst.Count; i++) head.Append(i > 0 ? ", `" : "`").Append(dst[i].Key).Append('`');
                head.Append(") VALUES ");

                // A BatchSize of 0 or above 1000 gives INSERTs of 1000 rows in this stub, unlike
                // SqlClient, where 0 sends all rows as one batch and larger sizes are used as
                // given.
                int batch = BatchSize > 0 && BatchSize < 1000 ? BatchSize : 1000;
                long copied = 0;
                for (int start = 0; start < rows.Count; start += batch)
                {
                    int end = Math.Min(rows.Count, start + batch);
                    using (MySqlCommand cmd = new MySqlCommand { Connection = connection.Inner, CommandTimeout = BulkCopyTimeout })
                    {
                        SqlTransaction tx = transaction ?? connection.CurrentTransaction;
                        if (tx != null) cmd.Transaction = tx.Inner;
                        StringBuilder sql = new StringBuilder(head.ToString());
                        for (int r = start; r < end; r++)
                        {
                            sql.Append(r > start ? ",(" : "(");
                            for (int c = 0; c < src.Count; c++)
                            {
                                string p = "@r" + (r - start) + "c" + c;
                                sql.Append(c > 0 ? "," : "").Append(p);
                                cmd.Parameters.AddWithValue(p, SqlParameter.ToDbValue(rows[r][src[c]]));
                            }
                            sql.Append(')');
                        }
                        cmd.CommandText = sql.ToString();
                        try { cmd.ExecuteNonQuery(); }
                        catch (MySqlException e) when (e.Number == 1406)
                        {
                            int colid = dst.FindIndex(x => e.Message.IndexOf("'" + x.Key + "'", StringComparison.OrdinalIgnoreCase) >= 0) + 1;
                            throw new SqlException("Received an invalid column length from the bcp client for colid " + colid + ".", 4815, e);
                        }
                        catch (Exception e) { throw SqlException.From(e); }
                    }
                    long before = copied;
                    copied = end;
                    // SqlRowsCopied is checked only after each INSERT, so it fires at most once
                    // per batch, with the batch's end count; with NotifyAfter 100 and 1000-row
                    // batches it fires once with 1000, unlike SqlClient, which raises it every 100
                    // rows.
                    if (NotifyAfter > 0 && SqlRowsCopied != null && copied / NotifyAfter > before / NotifyAfter)
                    {
                        SqlRowsCopiedEventArgs a = new SqlRowsCopiedEventArgs(copied);
                        SqlRowsCopied(this, a);
                        // Abort throws OperationCanceledException in this stub, unlike SqlClient,
                        // which throws OperationAbortedException.
                        if (a.Abort) throw new OperationCanceledException("The bulk copy operation was aborted.");
                    }
                }
            }
            finally
            {
                if (opened) connection.Close();
            }
        }

        /// <summary>(name, character length or 0) of the table's columns, in order.</summary>
        List<KeyValuePair<string, int>> TableColumns(string db, string table)
        {
            List<KeyValuePair<string, int>> r = new List<KeyValuePair<string, int>>();
            using (MySqlCommand q = new MySqlCommand("SELECT COLUMN_NAME, CHARACTER_MAXIMUM_LENGTH FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @db AND TABLE_NAME = @t ORDER BY ORDINAL_POSITION", connection.Inner))
            {
                q.Parameters.AddWithValue("@db", db);
                q.Parameters.AddWithValue("@t", table);
                try
                {
                    using (MySqlDataReader rd = q.ExecuteReader())
                        while (rd.Read()) r.Add(new KeyValuePair<string, int>(rd.GetString(0), rd.IsDBNull(1) ? 0 : (int)Math.Min(int.MaxValue, Convert.ToInt64(rd.GetValue(1)))));
                }
                catch (Exception e) { throw SqlException.From(e); }
            }
            return r;
        }

        public void Close() { Dispose(); }
        public void Dispose() { if (ownsConnection) connection.Dispose(); }
    }
}
