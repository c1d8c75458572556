/*
 * Reads one sheet of an .xlsx, .xls or .csv file with ExcelDataReader into a DataTable, choosing
 * the reader from the file name's extension. GetAllData does the core work: it loads the workbook,
 * finds the sheet by name, turns the first row into column names or numbers the columns F1, F2 and
 * so on, and drops rows whose cells are all empty. The count and identity methods build on its
 * result, copying rows into a clone that gains an auto-numbered column. One variant also fills
 * each row with a link built from a normalized mobile number. The remaining two methods only list
 * column names or sheet names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using ExcelDataReader;
using MySql.Data.MySqlClient;
using SMSCenter.Users.PermitRequestForms;
using CMFNET.CommonLibrary.Misc;
namespace SMSCenter.DatabaseBlock
{
    public static class ExcelDataProvider
    {
        //---------------------------------------------------------------------------
        /// <summary>
        ///     Bir Excel dosyasındaki bir sayfadaki tüm verileri tablo olarak alır.
        /// </summary>
        /// <param name="definer">Dosyanın fiziki yolunu ve başlıkların 1.satırda olup olmadığına dair bilgileri içeren sınıf.</param>
        /// <param name="tableName">Okunacak excel sayfası.</param>
        /// <returns>Excel Table.</returns>
        public static DataTable GetAllData(OleDbFileDefiner definer, string tableName)
        {
            // The extension picks the reader, matched case-insensitively: .xlsx uses the Open XML
            // reader, .xls the binary reader and .csv the CSV reader.
            DataSet ds = new DataSet();
            DataTable dataTable = null;

            FileStream fs = File.Open(definer.FileFullPath, FileMode.Open, FileAccess.Read);

            IExcelDataReader excelReader = null;

            if (definer.FileName.EndsWith("xlsx", StringComparison.OrdinalIgnoreCase))
                excelReader = ExcelReaderFactory.CreateOpenXmlReader(fs);

            if (definer.FileName.EndsWith("xls", StringComparison.OrdinalIgnoreCase))
                excelReader = ExcelReaderFactory.CreateBinaryReader(fs);


            if (definer.FileName.EndsWith("csv", StringComparison.OrdinalIgnoreCase))
                excelReader = ExcelReaderFactory.CreateCsvReader(fs);



            // AsDataSet loads every sheet as a table named after the sheet, with the first row
            // kept as plain data, so header handling is done below.
            ds = excelReader.AsDataSet();
            DataTable schema = new DataTable();
            schema.Columns.Add("sheets");
            excelReader.Close();

            if (ds == null)
                throw new Exception("Hatalı dosya, dosya okunamıyor.");
            else
                dataTable = ds.Tables[tableName];


            if (dataTable == null)
                dataTable = ds.Tables[tableName.Replace("[", "").Replace("]", "").Replace("$", "").Replace("'", "").Replace("{", "").Replace("}", "")];

            if (dataTable == null)
                throw new Exception("Excel Tablosu Bulunamadı. Tablo :-" + tableName + "-");

            if (!definer.IsFirstRowHeader)
            {
                // Without a header row, columns are numbered from 1, so the third column becomes
                // F3.
                for (int i = 1; i <= dataTable.Columns.Count; i++)
                {
                    dataTable.Columns[i - 1].ColumnName = "F" + i;
                }
            }
            else
            {
                // Needs at least one row, so an empty sheet throws here. An empty header cell is
                // named F plus its zero-based index, so an empty third header becomes F2, unlike
                // the 1-based names used without a header.
                DataRow dtRow = dataTable.Rows[0];
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    try
                    {
                        // The catch keeps the old name when the new one is rejected. For example,
                        // a header text repeated in two columns throws DuplicateNameException on
                        // the second column.
                        dataTable.Columns[i].ColumnName = (dtRow[i] == DBNull.Value) ? "F" + i : dtRow[i].ToString();
                    }
                    catch { }
                }
                // The header row is removed only after its values have been used as names.
                dataTable.Rows.RemoveAt(0);
            }

            //Eğer Boş Satır ise Satırı Sil
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                DataRow dr = dataTable.Rows[i];
                int sayac = 0;
                foreach (DataColumn dc in dataTable.Columns)
                {
                    // Cells come back as DBNull rather than null, and DBNull's text is empty, so
                    // the length check is what counts them as empty.
                    if (dr[dc.ColumnName] == null)
                    {
                        sayac++;
                    }
                    else if (dr[dc.ColumnName].ToString().Length < 1)
                    {
                        sayac++;
                    }
                }
                if (sayac == dataTable.Columns.Count)
                {
                    dataTable.Rows.Remove(dr);
                    // Stepping back keeps i on the row that moved into the removed row's place.
                    // For example, removing row 2 of 5 moves the old row 3 to index 2, which is
                    // checked next instead of being skipped.
                    i--;
                }
            }

            return dataTable;
        }
        //---------------------------------------------------------------------------
        public static DataTable ExcelColunmNames(OleDbFileDefiner definer, string tableName)
        {
            // Uses the same loading and column naming as GetAllData and returns one row per
            // resulting column name, in a single column named columns. Empty rows are not removed,
            // since only the names are returned.
            DataSet ds = new DataSet();
            DataTable dataTable = null;
            DataTable dtTable = new DataTable();
            dtTable.Columns.Add("columns");

            FileStream fs = File.Open(definer.FileFullPath, FileMode.Open, FileAccess.Read);

            IExcelDataReader excelReader = null;

            if (definer.FileName.EndsWith("xlsx", StringComparison.OrdinalIgnoreCase))
                excelReader = ExcelReaderFactory.CreateOpenXmlReader(fs);

            if (definer.FileName.EndsWith("xls", StringComparison.OrdinalIgnoreCase))
                excelReader = ExcelReaderFactory.CreateBinaryReader(fs);


            if (definer.FileName.EndsWith("csv", StringComparison.OrdinalIgnoreCase))
                excelReader = ExcelReaderFactory.CreateCsvReader(fs);


            ds = excelReader.AsDataSet();

            if (ds == null)
                throw new Exception("Hatalı dosya, dosya okunamıyor.");
            else
                dataTable = ds.Tables[tableName];


            if (dataTable == null)
                dataTable = ds.Tables[tableName.Replace("[", "").Replace("]", "").Replace("$", "").Replace("'", "")];

            if (dataTable == null && tableName.IndexOf('#') != -1)
            {
                // A name containing # is retried with # turned into a dot, so [Q1#Data$] becomes
                // Q1.Data. The exception message below then shows this altered name.
                tableName = tableName.Replace("[", "").Replace("]", "").Replace("$", "").Replace("'", "").Replace("#", ".");
                dataTable = ds.Tables[tableName];
            }
            
            if (dataTable == null)
                throw new Exception("Excel Tablosu Bulunamadı. Tablo :-" + tableName + "-");


            excelReader.Close();

            if (definer.IsFirstRowHeader)
            {
                DataRow dtRow = dataTable.Rows[0];
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    try
                    {
                        dataTable.Columns[i].ColumnName = (dtRow[i] == DBNull.Value) ? "F" + i : dtRow[i].ToString();
                    }
                    catch { }
                }
                dataTable.Rows.RemoveAt(0);
            }
            else
            {
                for (int i = 1; i <= dataTable.Columns.Count; i++)
                {
                    dataTable.Columns[i - 1].ColumnName = "F" + i;
                }
            }

            foreach (DataColumn dc in dataTable.Columns)
            {
                DataRow drNew = dtTable.NewRow();
                drNew["columns"] = dc.ColumnName;
                dtTable.Rows.Add(drNew);
            }

            return dtTable;
        }
        /// <summary>
        /// Returns one row per sheet, in workbook order, in a single column named sheets. Only
        /// .xlsx and .xls names get a reader here.
        /// </summary>
        public static DataTable ExcelSheetNames(OleDbFileDefiner definer)
        {
            FileStream fs = File.Open(definer.FileFullPath, FileMode.Open, FileAccess.Read);
            DataTable schema = new DataTable();
            schema.Columns.Add("sheets");

            IExcelDataReader excelReader = null;

            if (definer.FileName.EndsWith("xlsx", StringComparison.OrdinalIgnoreCase))
                excelReader = ExcelReaderFactory.CreateOpenXmlReader(fs);

            if (definer.FileName.EndsWith("xls", StringComparison.OrdinalIgnoreCase))
                excelReader = ExcelReaderFactory.CreateBinaryReader(fs);

            DataSet result = excelReader.AsDataSet();

            foreach (DataTable dt in result.Tables)
            {
                DataRow dr = schema.NewRow();
                // A DataTable's ToString gives its TableName, which AsDataSet sets to the sheet
                // name.
                dr["sheets"] = dt.ToString();
                schema.Rows.Add(dr);
            }

            excelReader.Close();
            return schema;
        }
        //---------------------------------------------------------------------------
        public static int GetCount(OleDbFileDefiner definer, string tableName)
        {
            // Counts the rows left after the header row and fully empty rows are removed, loading
            // the whole sheet to do so.
            DataTable dataTable = ExcelDataProvider.GetAllData(definer, tableName);
            return dataTable.Rows.Count;
        }
        //---------------------------------------------------------------------------
        public static DataTable GetAllDataWithIdentityKey(OleDbFileDefiner definer, string tableName, string identityColName, int IdentitySeed, int IdentityStep)
        {
            System.Data.DataTable dataTable = ExcelDataProvider.GetAllData(definer, tableName);

            // Clone copies only the columns, so the identity column can be appended without
            // touching the source table.
            System.Data.DataTable table = dataTable.Clone();

            System.Data.DataColumn colIdentity = new System.Data.DataColumn(identityColName);
            colIdentity.AutoIncrement = true;
            colIdentity.AutoIncrementSeed = IdentitySeed;
            colIdentity.AutoIncrementStep = IdentityStep;
            colIdentity.DataType = typeof(int);
            // Add throws DuplicateNameException if the sheet already has a column with this name.
            // Each imported row receives the next number, so seed 1 and step 1 give 1, 2, 3.
            table.Columns.Add(colIdentity);

            foreach (System.Data.DataRow dr in dataTable.Rows)
            {
                table.ImportRow(dr);
            }

            return table;
        }

        /// <summary>
        /// Works like GetAllDataWithIdentityKey but also fills a PermDbLinkEx text column with a
        /// link per row. userId selects the permit request forms, and mobilePhoneMapKey must name a
        /// column of the sheet, or the row indexer throws.
        /// </summary>
        public static DataTable GetAllDataWithIdentityKeyAndPermDbLink(OleDbFileDefiner definer, string tableName, string identityColName, int IdentitySeed, int IdentityStep, int userId, string mobilePhoneMapKey)
        {
            System.Data.DataTable dataTable = ExcelDataProvider.GetAllData(definer, tableName);

            System.Data.DataColumn colExtended = new System.Data.DataColumn("PermDbLinkEx");
            colExtended.DataType = typeof(string);
            // Added to the source table before cloning so the clone has the column too and
            // ImportRow carries its value.
            dataTable.Columns.Add(colExtended);

            System.Data.DataTable table = dataTable.Clone();

            System.Data.DataColumn colIdentity = new System.Data.DataColumn(identityColName);
            colIdentity.AutoIncrement = true;
            colIdentity.AutoIncrementSeed = IdentitySeed;
            colIdentity.AutoIncrementStep = IdentityStep;
            colIdentity.DataType = typeof(int);
            table.Columns.Add(colIdentity);

            var permReqForms = MainSystem.Context.Users.PermitRequestForm.PermitRequestForm_GetByUserId(userId);
            string permReqFormUrl = MainSystem.Context.Variables.PermissionDbWebAddress;
            if (permReqForms.Count() > 0)
            {
                PermitRequestForm def_temp = permReqForms.FirstOrDefault(m => m.IsDefault == true);
                if (def_temp != null)
                {
                    // With a default form, its id goes into the link path, so a form with id 7
                    // gives the base address followed by /c/7. Otherwise the base address is used
                    // as is.
                    permReqFormUrl += "/c/" + def_temp.Id.ToString();
                }
            }


            foreach (System.Data.DataRow dr in dataTable.Rows)
            {
                string Cep_Telefonu = Convert.ToString(dr[mobilePhoneMapKey]);
                // Spaces, dashes and parentheses are removed, and longer strings keep only their
                // last ten characters. So (555) 123-4567 becomes 5551234567, and +1 555 123 4567
                // loses its +1 prefix to give the same result.
                Cep_Telefonu = Cep_Telefonu.Replace(" ", "").Replace("-", "").Replace("(", "").Replace(")", "");
                if (Cep_Telefonu.Length >= 10)
                {
                    Cep_Telefonu = Cep_Telefonu.Substring(Cep_Telefonu.Length - 10);
                }

                long cep_no = 0;
                // A value shorter than ten characters, or one that long.TryParse rejects, gets an
                // empty link. A valid number gets the base link, a slash and the compressed
                // number.
                if (Cep_Telefonu.Length == 10 && long.TryParse(Cep_Telefonu, out cep_no))
                {
                    dr["PermDbLinkEx"] = permReqFormUrl + "/" + CryptographyUtils.CompressInt(cep_no);
                }
                else
                {
                    dr["PermDbLinkEx"] = "";
                }

                table.ImportRow(dr);
            }

            return table;
        }
        //---------------------------------------------------------------------------
    }
}
