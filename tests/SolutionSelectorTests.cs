/*
 * Writes scheme files into a result folder and runs SolutionSelector on them. Each scheme is a
 * .json LogicModelParams whose variable carries the 41 values as dict JSON, paired with an .input
 * WdnmoParam, and both names carry the time to the minute. GetBestSolutionDict collects the
 * schemes in a window before a fixed moment into a table, which getOrderTxt and GetWdnmoParam then
 * read by row. ParamBuffer.dict and GlobalPath.Path are static, so NewResultFolder resets both
 * before each test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json;
using Xunit;

namespace Hydro.CommonBase.Tests
{
    public class SolutionSelectorTests
    {
        /// <summary>
        /// A fixed moment is passed in so the time window does not depend on the clock.
        /// </summary>
        static readonly DateTime Now = new DateTime(2024, 1, 31, 8, 10, 0);

        // the 41 values of a scheme in column order: 1-2 recommended pressures, 3 change code,
        // 4-5 current pressures, 6-15 changed pumps, 16-25 running pumps, 26-35 water sources,
        // 36-39 flows, then 福永目标 and 开关量维度值
        static string[] Keys()
        {
            var keys = new List<string> { "立新推荐压力", "凤凰推荐压力", "变化码", "立新压力", "凤凰压力" };
            foreach (var group in new[] { "立新变化", "凤凰变化", "立新水厂{0}#泵状态_SCADA", "凤凰水厂{0}#泵状态_SCADA", "立新水源", "凤凰水源" })
                for (int i = 1; i <= 5; i++) keys.Add(group.Contains("{0}") ? string.Format(group, i) : group + i);
            keys.AddRange(new[] { "立新推荐流量", "凤凰推荐流量", "立新流量", "凤凰流量", "福永目标", "开关量维度值" });
            return keys.ToArray();
        }

        static double[] Scheme(double lx, double fh, double code, double lxNow = -1, double fhNow = -1)
        {
            var v = new double[41];
            // A negative current pressure means "same as recommended".
            v[0] = lx; v[1] = fh; v[2] = code; v[3] = lxNow < 0 ? lx : lxNow; v[4] = fhNow < 0 ? fh : fhNow;
            v[11] = 1;                  // 凤凰 2# changes
            v[15] = v[16] = v[22] = 1;  // 立新 1# 2# and 凤凰 3# run
            v[25] = -1;                 // 立新 water source 1# closes
            // Recommended flows 1000 and 2000, current flows 1100 and 2100, and 福永目标 100; the
            // order text prints the current flows and, for the chosen scheme, the recommended
            // ones.
            v[35] = 1000; v[36] = 2000; v[37] = 1100; v[38] = 2100; v[39] = 100;
            return v;
        }

        static void Write(string dir, int minute, double[] values, int id = 7)
        {
            // Values are stored under Keys() in column order, and their JSON text becomes
            // objListString of a variable with ID 7, placed in 变量 or, for any other id, as the
            // objective's variable.
            var d = new dict();
            var keys = Keys();
            for (int i = 0; i < keys.Length; i++) d[keys[i]] = values[i];
            var m = new LogicModelParams { OFunction = new OBJFunction() };
            var v = new variable { ID = 7, objListString = d.ToString() };
            if (id == 7) m.变量.Add(v); else m.OFunction.variable = v;
            m.buildDict();
            var name = Path.Combine(dir, $"R_1_2024年01月31日08时{minute:00}分_{minute}");
            File.WriteAllText(name + ".json", JsonConvert.SerializeObject(m));
            File.WriteAllText(name + ".input", JsonConvert.SerializeObject(new WdnmoParam { Period = minute }));
        }

        static string NewResultFolder()
        {
            // Results cached in the shared ParamBuffer by an earlier test would otherwise be
            // reused.
            ParamBuffer.dict.Clear();
            GlobalPath.Path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            return GlobalPath.resultPath;
        }

        [Fact]
        public void Best_scheme_is_chosen_and_turned_into_an_order()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The files live only in dir, and the selector finds them through the folder named in
            // UserPath.ini.
            File.WriteAllText(NewResultFolder() + "UserPath.ini", dir);
            Write(dir, 2, Scheme(0.30, 0.31, 700));
            Write(dir, 3, Scheme(0.33, 0.29, 700, 0.30, 0.30));  // pressures move apart by 3 m: refused
            var own = Scheme(0.31, 0.31, 700); own[35] = 1200; own[36] = 2200;  // its own recommended flows
            Write(dir, 4, own);
            var far = Scheme(0.31, 0.31, 700); far[39] = 5000;   // 福永目标 too high: refused
            Write(dir, 5, far);
            Write(dir, 6, Scheme(0.32, 0.31, 700));
            Write(dir, 7, Scheme(0.31, 0.31, 0));                // another cluster: ×
            var other = Scheme(0.31, 0.31, 700); other[17] = 1;  // other SCADA pump states: skipped
            Write(dir, 8, other);
            Write(dir, 9, Scheme(0.31, 0.32, 700));
            Write(dir, 0, Scheme(0.31, 0.31, 700));              // 08:00 is the window's edge
            File.WriteAllText(Path.Combine(dir, "R_1_2024年01月31日08时01分_1.input"), "{}");  // a run with no result
            var dt = SolutionSelector.GetBestSolutionDict(false, "10,3,2", 7, out int valid, Now);
            // Minutes 3 and 5 are refused, 8 is skipped and 1 has no result, so 0, 2, 4, 6, 7 and
            // 9 remain in time order.
            Assert.Equal(new[] { 0, 2, 4, 6, 7, 9 }, dt.Rows.Cast<DataRow>().Select(r => ((DateTime)r["时间"]).Minute));
            // Minute 4 is marked best (√) and minute 7 is marked ×.
            Assert.Equal("|√||×|", string.Join("|", dt.Rows.Cast<DataRow>().Select(r => r["标记"]).Skip(1)));
            // valid counts every row but the × one: 6 − 1 = 5.
            Assert.Equal(5, valid);
            // After the first 42 columns (the 41 values plus 时间) come the mark and the two file
            // paths.
            Assert.Equal(new[] { "标记", "结果文件", "接口文件" }, dt.Columns.Cast<DataColumn>().Skip(42).Select(c => c.ColumnName));

            int best = dt.Rows.IndexOf(dt.Rows.Cast<DataRow>().Single(r => (string)r["标记"] == "√"));
            // The current plan comes from the running pumps and current pressures and flows; the
            // recommendation comes from the changed pumps and recommended values, and the −1 water
            // source adds "立新关闭1#".
            var order = SolutionSelector.getOrderTxt(dt.DefaultView, best);
            Assert.EndsWith("方案内容：\r\n\uF0B2\t当前运行方案：\r\n立新：1#2# 出厂压力：0.310MPa 出厂流量：1100m³/h\r\n凤凰：3# 出厂压力：0.320MPa 出厂流量：2100m³/h\r\n"
                + "\uF0B2\t推荐方案：\r\n立新： 出厂压力：0.310MPa 出厂流量：1200m³/h\r\n凤凰：2# 出厂压力：0.310MPa 出厂流量：2200m³/h\r\n立新关闭1#\r", order);
            // A row index of −1 gives null.
            Assert.Null(SolutionSelector.getOrderTxt(dt.DefaultView, -1));
            Assert.Equal(4, SolutionSelector.GetWdnmoParam(dt.DefaultView, best).Period);
        }

        [Fact]
        public void Objective_variable_holds_the_values_and_a_short_config_keeps_defaults()
        {
            var dir = NewResultFolder();
            // Passing 0 puts the values in the objective's variable, and the selector below asks
            // for ID 99, which no 变量 holds.
            Write(dir, 7, Scheme(0.31, 0.31, 0), 0);
            Write(dir, 8, Scheme(0.31, 0.31, 700), 0);
            Write(dir, 9, Scheme(0.31, 0.32, 700), 0);
            // a name with no time in it is left out
            File.WriteAllText(Path.Combine(dir, "notes.json"), "{}");
            // DefaultOptions is global, so it is restored in finally; the contractless resolver
            // serialises LogicModelParams without MessagePack attributes.
            var options = MessagePackSerializer.DefaultOptions;
            try
            {
                // the files before the reference one are stored compressed
                MessagePackSerializer.DefaultOptions = ContractlessStandardResolver.Options;
                // The 07 and 08 files are overwritten in compressed form, so one read mixes
                // compressed and plain JSON files.
                foreach (var file in new[] { 7, 8 }.Select(minute => Path.Combine(dir, $"R_1_2024年01月31日08时0{minute}分_{minute}.json")))
                    MessageCompressHelper.SaveCompressedBase64ToFile(JsonConvert.DeserializeObject<LogicModelParams>(File.ReadAllText(file)), file);
                for (int run = 0; run < 2; run++)
                {
                    // 3 minutes back from 08:10 and default threshold and passes; a second run reads the cache
                    var dt = SolutionSelector.GetBestSolutionDict(false, "3", 99, out int valid, Now);
                    // Minute 7 (code 0) is ×, 8 is unmarked and 9 is best, the same on both runs.
                    Assert.Equal("×||√", string.Join("|", dt.Rows.Cast<DataRow>().Select(r => r["标记"])));
                    Assert.Equal(2, valid);
                }
            }
            finally { MessagePackSerializer.DefaultOptions = options; }
            // An hour later no file falls in the window, so the table has no columns and valid is
            // 0.
            var none = SolutionSelector.GetBestSolutionDict(false, "10", 99, out int zero, Now.AddHours(1));
            Assert.Empty(none.Columns);
            Assert.Equal(0, zero);
        }

        [Fact]
        public void Automatic_choice_by_write_time_pairs_each_result_with_its_input()
        {
            var dir = NewResultFolder();
            // Minutes are written out of order, and every file's write time is set one minute
            // before Now so each falls inside the window.
            foreach (int minute in new[] { 9, 4, 6 })
            {
                Write(dir, minute, Scheme(0.31, 0.31, 700));
                foreach (var file in Directory.GetFiles(dir, $"*_{minute}.*"))
                    File.SetLastWriteTime(file, Now.AddMinutes(-1));
            }
            // the input of 08:04 was written before the window opened; 08:06 has none
            File.SetLastWriteTime(Path.Combine(dir, "R_1_2024年01月31日08时04分_4.input"), Now.AddMinutes(-30));
            File.Delete(Path.Combine(dir, "R_1_2024年01月31日08时06分_6.input"));
            DataTable dt;
            // With the first argument true a question box appears, and the timer answers Yes on
            // it.
            using (var timer = new Timer { Interval = 100 })
            {
                // answers 是 (automatic) in place of a person
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.DialogResult = DialogResult.Yes; };
                timer.Start();
                dt = SolutionSelector.GetBestSolutionDict(true, "10,3,2", 7, out int valid, Now);
            }
            // Rows still come out sorted by time: 4, 6, 9.
            Assert.Equal(new[] { 4, 6, 9 }, dt.Rows.Cast<DataRow>().Select(r => ((DateTime)r["时间"]).Minute));
            foreach (DataRow r in dt.Rows)
                Assert.Equal(((DateTime)r["时间"]).Minute == 6 ? null : Path.ChangeExtension((string)r["结果文件"], ".input"), r["接口文件"] as string);
        }

        [Fact]
        public void SendOrder_posts_the_text_to_each_url_until_one_fails()
        {
            // Binding port 0 and releasing it yields a free port for the HttpListener.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var bodies = new List<string>();
            // A background loop records the path and body of each request and answers 500 only for
            // /bad.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var ctx = listener.GetContext();
                    using (var reader = new StreamReader(ctx.Request.InputStream)) bodies.Add(ctx.Request.Url.AbsolutePath + " " + reader.ReadToEnd());
                    ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/bad" ? 500 : 200;
                    ctx.Response.Close();
                }
            });
            try
            {
                SolutionSelector.url = null;
                // With no url set SendOrder returns the text "url is null" and sends nothing.
                Assert.Equal("url is null", SolutionSelector.SendOrder("x"));
                SolutionSelector.url = $"http://127.0.0.1:{port}/a;http://127.0.0.1:{port}/b";
                // URLs are split on ";" and posted in order, each with the body {"text": …}; null
                // means every post succeeded.
                Assert.Null(SolutionSelector.SendOrder("开启 1#"));
                Assert.Equal(new[] { "/a {\"text\":\"开启 1#\"}", "/b {\"text\":\"开启 1#\"}" }, bodies);
                SolutionSelector.url = $"http://127.0.0.1:{port}/bad;http://127.0.0.1:{port}/c";
                // The failing /bad returns its status description and stops the loop, so /c is
                // never called and only one more body is recorded.
                Assert.Equal("Internal Server Error", SolutionSelector.SendOrder("y"));
                Assert.Equal(3, bodies.Count);
            }
            finally { listener.Stop(); }
        }
    }
}
