/*
 * Describes a file used as a data source: its full path, header flag, delimiter and, for
 * spreadsheets and Access files, a table name. From these it derives the strings both readers
 * need: an OLE DB connection string for OleDbProvider, and an OpenDataSource argument plus a
 * bracketed table name for OleDbSqlServerProvider. The constructors that take arguments also write
 * a schema.ini beside the file; the parameterless one, which XmlSerializer uses in FromXml, writes
 * nothing. Every derived value is chosen by the lowercased extension, and an unlisted extension
 * yields an empty string.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace SMSCenter.DatabaseBlock
{
    [Serializable]
    //that class for excel and other file sources acces(used oledb)
    public class OleDbFileDefiner
    {
        public string FileFullPath { get; set; } // file full path
        public bool IsFirstRowHeader { get; set; } // do we have column name in the first line
        public string Delimiter { get; set; }
        public string TableName { get; set; } //very important for excel
        /// <summary>
        /// Used by XmlSerializer; leaves every property at its default and writes no schema.ini.
        /// </summary>
        public OleDbFileDefiner()
        {
        }
        public OleDbFileDefiner(string fileFullPath, bool isFirstRowHeader, string delimiter)
        {
            FileFullPath = fileFullPath;
            IsFirstRowHeader = isFirstRowHeader;
            Delimiter = delimiter;
            // The properties are set first because CreateSchemaFile reads FileFullPath, Delimiter
            // and IsFirstRowHeader.
            CreateSchemaFile();
        }
        public OleDbFileDefiner(string fileFullPath, bool isFirstRowHeader, string delimiter, string tableName)
        {
            TableName = tableName;
            FileFullPath = fileFullPath;
            IsFirstRowHeader = isFirstRowHeader;
            Delimiter = delimiter;
            CreateSchemaFile();
        }
        /// <summary>
        /// Writes one section named after the file. For D:\in\list.csv with delimiter ';' and a
        /// header row it gives [list.csv], Format=Delimited(;), ColNameHeader=True, then fixed
        /// currency and decimal symbols. WriteAllText replaces any existing schema.ini in that
        /// directory, including sections for other files. An empty FileFullPath gives an empty
        /// schema path, the write throws, and the constructor fails.
        /// </summary>
        private void CreateSchemaFile()
        {
            string schemaFileName = SchemaFileName;

            string content = string.Format("[{0}]\r\n", FileName);
            content += string.Format("Format=Delimited({0})\r\n", Delimiter);
            content += string.Format("ColNameHeader={0}\r\n",IsFirstRowHeader);
            content += "CurrencyThousandSymbol=,\r\n";
            content += "DecimalSymbol=. \r\n";

            File.WriteAllText(schemaFileName, content);
        }

        public string SchemaFileName
        {
            get
            {
                // For a bare file name with no directory, GetDirectoryName returns an empty
                // string, so the schema goes to schema.ini relative to the current directory.
                return !string.IsNullOrEmpty(FileFullPath) ? Path.Combine(Path.GetDirectoryName(FileFullPath), "schema.ini") : "";
            }
        }

        public string FileExtension
        {
            get
            {
                // Lowercased so .CSV and .csv take the same branch in every switch below.
                return !string.IsNullOrEmpty(FileFullPath) ? Path.GetExtension(FileFullPath).ToLowerInvariant() : "";
            }
        }

        public string FileName
        {
            get
            {
                return !string.IsNullOrEmpty(FileFullPath) ? Path.GetFileName(FileFullPath) : "";
            }
        }

        private string FilePath
        {
            get
            {
                return !string.IsNullOrEmpty(FileFullPath) ? Path.GetDirectoryName(FileFullPath) : "";
            }
        }

        public string HDR
        {
            get
            {
                // Fills the %hdr% placeholder in every connection template.
                return IsFirstRowHeader ? "YES" : "NO";
            }
        }

        public bool IsDatabase
        {
            get
            {
                switch (FileExtension)
                {
                    case ".txt":
                        return false;
                    case ".csv":
                        return false;
                    case ".xls":
                        return true;
                    case ".xlsx":
                        return true;
                    case ".mdb":
                        return true;
                    case ".accdb":
                        return true;
                    default:
                        return false;
                }
            }
        }   
        /// <summary>
        /// Substitutes directory, file name and header flag into the template for the extension.
        /// Text and csv share the text template, whose data source is the directory alone;
        /// spreadsheet and Access templates use directory\file.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                switch (FileExtension)
                {
                    case ".txt":
                        return OleDbProvider.conStrCsv.Replace("%filePath%",FilePath).Replace("%fileName%",FileName).Replace("%hdr%",HDR);
                    case ".csv":
                        return OleDbProvider.conStrCsv.Replace("%filePath%", FilePath).Replace("%fileName%", FileName).Replace("%hdr%", HDR);
                    case ".xls":
                        return OleDbProvider.conStrExcel.Replace("%filePath%", FilePath).Replace("%fileName%", FileName).Replace("%hdr%", HDR);
                    case ".xlsx":
                        return OleDbProvider.conStrExcel.Replace("%filePath%", FilePath).Replace("%fileName%", FileName).Replace("%hdr%", HDR);
                    case ".mdb":
                        return OleDbProvider.conStrMdb.Replace("%filePath%", FilePath).Replace("%fileName%", FileName).Replace("%hdr%", HDR);
                    case ".accdb":
                        return OleDbProvider.conStrMdb.Replace("%filePath%", FilePath).Replace("%fileName%", FileName).Replace("%hdr%", HDR);
                    default:
                        return "";
                }
            }
        }
        public string SqlServerConnectionString
        {
            get
            {
                // The values go inside single-quoted T-SQL literals in the OpenDataSource
                // argument, so each quote is doubled: for D:\in\o'brien.xlsx the file name becomes
                // o''brien.xlsx. HDR needs no escaping, being only YES or NO.
                string filePath = EscapeSqlLiteral(FilePath);
                string fileName = EscapeSqlLiteral(FileName);
                switch (FileExtension)
                {
                    case ".txt":
                        return OleDbSqlServerProvider.TextDataSource.Replace("%filePath%", filePath).Replace("%fileName%", fileName).Replace("%hdr%", HDR);
                    case ".csv":
                        return OleDbSqlServerProvider.TextDataSource.Replace("%filePath%", filePath).Replace("%fileName%", fileName).Replace("%hdr%", HDR);
                    case ".xls":
                        return OleDbSqlServerProvider.ExcelDataSource.Replace("%filePath%", filePath).Replace("%fileName%", fileName).Replace("%hdr%", HDR);
                    case ".xlsx":
                        return OleDbSqlServerProvider.ExcelDataSource.Replace("%filePath%", filePath).Replace("%fileName%", fileName).Replace("%hdr%", HDR);
                    default:
                        return "";
                }
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Strips one outer bracket pair, then doubles any ] and brackets the result, so [Sheet1$]
        /// stays [Sheet1$] and a]b becomes [a]]b]; null returns null.
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            if (name == null)
                return null;
            if (name.Length >= 2 && name.StartsWith("[") && name.EndsWith("]"))
                name = name.Substring(1, name.Length - 2);
            return "[" + name.Replace("]", "]]") + "]";
        }
        public string SqlServerTableName
        {
            get
            {
                switch (FileExtension)
                {
                    case ".txt":
                        // Text sources name the table after the file with its dot turned into #,
                        // so list.csv becomes [list#csv].
                        return QuoteSqlIdentifier(Path.GetFileNameWithoutExtension(FileName) + FileExtension.Replace('.','#'));
                    case ".csv":
                        return QuoteSqlIdentifier(Path.GetFileNameWithoutExtension(FileName) + FileExtension.Replace('.', '#'));
                    case ".xls":
                        // Spreadsheets and Access use TableName here, so a null TableName gives
                        // null.
                        return QuoteSqlIdentifier(this.TableName);
                    case ".xlsx":
                        return QuoteSqlIdentifier(this.TableName);
                    case ".mdb":
                        return QuoteSqlIdentifier(this.TableName);
                    case ".accdb":
                        return QuoteSqlIdentifier(this.TableName);
                    default:
                        return "";
                }
            }
        }    
        #region Xml Serialization&Deserialization
        /// <summary>
        /// Returns null for null or empty input; malformed XML throws from Deserialize. A
        /// deserialized object does not rewrite schema.ini.
        /// </summary>
        public static OleDbFileDefiner FromXml(string data)
        {
            if (string.IsNullOrEmpty(data))
                return null;

            XmlSerializer serializer = new XmlSerializer(typeof(OleDbFileDefiner));
            using (StringReader reader = new StringReader(data))
            {
                return (OleDbFileDefiner)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Returns an empty string for null, the counterpart of FromXml returning null for empty
        /// input.
        /// </summary>
        public static string ToXml(OleDbFileDefiner def)
        {
            if (def == null)
                return "";

            XmlSerializer serializer = new XmlSerializer(typeof(OleDbFileDefiner));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, def);
                return writer.ToString();
            }
        }
        #endregion
    }

}
