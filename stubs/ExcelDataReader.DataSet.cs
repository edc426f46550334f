// Stand-in for ExcelDataReader.DataSet, which NuGet does not serve here: AsDataSet reads every
// sheet of an IExcelDataReader into a DataTable named as the sheet.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelDataReader
{
    public class ExcelDataSetConfiguration
    {
        /// <summary>
        /// Gives a column the type of its values when they all share one; otherwise object.
        /// </summary>
        public bool UseColumnDataType { get; set; } = true;

        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    public class ExcelDataTableConfiguration
    {
        /// <summary>
        /// Takes the column names from the first row.
        /// </summary>
        public bool UseHeaderRow { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration configuration = null)
        {
            configuration = configuration ?? new ExcelDataSetConfiguration();
            var ds = new DataSet();
            // Reading starts wherever the reader already stands and ends past its last sheet,
            // because this stub never resets the reader. The library's AsDataSet resets it before
            // and after reading, so in this stub any sheets or rows read earlier are missing from
            // the result.
            do
            {
                var tableConfiguration = configuration.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = reader.GetValue(i);
                    rows.Add(row);
                }
                object[] header = null;
                if (tableConfiguration.UseHeaderRow && rows.Count > 0)
                {
                    header = rows[0];
                    rows.RemoveAt(0);
                }
                var table = new DataTable(reader.Name);
                int width = Math.Max(header?.Length ?? 0, rows.Count == 0 ? 0 : rows.Max(r => r.Length));
                for (int i = 0; i < width; i++)
                {
                    string name = header != null && i < header.Length ? Convert.ToString(header[i]) : null;
                    if (string.IsNullOrEmpty(name) || table.Columns.Contains(name)) name = "Column" + i;
                    var types = rows.Where(r => i < r.Length && r[i] != null).Select(r => r[i].GetType()).Distinct().ToList();
                    table.Columns.Add(name, configuration.UseColumnDataType && types.Count == 1 ? types[0] : typeof(object));
                }
                foreach (var row in rows)
                    table.Rows.Add(Enumerable.Range(0, width).Select(i => i < row.Length && row[i] != null ? row[i] : DBNull.Value).ToArray());
                ds.Tables.Add(table);
            } while (reader.NextResult());
            return ds;
        }
    }
}
