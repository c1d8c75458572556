/*
 * Reads the same file sources through SQL Server instead of a local OLE DB driver, running its
 * queries on the System database. Listing tables registers a linked server named after the file,
 * calls sp_tables_ex and drops the server again. The other methods send ad hoc OpenDataSource
 * queries built from the definer's SqlServerConnectionString and SqlServerTableName. Those query
 * methods take lockObj, so only one of them runs at a time. Each logs its query text before
 * running it and again with any error, returning null or 0 on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.DatabaseBlock
{
    public static class OleDbSqlServerProvider
    {
        /// <summary>
        /// Public, so code outside this class can also hold it; GetTableNames does not take it.
        /// </summary>
        public static object lockObj = new object();

        /// <summary>
        /// Two quoted OpenDataSource arguments, the provider name and the init string. The definer
        /// fills the placeholders with quote-doubled values, and the inner double quotes wrap the
        /// Excel extended properties.
        /// </summary>
        public static readonly string ExcelDataSource = "\'Microsoft.ACE.OLEDB.12.0\', " +
                                                  "\'Data Source=%filePath%\\%fileName%;" +
                                                  "Extended properties=\"Excel 12.0;HDR=%hdr%;IMEX=1\";\'";

        /// <summary>
        /// Text sources use the directory as Database; the file then appears as the table, named
        /// like [list#csv] by SqlServerTableName.
        /// </summary>
        public static readonly string TextDataSource = "'Microsoft.ACE.OLEDB.12.0', 'Text;Database=%filePath%;HDR=%hdr%'";
		
        /// <summary>
        /// The server name is the file name and the data source the full path. The server is added
        /// only when no server of that name exists, so a second file with the same name in another
        /// directory reuses the first registration while it lasts.
        /// </summary>
        private static int AddLinkedServer(OleDbFileDefiner definer)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery(@"
                    IF NOT EXISTS(SELECT * FROM sys.servers WHERE name = @server)
                        EXEC master.sys.sp_addlinkedserver @server, @srvproduct, @provider, @datasrc, @provstr
                    ", CommandType.Text,
                    new SqlParameter("@server", definer.FileName),
                    new SqlParameter("@srvproduct", "ExcelData"),
                    new SqlParameter("@provider", "Microsoft.ACE.OLEDB.12.0"),
                    new SqlParameter("@datasrc", definer.FileFullPath),
                    new SqlParameter("@provstr", "EXCEL 12.0"));
        }

        /// <summary>
        /// Removes the server along with its login mappings. A missing server is left alone, so
        /// this can run in a finally block whatever AddLinkedServer did.
        /// </summary>
        private static int DropLinkedServer(OleDbFileDefiner definer)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery(@"
                    IF EXISTS(SELECT * FROM master.sys.servers WHERE name = @server)
                        EXEC master.sys.sp_dropserver @server,@droplogins  
                    ", CommandType.Text, 
                      new SqlParameter("@server", definer.FileName),
                      new SqlParameter("@droplogins", "droplogins"));
        }

        /// <summary>
        /// The linked server lives only for this call and is dropped in the finally block even when
        /// listing fails. In that case the names gathered so far, possibly none, are returned.
        /// </summary>
        public static List<string> GetTableNames(OleDbFileDefiner definer)
        {
            List<string> sheetNames = new List<string>();
            try
            {
                AddLinkedServer(definer);
                DataTable dt = MainSystem.Context.Databases.System.ExecuteDataTable("master.sys.sp_tables_ex", CommandType.StoredProcedure,
                new SqlParameter("@table_server ", definer.FileName));
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // The cast expects a non-null string TABLE_NAME in every row.
                        sheetNames.Add((string)row["TABLE_NAME"]);
                    }
                }
            }
            catch (Exception exp)
            {
                MainSystem.Context.LogSystemError("OleDbSqlServerProvider Exception", exp); 
            }
            finally
            {
                DropLinkedServer(definer);
            }
            return sheetNames;
        }

        public static List<string> GetFieldNames(OleDbFileDefiner definer, string tableName)
        {
            lock (lockObj)
            {
                List<string> cols = new List<string>();
                string QueryString = "";
                try
                {
                    // For D:\in\list.csv with a header row this builds SELECT TOP(1) * FROM
                    // OpenDataSource('Microsoft.ACE.OLEDB.12.0',
                    // 'Text;Database=D:\in;HDR=YES')...[list#csv]; only the result's column names
                    // are kept.
                    QueryString = string.Format("SELECT TOP(1) * FROM OpenDataSource({0})...{1}", definer.SqlServerConnectionString, definer.SqlServerTableName);
                    MainSystem.Context.LogSystemInfo("OleDbSqlServerProvider GetFieldNames Query:" + QueryString);
                    DataTable dt = MainSystem.Context.Databases.System.ExecuteDataTable(QueryString, CommandType.Text, null);
                    if (dt != null)
                    {
                        foreach (DataColumn col in dt.Columns)
                        {
                            cols.Add(col.ColumnName);
                        }
                    }
                    return cols;
                }
                catch (Exception exp)
                {
                    MainSystem.Context.LogSystemError("OleDbSqlServerProvider Exception Query:" + QueryString, exp);
                    // Returns null here, as against an empty list when the query succeeds but
                    // yields no columns.
                    return null;
                }
            }
        }

        public static DataTable GetPreviewTable(OleDbFileDefiner definer, string tableName, int limit)
        {
            lock (lockObj)
            {
                string QueryString = "";
                try
                {
                    // limit goes in as the TOP value, and the table name comes from the definer.
                    QueryString = string.Format("SELECT TOP({2}) * FROM OpenDataSource({0})...{1}", definer.SqlServerConnectionString, definer.SqlServerTableName, limit);
                    MainSystem.Context.LogSystemInfo("OleDbSqlServerProvider GetPreviewTable Query:" + QueryString);
                    return MainSystem.Context.Databases.System.ExecuteDataTable(QueryString, CommandType.Text, null);
                }
                catch (Exception exp)
                {
                    MainSystem.Context.LogSystemError("OleDbSqlServerProvider Exception Query:" + QueryString, exp);
                    return null;
                }
            }
        }

        public static DataTable GetAllData(OleDbFileDefiner definer, string tableName)
        {
            lock (lockObj)
            {
                string QueryString = "";
                try
                {
                    QueryString = string.Format("SELECT * FROM OpenDataSource({0})...{1}", definer.SqlServerConnectionString, definer.SqlServerTableName);
                    MainSystem.Context.LogSystemInfo("OleDbSqlServerProvider GetAllData Query:" + QueryString);
                    return MainSystem.Context.Databases.System.ExecuteDataTable(QueryString, CommandType.Text, null);
                }
                catch (Exception exp)
                {
                    MainSystem.Context.LogSystemError("OleDbSqlServerProvider Exception Query:" + QueryString, exp);
                    return null;
                }
            }
        }

        public static int GetCount(OleDbFileDefiner definer, string tableName)
        {
            lock (lockObj)
            {
                string QueryString = "";
                try
                {
                    QueryString = string.Format("SELECT Count(0) FROM OpenDataSource({0})...{1}", definer.SqlServerConnectionString, definer.SqlServerTableName);
                    MainSystem.Context.LogSystemInfo("OleDbSqlServerProvider GetCount Query:" + QueryString);
                    // The scalar is cast straight to int; any failure, including the cast, is
                    // logged and returns 0.
                    return (int)MainSystem.Context.Databases.System.ExecuteScalar(QueryString, CommandType.Text, null);
                }
                catch (Exception exp)
                {
                    MainSystem.Context.LogSystemError("OleDbSqlServerProvider Exception Query:" + QueryString, exp);
                    return 0;
                }
            }
        }

        public static DataTable GetAllDataWithIdentityKey(OleDbFileDefiner definer, string tableName, string identityColName, int IdentitySeed, int IdentityStep)
        {
            lock (lockObj)
            {
                string QueryString = "";
                try
                {
                    QueryString = string.Format("SELECT * FROM OpenDataSource({0})...{1}", definer.SqlServerConnectionString, definer.SqlServerTableName);
                    MainSystem.Context.LogSystemInfo("OleDbSqlServerProvider GetAllDataWithIdentityKey Query:" + QueryString);
                    // The identity column name, seed and step pass straight through to
                    // ExecuteDataTableWithIdentity.
                    return MainSystem.Context.Databases.System.ExecuteDataTableWithIdentity(QueryString, CommandType.Text, null, identityColName, IdentitySeed, IdentityStep);
                }
                catch (Exception exp)
                {
                    MainSystem.Context.LogSystemError("OleDbSqlServerProvider Exception Query:" + QueryString, exp);
                    return null;
                }
            }
        }
    }
}
