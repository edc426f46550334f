/*
 * Gathers JSON result files from the clipboard, a file dialog or a time window over a results
 * folder, and loads each into LogicModelParams through the shared ParamBuffer cache. It builds a
 * DataTable with a row per file whose ten SCADA pump-status values match those of the last listed
 * file. Each kept row becomes a 3D point from its first three values; clustering and repeated
 * spread filtering then mark rows "×", blank or "√". getOrderTxt turns a chosen row of a view over
 * that table into text by fixed column positions, and SendOrder posts that text to each address in
 * the static url field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using RuntimeBinder = Microsoft.CSharp.RuntimeBinder;
using System.Windows.Forms;
using MathNet.Numerics;

namespace Hydro.CommonBase
{
    public class SolutionSelector
    {
        /// <summary>
        /// Semicolon-separated list of endpoints for SendOrder; while it is null, SendOrder returns
        /// "url is null" and sends nothing.
        /// </summary>
        public static string url;
        /// <summary>
        /// Returns the marked table, or an empty DataTable with no columns when no file is found or
        /// no row is kept. ValidNum is the number of rows left unmarked or marked "√". When is界面 is
        /// false, it uses no clipboard or dialog.
        /// </summary>
        public static DataTable GetBestSolutionDict(bool is界面, string ConfigString, int hostID, out int ValidNum,DateTime dateTime=new DateTime())
        {
            List<string> cachedGJPDFiles = new List<string>();
            List<string> cachedGJPDInputFiles = new List<string>();

            ValidNum = 0;

            // The parameter's default is DateTime.MinValue, so that value means "use the current
            // time".
            if (dateTime == new DateTime())
            {
                dateTime = DateTime.Now;
            }

            string SolutionPath = GlobalPath.resultPath;
            string userPath = SolutionPath + "UserPath.ini";
            string configPath = null;

            // UserPath.ini may name another results folder; if it is missing or names no existing
            // directory, GlobalPath.resultPath is used.
            if (File.Exists(userPath))
            {
                configPath = File.ReadAllText(userPath);
            }

            if (configPath == null||!Directory.Exists(configPath))
            {
                configPath = SolutionPath;
            }

            bool isClipboard = false;
            int CachedMinute = 10;
            double Threshold = 3;
            int SetsNumber = 2;
            // ConfigString reads as "minutes,threshold,sets", e.g. "15,2.5,3". Absent parts keep
            // the defaults 10, 3 and 2, but a part that fails to parse sets its value to 0, since
            // TryParse writes 0 on failure.
            string[] parts = ConfigString.Split(',');

            if (parts.Length > 0) int.TryParse(parts[0], out CachedMinute);
            if (parts.Length > 1) double.TryParse(parts[1], out Threshold);
            if (parts.Length > 2) int.TryParse(parts[2], out SetsNumber);

            if (is界面)
            {
                IDataObject data = Clipboard.GetDataObject();
                if (data != null && data.GetDataPresent(DataFormats.FileDrop))
                {
                    cachedGJPDFiles.AddRange((string[])data.GetData(DataFormats.FileDrop));
                    // Keeps only names containing ".json" anywhere, compared in lower case.
                    cachedGJPDFiles.RemoveAll(f => f.ToLower().IndexOf(".json") < 0);
                    if (cachedGJPDFiles.Count > 0) isClipboard = true;
                }

                // Replacing the clipboard contents means the same file drop is not picked up again
                // on the next call.
                Clipboard.SetText(" ");

                if (!isClipboard)
                {
                    // "No" opens a multi-select picker; cancelling it leaves the list empty, so
                    // the method returns an empty table.
                    if (MessageBox.Show("自动选择历史输出？\r\n是：自动\r\n否：手动", "方案择优", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog
                        {
                            InitialDirectory = configPath,
                            Filter = "JSON Files (*.json)|*.json",
                            Multiselect = true
                        };

                        if (openFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            string[] filenames = openFileDialog.FileNames;
                            cachedGJPDFiles.AddRange(filenames);
                        }
                    }
                    else
                    {
                        DateTime currentTime = dateTime;
                        // Window is inclusive at both ends: with dateTime 10:30 and CachedMinute
                        // 10, files timed 10:20 through 10:30 qualify.
                        DateTime earliestTime = currentTime.AddMinutes(-CachedMinute);

                        // The interactive path filters the result files by write time, while the
                        // non-interactive path filters by the time in the file name, so the two
                        // paths can choose different files. Each input file follows its result
                        // file of the same name, and the result files are sorted by name.
                        var jsonFiles = Directory.GetFiles(configPath, "*.json")
                                                 .Where(file => File.GetLastWriteTime(file) >= earliestTime && File.GetLastWriteTime(file) <= currentTime)
                                                 .OrderBy(file => file)
                                                 .ToArray();

                        var inputFiles = Directory.GetFiles(configPath, "*.input")
                                                  .Where(file => jsonFiles.Contains(Path.ChangeExtension(file, ".json")))
                                                  .ToArray();

                        cachedGJPDFiles = jsonFiles.ToList();
                        cachedGJPDInputFiles = inputFiles.ToList();
                    }
                }
            }
            else
            {
                DateTime currentTime = dateTime;
                DateTime earliestTime = currentTime.AddMinutes(-CachedMinute);

                // Names whose time cannot be parsed get DateTime.MinValue and are left out.
                var jsonFiles = Directory.GetFiles(configPath, "*.json")
                                         .Where(file => getTimeByFileName(file) >= earliestTime && getTimeByFileName(file) <= currentTime)
                                         .OrderBy(file => file)
                                         .ToArray();

                // As on the interactive path, each input file follows its result file.
                var inputFiles = Directory.GetFiles(configPath, "*.input")
                                          .Where(file => jsonFiles.Contains(Path.ChangeExtension(file, ".json")))
                                          .OrderBy(file => file)
                                          .ToArray();
                cachedGJPDFiles = jsonFiles.ToList();
                cachedGJPDInputFiles = inputFiles.ToList();
            }

            List<PointF3D> points = new List<PointF3D>();

            DataTable dt = new DataTable();
            dt.Columns.Add("时间", typeof(DateTime));
            // The file-path columns exist only when input files were found. Later they are moved
            // to the end of the table.
            if (cachedGJPDInputFiles.Count != 0) { 
                dt.Columns.Add("接口文件");
                dt.Columns.Add("结果文件");
            }
            List<double> ScadaPumpStatus = null;
            // The last listed file is the reference; for folder scans that is the greatest name,
            // for clipboard or dialog input it is whatever came last.
            if (cachedGJPDFiles.Count > 0)
            {
                LogicModelParams GJPDfirstPar = null;
                string GJPDFirstFileName = cachedGJPDFiles[cachedGJPDFiles.Count - 1];
                string GJPDFirstFullName = new System.IO.FileInfo(GJPDFirstFileName).Name;
                // ParamBuffer.dict is keyed by the file name without directory, so equal names
                // from different folders share an entry.
                if (ParamBuffer.dict.ContainsKey(GJPDFirstFullName))
                {
                    GJPDfirstPar = ParamBuffer.dict[GJPDFirstFullName];
                }
                else
                {
                    // Any exception from the compressed reader falls back to reading the file as
                    // plain JSON; an exception there leaves the method.
                    try
                    {
                        GJPDfirstPar = MessageCompressHelper.ReadCompressedBase64FromFile<LogicModelParams>(GJPDFirstFileName);
                    }
                    catch
                    {
                        string jsonText = File.ReadAllText(GJPDFirstFileName);
                        GJPDfirstPar = JsonConvert.DeserializeObject<LogicModelParams>(jsonText);
                    }
                    ParamBuffer.dict.TryAdd(GJPDFirstFullName, GJPDfirstPar.CloneResult());
                    // Pruning runs only when the reference file was not cached and the cache holds
                    // more than CachedMinute * 3 entries, e.g. 31 with the default 10. It removes
                    // keys whose name time is older than DateTime.Now minus CachedMinute, not
                    // dateTime, and keys without a parsable time.
                    if (ParamBuffer.dict.Count > CachedMinute * 3)
                    {
                        foreach (string key in ParamBuffer.dict.Keys.ToList())
                        {
                            DateTime dateTime2 = getTimeByFileName(key);
                            if (dateTime2 < DateTime.Now.AddMinutes(-CachedMinute)) ParamBuffer.dict.TryRemove(key, out var removedValue);
                        }
                    }
                }
                // The host-specific variable is preferred; without an entry for hostID the
                // OFunction variable is used.
                GJPDfirstPar.dict_ID.TryGetValue(hostID, out variable variable);
                if (variable == null)
                {
                    variable = GJPDfirstPar.OFunction.variable;
                }
                dict dic = new dict();
                dic.LoadFromString(variable.objListString);
                // Baseline pump statuses that every other file must match exactly to be kept.
                ScadaPumpStatus = getScadaPumpStatusList(dic);
            }
            else
            {
                return new DataTable();
            }
            // Each file is handled in its own try block, so a file that fails to load, lacks a key
            // or a column is logged and skipped, and the loop goes on.
            for (int i = 0; i < cachedGJPDFiles.Count; i++)
            {
                string file = cachedGJPDFiles[i];

                LogicModelParams par = null;

                try
                {
                    // Holds the first five values in dic's enumeration order: indices 0–2 become
                    // the point, and 0, 1, 3 and 4 feed the pressure check.
                    double[] doubles = new double[5];
                    List<double> ScadaPumpStatus2 = null;
                    string fileFullName = new System.IO.FileInfo(file).Name;
                    if (ParamBuffer.dict.ContainsKey(fileFullName))
                    {
                        par = ParamBuffer.dict[fileFullName];
                    }
                    else
                    {
                        // Read as the reference file is: compressed first, then plain JSON.
                        try
                        {
                            par = MessageCompressHelper.ReadCompressedBase64FromFile<LogicModelParams>(file);
                        }
                        catch
                        {
                            var jsonText = File.ReadAllText(file);
                            par = JsonConvert.DeserializeObject<LogicModelParams>(jsonText);
                        }
                        ParamBuffer.dict.TryAdd(fileFullName, par.CloneResult());
                    }

                    par.dict_ID.TryGetValue(hostID, out variable variable);
                    if (variable == null)
                    {
                        variable = par.OFunction.variable;
                    }
                    dict dic = new dict();
                    dic.LoadFromString(variable.objListString);

                    // 确保DataTable具有所有必要的列
                    foreach (var kvp in dic)
                    {
                        // Columns are added before the row is judged, so a skipped file can still
                        // add columns.
                        if (!dt.Columns.Contains(kvp.Key)) dt.Columns.Add(kvp.Key, typeof(double));
                    }
                    // 添加新行
                    DataRow newRow = dt.NewRow();
                    DateTime time = getTimeByFileName(fileFullName);
                    newRow["时间"] = time;

                    // 填充新行
                    int j = 0;
                    foreach (var kvp in dic)
                    {
                        newRow[kvp.Key] = kvp.Value;
                        if (j < doubles.Length) doubles[j] = kvp.Value;
                        j++;
                    }
                    ScadaPumpStatus2 = getScadaPumpStatusList(dic);
                    bool same = true;
                    // Statuses are compared by index in the order getScadaPumpStatusList builds;
                    // one difference skips the file through continue before it reaches the table.
                    for (int i2 = 0; i2 < ScadaPumpStatus.Count; i2++)
                    {
                        if (ScadaPumpStatus2[i2] != ScadaPumpStatus[i2]) { same = false; break; }
                    }
                    if (!same) continue;
                    // && binds tighter than ||: a row is kept if it is the last file and no row
                    // was kept yet, or if "福永目标" is below 4000 and the pressure check passes. The
                    // first case means a matching last file still yields one row.
                    if (i == cachedGJPDFiles.Count - 1 && dt.Rows.Count == 0 || ((double)newRow["福永目标"] < 4000 && 水泵未变化时水厂压力变化是否正常(doubles, int.Parse(newRow["开关量维度值"].ToString()))))
                    {
                        // rowIndex is taken before Rows.Add, so it equals the index the new row
                        // gets and later points back to it.
                        points.Add(new PointF3D(doubles[0], doubles[1], doubles[2], dt.Rows.Count));
                        if (cachedGJPDInputFiles.Count != 0) 
                        {
                            // The input file is the one with the result file's name, so a result
                            // without its input gets none. The clipboard and dialog paths fill no
                            // input files, so these columns are absent there.
                            newRow["接口文件"] = cachedGJPDInputFiles.Find(f => Path.ChangeExtension(f, ".json") == file);
                            newRow["结果文件"] = cachedGJPDFiles[i];
                        }
                        dt.Rows.Add(newRow);
                    }
                }
                catch (Exception ex)
                {
                    Log.Add(file + "：" + ex.Message);
                }
            }
            // "标记" is added after all value columns, so it follows them.
            dt.Columns.Add("标记");
            if (cachedGJPDInputFiles.Count != 0)
            {
                // Moving 结果文件 to the end and then 接口文件 leaves the order: 时间, values, 标记, 结果文件,
                // 接口文件.
                dt.Columns["结果文件"].SetOrdinal(dt.Columns.Count - 1);
                dt.Columns["接口文件"].SetOrdinal(dt.Columns.Count - 1);
            }
            if (points.Count() > 0)
            {
                List<PointF3D> filteredPoints = points;
                // Clustering first keeps the largest group of points lying within distance 1 of a
                // group's first point. The spread filter then runs SetsNumber times on what
                // remains, and the best row is the survivor with the smallest summed distance to
                // the others.
                filteredPoints = calcFilterPointsBySets(filteredPoints, 1);
                for (int i = 0; i < SetsNumber; i++) 
                    filteredPoints = calcFilterPoints(filteredPoints, Threshold);
                var minDistancePoint = calcMinPoint(filteredPoints);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Every row starts as "×"; survivors are then cleared and the best one gets
                    // "√".
                    dt.Rows[i]["标记"] = "×";
                }
                foreach (var v in filteredPoints)
                {
                    dt.Rows[v.rowIndex]["标记"] = "";
                }
                dt.Rows[minDistancePoint.rowIndex]["标记"] = "√";
                ValidNum = filteredPoints.Count;
                return dt;
            }
            return new DataTable();
        }

        /// <summary>
        /// Ten values, five per plant in pump order 1#–5#; the order matters because the lists are
        /// compared by index.
        /// </summary>
        private static List<double> getScadaPumpStatusList(dict di)
        {
            List<double> returnValue = new List<double>();
            returnValue.Add(di["凤凰水厂1#泵状态_SCADA"]);
            returnValue.Add(di["凤凰水厂2#泵状态_SCADA"]);
            returnValue.Add(di["凤凰水厂3#泵状态_SCADA"]);
            returnValue.Add(di["凤凰水厂4#泵状态_SCADA"]);
            returnValue.Add(di["凤凰水厂5#泵状态_SCADA"]);
            returnValue.Add(di["立新水厂1#泵状态_SCADA"]);
            returnValue.Add(di["立新水厂2#泵状态_SCADA"]);
            returnValue.Add(di["立新水厂3#泵状态_SCADA"]);
            returnValue.Add(di["立新水厂4#泵状态_SCADA"]);
            returnValue.Add(di["立新水厂5#泵状态_SCADA"]);
            return returnValue;
        }

        /// <summary>
        /// Always true when 开关量 is nonzero. Otherwise it fails when index 0 minus 3 and index 1
        /// minus 4 have opposite signs and either difference times 101.972 exceeds 1.2. Example:
        /// 0.30−0.28 = 0.02 gives 2.04 &gt; 1.2, and 0.25−0.26 = −0.01 gives a negative product, so
        /// the result is false.
        /// </summary>
        static bool 水泵未变化时水厂压力变化是否正常(double[] doubles,int 开关量)
        {
            if (开关量 != 0) return true;
            double dis1 = doubles[0] - doubles[3];
            double dis2 = doubles[1] - doubles[4];
            if (dis1 * dis2 < 0 && (Math.Abs(dis1) * 101.972 > 1.2 || Math.Abs(dis2) * 101.972 > 1.2)) return false;
            return true;
        }

        static DateTime getTimeByFileName(string filename)
        {
            // An existing path is cut to its name; a path that does not exist is split whole, so
            // '_' in its directories shifts the parts.
            if(File.Exists(filename))filename = new System.IO.FileInfo(filename).Name;
            string dateFormat = "yyyy'年'MM'月'dd'日'HH'时'mm'分'";
            // The third '_'-separated part of the file name holds the Chinese date format. A name
            // with fewer parts, or a part that fails to parse, gives DateTime.MinValue, which falls
            // outside the window.
            DateTime.TryParseExact(filename.Split('_').ElementAtOrDefault(2), dateFormat, null, System.Globalization.DateTimeStyles.None, out DateTime dateTime);
            return dateTime;
        }

        /// <summary>
        /// Reads the "接口文件" path of the chosen view row. A file read error leaves the method; only
        /// JSON that does not deserialize returns null.
        /// </summary>
        public static WdnmoParam GetWdnmoParam(DataView dv, int bestRowIndex)
        {
            int count = dv.Count - 1;
            var value = (double)dv[bestRowIndex][3];
            string inputFile = dv[bestRowIndex]["接口文件"].ToString();
            string txt = File.ReadAllText(inputFile);
            try
            {
                var result = JsonConvert.DeserializeObject<WdnmoParam>(txt);
                return result;
            }
            catch
            {
                return null;
            }
        }
        #region 计算择优算法
        /// <summary>
        /// Single greedy pass: each point joins the first set whose first point lies within maxDis,
        /// or starts a new set. The largest set wins, with ties going to the later set because of
        /// &lt;=. Example with x at 0, 0.8 and 1.5: 0.8 joins 0, 1.5 starts its own set, and {0,
        /// 0.8} is returned.
        /// </summary>
        private static List<PointF3D> calcFilterPointsBySets(List<PointF3D> points, double maxDis)
        {
            var allsets = new List<List<PointF3D>>();

            foreach (var point in points)
            {
                bool added = false;
                foreach (var set in allsets)
                {
                    if (CalculateDistance(set[0], point) <= maxDis)
                    {
                        set.Add(point);
                        added = true;
                        break;
                    }
                }

                if (!added)
                {
                    allsets.Add(new List<PointF3D> { point });
                }
            }

            var filteredPoints = new List<PointF3D>();
            foreach (var set in allsets)
            {
                if (filteredPoints.Count <= set.Count) filteredPoints = set;
            }
            return filteredPoints;
        }

        /// <summary>
        /// Each point's score is its summed distance to the others; points scoring above mean +
        /// k·std are dropped. Example: sums 2, 2, 2, 8 give a mean of 3.5 and a std of about 2.60;
        /// with k = 0.5 the threshold is about 4.80 and the point with 8 is dropped. With k ≥ 0 at
        /// least one point stays, since the smallest sum never exceeds the mean.
        /// </summary>
        private static List<PointF3D> calcFilterPoints(List<PointF3D> points, double k)
        {
            List<double> average = new List<double>();
            foreach (var point in points)
            {
                double sum = 0;
                foreach (var v in points)
                {
                    if (point != v)
                    {
                        double distance = CalculateDistance(point, v);
                        sum += distance;
                    }
                }
                average.Add(sum);
            }
            double avg = average.Average();
            double std = CalculateStandardDeviation(average);
            double threshold = avg + k * std;
            var filteredPoints = new List<PointF3D>();
            for (int i = 0; i < points.Count; i++)
            {
                if (average[i] <= threshold) filteredPoints.Add(points[i]);
            }
            return filteredPoints;
        }
        /// <summary>
        /// Picks the point with the smallest summed distance; LastIndexOf makes ties go to the
        /// later point, and a single point is returned as is.
        /// </summary>
        private static PointF3D calcMinPoint(List<PointF3D> points)
        {
            List<double> average = new List<double>();
            foreach (var point in points)
            {
                double sum = 0;
                foreach (var v in points)
                {
                    if (point != v)
                    {
                        double distance = CalculateDistance(point, v);
                        sum += distance;
                    }
                }
                average.Add(sum);
            }
            int i = average.LastIndexOf(average.Min());
            var minDistancePoint = points[i];
            return minDistancePoint;
        }

        private static double CalculateDistance(PointF3D point1, PointF3D point2)
        {
            double distance = Math.Sqrt(Math.Pow(point1.x - point2.x, 2) + Math.Pow(point1.y - point2.y, 2) + Math.Pow(point1.z - point2.z, 2));
            return distance;
        }

        private static double CalculateStandardDeviation(List<double> values)
        {
            double avg = values.Average();
            double sumOfSquaresOfDifferences = values.Sum(val => Math.Pow(val - avg, 2));
            // Divides by the count, giving the population standard deviation.
            double stdev = Math.Sqrt(sumOfSquaresOfDifferences / values.Count);
            return stdev;
        }
        #endregion

        #region 方案生成指令
        /// <summary>
        /// Called only with nonzero values here, so a positive value gives "开启".
        /// </summary>
        private static string getOptString(double x)
        {
            if (x < 0) return "关闭"; else return "开启";
        }
        public static string getOrderTxt(DataView dv, int bestRowIndex)
        {
            // A negative index means no row is chosen, and null is returned.
            if (bestRowIndex < 0) return null;
            int count = dv.Count - 1;
            double value = (double)dv[bestRowIndex][3];
            string openOrClose = value > 0 ? "开启" : "关闭";
            int value2 = (int)Math.Abs(value);
            int value3 = value2 / 100;
            string lx = value3 <= 5 ? "立新" : "凤凰";
            int jh = value3 > 5 ? value3 - 5 : value3;
            string ssWaterSource = "";
            string fhWaterSource = "";
            DateTime now = DateTime.Now;
            string ssPumpOn = "";
            string ssPumpChange = "";
            string fhPumpOn = "";
            string fhPumpChange = "";
            for (int i = 1; i <= 5; i++)
            {
                double num = 0;
                // Pump entries append "i#" only when the cell equals exactly 1.
                if ((num = (double)dv[bestRowIndex][15 + i]) == 1) ssPumpOn += $"{i}#";
                if ((num = (double)dv[bestRowIndex][20 + i]) == 1) fhPumpOn += $"{i}#";
                if ((num = (double)dv[bestRowIndex][5 + i]) == 1) ssPumpChange += $"{i}#";
                if ((num = (double)dv[bestRowIndex][10 + i]) == 1) fhPumpChange += $"{i}#";
                // Water-source entries append for any nonzero cell, with the sign choosing the
                // word: cells 0, −1, 0, 2, 0 give "关闭2#开启4#", prefixed later with the plant name.
                if ((num = (double)dv[bestRowIndex][25 + i]) != 0) ssWaterSource += $"{getOptString(num)}{i}#";
                if ((num = (double)dv[bestRowIndex][30 + i]) != 0) fhWaterSource += $"{getOptString(num)}{i}#";
            }
            if (ssWaterSource != "") ssWaterSource = "立新" + ssWaterSource;
            if (fhWaterSource != "") fhWaterSource = "凤凰" + fhWaterSource;
            // Column positions are fixed: 1 and 2 hold the recommended pressures, 3 the change
            // code, 4 and 5 the current pressures, 6–10 and 11–15 the changed pumps, 16–20 and
            // 21–25 the running pumps, 26–30 and 31–35 the water sources, and 36–39 the flows.
            // Current values are read from the last view row, count; recommended ones from the
            // best row.
            string outputString = $"{now:HH:mm}\r\n方案内容：\r\n"
                + $"\uF0B2\t当前运行方案：\r\n立新：{ssPumpOn} 出厂压力：{dv[count][4]:0.000}MPa 出厂流量：{dv[count][38]:0}m³/h\r\n凤凰：{fhPumpOn} 出厂压力：{dv[count][5]:0.000}MPa 出厂流量：{dv[count][39]:0}m³/h\r\n"
                + $"\uF0B2\t推荐方案：\r\n立新：{ssPumpChange} 出厂压力：{dv[bestRowIndex][1]:0.000}MPa 出厂流量：{dv[bestRowIndex][36]:0}m³/h\r\n凤凰：{fhPumpChange} 出厂压力：{dv[bestRowIndex][2]:0.000}MPa 出厂流量：{dv[bestRowIndex][37]:0}m³/h\r\n{ssWaterSource}{fhWaterSource}\r\n";
            // Strips leading and trailing '\n' characters first, then spaces.
            outputString = outputString.Trim('\n').Trim(' ');
            return outputString;
        }

        /// <summary>
        /// Posts {"text": txt} to each ';'-separated address in turn. The first non-success status
        /// returns its ReasonPhrase and skips the remaining addresses; null means all succeeded.
        /// .Result blocks the caller, and a failed request surfaces as an exception.
        /// </summary>
        public static string SendOrder(string txt)
        {
            // 创建一个对象，格式：{"text": txt}
            var data = new
            {
                text = txt
            };

            // 手动序列化对象为JSON字符串
            string jsonData = JsonConvert.SerializeObject(data);

            if (url == null) return "url is null";
            foreach (var url2 in url.Split(';'))
            {
                using (HttpClient client = new HttpClient())
                {
                    // 设置HTTP请求头
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // 创建POST请求的内容
                    HttpContent content = new StringContent(jsonData, Encoding.UTF8, "application/json");

                    // 发送POST请求并获取响应
                    HttpResponseMessage response = client.PostAsync(url2, content).Result;

                    // 检查响应是否成功
                    if (!response.IsSuccessStatusCode)
                    {
                        // 处理错误情况
                        return response.ReasonPhrase;
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Pairs an input file path with a result file path.
        /// </summary>
        public class Files
        {
            public string inputFile;
            public string file;
        }
    }
}
