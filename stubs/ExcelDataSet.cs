// Stand-in for AsDataSet() of the ExcelDataReader.DataSet package, which no registry here serves:
// the workbook as one DataTable per sheet, every row including the first, empty cells DBNull,
// all rows accepted so that a Delete marks a row Deleted.
using System;
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader reader)
        {
            var result = new DataSet();
            do
            {
                var table = result.Tables.Add(reader.Name);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add("Column" + i, typeof(object));
                }
                while (reader.Read())
                {
                    var row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
            } while (reader.NextResult());
            result.AcceptChanges();
            return result;
        }
    }
}
