// Stand-in for SQL Server's client (System.Data.SqlClient) that translates to MariaDB through MySql.Data.
// This file: OPENDATASOURCE('Microsoft.ACE.OLEDB.12.0', '<provider string>')...[table], SQL Server reading a file on
// its own side (OleDbSqlServerProvider). The stand-in reads the file itself and hands its rows to MariaDB as the
// session's temporary table __ods, which the rest of the statement then reads:
//   'Text;Database=<folder>;HDR=YES|NO' with table [name#ext]: the delimited file <folder>/name.ext; the delimiter is
//   the one schema.ini in that folder gives the file (Format=Delimited(x), TabDelimited, CSVDelimited), else ','.
//   'Data Source=<folder>\<file>;Extended properties="Excel ..;HDR=YES|NO;.."' with table [Sheet$]: that sheet.
// With HDR=YES the first row names the columns, else they are F1, F2, ... (as the ACE provider names them). Every
// column is text; an empty cell is NULL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDataReader;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    internal static class OpenDataSource
    {
        const string Table = "__ods";
        static readonly Regex Source = new Regex(@"OPENDATASOURCE\s*\(\s*'(?:[^']|'')*'\s*,\s*'((?:[^']|'')*)'\s*\)\s*\.\.\.\s*(\[(?:[^\]]|\]\])*\]|\w+)",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// When the T-SQL reads an OPENDATASOURCE, returns the MariaDB statements that load the file into __ods and
        /// points the T-SQL at __ods; otherwise returns "".
        /// </summary>
        public static string Load(ref string tsql)
        {
            Match m = Source.Match(tsql);
            if (!m.Success) return "";
            string provider = m.Groups[1].Value.Replace("''", "'");
            string table = m.Groups[2].Value;
            if (table.StartsWith("[")) table = table.Substring(1, table.Length - 2).Replace("]]", "]");
            bool header = Regex.IsMatch(provider, @"HDR\s*=\s*YES", RegexOptions.IgnoreCase);
            List<string[]> rows;
            Match text = Regex.Match(provider, @"^\s*Text\s*;.*?Database\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
            if (text.Success)
            {
                int hash = table.LastIndexOf('#');
                string name = hash < 0 ? table : table.Substring(0, hash) + "." + table.Substring(hash + 1);
                rows = ReadDelimited(Path.Combine(text.Groups[1].Value.Trim(), name));
            }
            else
            {
                string file = Regex.Match(provider, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
                if (!File.Exists(file)) file = file.Replace('\\', '/');
                rows = ReadSheet(file, table.TrimEnd('$'));
            }
            tsql = tsql.Substring(0, m.Index) + Table + tsql.Substring(m.Index + m.Length);

            int width = 0;
            foreach (string[] r in rows) width = Math.Max(width, r.Length);
            List<string> cols = new List<string>();
            for (int i = 0; i < width; i++)
            {
                string n = header && rows.Count > 0 && i < rows[0].Length ? (rows[0][i] ?? "").Trim() : "";
                cols.Add(n.Length == 0 || cols.Contains(n) ? "F" + (i + 1) : n);
            }
            if (header && rows.Count > 0) rows.RemoveAt(0);
            if (width == 0) cols.Add("F1");

            StringBuilder sql = new StringBuilder("DROP TEMPORARY TABLE IF EXISTS " + Table + ";\nCREATE TEMPORARY TABLE " + Table + " (");
            sql.Append(string.Join(", ", cols.ConvertAll(c => "`" + c.Replace("`", "``") + "` TEXT NULL"))).Append(");\n");
            for (int start = 0; start < rows.Count; start += 500)
            {
                sql.Append("INSERT INTO " + Table + " VALUES ");
                for (int k = start; k < rows.Count && k < start + 500; k++)
                {
                    if (k > start) sql.Append(", ");
                    sql.Append('(');
                    for (int i = 0; i < cols.Count; i++)
                    {
                        string v = i < rows[k].Length ? rows[k][i] : null;
                        sql.Append(i > 0 ? ", " : "").Append(string.IsNullOrEmpty(v) ? "NULL" : "'" + MySqlHelper.EscapeString(v) + "'");
                    }
                    sql.Append(')');
                }
                sql.Append(";\n");
            }
            return sql.ToString();
        }

        static List<string[]> ReadDelimited(string file)
        {
            char delimiter = ',';
            string schema = Path.Combine(Path.GetDirectoryName(file), "schema.ini");
            if (File.Exists(schema))
            {
                bool section = false;
                foreach (string line in File.ReadAllLines(schema))
                {
                    string l = line.Trim();
                    if (l.StartsWith("[")) section = string.Equals(l, "[" + Path.GetFileName(file) + "]", StringComparison.OrdinalIgnoreCase);
                    else if (section && l.StartsWith("Format=", StringComparison.OrdinalIgnoreCase))
                    {
                        Match d = Regex.Match(l, @"Delimited\((.)\)", RegexOptions.IgnoreCase);
                        delimiter = d.Success ? d.Groups[1].Value[0] : l.IndexOf("Tab", StringComparison.OrdinalIgnoreCase) >= 0 ? '\t' : ',';
                    }
                }
            }
            List<string[]> rows = new List<string[]>();
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Length == 0) continue;
                List<string> cells = new List<string>();
                StringBuilder cell = new StringBuilder();
                bool quoted = false;
                for (int i = 0; i < line.Length; i++)
                {
                    char c = line[i];
                    if (quoted)
                    {
                        if (c != '"') cell.Append(c);
                        else if (i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                        else quoted = false;
                    }
                    else if (c == '"') quoted = true;
                    else if (c == delimiter) { cells.Add(cell.ToString()); cell.Clear(); }
                    else cell.Append(c);
                }
                cells.Add(cell.ToString());
                rows.Add(cells.ToArray());
            }
            return rows;
        }

        static List<string[]> ReadSheet(string file, string sheet)
        {
            List<string[]> rows = new List<string[]>();
            using (FileStream fs = File.OpenRead(file))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(fs))
            {
                DataTable t = reader.AsDataSet().Tables[sheet];
                if (t == null) throw new SqlException("The Microsoft Access database engine could not find the object '" + sheet + "$'.", 7357, null);
                foreach (DataRow r in t.Rows)
                    rows.Add(Array.ConvertAll(r.ItemArray, v => v == null || v == DBNull.Value ? null : Convert.ToString(v, CultureInfo.InvariantCulture)));
            }
            return rows;
        }
    }
}
