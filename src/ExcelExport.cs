/*
 * Writes DataTables and DataSets to Excel files with NPOI, using WinForms dialogs for the file
 * name and the result. DtToExcel builds a one-sheet .xlsx and gives DateTime and double columns
 * numeric cells. DsToExcel writes each table that has rows as a text-only sheet in a legacy .xls
 * workbook. Each call builds into the static hssfworkbook field, replacing what it held.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Hydro.CommonBase
{


    /// <summary>
    /// Excel导出类
    /// </summary>
    public class ExcelExport
    {
        /// <summary>
        /// Holds an XSSF workbook after DtToExcel and an HSSF workbook after DsToExcel.
        /// </summary>
        private static IWorkbook hssfworkbook; //工作簿

        /// <summary>
        /// 检查EXCEL进程
        /// </summary>
        private static void QuertExcel()
        {
            // Each process named EXCEL gets a close request through CloseMainWindow; the process
            // is not killed.
            Process[] list = System.Diagnostics.Process.GetProcessesByName("EXCEL");
            foreach (Process pro in list)
            {
                pro.CloseMainWindow();
            }
        }

        /// <summary>
        /// DataTable导出到Excel
        /// </summary>
        /// <param name="dt">要导出数据的DataTable</param>
        public static void DtToExcel(DataTable dt, string FileName = "", string SheetName = null, bool report = true)
        {
            // A null or row-less table writes nothing and only shows the no-data message when
            // report is true.
            if (dt != null && dt.Rows.Count > 0) //数据和文件同时满足要求下
            {
                #region ***获得文件目录

                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Excel文件|*.xlsx";

                // A non-empty FileName is used directly with no dialog. With "" the user picks a
                // file, and Cancel ends the call with nothing written.
                saveFileDialog.FileName = FileName;
                if (FileName == "")
                    if (saveFileDialog.ShowDialog() == DialogResult.Cancel) return;

                saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
                string fileName = saveFileDialog.FileName;
                if (fileName.Trim() == " ")
                {
                    return;
                }

                #endregion

                #region ***Excel生成

                // XSSFWorkbook writes the .xlsx format named in the filter.
                hssfworkbook = new XSSFWorkbook();
                ISheet sheet1;
                // With no SheetName the sheet is called Sheet1.
                if (SheetName == null) sheet1 = hssfworkbook.CreateSheet("Sheet1");
                else sheet1 = hssfworkbook.CreateSheet(SheetName);

                int count = dt.Columns.Count;  //DT列数

                #region ###设置表头

                var array = new System.Collections.ArrayList();

                ICellStyle timestyle = hssfworkbook.CreateCellStyle();
                ICellStyle numstyle = hssfworkbook.CreateCellStyle();
                ICellStyle stringstyle = hssfworkbook.CreateCellStyle();
                IDataFormat format = hssfworkbook.CreateDataFormat();
                IDataFormat numformat = hssfworkbook.CreateDataFormat();
                IDataFormat stringformat = hssfworkbook.CreateDataFormat();
                // DateTime cells show date and time; numstyle and stringstyle use built-in format
                // 0, General.
                timestyle.DataFormat = format.GetFormat("yyyy-MM-dd HH:mm:ss");
                numstyle.DataFormat = 0;
                stringstyle.DataFormat = 0;
                // Row 0 holds the headers, so data row i goes to sheet row i + 1.
                IRow row1 = sheet1.CreateRow(0);
                int k = 0;
                XSSFFont columnHeadingFont = hssfworkbook.CreateFont() as XSSFFont;
                columnHeadingFont.FontHeightInPoints = 11;
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    ICell cell = row1.CreateCell(k);
                    cell.SetCellValue(dt.Columns[i].ToString());

                    // Width is in 1/256 of a character, so 256 * 17 makes each column about 17
                    // characters wide.
                    sheet1.SetColumnWidth(k, 256 * 17);

                    k++;
                    array.Add(dt.Columns[i].ToString());
                }

                #endregion

                #region ###写入数据

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    IRow row = sheet1.CreateRow(i + 1);
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        ICell c0;
                        // The cell type follows the column's DataType, not each value. DateTime
                        // columns get numeric date cells, double columns numeric cells, and every
                        // other column text.
                        if (dt.Columns[j].DataType == typeof(DateTime))
                        {
                            c0 = row.CreateCell(j, CellType.Numeric);
                            // A DBNull value gives "", which DateTime.Parse rejects, so the catch
                            // writes that text into an unstyled cell.
                            try
                            {
                                c0.SetCellValue(DateTime.Parse(dt.Rows[i][j].ToString()));
                                c0.CellStyle = timestyle;
                            }
                            catch
                            {
                                c0.SetCellValue(dt.Rows[i][j].ToString());
                            }
                        }
                        else if (dt.Columns[j].DataType == typeof(double))
                        {
                            c0 = row.CreateCell(j, CellType.Numeric);
                            c0.CellStyle = numstyle;
                            // Text that parses, such as "3.5", becomes the number 3.5; anything
                            // else, DBNull included, is stored as text.
                            if (double.TryParse(dt.Rows[i][j].ToString(), out double output)) c0.SetCellValue(output);
                            else c0.SetCellValue(dt.Rows[i][j].ToString());
                        }
                        else
                        {
                            c0 = row.CreateCell(j);
                            c0.CellStyle = stringstyle;
                            c0.SetCellValue(dt.Rows[i][j].ToString());
                        }
                    }
                }
                #endregion

                #region ###生成Excel

                // File.Create overwrites an existing file. The confirmation shows inside the using
                // block, so the stream closes only after the user dismisses it.
                using (Stream stream = File.Create(fileName))
                {
                    hssfworkbook.Write(stream);
                    if (report)
                        MessageBox.Show(fileName + "\n\n导出完毕! ", "提示 ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                #endregion

                #endregion
            }
            else
            {
                // With report false, neither message is shown.
                if (report)
                    MessageBox.Show("没有数据可供导出", "提示");
            }

        }

        /// <summary>
        /// DataSet导出到Excel
        /// </summary>
        /// <param name="ds">要导出数据的DataSet</param>
        public static void DsToExcel(DataSet ds, string FileName = "")
        {
            // Any exception, from the dialog, NPOI or the file write, ends in a generic failure
            // message instead of propagating.
            try
            {
                if (ds != null) //数据和文件同时满足要求下
                {
                    #region ***获得文件目录

                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = "Excel文件|*.xls";

                    saveFileDialog.FileName = FileName;
                    // Unlike DtToExcel, the dialog always shows here; FileName only fills it in
                    // beforehand.
                    if (saveFileDialog.ShowDialog() == DialogResult.Cancel) return;

                    saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
                    string fileName = saveFileDialog.FileName;
                    if (fileName.Trim() == " ")
                    {
                        return;
                    }

                    #endregion

                    #region ***Excel生成

                    // HSSFWorkbook writes the legacy binary .xls format named in the filter.
                    hssfworkbook = new HSSFWorkbook();
                    ISheet sheet1;
                    for (int isheet = 0; isheet < ds.Tables.Count; isheet++)
                    {
                        DataTable dt = ds.Tables[isheet];
                        // Tables without rows get no sheet.
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // The Sheet-plus-index name is used only when TableName is null;
                            // otherwise the sheet takes the table's name.
                            if (dt.TableName == null) sheet1 = hssfworkbook.CreateSheet("Sheet" + isheet.ToString());
                            else sheet1 = hssfworkbook.CreateSheet(dt.TableName);

                            int count = dt.Columns.Count;  //DT列数

                            #region ###设置表头

                            var array = new System.Collections.ArrayList();

                            ICellStyle style = hssfworkbook.CreateCellStyle();
                            IRow row1 = sheet1.CreateRow(0);
                            int k = 0;

                            HSSFFont columnHeadingFont = hssfworkbook.CreateFont() as HSSFFont;
                            columnHeadingFont.FontHeightInPoints = 11;
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                ICell cell = row1.CreateCell(k);
                                cell.SetCellValue(dt.Columns[i].ToString());

                                sheet1.SetColumnWidth(k, 256 * 17);

                                k++;
                                array.Add(dt.Columns[i].ToString());
                            }

                            #endregion

                            #region ###写入数据

                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                IRow row = sheet1.CreateRow(i + 1);
                                for (int j = 0; j < dt.Columns.Count; j++)
                                {
                                    // Every value is written as text through ToString, so numbers
                                    // and dates keep no cell type here.
                                    ICell c0 = row.CreateCell(j);
                                    c0.SetCellValue(dt.Rows[i][j].ToString());
                                }
                            }

                            #endregion
                        }
                    }
                    #region ###生成Excel

                    using (Stream stream = File.Create(fileName))
                    {
                        hssfworkbook.Write(stream);
                        MessageBox.Show(fileName + "\n\n导出完毕! ", "提示 ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    #endregion

                    #endregion
                }
                else
                {
                    // Reached only for a null DataSet; empty tables inside a DataSet still produce
                    // a file.
                    MessageBox.Show("没有数据可供导出", "提示");
                }
            }
            catch
            {
                MessageBox.Show("操作失败", "提示");
            }
        }
    }
}
