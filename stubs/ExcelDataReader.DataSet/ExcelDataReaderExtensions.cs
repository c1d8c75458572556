// Stand-in for the ExcelDataReader.DataSet package (not served by the registry): only the
// AsDataSet() the program calls, one table per sheet named after the sheet, columns Column0..n.
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader reader)
        {
            DataSet result = new DataSet();
            do
            {
                DataTable table = new DataTable(reader.Name);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add("Column" + i, typeof(object));
                }
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = reader.GetValue(i) ?? System.DBNull.Value;
                    }
                    table.Rows.Add(values);
                }
                result.Tables.Add(table);
            } while (reader.NextResult());
            return result;
        }
    }
}
