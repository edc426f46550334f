/*
 * Writes a two-row typed table through ExcelExport or ExcelReader, then reads it back with
 * ExcelReader. The .xlsx path keeps column types and sheet names, the .xls path comes back as
 * text, and .csv is read as a sheet. Each file gets a random temp name, and its extension picks
 * the format.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Hydro.CommonBase.Tests
{
    public class ExcelTests
    {
        static string NewFile(string ext) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);

        static DataTable Table()
        {
            var dt = new DataTable("data");
            dt.Columns.Add("时间", typeof(DateTime));
            dt.Columns.Add("压力", typeof(double));
            dt.Columns.Add("名称");
            // Two rows with DateTime, double and text columns to test whether types survive.
            dt.Rows.Add(new DateTime(2024, 1, 31, 8, 5, 0), 0.35, "立新");
            dt.Rows.Add(new DateTime(2024, 1, 31, 8, 10, 0), 0.4, "凤凰");
            return dt;
        }

        [Fact]
        public void DtToExcel_writes_xlsx_that_ExcelToDt_reads_back()
        {
            var file = NewFile(".xlsx");
            ExcelExport.DtToExcel(Table(), file, "方案", false);
            var dt = ExcelReader.ExcelToDt(file);
            Assert.Equal(new[] { "时间", "压力", "名称" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new DateTime(2024, 1, 31, 8, 10, 0), dt.Rows[1][0]);
            Assert.Equal(0.4, dt.Rows[1][1]);
            Assert.Equal("凤凰", dt.Rows[1][2]);
            // The xlsx path returns the double column as double, not as text.
            Assert.Same(typeof(double), dt.Columns[1].DataType);
            Assert.Equal("方案", ExcelReader.ExcelToDt(file, true, "方案").TableName);
            // Asking for a sheet name that is not in the file gives null.
            Assert.Null(ExcelReader.ExcelToDt(file, true, "other"));
            // without the header row the names become data and the columns are numbered
            Assert.Equal("时间", ExcelReader.ExcelToDt(file, false).Rows[0]["Column0"]);
        }

        [Fact]
        public void GetExcelByDataTable_writes_xls_read_as_text()
        {
            var file = NewFile(".xls");
            // The xls path names the sheet Sheet1 and reads values back as strings, so 0.35
            // becomes "0.35".
            ExcelReader.GetExcelByDataTable(Table(), file);
            var ds = ExcelReader.ExcelToDs(file);
            Assert.Equal("Sheet1", ds.Tables[0].TableName);
            Assert.Equal("0.35", ds.Tables[0].Rows[0]["压力"]);
            // GetSheetInfo counts only the data rows: 2.
            Assert.Equal(2, ExcelReader.GetSheetInfo(file).Rows.Count);
            // a table read by ExcelToDt still belongs to its DataSet
            var again = NewFile(".xls");
            // Writing that table again must still work and keep its text.
            ExcelReader.GetExcelByDataTable(ExcelReader.ExcelToDt(file), again);
            Assert.Equal("立新", ExcelReader.ExcelToDt(again).Rows[0]["名称"]);
            var two = new DataSet();
            two.Tables.Add(Table());
            two.Tables.Add(new DataTable("empty"));
            // Two tables give two sheets, including an empty one, and replace the earlier file.
            ExcelReader.GetExcelByDataSet(two, file);
            Assert.Equal(2, ExcelReader.ExcelToDs(file).Tables.Count);
        }

        [Fact]
        public void Csv_is_read_and_other_extensions_give_null()
        {
            var file = NewFile(".csv");
            // The text starts with a UTF-8 byte order mark.
            File.WriteAllText(file, "a,b\r\n1,x\r\n2,y\r\n", new UTF8Encoding(true));
            var dt = ExcelReader.GetSheetInfo(file);
            Assert.Equal(new[] { "a", "b" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("y", dt.Rows[1]["b"]);
            // With false the header line is read as a row, so subtracting it leaves 2.
            Assert.Equal(2, ExcelReader.ExcelToDs(file, false).Tables[0].Rows.Count - 1);
            var txt = NewFile(".txt");
            File.WriteAllText(txt, "a");
            // An extension other than xls, xlsx or csv gives null.
            Assert.Null(ExcelReader.ExcelToDs(txt));
        }
    }
}
