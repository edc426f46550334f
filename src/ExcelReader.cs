/*
 * Reads spreadsheets into DataTables and DataSets, and writes tables back out as .xls. The public
 * readers choose an ExcelDataReader reader by file extension: binary for .xls, OpenXML for .xlsx
 * and CSV for .csv. They convert through AsDataSet, with the first row as column names when asked.
 * ExcelToDt adds an open dialog and picks one sheet by index or name. A private NPOI path
 * (ExcelToDs0, GetDt, GetValueTypeForXLS) opens a workbook, guesses column types from sample rows
 * and fills typed tables. GetExcelByDataSet writes every table as text, one sheet each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using ExcelDataReader;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Hydro.CommonBase
{
    public class ExcelReader
    {
        /// <summary>
        /// 打开excel为DataTable
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <param name="firstRowNames"></param>
        /// <returns></returns>
        public static DataTable ExcelToDt(string filePath = null, bool firstRowNames = true, object sheetTag = null, int RowLimit = -1)
        {
 
            // With no path the user picks one. Cancel returns null, and an extension other than
            // .xls, .xlsx or .csv shows an error and returns null. A passed path skips this check.
            if (filePath == null)
            {
                var FileDialog = new OpenFileDialog();
                FileDialog.Filter = "Excel文件(*.xls;*.xlsx;*.csv)|*.xls;*.xlsx;*.csv|所有文件|*.*";
                FileDialog.ValidateNames = true;//验证用户输入是否是一个有效的Windows文件名
                FileDialog.CheckPathExists = true;//验证路径有效性
                FileDialog.CheckFileExists = true;//验证文件有效性
                if (FileDialog.ShowDialog() == DialogResult.OK)
                {
                    filePath = FileDialog.FileName;
                }
                else
                {
                    return null;
                }

                // Lowercasing lets .XLSX and .Xls pass the check.
                var type = Path.GetExtension(filePath).ToLower();
                if (!(filePath.Length > 0 && (type == ".xls" || type == ".xlsx" || type == ".csv")))
                {
                    MessageBox.Show("文件名称错误或者格式错误");
                    return null;
                }
            }

            // Defaults to index 0, the first sheet.
            if (sheetTag == null) sheetTag = 0; //默认为第一个表格
            // ExcelToDs returns null for an unrecognised extension, and that null is passed on.
            DataSet ds = ExcelToDs(filePath, firstRowNames);
            if (ds == null) return null;
            // An int tag indexes ds.Tables directly, so an index out of range throws instead of
            // returning null.
            if (sheetTag.GetType() == typeof(int))
                return ds.Tables[(int)sheetTag];
            else
            {
                // A string tag returns the first table whose TableName matches exactly. Any other
                // tag type, or no match, gives null.
                if (sheetTag.GetType() == typeof(string))
                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        if (sheetTag != null && (string)sheetTag != ds.Tables[i].TableName) continue;
                        else return ds.Tables[i];
                    }
            }
            return null;
        }

        /// <summary>
        /// excel转DataSet
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <param name="firstRowNames"></param>
        /// <returns></returns>
        public static DataSet ExcelToDs(string filePath = null, bool firstRowNames = true)
        {
            DataSet ds;

            // filePath must be given. With the null default, the extension is null and the
            // FileStream constructor throws.
            var type = Path.GetExtension(filePath)?.ToLower();
            // FileShare.ReadWrite lets the file open while another program holds it for writing.
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))//首先将Excel文件读到流中
            {
                IExcelDataReader reader = null;
                if (type == ".xls")
                {
                    //根据excel文档的格式判断用哪种ExcelReader来解释文件 
                    reader = ExcelReaderFactory.CreateBinaryReader(fs);
                }
                else if (type == ".xlsx")
                {
                    reader = ExcelReaderFactory.CreateOpenXmlReader(fs);
                }
                else if (type == ".csv")
                {
                    reader = ExcelReaderFactory.CreateCsvReader(fs);
                }

                // An unknown extension returns null before any parsing; the outer using still
                // closes the stream.
                if (reader == null) return null;
                using (reader)
                {
                    //reader.AsDataSet()方法非常有用, 他将读到的流转化成DataSet的形式, 方便上层运用.
                    ds = reader.AsDataSet(new ExcelDataSetConfiguration()
                    {
                        UseColumnDataType = true,
                        ConfigureDataTable = (s) =>
                        new ExcelDataTableConfiguration()
                        {
                            UseHeaderRow = firstRowNames //第一行为列名
                        }
                    });
                }
            }

            return ds;
        }
        public static DataTable GetSheetInfo(string filePath = null, bool firstRowNames = true)
        {
            DataTable dt;

            var type = Path.GetExtension(filePath)?.ToLower();
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))//首先将Excel文件读到流中
            {
                IExcelDataReader reader = null;
                if (type == ".xls")
                {
                    //根据excel文档的格式判断用哪种ExcelReader来解释文件 
                    reader = ExcelReaderFactory.CreateBinaryReader(fs);
                }
                else if (type == ".xlsx")
                {
                    reader = ExcelReaderFactory.CreateOpenXmlReader(fs);
                }
                else if (type == ".csv")
                {
                    reader = ExcelReaderFactory.CreateCsvReader(fs);
                }

                if (reader == null) return null;
                using (reader)
                {
                    //reader.AsDataSet()方法非常有用, 他将读到的流转化成DataSet的形式, 方便上层运用.
                    dt = reader.AsDataSet(new ExcelDataSetConfiguration()
                    {
                        UseColumnDataType = true,
                        ConfigureDataTable = (s) =>
                        new ExcelDataTableConfiguration()
                        {
                            UseHeaderRow = firstRowNames //第一行为列名
                        }
                    }).Tables[0];
                }
            }


            return dt;
        }



        /// <summary>
        /// Builds a table from one sheet: the first physical row gives column names and later rows
        /// the data. T picks the NPOI cell class, 0 for HSSFCell (.xls) and any other value for
        /// XSSFCell.
        /// </summary>
        private static DataTable GetDt(int sheetIndex, IWorkbook fileWorkbook,int T)
        {
            // Sample rows are picked at random, so the same file can get different column types
            // from run to run.
            Random rd = new Random();

            var dt = new DataTable();

            ISheet sheet = fileWorkbook.GetSheetAt(sheetIndex);

            //判断每个列的数据类型
            int T3 = 3;
            var cellDataTypes = new List<Type>();
           
            // Takes three sample rows: the row after the header, then two random ones.
            for (int i = 0; i < T3; i++)
            {
                IRow row;
                if (i == 0) row = sheet.GetRow(sheet.FirstRowNum + 1);
                else row = sheet.GetRow(rd.Next(sheet.FirstRowNum, sheet.PhysicalNumberOfRows));
                bool hasData = false;
                for (int j = 0; j < row.LastCellNum; j++)
                {
                    if (row.GetCell(j) != null) hasData = true;
                    object value;
                    // The as-cast selects the overload; a missing cell arrives as null and yields
                    // DBNull.
                    if (T==0) value = GetValueTypeForXLS(row.GetCell(j) as HSSFCell);
                    else value = GetValueTypeForXLS(row.GetCell(j) as XSSFCell);

                    // The first sample sets each column's type from its value, with empty cells
                    // typed string. Later samples turn a column to string when a non-empty value
                    // has another type. Example: 3.5 first gives double; a later "abc" makes the
                    // column string, while a later empty cell leaves it double.
                    if (i == 0)
                    {
                        if (value == DBNull.Value || value ==null ) cellDataTypes.Add(typeof(string));
                        else
                        {
                            cellDataTypes.Add(value.GetType());
                        }
                    }
                    else
                    {
                        if (value != DBNull.Value && value != null && value.ToString() != "")
                            if (cellDataTypes[j] != value.GetType()) cellDataTypes[j] = typeof(string);
                    }
                }
                // A row with no cells does not count toward the three samples, so that pass is
                // repeated.
                if (!hasData) i--;
            }

            // The first physical row supplies the names. A blank header becomes "Columns" plus its
            // index, so a blank third header gives Columns2.
            IRow cellNameRow = sheet.GetRow(sheet.FirstRowNum);
            List<int> columnIndex = new List<int>();
            for (int j = 0; j < cellNameRow.LastCellNum; j++)
            {
                object value;
                if (T==0) value = GetValueTypeForXLS(cellNameRow.GetCell(j) as HSSFCell, typeof(string));
                else value = GetValueTypeForXLS(cellNameRow.GetCell(j) as XSSFCell, typeof(string));
                if (value == null || value.ToString() == string.Empty)
                {
                    dt.Columns.Add(new DataColumn("Columns" + j.ToString()));
                }
                else if (j < cellDataTypes.Count)
                    dt.Columns.Add(new DataColumn(value.ToString(), cellDataTypes[j] == typeof(DateTime?) ? typeof(DateTime) : cellDataTypes[j]));

                else
                    dt.Columns.Add(new DataColumn(value.ToString()));
                // Every header position from 0 to LastCellNum - 1 is listed, so data is read for
                // the same columns.
                columnIndex.Add(j);
            }

            // The enumerator only paces the loop; values come from GetRow(rowIndex), starting
            // after the header.
            var tableEnum = sheet.GetEnumerator();
            int rowIndex = sheet.FirstRowNum + 1;

            while (tableEnum.MoveNext())
            {
                DataRow dataRow = dt.NewRow();
                bool hasValue = false;
                foreach (int j in columnIndex)
                {
                    // The sampled types are non-nullable (double, DateTime, bool, string), so only
                    // string matches the typed checks in GetValueTypeForXLS. Other columns are
                    // read through its CellType switch.
                    if (T == 0) dataRow[j] = GetValueTypeForXLS(sheet.GetRow(rowIndex).GetCell(j) as HSSFCell, cellDataTypes[j]);
                    else dataRow[j] = GetValueTypeForXLS(sheet.GetRow(rowIndex).GetCell(j) as XSSFCell, cellDataTypes[j]);
                    if (dataRow[j] != null && dataRow[j].ToString() != string.Empty)
                    {
                        hasValue = true;
                    }

                }
                // Rows in which every cell is empty are not added.
                if (hasValue)
                {
                    dt.Rows.Add(dataRow);
                }
                rowIndex++;
                // Stops once rowIndex reaches PhysicalNumberOfRows. Example: a header at 0 and
                // data in rows 1 to 4 give a count of 5, so rows 1 to 4 are read.
                if (rowIndex >= sheet.PhysicalNumberOfRows)
                {
                    break;
                }
            }

            return dt;
        }

        /// <summary>  
        /// 将Excel文件转换为DataSet，第一行为标题列  
        /// </summary>  
        /// <param name="filePath">excel文件路径</param>  
        /// <param name="sheetTag">查询的表单索引或名称,默认读取全部sheet</param>
        /// <returns>返回DataSet对象</returns>  
        private static DataSet ExcelToDs0(string filePath, object sheetTag = null)
        {
            DataSet ds = new DataSet();
            IWorkbook fileWorkbook;
            // T records which NPOI format opened, 1 for XSSF and 0 for HSSF.
            int T = 1;//XLSX

            //方便启动一个文件的流对象进而对基本的文件的拷贝等设置功能
            using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // A path ending in 's', such as data.xls, tries HSSF first and then XSSF,
                // rethrowing the first exception if both fail. Any other path tries XSSF first,
                // then HSSF.
                if (filePath.Last() == 's')
                {
                    try
                    {
                        // The workbook reads the whole stream while it is open, so it stays usable
                        // after the using block closes the file.
                        fileWorkbook = new HSSFWorkbook(file);
                        T = 0;
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            fileWorkbook = new XSSFWorkbook(file);
                            T = 1;
                        }
                        catch
                        {
                            throw ex;
                        }
                    }
                }
                else
                {
                    try
                    {
                        fileWorkbook = new XSSFWorkbook(file);
                        T = 1;
                    }
                    catch
                    {
                        fileWorkbook = new HSSFWorkbook(file);
                        T = 0;
                    }
                }
            }

            // An int tag keeps only the sheet at that index and a string tag only sheets with that
            // name. Any other tag type yields an empty DataSet, and a null tag reads every sheet.
            if (sheetTag != null)
            {
                for (int i = 0; i < fileWorkbook.NumberOfSheets; i++)
                {
                    if (sheetTag.GetType() == typeof(int))
                    {
                        if (sheetTag != null && (int)sheetTag != i) continue;
                        DataTable dt = GetDt(i, fileWorkbook,T);
                        ds.Tables.Add(dt);
                    }
                    else if (sheetTag.GetType() == typeof(string))
                    {
                        if (sheetTag != null && (string)sheetTag != fileWorkbook.GetSheetAt(i).SheetName) continue;
                        DataTable dt = GetDt(i, fileWorkbook,T);
                        ds.Tables.Add(dt);
                    }
                }
            }

            else
            {
                for (int i = 0; i < fileWorkbook.NumberOfSheets; i++)
                {
                    DataTable dt = GetDt(i, fileWorkbook,T);
                    ds.Tables.Add(dt);
                }
            }
            return ds;
        }

        /// <summary>
        /// excel转DataTable
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <param name="firstRowNames"></param>
        /// <returns></returns>
        private static DataTable ExcelToDt0(string filePath = null, bool firstRowNames = true, object sheetTag = null)
        {
            // Same dialog flow as ExcelToDt, but only .xls and .xlsx pass the extension check.
            if (filePath == null)
            {
                var FileDialog = new OpenFileDialog();
                FileDialog.Filter = "Excel文件(*.xls;*.xlsx)|*.xls;*.xlsx|所有文件|*.*";
                FileDialog.ValidateNames = true;//验证用户输入是否是一个有效的Windows文件名
                FileDialog.CheckPathExists = true;//验证路径有效性
                FileDialog.CheckFileExists = true;//验证文件有效性
                if (FileDialog.ShowDialog() == DialogResult.OK)
                {
                    filePath = FileDialog.FileName;
                }
                else
                {
                    return null;
                }


                string fileFullName = filePath;
                if (!(fileFullName.Length > 0 && (fileFullName.Substring(fileFullName.LastIndexOf(".")).ToLower() == ".xls"
                       || fileFullName.Substring(fileFullName.LastIndexOf(".")).ToLower() == ".xlsx")))
                {
                    MessageBox.Show("文件名称错误或者格式错误");
                    return null;
                }
            }

            if (sheetTag == null) sheetTag = 0; //默认为第一个表格
            // Always returns the first table from ExcelToDs, whatever sheetTag holds.
            return ExcelToDs(filePath, firstRowNames).Tables[0];
        }

        public static void GetExcelByDataTable(DataTable dt, string file)
        {
            DataSet ds = new DataSet();
            // A copy is added, as a DataTable may already belong to another DataSet.
            ds.Tables.Add(dt.Copy());
            // The table is written as Sheet1.
            GetExcelByDataSet(ds, file);
        }

        /// <summary>
        /// Sheets are named Sheet1, Sheet2 and so on by position, not by table name. Headers come
        /// from ColumnName, and every value is written as text.
        /// </summary>
        public static void GetExcelByDataSet(DataSet ds, string file)
        {
            IWorkbook workbook = new HSSFWorkbook();
            int index = 0;
            foreach (DataTable dt in ds.Tables)
            {
                index++;
                ISheet sheet = workbook.CreateSheet("Sheet" + index.ToString());
                IRow dataRow = sheet.CreateRow(0);

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    ICell cell = dataRow.CreateCell(j);
                    cell.SetCellValue(dt.Columns[j].ColumnName);
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    IRow row = sheet.CreateRow(i + 1);
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        ICell cell = row.CreateCell(j);
                        cell.SetCellValue(dt.Rows[i][j].ToString());
                    }
                }
            }

            // The workbook is rendered to memory first; FileMode.Create then creates the target or
            // overwrites it.
            MemoryStream ms = new MemoryStream();
            workbook.Write(ms);
            byte[] buffer = ms.ToArray();

            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                fs.Write(buffer, 0, buffer.Length);
                fs.Flush();
            }
        }

        /// <summary>
        /// Turns one cell into a .NET value. With a type of bool?, string, DateTime? or double?, it
        /// reads that accessor directly. Otherwise it goes by CellType: blank gives DBNull, text
        /// that DateTime.TryParse accepts becomes DateTime, date-formatted numbers go through
        /// TimeExTreat, and errors give their code.
        /// </summary>
        private static object GetValueTypeForXLS(HSSFCell cell, Type type = null)
        {
            DateTime output = DateTime.FromOADate(0);
            // 空数据类型
            if (cell == null)
                return System.DBNull.Value;
            // 自动装换类型
            if (type != null)
            {
                if (type == typeof(bool?)) return cell.BooleanCellValue;
                if (type == typeof(string)) return cell.ToString();
                if (type == typeof(DateTime?)) return TimeExTreat(cell.DateCellValue);
                if (type == typeof(double?)) return cell.NumericCellValue;
            }


            switch (cell.CellType)
            {
                // 空数据类型
                case CellType.Blank:
                    return System.DBNull.Value;
                // Boolean数据类型
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                // 字符串数据类型
                case CellType.String:
                    if (DateTime.TryParse(cell.StringCellValue, out output)) return output;
                    return cell.StringCellValue;
                //数字数据类型(包含日期格式判断)
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                        return TimeExTreat(cell.DateCellValue);
                    return cell.NumericCellValue;
                // 错误公式判断
                case CellType.Error:  //固定值
                    return cell.ErrorCellValue;
            }
            // 公式
            return "=" + cell.CellFormula;
        }
        /// <summary>
        /// Same conversion as the HSSFCell overload, for .xlsx cells.
        /// </summary>
        private static object GetValueTypeForXLS(XSSFCell cell, Type type = null)
        {
            DateTime output = DateTime.FromOADate(0);
            // 空数据类型
            if (cell == null)
                return System.DBNull.Value;
            // 自动装换类型
            if (type != null)
            {
                if (type == typeof(bool?)) return cell.BooleanCellValue;
                if (type == typeof(string)) return cell.ToString();
                if (type == typeof(DateTime?)) return TimeExTreat(cell.DateCellValue);
                if (type == typeof(double?)) return cell.NumericCellValue;
            }


            switch (cell.CellType)
            {
                // 空数据类型
                case CellType.Blank:
                    return System.DBNull.Value;
                // Boolean数据类型
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                // 字符串数据类型
                case CellType.String:
                    if (DateTime.TryParse(cell.StringCellValue, out output))
                        return output;
                    return cell.StringCellValue;
                //数字数据类型(包含日期格式判断)
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                        return TimeExTreat(cell.DateCellValue);
                    return cell.NumericCellValue;
                // 错误公式判断
                case CellType.Error:  //固定值
                    return cell.ErrorCellValue;
            }
            // 公式
            return "=" + cell.CellFormula;
        }

        private static DateTime? TimeExTreat(DateTime d)
        {
            // Adds one second when the millisecond part is 500 or more and keeps the milliseconds:
            // 10:00:05.700 becomes 10:00:06.700, while 10:00:05.300 is unchanged.
            if (d.Millisecond >= 500) d = d.AddSeconds(1);
            return d;
        }

        private static Type GetNullType(object obj)
        {
            // Maps double and DateTime to their nullable forms and leaves other types as they are;
            // obj must not be null.
            var nullableType = obj.GetType();
            if (nullableType == typeof(double)) nullableType = typeof(double?);
            if (nullableType == typeof(DateTime)) nullableType = typeof(DateTime?);
            return nullableType;
        }

        private static Type GetNullTypeOf(object obj)
        {
            // Same mapping as GetNullType.
            var nullableType = obj.GetType();
            if (nullableType == typeof(double)) nullableType = typeof(double?);
            if (nullableType == typeof(DateTime)) nullableType = typeof(DateTime?);
            return nullableType;
        }
    }

}
