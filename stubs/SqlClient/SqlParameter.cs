// Stand-in for SQL Server's client (System.Data.SqlClient) that translates to MariaDB through MySql.Data.
// This file: SqlParameter and SqlParameterCollection, plain holders the command reads when it runs.
// System.Data.SqlTypes values (SqlInt32.Null, SqlDateTime ...) and enums are turned into plain values
// (null ones into DBNull) when they are handed to MySql.Data; see ToDbValue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Globalization;

namespace System.Data.SqlClient
{
    public sealed class SqlParameter : DbParameter, ICloneable
    {
        string name = "";
        object value;
        SqlDbType? sqlDbType;
        ParameterDirection direction = ParameterDirection.Input;

        public SqlParameter() { }
        public SqlParameter(string parameterName, object value) { ParameterName = parameterName; Value = value; }
        public SqlParameter(string parameterName, SqlDbType dbType) { ParameterName = parameterName; SqlDbType = dbType; }
        public SqlParameter(string parameterName, SqlDbType dbType, int size) : this(parameterName, dbType) { Size = size; }
        public SqlParameter(string parameterName, SqlDbType dbType, int size, string sourceColumn) : this(parameterName, dbType, size) { SourceColumn = sourceColumn; }

        public override string ParameterName { get { return name; } set { name = value ?? ""; } }
        public override object Value { get { return value; } set { this.value = value; } }
        /// <summary>
        /// SqlClient's SqlValue gives the value as a System.Data.SqlTypes value, so an int comes
        /// back as SqlInt32; in this stub it is the same object as Value.
        /// </summary>
        public object SqlValue { get { return value; } set { this.value = value; } }
        public override ParameterDirection Direction { get { return direction; } set { direction = value; } }
        public override bool IsNullable { get; set; }
        public override int Size { get; set; }
        public new byte Precision { get; set; }
        public new byte Scale { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public string TypeName { get; set; }

        /// <summary>Set explicitly, or inferred from Value as SqlClient does.</summary>
        public SqlDbType SqlDbType
        {
            get { return sqlDbType ?? Infer(value); }
            set { sqlDbType = value; }
        }

        internal bool HasType { get { return sqlDbType.HasValue || (value != null && !(value is DBNull)); } }

        public override DbType DbType
        {
            get
            {
                switch (SqlDbType)
                {
                    case SqlDbType.BigInt: return DbType.Int64;
                    case SqlDbType.Int: return DbType.Int32;
                    case SqlDbType.SmallInt: return DbType.Int16;
                    case SqlDbType.TinyInt: return DbType.Byte;
                    case SqlDbType.Bit: return DbType.Boolean;
                    // SqlClient reports Money and SmallMoney as DbType.Currency, Date as
                    // DbType.Date and DateTime2 as DbType.DateTime2; here they give Decimal and
                    // DateTime.
                    case SqlDbType.Decimal: case SqlDbType.Money: case SqlDbType.SmallMoney: return DbType.Decimal;
                    case SqlDbType.Float: return DbType.Double;
                    case SqlDbType.Real: return DbType.Single;
                    case SqlDbType.DateTime: case SqlDbType.DateTime2: case SqlDbType.SmallDateTime: case SqlDbType.Date: return DbType.DateTime;
                    case SqlDbType.UniqueIdentifier: return DbType.Guid;
                    case SqlDbType.VarBinary: case SqlDbType.Binary: case SqlDbType.Image: case SqlDbType.Timestamp: return DbType.Binary;
                    // Char gives AnsiString here but AnsiStringFixedLength in SqlClient, and NChar
                    // falls through to String here but gives StringFixedLength there.
                    case SqlDbType.VarChar: case SqlDbType.Char: case SqlDbType.Text: return DbType.AnsiString;
                    default: return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Int64: SqlDbType = SqlDbType.BigInt; break;
                    case DbType.Int32: SqlDbType = SqlDbType.Int; break;
                    case DbType.Int16: SqlDbType = SqlDbType.SmallInt; break;
                    case DbType.Byte: SqlDbType = SqlDbType.TinyInt; break;
                    case DbType.Boolean: SqlDbType = SqlDbType.Bit; break;
                    case DbType.Decimal: case DbType.Currency: SqlDbType = SqlDbType.Decimal; break;
                    case DbType.Double: SqlDbType = SqlDbType.Float; break;
                    case DbType.Single: SqlDbType = SqlDbType.Real; break;
                    case DbType.DateTime: case DbType.DateTime2: case DbType.Date: SqlDbType = SqlDbType.DateTime; break;
                    case DbType.Guid: SqlDbType = SqlDbType.UniqueIdentifier; break;
                    case DbType.Binary: SqlDbType = SqlDbType.VarBinary; break;
                    case DbType.AnsiString: SqlDbType = SqlDbType.VarChar; break;
                    // DbType values with no case here, such as StringFixedLength,
                    // AnsiStringFixedLength and Object, all become NVarChar, while SqlClient maps
                    // them to NChar, Char and Variant.
                    default: SqlDbType = SqlDbType.NVarChar; break;
                }
            }
        }

        public override void ResetDbType() { sqlDbType = null; }
        public object Clone() { return MemberwiseClone(); }
        public override string ToString() { return name; }

        static SqlDbType Infer(object v)
        {
            if (v == null || v is DBNull) return SqlDbType.NVarChar;
            if (v is INullable) v = Plain(v);
            if (v == null) return SqlDbType.NVarChar;
            Type t = v.GetType();
            if (t.IsEnum) t = Enum.GetUnderlyingType(t);
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Int64: case TypeCode.UInt32: case TypeCode.UInt64: return SqlDbType.BigInt;
                case TypeCode.Int32: case TypeCode.UInt16: return SqlDbType.Int;
                case TypeCode.Int16: case TypeCode.SByte: return SqlDbType.SmallInt;
                case TypeCode.Byte: return SqlDbType.TinyInt;
                case TypeCode.Boolean: return SqlDbType.Bit;
                case TypeCode.Decimal: return SqlDbType.Decimal;
                case TypeCode.Double: return SqlDbType.Float;
                case TypeCode.Single: return SqlDbType.Real;
                case TypeCode.DateTime: return SqlDbType.DateTime;
            }
            if (t == typeof(Guid)) return SqlDbType.UniqueIdentifier;
            if (t == typeof(byte[])) return SqlDbType.VarBinary;
            return SqlDbType.NVarChar;
        }

        static object Plain(object v)
        {
            INullable n = v as INullable;
            if (n == null) return v;
            if (n.IsNull) return null;
            System.Reflection.PropertyInfo p = v.GetType().GetProperty("Value");
            return p == null ? v.ToString() : p.GetValue(v, null);
        }

        /// <summary>The value as MySql.Data should get it: DBNull for null/SqlTypes nulls, enums as numbers,
        /// bool as 1/0, Guid as its 36-character text.</summary>
        internal static object ToDbValue(object v)
        {
            v = Plain(v);
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is Enum) return Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()), CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? 1 : 0;
            if (v is Guid) return ((Guid)v).ToString("D");
            if (v is char) return v.ToString();
            return v;
        }

        /// <summary>A value read back from MariaDB (output parameter), as the parameter's type says.</summary>
        internal object FromDb(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (!HasType) return v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue ? (object)(int)(long)v : v;
            try
            {
                switch (SqlDbType)
                {
                    case SqlDbType.BigInt: return Convert.ToInt64(v, CultureInfo.InvariantCulture);
                    case SqlDbType.Int: return Convert.ToInt32(v, CultureInfo.InvariantCulture);
                    case SqlDbType.SmallInt: return Convert.ToInt16(v, CultureInfo.InvariantCulture);
                    case SqlDbType.TinyInt: return Convert.ToByte(v, CultureInfo.InvariantCulture);
                    case SqlDbType.Bit: return v is string ? ((string)v != "0" && (string)v != "") : Convert.ToBoolean(v, CultureInfo.InvariantCulture);
                    case SqlDbType.Decimal: case SqlDbType.Money: case SqlDbType.SmallMoney: return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
                    case SqlDbType.Float: return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    case SqlDbType.Real: return Convert.ToSingle(v, CultureInfo.InvariantCulture);
                    case SqlDbType.DateTime: case SqlDbType.DateTime2: case SqlDbType.SmallDateTime: case SqlDbType.Date:
                        return v is DateTime ? v : DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    case SqlDbType.UniqueIdentifier: return v is Guid ? v : new Guid(Convert.ToString(v, CultureInfo.InvariantCulture));
                    case SqlDbType.VarBinary: case SqlDbType.Binary: case SqlDbType.Image: return v;
                    default: return v is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException) { return v; }
            catch (InvalidCastException) { return v; }
            catch (OverflowException) { return v; }
        }
    }

    public sealed class SqlParameterCollection : DbParameterCollection
    {
        readonly List<SqlParameter> items = new List<SqlParameter>();

        public new SqlParameter this[int index] { get { return items[index]; } set { items[index] = value; } }
        public new SqlParameter this[string name] { get { return items[Find(name)]; } set { items[Find(name)] = value; } }

        /// <summary>
        /// A null or a parameter already held by another collection is added without a check;
        /// SqlClient throws ArgumentNullException or ArgumentException for these.
        /// </summary>
        public SqlParameter Add(SqlParameter p) { items.Add(p); return p; }
        public SqlParameter Add(string name, SqlDbType type) { return Add(new SqlParameter(name, type)); }
        public SqlParameter Add(string name, SqlDbType type, int size) { return Add(new SqlParameter(name, type, size)); }
        public SqlParameter AddWithValue(string name, object value) { return Add(new SqlParameter(name, value)); }
        public override int Add(object value) { items.Add((SqlParameter)value); return items.Count - 1; }
        public void AddRange(SqlParameter[] values) { items.AddRange(values); }
        public override void AddRange(Array values) { foreach (object o in values) Add(o); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains(value as SqlParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override int Count { get { return items.Count; } }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf(value as SqlParameter); }
        public override int IndexOf(string name)
        {
            string n = Bare(name);
            for (int i = 0; i < items.Count; i++) if (string.Equals(Bare(items[i].ParameterName), n, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }
        public override void Insert(int index, object value) { items.Insert(index, (SqlParameter)value); }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override void Remove(object value) { items.Remove(value as SqlParameter); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string name) { items.RemoveAt(Find(name)); }
        public override object SyncRoot { get { return items; } }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string name) { return items[Find(name)]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = (SqlParameter)value; }
        protected override void SetParameter(string name, DbParameter value) { items[Find(name)] = (SqlParameter)value; }

        internal static string Bare(string name) { return (name ?? "").Trim().TrimStart('@'); }

        int Find(string name)
        {
            int i = IndexOf(name);
            if (i < 0) throw new IndexOutOfRangeException("An SqlParameter with ParameterName '" + name + "' is not contained by this SqlParameterCollection.");
            return i;
        }
    }
}
