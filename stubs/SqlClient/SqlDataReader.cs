// Stand-in for SQL Server's client (System.Data.SqlClient) that translates to MariaDB through MySql.Data.
// This file: SqlDataReader over a MySqlDataReader. Values come back as the CLR types SQL Server would give,
// because callers cast the boxed values directly ((int)dr["Id"], (bool)dr["Active"], (byte)dr["Type"]):
//   INT -> int; BIGINT column -> long; a BIGINT that is not a table column (COUNT(..), CAST(.. AS SIGNED),
//   LAST_INSERT_ID(), integer literals and user variables) -> int, as SQL Server's COUNT/CAST AS INT give
//   (long only if the value does not fit); SMALLINT -> short; TINYINT(1) and BIT(1) -> bool; other TINYINT
//   (signed or unsigned) -> byte; INT UNSIGNED / BIGINT UNSIGNED -> long; DECIMAL -> decimal; FLOAT/DOUBLE ->
//   double; DATETIME/DATE/TIMESTAMP -> DateTime (zero dates -> DateTime.MinValue); TIME -> TimeSpan;
//   CHAR/VARCHAR/TEXT -> string; BLOB/BINARY/VARBINARY -> byte[].
//   GUID rule (MySql.Data's): a CHAR(36) column is a Guid (uniqueidentifier); store text in VARCHAR(36) instead.
//   GetGuid also parses a string column.
// The typed getters (GetInt32, GetString ...) convert leniently. Closing the reader drains it and reads the
// output parameters back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    public sealed class SqlDataReader : DbDataReader
    {
        enum Conv { None, IntIfFits, ToLong, ToByte, ToInt, ToDouble, BitToBool, BitToLong }

        readonly MySqlDataReader r;
        readonly SqlCommand command;
        readonly List<KeyValuePair<SqlParameter, string>> outs;
        readonly bool closeConnection;
        bool closed;
        Type[] types;
        Conv[] conv;

        internal SqlDataReader(MySqlDataReader r, SqlCommand command, List<KeyValuePair<SqlParameter, string>> outs, bool closeConnection)
        {
            this.r = r;
            this.command = command;
            this.outs = outs;
            this.closeConnection = closeConnection;
            Setup();
        }

        void Setup()
        {
            int n = r.IsClosed ? 0 : r.FieldCount;
            types = new Type[n];
            conv = new Conv[n];
            DataTable schema = null;
            for (int i = 0; i < n; i++)
            {
                Type t = r.GetFieldType(i);
                string dtn = (r.GetDataTypeName(i) ?? "").ToUpperInvariant();
                Conv c = Conv.None;
                if (dtn == "BIT")
                {
                    if (schema == null) schema = r.GetSchemaTable();
                    c = Convert.ToInt64(schema.Rows[i]["ColumnSize"]) <= 1 ? Conv.BitToBool : Conv.BitToLong;
                }
                else if (t == typeof(long) || t == typeof(ulong))
                {
                    if (schema == null) schema = r.GetSchemaTable();
                    object bt = schema.Rows[i]["BaseTableName"];
                    bool expression = bt == null || bt is DBNull || ((string)bt).Length == 0;
                    c = expression ? Conv.IntIfFits : (t == typeof(ulong) ? Conv.ToLong : Conv.None);
                }
                else if (t == typeof(uint)) c = Conv.ToLong;
                else if (t == typeof(sbyte)) c = Conv.ToByte;
                else if (t == typeof(ushort)) c = Conv.ToInt;
                else if (t == typeof(float)) c = Conv.ToDouble;
                conv[i] = c;
                switch (c)
                {
                    case Conv.IntIfFits: case Conv.ToInt: types[i] = typeof(int); break;
                    case Conv.ToLong: case Conv.BitToLong: types[i] = typeof(long); break;
                    case Conv.ToByte: types[i] = typeof(byte); break;
                    case Conv.ToDouble: types[i] = typeof(double); break;
                    case Conv.BitToBool: types[i] = typeof(bool); break;
                    default: types[i] = t; break;
                }
            }
        }

        public override object GetValue(int i)
        {
            object v;
            try { v = r.GetValue(i); }
            catch (MySqlException e) { throw SqlException.From(e); }
            if (v == null || v is DBNull) return DBNull.Value;
            switch (conv[i])
            {
                case Conv.IntIfFits:
                    {
                        decimal d = Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                        if (d >= int.MinValue && d <= int.MaxValue) return (int)d;
                        return d <= long.MaxValue ? (object)(long)d : v;
                    }
                case Conv.ToLong: return Convert.ToInt64(v, CultureInfo.InvariantCulture);
                case Conv.ToByte: return unchecked((byte)Convert.ToInt64(v, CultureInfo.InvariantCulture));
                case Conv.ToInt: return Convert.ToInt32(v, CultureInfo.InvariantCulture);
                case Conv.ToDouble: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case Conv.BitToBool: return Bits(v) != 0;
                case Conv.BitToLong: return (long)Bits(v);
            }
            return v;
        }

        static ulong Bits(object v)
        {
            byte[] b = v as byte[];
            if (b == null) return Convert.ToUInt64(v, CultureInfo.InvariantCulture);
            ulong x = 0;
            foreach (byte y in b) x = (x << 8) | y;
            return x;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int FieldCount { get { return types.Length; } }
        public override int VisibleFieldCount { get { return types.Length; } }
        public override bool HasRows { get { return !closed && r.HasRows; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return r.RecordsAffected; } }
        public override int Depth { get { return 0; } }

        public override bool Read()
        {
            try { return r.Read(); }
            catch (Exception e) { throw command.Fail(e); }
        }

        public override bool NextResult()
        {
            try
            {
                bool more = r.NextResult();
                Setup();
                return more;
            }
            catch (Exception e) { throw command.Fail(e); }
        }

        public override void Close()
        {
            if (closed) return;
            closed = true;
            try
            {
                r.Close();
                command.ReadOutputs(outs);
            }
            catch (Exception e) { throw SqlException.From(e); }
            finally
            {
                if (closeConnection && command.Connection != null) command.Connection.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        public override string GetName(int i) { return r.GetName(i); }
        public override int GetOrdinal(string name) { return r.GetOrdinal(name); }
        public override Type GetFieldType(int i) { return types[i]; }
        /// <summary>
        /// Gives MariaDB's type name as MySql.Data reports it, while SqlClient gives SQL Server's
        /// names such as int or nvarchar.
        /// </summary>
        public override string GetDataTypeName(int i) { return r.GetDataTypeName(i); }
        public override bool IsDBNull(int i) { return GetValue(i) is DBNull; }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this, closeConnection); }

        public override DataTable GetSchemaTable()
        {
            DataTable s = r.GetSchemaTable();
            if (s == null || !s.Columns.Contains("DataType")) return s;
            s.Columns["DataType"].ReadOnly = false;
            for (int i = 0; i < s.Rows.Count && i < types.Length; i++) s.Rows[i]["DataType"] = types[i];
            return s;
        }

        public override bool GetBoolean(int i)
        {
            object v = GetValue(i);
            string s = v as string;
            // SqlClient's GetBoolean throws InvalidCastException for a string column; here the
            // text "1" or "true" in any case gives true, and any other text gives false.
            if (s != null) return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
            return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }
        public override byte GetByte(int i) { return Convert.ToByte(GetValue(i), CultureInfo.InvariantCulture); }
        public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i), CultureInfo.InvariantCulture); }
        /// <summary>
        /// SqlClient's typed getters do no conversion. They throw InvalidCastException on a type
        /// mismatch and SqlNullValueException on NULL. These getters go through Convert instead, so
        /// a long 7 or a string "7" both give 7, a long out of int range throws OverflowException,
        /// and NULL throws InvalidCastException.
        /// </summary>
        public override int GetInt32(int i) { return Convert.ToInt32(GetValue(i), CultureInfo.InvariantCulture); }
        public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i), CultureInfo.InvariantCulture); }
        public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i), CultureInfo.InvariantCulture); }
        public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i), CultureInfo.InvariantCulture); }
        public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i), CultureInfo.InvariantCulture); }
        /// <summary>
        /// SqlClient does not support GetChar and throws NotSupportedException; here a string
        /// column gives its first character, so an empty string throws IndexOutOfRangeException.
        /// </summary>
        public override char GetChar(int i) { object v = GetValue(i); string s = v as string; return s != null ? s[0] : Convert.ToChar(v, CultureInfo.InvariantCulture); }
        public override DateTime GetDateTime(int i)
        {
            object v = GetValue(i);
            return v is DateTime ? (DateTime)v : Convert.ToDateTime(v, CultureInfo.InvariantCulture);
        }
        public override string GetString(int i)
        {
            object v = GetValue(i);
            if (v is string) return (string)v;
            // A binary column is decoded as UTF-8 here, where SqlClient throws
            // InvalidCastException.
            if (v is byte[]) return System.Text.Encoding.UTF8.GetString((byte[])v);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
        public override Guid GetGuid(int i)
        {
            object v = GetValue(i);
            if (v is Guid) return (Guid)v;
            byte[] b = v as byte[];
            if (b != null && b.Length == 16) return new Guid(b);
            return new Guid(b != null ? System.Text.Encoding.ASCII.GetString(b) : Convert.ToString(v, CultureInfo.InvariantCulture));
        }
        public override long GetBytes(int i, long dataOffset, byte[] buffer, int bufferOffset, int length) { return r.GetBytes(i, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int i, long dataOffset, char[] buffer, int bufferOffset, int length) { return r.GetChars(i, dataOffset, buffer, bufferOffset, length); }
    }
}
