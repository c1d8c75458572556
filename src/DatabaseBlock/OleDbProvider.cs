/*
 * Reads file-based data sources through OLE DB to list tables and columns, preview rows, load
 * whole tables and count rows. Excel and csv files are passed to ExcelDataProvider. Every other
 * extension is queried directly over an OleDbConnection built from the definer's ConnectionString,
 * opened for each call and closed in a finally block. Query failures are logged through
 * MainSystem.Context.LogSystemError and turned into null, an empty list or zero. In every method
 * but GetFieldNames, Open sits outside the try, so a connection that can't open throws to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;

namespace SMSCenter.DatabaseBlock
{
    public static class OleDbProvider
    {
        /// <summary>
        /// The text driver's data source is the directory; the file itself is named as the table in
        /// later queries.
        /// </summary>
        public static readonly string conStrCsv = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                          "Data Source=%filePath%;" +
                                          "Extended Properties=\"text;HDR=%hdr%;FMT=Delimited\";";

        /// <summary>
        /// %filePath% and %fileName% are joined with a backslash into the full workbook path, and
        /// HDR comes from the definer.
        /// </summary>
        public static readonly string conStrExcel = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                                           "Data Source=%filePath%\\%fileName%;" +				//for 2007 office excel or fullName
                                           "Extended Properties=\"Excel 12.0;HDR=%hdr%;IMEX=1\";";    //2003 : Extended Properties =Excel 8.0 , 2007:Excel 12.0;

        public static readonly string conStrMdb = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                                          "Data Source=%filePath%\\%fileName%;";

        /// <summary>
        /// Returns an unopened connection; each caller opens and closes it.
        /// </summary>
        public static OleDbConnection GetConnection(OleDbFileDefiner definer)
        {
            return new OleDbConnection(definer.ConnectionString);
        }
        /// <summary>
        /// True only for .xls, .xlsx and .csv, the extensions GetTableNames lists. It checks the
        /// name's extension, not whether the file exists.
        /// </summary>
        public static bool CheckFileNames(OleDbFileDefiner definer)
        {
            bool fileIsExist = false;
            if (definer.FileExtension == ".xls" || definer.FileExtension == ".xlsx" || definer.FileExtension == ".csv")
                fileIsExist = true;
            return fileIsExist;
        }
        public static List<string> GetTableNames(OleDbFileDefiner definer)//get tables for database or 'sheets' for excell or txt files
        {
            
            // Any other extension, including .txt, .mdb and .accdb, gets an empty list.
            if (CheckFileNames(definer))
            {
                List<string> sheetNames = new List<string>();
                DataTable dt = null;
                switch (definer.FileExtension)
                {
                    case ".xlsx":
                    case ".xls":
                        dt = ExcelDataProvider.ExcelSheetNames(definer);
                        foreach (DataRow row in dt.Rows)
                        {
                            // Sheet names are wrapped in brackets so they can go straight into the
                            // FROM clauses below; csv returns the bare file name instead.
                            sheetNames.Add("[" + row["sheets"].ToString() + "]");
                        }
                        return sheetNames;
                    case ".csv":
                        return new List<string>() { definer.FileName };
                    default:
                        if (definer.IsDatabase)//access
                        {
                            sheetNames.Add(string.Format("[{0}]", definer.FileName));
                        }
                        else//txt other types
                        {
                            OleDbConnection con = GetConnection(definer);
                            con.Open();
                            try
                            {
                                dt = con.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

                                if (dt != null)
                                {
                                    dt.DefaultView.Sort = "TABLE_NAME";
                                    foreach (DataRow row in dt.Rows)
                                    {
                                        sheetNames.Add("[" + row["TABLE_NAME"].ToString() + "]");
                                    }
                                }
                            }
                            catch (Exception exp)
                            {
                                MainSystem.Context.LogSystemError("OleDbProvider Exception", exp); 
                            }
                            finally
                            {
                                con.Close();
                            }
                        }
                        break;
                }
                return sheetNames;
            }
            return new List<string>();//not correct file type
        }

        /// <summary>
        /// Returns null when tableName is null or empty or when the direct query fails, and
        /// otherwise a list, possibly empty, so callers can tell those cases apart.
        /// </summary>
        public static List<string> GetFieldNames(OleDbFileDefiner definer, string tableName)
        {
            List<string> fields = new List<string>();
            if (!string.IsNullOrEmpty(tableName))
            {
                switch (definer.FileExtension)
                {
                    case ".xlsx":
                    case ".xls":
                    case ".csv":
                        DataTable _excelTableInfo = ExcelDataProvider.ExcelColunmNames(definer, tableName);
                        foreach (DataRow column in _excelTableInfo.Rows)
                            fields.Add(column["columns"].ToString());
                        break;
                    default:
                        OleDbConnection con = null;
                        IDataReader reader = null;
                        try
                        {
                            con = GetConnection(definer);
                            con.Open();
                            // tableName is inserted as is, so names with spaces or $ must arrive
                            // bracketed, as GetTableNames gives them. SchemaOnly returns column
                            // metadata without reading any row.
                            string selectFields = string.Format("SELECT TOP 1 * FROM {0}", tableName);	// Name of table in textfile
                            OleDbCommand cmd = con.CreateCommand();
                            cmd.CommandText = selectFields;
                            reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                fields.Add(reader.GetName(i));
                            }
                            reader.Close();
                            return fields;
                        }
                        catch (Exception exp)
                        {
                            MainSystem.Context.LogSystemError("OleDbProvider Exception", exp); 
                            return null;
                        }
                        finally
                        {
                            if (reader != null) reader.Close();
                            if (con != null) con.Close();
                        }
                }
            }
            else
                return null;
            return fields;
        }
        #region for previews
        /// <summary>
        /// Clone copies the columns and constraints but no rows; the first count rows are then
        /// imported. Count is clamped to the row total, so 3 rows with count 10 give 3, and a zero
        /// or negative count gives an empty table with the same columns.
        /// </summary>
        public static DataTable SelectTopRows(DataTable dt, int count)//this is used for previews
        {
            DataTable topRows_dt = dt.Clone();

            if (dt.Rows.Count < count) count = dt.Rows.Count;

            for (int i = 0; i < count; ++i)
            {
                topRows_dt.ImportRow(dt.Rows[i]);
            }
            return topRows_dt;
        }

        /// <summary>
        /// Spreadsheets and csv are loaded whole and then trimmed in memory by SelectTopRows; other
        /// sources ask the driver for TOP limit rows. Returns null after a logged query failure.
        /// </summary>
        public static DataTable GetPreviewTable(OleDbFileDefiner definer, string tableName, int limit)//this is used for previews
        {
            switch (definer.FileExtension)
            {
                case ".xlsx":
                case ".xls":
                case ".csv":
                    return SelectTopRows(ExcelDataProvider.GetAllData(definer, tableName), limit);
                default:
                    OleDbConnection con = GetConnection(definer);
                    con.Open();
                    try
                    {
                        OleDbDataAdapter da = new OleDbDataAdapter(string.Format("SELECT TOP {0} * FROM {1}", limit, tableName), con);
                        DataTable dt = new DataTable();
                        da.Fill(dt);
                        return dt;
                    }
                    catch (Exception exp)
                    {
                        MainSystem.Context.LogSystemError("OleDbProvider Exception", exp); 
                    }
                    finally
                    {
                        con.Close();
                    }
                    break;
            }
            return null;
        }

        public static string GetObjectString(object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;

            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                // Excel time-only cells come through as values in year 1899, so those print as the
                // time alone: a value in 1899 at 14:05 gives 14:05, while any other year prints
                // both date and time.
                if (date.Year == 1899)
                    return date.ToString("HH:mm"); //this is excel format exception

                return date.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                return value.ToString();
            }
        }

        #endregion

        public static DataTable GetAllData(OleDbFileDefiner definer, string tableName)
        {

            switch (definer.FileExtension)
            {
                case ".xlsx":
                case ".xls":
                case ".csv":
                    return ExcelDataProvider.GetAllData(definer, tableName);
                default:
                    OleDbConnection con = GetConnection(definer);
                    con.Open();
                    try
                    {
                        OleDbDataAdapter da = new OleDbDataAdapter(string.Format("SELECT * FROM {0}", tableName), con);
                        DataTable dt = new DataTable();
                        da.Fill(dt);
                        return dt;
                    }
                    catch (Exception exp)
                    {
                        MainSystem.Context.LogSystemError("OleDbProvider Exception", exp); 
                    }
                    finally
                    {
                        con.Close();
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// A logged failure returns 0, the same as an empty table.
        /// </summary>
        public static int GetCount(OleDbFileDefiner definer, string tableName)
        {
            switch (definer.FileExtension)
            {
                case ".xlsx":
                case ".xls":
                case ".csv":
                    return ExcelDataProvider.GetCount(definer, tableName);
                default:
                    OleDbConnection con = GetConnection(definer);
                    con.Open();
                    try
                    {
                        string queryText = string.Format("SELECT Count(0) FROM {0}", tableName);
                        OleDbCommand command = con.CreateCommand();
                        command.CommandText = queryText;
                        return (int)command.ExecuteScalar();
                    }
                    catch (Exception exp)
                    {
                        MainSystem.Context.LogSystemError("OleDbProvider GetCount Exception", exp); 
                    }
                    finally
                    {
                        con.Close();
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Always queries over OleDb, even for spreadsheets. The identity column is added before
        /// Fill, so it is the first column and each loaded row gets the next value: seed 1 and step
        /// 1 number the rows 1, 2, 3, and seed 100 with step 10 gives 100, 110, 120.
        /// </summary>
        public static DataTable GetAllDataWithIdentityKey(OleDbFileDefiner definer, string tableName, string identityColName, int IdentitySeed, int IdentityStep)
        {
            OleDbConnection con = GetConnection(definer);
            con.Open();
            try
            {
                OleDbDataAdapter da = new OleDbDataAdapter(string.Format("SELECT * FROM {0}", tableName), con);
                DataTable dt = new DataTable();
                DataColumn idcol = new DataColumn(identityColName);
                idcol.AutoIncrement = true;
                idcol.AutoIncrementSeed = IdentitySeed;
                idcol.AutoIncrementStep = IdentityStep;
                idcol.DataType = System.Type.GetType("System.Int32");
                dt.Columns.Add(idcol);

                da.Fill(dt);
                return dt;
            }
            catch (Exception exp)
            {
                MainSystem.Context.LogSystemError("OleDbProvider Exception", exp); 
            }
            finally
            {
                con.Close();
            }
            return null;
        }
    }
}
