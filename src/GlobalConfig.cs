/*
 * Holds application-wide settings in one object reached through the static Instance property.
 * Plain properties carry their defaults. Ext is parsed on demand from the ExtJson string.
 * saveSettings maps string keys to SaveSettings objects, whose length and range lists can be
 * edited as delimited text through string properties marked up for a property grid.
 */
using Hydro.CommonBase;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Hydro.CommonBase
{
    public class GlobalConfig
    {
        /// <summary>
        /// Stays null until some code assigns it; nothing here creates an instance.
        /// </summary>
        public static GlobalConfig Instance { get; set; }
        /// <summary>
        /// 模型id
        /// </summary>
        public string ModelObjectID{get;set;}
        /// <summary>
        /// 原模型路径
        /// </summary>
        public string ModelFilePath { get; set; } = "";
        /// <summary>
        /// 共享/或独占盘
        /// </summary>
        public bool ShareAllDisk { get; set; } = true;
        /// <summary>
        /// 共享/独占盘列表
        /// </summary>
        public List<string> ShareDiskList { get; set; } = new List<string>();
        /// <summary>
        /// 截屏延迟时间
        /// </summary>
        public int PrintScreenDelayTime { get; set; } = 2;
        /// <summary>
        /// 是否启动加密视频
        /// </summary>
        public bool ISencryption { get; set; } = false;
        /// <summary>
        /// 主窗体是否显示在图标栏
        /// </summary>
        public bool ShowTaskBar {get;set;} = false;
        /// <summary>
        /// 额外配置
        /// </summary>
        public string ExtJson { get; set; } = "";
        /// <summary>
        /// 额外配置
        /// </summary>
        private CalcExt _ext;

        public CalcExt Ext
        {
            get
            {
               // ExtJson is deserialized once, on the first read, and the result is cached in
               // _ext, so later changes to ExtJson are not seen; when deserialization yields null,
               // a fresh CalcExt is cached instead.
               return _ext ?? (_ext= JsonConvert.DeserializeObject<CalcExt>(ExtJson) ?? new CalcExt());
            }
        }
        /// <summary>
        /// 是否强制附加到会话0
        /// </summary>
        public bool ConnectSession0   { get; set; } = false ;
        /// <summary>
        /// 闪存设置
        /// </summary>
        public Dictionary<string, SaveSettings>  saveSettings { get; set; } = new Dictionary<string, SaveSettings>();
        
    }
    public class SaveSettings 
    {
        public List<int> Length_Ds = null;
        /// <summary>
        /// COUNT_D and SumLength return -1 while Length_Ds is null; for "3,5,8" they give 3 and 16.
        /// </summary>
        public int COUNT_D { get { return Length_Ds == null ? -1 : Length_Ds.Count; } }
        public int SumLength { get { int sumLength; if (Length_Ds == null) return -1; else { sumLength = 0; Length_Ds.ForEach(d => sumLength += d); return sumLength; } } }
        /// <summary>
        /// 一组自然数值，表示每一位向量的二进制长度，用“,”隔开
        /// </summary>
        [System.ComponentModel.Category("2、存储")]
        [System.ComponentModel.Description("一组自然数值，表示每一位向量的二进制长度，用“,”隔开")]
        [System.ComponentModel.DisplayName("4、长度组")]
        public string str_list_Length
        {
            get { if (Length_Ds == null) return null; else return string.Join(",", Length_Ds); }
            // The new list is assigned only after every item parses, so input such as "3,x" or an
            // empty string throws inside the try, is swallowed, and leaves the previous Length_Ds
            // unchanged; null is ignored.
            set { try { if (value == null) return; Length_Ds = value.Split(',').ToList().Select(n => int.Parse(n)).ToList(); } catch { } }
        }

        /// <summary>
        /// Edited as text through str_list_Range: "1,2|0.3,0.4" becomes DRange(1,2) and
        /// DRange(0.3,0.4) and reads back in the same form, using the current culture; a piece with
        /// fewer than two numbers keeps the old list, and numbers past the second are ignored.
        /// </summary>
        public List<DRange> list_Range = null;
        /// <summary>
        /// 一组Range值，表示每一位向量的范围，举例：1,2|2,3|0.3,0.4
        /// </summary>
        [System.ComponentModel.Category("2、存储")]
        [System.ComponentModel.Description("一组Range值，表示每一位向量的范围，举例：1,2|2,3|0.3,0.4")]
        [System.ComponentModel.DisplayName("5、范围组")]
        public string str_list_Range { get { if (list_Range == null) return null; else return string.Join("|", list_Range.Select(n => string.Format("{0},{1}", n.Min, n.Max))); } set { try {if (value==null) return; list_Range = value.Split('|').ToList().Select(n => new DRange(double.Parse(n.Split(',')[0]), double.Parse(n.Split(',')[1]))).ToList(); } catch { } } }
        public ConcurrentDictionary<ulong, double> saveDatas = null;
        public string savePath = null;
    }
}
