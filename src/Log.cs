/*
 * Buffers timed text entries in memory, one buffer per channel name, and writes each channel to
 * its own file under a relative Log directory. While Enable is false, Add records nothing and
 * Output writes nothing. Add also tracks the last entry time at each nesting level, per name.
 * Output rewrites each file from its whole buffer and rolls the buffer over once it passes
 * LengthLimit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Hydro.CommonBase
{
    /// <summary>
    /// 轻量级记录
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 上限
        /// </summary>
        public static int LengthLimit = 1000 * 100;
        /// <summary>
        /// 是否启用
        /// </summary>
        public static bool Enable = false;
        /// <summary>
        /// 是否有新增内容
        /// </summary>
        public static bool isAdded = false;
        /// <summary>
        /// 锁
        /// </summary>
        public static object lockObj = new object();
        /// <summary>
        /// 记录
        /// </summary>
        static Dictionary<string, StringBuilder> sbs = new Dictionary<string, StringBuilder>();
        /// <summary>
        /// 最后刷新时间
        /// </summary>
        public static string lastTime = DateTime.Now.ToString("HH:mm:ss");
        /// <summary>
        /// 时间
        /// </summary>
        static Dictionary<string, List<DateTime>> ts =new Dictionary<string, List<DateTime>>();
        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="mode">0-默认,1-开始,2结束</param>
        /// <param name="level">0-默认,其他层级</param>
        public static void Add(string txt,string name= "default", int mode = 0,  int level = 0 )
        {
            // Add, Output, Clear and OpenFile enumerate or change the same dictionaries, each
            // under lockObj.
            if (!Enable) return;
            lock (lockObj)
            {
                isAdded = true;
                if (!sbs.ContainsKey(name))
                {
                    sbs.Add(name, new StringBuilder());
                    ts.Add(name, new List<DateTime>() { DateTime.Now });
                }
                var now = DateTime.Now;
                var tmpTime = now.ToString("HH:mm:ss");
                // lastTime is shared by all names, so a time-of-day header is inserted whenever
                // the second has changed since the previous entry on any channel.
                var cn = "";
                if (tmpTime != lastTime)
                {
                    cn = "\r\n" + tmpTime;
                }
                var prefix = "";
                // Pads ts[name] so each level up to this one has a slot; a new slot starts at
                // DateTime.MinValue and is raised to its parent level's time, so the first deeper
                // entry measures from the last entry above it.
                for (int l = 1; l <= level; l++)
                {
                    prefix += "\t";
                    if (ts[name].Count < l + 1) ts[name].Add(new DateTime());
                    if (ts[name][l] < ts[name][l - 1]) ts[name][l] = ts[name][l - 1];

                }
                var end = "";
                if (mode == 1) end = "{";
                else if (mode == 2) { end = "}\r\n>"; }
                else if (level == 0) { end = ":"; }
                // The elapsed milliseconds since the previous entry at this level come first,
                // landing right after that entry's text: level-0 entries at .100 and .350 put
                // "(250)" before the second one's line. A new channel's first entry measures from
                // the channel's creation.
                sbs[name].Append(string.Format("({0})\r\n{1}{2}{3}{4}\t{5}\t", (now - ts[name][level]).TotalMilliseconds, cn, end, prefix, now.ToString("fff"), txt));
                lastTime = tmpTime;
                ts[name][level] = now;
            }
        }
        /// <summary>
        /// 清除
        /// </summary>
        public static void Clear()
        {
            lock (lockObj)
            {
                sbs.Clear();
                ts.Clear();
            }
        }

        /// <summary>
        /// 输出
        /// </summary>
        public static void Output()
        {
            if (!Enable) return;
            lock (lockObj)
            {


                foreach (var name in sbs.Keys)
                {
                    var a = (name == "default" ? "" : name);
                    // The default channel writes Log\log_.lua, others Log\log_<name>.lua, relative
                    // to the working directory.
                    var tmp = Path.Combine("Log\\", "log_" + a + ".lua");
                    if (!Directory.Exists("Log\\")) Directory.CreateDirectory("Log\\");
                    StreamWriter sw = null;
                    try
                    {
                        // Overwrites the file with the full buffer each time.
                        sw = new StreamWriter(tmp);
                        sw.WriteLine(sbs[name].ToString());
                        sw.Close();
                        // Past LengthLimit characters, the file just written is copied to a
                        // timestamped backup and the buffer is emptied, so the main file restarts
                        // with new entries.
                        if (sbs[name].Length > LengthLimit)
                        {
                            if (File.Exists(tmp)) File.Copy(tmp, Path.Combine("Log\\", "log_" + a + "_bk_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".lua"), true);
                            sbs[name].Clear();
                        }
                    }
                    catch
                    {
                        // An I/O error on one channel is swallowed and the loop moves on to the
                        // next.
                        if (sw != null) sw.Close();
                    }
                }
            }

        }

        /// <summary>
        /// 打开文件
        /// </summary>
        public static void OpenFile()
        {
            string[] names;
            // Keys are copied under the lock so files are launched without holding it; launch
            // errors are ignored.
            lock (lockObj) names = sbs.Keys.ToArray();
            foreach (var name in names)
            {
                 var a = (name == "default" ? "" : name);
                var tmp = Path.Combine("Log\\", "log_" + a + ".lua");
                try
                {
                    System.Diagnostics.Process.Start(tmp);
                }
                catch
                {
                }
              
            }
        }
    }
}
