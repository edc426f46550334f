/*
 * Defines the data shared by a genetic-algorithm solver: run settings, shared queues, search
 * requests, time points and model variables. GeneticParams carries the run options, callbacks, a
 * Db connection, a Quene of collections shared between threads, and a GlobalConfig read from the
 * MyConfig table. WdnmoParam describes one search request as ScadaPoints plus a Period, and turns
 * them into search windows, a text key or a result map. LogicModelParams groups variables by role
 * and builds name and ID lookups over the combined set. Each variable computes its value lazily
 * through GetValue and GetCalcValue, and caches it in CalcValue until the cache is cleared.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using Dapper;
using AForge.Genetic;
using Hydro.CommonBase.Properties;
using MathNet.Numerics.Interpolation;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;



namespace Hydro.CommonBase
{
    /// <summary>
    /// Holds a three-dimensional point together with the row it came from. The only constructor
    /// sets all four fields.
    /// </summary>
    class PointF3D
    {
        public double x;
        public double y;
        public double z;
        public int rowIndex = 0;
        public PointF3D(double x, double y, double z, int rowIndex)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.rowIndex = rowIndex;
        }
    }
    public static class ToDictionaryExtentions
    {
        /// <summary>扩展方法 ToDictionary</summary>
        /// <typeparam name="TElement">Type of the elements of source</typeparam>
        /// <typeparam name="TKey">Type of the key (for mapping)</typeparam>
        /// <typeparam name="TValue">Type of the value (for mapping)</typeparam>
        /// <param name="source">原始 IEnumerable</param>
        /// <param name="keyGetter">Function to extract a key from an element</param>
        /// <param name="valueGetter">Function to extract a value from an element</param>
        /// <returns>Dictionary that maps keys to values</returns>
        public static ConcurrentDictionary<TKey, TValue> ToDictionaryEx<TElement, TKey, TValue>(this IEnumerable<TElement> source, Func<TElement, TKey> keyGetter, Func<TElement, TValue> valueGetter)
        {
            // Keeps the first value seen for each key and skips later elements with the same key.
            // Example: keys a, b, a with values 1, 2, 3 give {a:1, b:2}. A null key makes
            // ContainsKey throw ArgumentNullException.
            ConcurrentDictionary<TKey, TValue> dict = new ConcurrentDictionary<TKey, TValue>();
            foreach (TElement item in source)
            {
                TKey key = keyGetter(item);

                // Checking before TryAdd means valueGetter is never called for a duplicate key.
                // TryAdd alone would also reject the duplicate, but only after the value had been
                // computed.
                if (dict.ContainsKey(key))
                {
                    continue;
                }
                dict.TryAdd(key, valueGetter(item));
            }

            return dict;
        }
    }

    /// <summary>
    /// A closed interval from Min to Max. Nothing here enforces Min &lt;= Max; callers check
    /// isValid.
    /// </summary>
    [Serializable]
    public class DRange
    {
        public DRange()
        {
        }
        public DRange(double min, double max)
        {
            this.Min = min;
            this.Max = max;
        }
        public double Min { get; set; }
        public double Max { get; set; }
        /// <summary>
        /// Comes out negative when Min &gt; Max, which is the same case isValid reports as false.
        /// </summary>
        public double Length { get { return this.Max - this.Min; } }
        /// <summary>
        /// Both ends are included. Example: for [2, 5], the values 2 and 5 are inside and 5.01 is
        /// not.
        /// </summary>
        public bool IsInside(double x)
        {
            return (x >= this.Min) && (x <= this.Max);
        }



        /// <summary>
        /// Returns the smallest range that covers both inputs, gap included. Example: [0, 1] and
        /// [3, 4] give [0, 4], which contains 2 although neither input does. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public static DRange Union(DRange a, DRange b)
        {
            var range = new DRange(Math.Min(a.Min, b.Min), Math.Max(a.Max, b.Max));
            return range;
        }
        /// <summary>
        /// A zero-length range (Min == Max) counts as valid.
        /// </summary>
        public bool isValid { get { return this.Min <= this.Max; } }
    }

    /// <summary>
    /// 求解完成、出错和进度报告的回调
    /// </summary>
    public delegate void FinishEvent(object sender);
    /// <summary>
    /// 设置求解变量的回调
    /// </summary>
    public delegate void SetEvent(object sender);

    public class GeneticParams
    {
        /// <summary>
        /// A counter shared by every instance. GeneticParams(int) takes its current value as the ID
        /// and then increments it, so IDs run 0, 1, 2 in construction order.
        /// </summary>
        static int Count;

        /// <summary>
        /// 正常加载时,为null.重新加载时,带入原始异步的solutionDBHelper
        /// </summary>
        public object SolutionDBHelper = null;


        /// <summary>
        /// 是否需要显示一些Output信息
        /// </summary>
        public bool isNeedOutput = true;
        /// <summary>
        /// 用于返回 多解 结果.
        /// </summary>
        public List<double> list_BestEnerge,
             list_AvgHz;


        /// <summary>
        /// 求解范围
        /// </summary>
        public List<DRange> ranges;
        public List<int> DLengths;
        public List<double?> accuracys;

        /// <summary>
        /// 用于返回 试算变量
        /// </summary>
        public double[] list_AtemtpArr;
        /// <summary>
        /// 求解的字符串用于保存 及恢复
        /// </summary>
        public string SolutionSaveName;


        public int populationSize, iterations, populationSize_full, iterations_full;


        public int selectionMethod, optimizationMode;
        /// <summary>
        /// 是否强制计算
        /// </summary>
        public bool 强制重计算;

        public double CurrentTotalDemand = -1;

        public int iterations_min;
        /// <summary>
        /// 多解  的冗余设计参数
        /// </summary>
        public double accuracyNum;

        /// <summary>
        /// 最大允许子线程数
        /// </summary>
        public int MaxRobot, RuningRobot;

        /// <summary>
        /// 本线程求解的标识,记录是哪个函数调用 
        /// </summary>
        public int num = 0;

        /// <summary>
        /// 用于实时返回一些参数,不含worker信息
        /// </summary>
        public double BestOptValue;

        /// <summary>
        /// 出水总量的差值
        /// </summary>
        public DRange tolerance;

        /// <summary>
        /// 求解完成调用
        /// </summary>
        public FinishEvent onFinished;
        /// <summary>
        /// 求解中出现错误调用
        /// </summary>
        public FinishEvent onError;
        /// <summary>
        /// 报告求解进度调用
        /// </summary>               
        public FinishEvent onReportProgress;

        /// <summary>
        /// 程序中的求解代码,继续主程序执行
        /// </summary>
        public SetEvent setVars;

        /// <summary>
        /// Db 链接类
        /// </summary>
        public Db Db;
        /// <summary>
        /// 全局配置类
        /// </summary>
        public GlobalConfig GlobalConfig;
        /// <summary>
        /// 队列类
        /// </summary>
        public Quene Quene;

        /// <summary>
        /// 层级
        /// </summary>
        public int Level;

        /// <summary>
        /// ID编码
        /// </summary>
        public int ID;
        /// <summary>
        /// 初始类加载函数,必须步骤
        /// </summary>
        /// <param name="Level"></param>
        public GeneticParams(int Level)
        {
            this.Level = Level;
            // The ID is read before the increment, so the first instance gets 0.
            ID = Count;
            Count++;
        }
        /// <summary>
        /// Writes a Db, a fresh Quene and a GlobalConfig into gParam first, then copies those
        /// references here, so gParam and the new object share them. Level and ID are copied from
        /// gParam rather than drawn from the counter.
        /// </summary>
        public GeneticParams(string ConfigPath, GeneticParams gParam)
        {
            // The replacement instance is only a local value, so the caller never sees it. It
            // still uses up one counter value.
            if (gParam == null) gParam = new GeneticParams(0);
            this.Level = gParam.Level;
            this.ID = gParam.ID;
            // An existing Db is reused. Init runs only when ConfigPath is non-empty, so an empty
            // path leaves that Db as it was.
            if (gParam.Db == null) gParam.Db = new Db();
            if (!string.IsNullOrEmpty(ConfigPath))
                gParam.Db.Init(ConfigPath);

            Db = gParam.Db;

            // The previous queue is disposed first, which clears and nulls its collections. Any
            // other holder of that old Quene will see it empty.
            if (gParam.Quene != null) gParam.Quene.Dispose();
            gParam.Quene = new Quene();
            Quene = gParam.Quene;
            // Dapper returns null when MyConfig has no GlobalConfig row. The null becomes the JSON
            // text "null", which deserializes to null and then falls back to a default
            // GlobalConfig; a stored JSON null is handled the same way.
            var strJson = gParam.Db.Connection.QueryFirstOrDefault<string>("SELECT FValue FROM MyConfig WHERE FKey='GlobalConfig'");
            gParam.GlobalConfig = JsonConvert.DeserializeObject<GlobalConfig>(strJson ?? "null") ?? new GlobalConfig();
            GlobalConfig = gParam.GlobalConfig;
        }

        /// <summary>
        /// Db must be set when this is called, and it is null afterwards. onFinished, onError,
        /// Quene and GlobalConfig are left as they are.
        /// </summary>
        public void Dispose()
        {
            this.onReportProgress = null;
            this.Db.Close();
            Db = null;
        }
    }

    /// <summary>
    /// Holds one solution: its demand, the trial vector, the iteration count and the objective
    /// value. arrayTryValue stays null until it is assigned.
    /// </summary>
    public class Result
    {
        public float Demand;
        public double[] arrayTryValue = null;
        public int it_Times = 0;
        public double ObjFunctionValue;
        public Result()
        { }
    }

    /// <summary>
    /// Bundles the collections that solver threads share for one run. None of them is created here,
    /// so each starts as null until a caller assigns it.
    /// </summary>
    public class Quene
    {
        /// <summary>
        /// 查找请求队列
        /// </summary>
        public Queue<WdnmoParam> RequestQueues;
        /// <summary>
        /// 已经查找完成队列
        /// </summary>
        public HashSet<Guid> RequestFinished;
        /// <summary>
        /// 计算结果HASH 线程间读取
        /// </summary>
        public Dictionary<ulong, double> ResultHash;

        /// <summary>
        /// 层级
        /// </summary>
        public int Level;

       

        /// <summary>
        /// 响应队列.未用到
        /// </summary>
        public Dictionary<Guid, double?> ResultDictionary;
        /// <summary>
        /// 客户端直接存的值,目前用于查询电费
        /// </summary>
        public Dictionary<Guid, ChromosomeBase> ResultChrome;
        /// <summary>
        /// 搜索模式下寻找最优 
        /// </summary>
        public double BestResult = double.MaxValue;

        /// <summary>
        /// 任务队列
        /// </summary>
        public List<calcParam> MissionQuene;

        /// <summary>
        /// 任务队列计数值.
        /// </summary>
        public int MissionQueneCount;


        /// <summary>
        /// 爬坡搜索 每小时模式系数的参考起始时间.
        /// </summary>
        public DateTime ScadaTime;

        /// <summary>
        /// 时间点模式系数.如果是爬坡搜索,TimePoints是一个24长度的数组.
        /// </summary>
        public List<TimePoint> TimePoints;



        /// <summary>
        /// Clears each collection before nulling the field, so code still holding a reference to
        /// the same collection also sees it empty. Fields that are already null are skipped, so a
        /// second call does nothing more. BestResult, MissionQueneCount, Level and ScadaTime are
        /// not reset.
        /// </summary>
        public void Dispose()
        {
            if (this.RequestQueues != null)
            {
                this.RequestQueues.Clear();
                this.RequestQueues = null;
            }
            if (this.RequestFinished != null)
            {
                this.RequestFinished.Clear();
                this.RequestFinished = null;
            }
            if (this.ResultHash != null)
            {
                this.ResultHash.Clear();
                this.ResultHash = null;
            }
            if (this.ResultDictionary != null)
            {
                this.ResultDictionary.Clear();
                this.ResultDictionary = null;
            }
            if (this.ResultChrome != null)
            {
                this.ResultChrome.Clear();
                this.ResultChrome = null;
            }
            if (this.MissionQuene != null)
            {
                this.MissionQuene.Clear();
                this.MissionQuene = null;
            }
            if (TimePoints != null)
            {
                TimePoints.Clear();
                TimePoints = null;
            }

        }
    }

    /// <summary>
    /// One search request. Its key is the scada target points plus Period, and its outcome comes
    /// back through ResultPoints and Fitness.
    /// </summary>
    [Serializable]
    public class WdnmoParam
    {

        /// <summary>
        /// 程序运行参数
        /// </summary>
        public List<PointF>  results;

        /// <summary>
        /// 用于搜索工况里,完成对应搜索范围内的所有解的搜索.需要统计这些解的需水量和.
        /// </summary>
        public double DistriDemand;

        /// <summary>
        /// 标识ID
        /// </summary>
        public Guid ID;

        /// <summary>
        /// 结果事件  代码执行中有数据的写入和对象的替换
        /// </summary>
        public FinishEvent onFinish;

        /// <summary>
        /// 爬坡搜索的 起始时间
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime bn;
        /// <summary>
        /// Wraps the private field bn, which is hidden from the debugger view.
        /// </summary>
        public DateTime time { get { return this.bn; } set { this.bn = value; } }

        /// <summary>
        /// 搜索的目的参数.用于请求状态的key查找.一共包含3部分
        /// scada点
        /// 时段点
        /// period
        /// </summary>

        public List<TimePoint> ScadaPoints { get; set; } = new List<TimePoint>();
        public ConcurrentDictionary<string, TimePoint> dict_Scada_key = null;
        public List<TimePoint> ConfigPoints { get; set; } = new List<TimePoint>();
        /// <summary>
        /// 变化给时间
        /// </summary>
        public int Period { get; set; } = 0;

        /// <summary>
        /// 返回的结果参数
        /// scada点Pattern 的结果
        /// 变量定义的结果
        /// 中间变量的结果                
        /// </summary>
        public List<TimePoint> ResultPoints { get; set; } = new List<TimePoint>();

        /// <summary>
        /// 目标函数的结果
        /// </summary>
        public double Fitness = -1;

        public string ErrorMessage { get; set; } = null;

        /// <summary>
        /// 是否　分工况细致搜索,细致搜索是网格编码　和该工况同组串搜所
        /// </summary>
        public bool fullSearchMode = false;

        /// <summary>
        /// 是否需要在中止后,即时输出结果
        /// </summary>
        public bool isNeedOutPut = false;

        /// <summary>
        /// 运行次数
        /// </summary>
        public int RunTimes = 0;

        /// <summary>
        /// 转为搜索哈希Key字典
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, double[]> ToSearchDict()
        {
            // Maps each scada key to a window centred on its Value whose total width is
            // SearchRange, and adds a "period" window of ±8 around Period. Example: Value 10 with
            // SearchRange 4 gives [8, 12], and Period 12 gives [4, 20]. When a key repeats, the
            // later point overwrites the earlier one.
            Dictionary<string, double[]> dict = new Dictionary<string, double[]>();

            foreach (var item in ScadaPoints)
            {
                if (!dict.ContainsKey(item.Key)) dict.Add(item.Key, new double[] { item.Value - item.SearchRange / 2.0, item.Value + item.SearchRange / 2.0 });
                else dict[item.Key] = new double[] { item.Value - item.SearchRange / 2.0, item.Value + item.SearchRange / 2.0 };
            }
            // A scada point whose Key is "period" gets replaced here by the Period window, because
            // the else branch overwrites the entry.
            if (!dict.ContainsKey("period")) dict.Add("period", new double[] { this.Period - 8, this.Period + 8 });
            else dict["period"] = new double[] { this.Period - 8, this.Period + 8 };
            return dict;
        }
        /// <summary>
        /// 转为搜索哈希String
        /// </summary>
        /// <returns></returns>
        public string ToSearchSring()
        {
            // Writes one "key<TAB>value" line per scada key, plus one for period, in dictionary
            // enumeration order. When a key repeats, the last value is kept.
            Dictionary<string, double> dict = new Dictionary<string, double>();

            foreach (var item in ScadaPoints)
            {
                if (!dict.ContainsKey(item.Key)) dict.Add(item.Key, item.Value);
                else dict[item.Key] = item.Value;
            }
            // Unlike ToSearchDict and ToResultDict, a scada point keyed "period" wins here,
            // because Period is added only when that key is absent.
            if (!dict.ContainsKey("period")) dict.Add("period", Period);

            var sb = new System.Text.StringBuilder();

            foreach (var item in dict)
            {
                // double.ToString() follows the current culture, so the decimal separator in this
                // text depends on it.
                sb.AppendLine((item.Key + "\t" + item.Value.ToString()));
            }

            return sb.ToString();

        }

        /// <summary>
        /// 转为结果哈希
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, double> ToResultDict()
        {
            // Merges the scada targets, the period and the saved result points into one map.
            // Result points are added last, so a SaveKey equal to a scada key or "period"
            // overwrites that entry.
            Dictionary<string, double> dict = new Dictionary<string, double>();

            foreach (var item in ScadaPoints)
            {
                if (!dict.ContainsKey(item.Key)) dict.Add(item.Key, item.Value);
                else dict[item.Key] = item.Value;
            }
           
            if (!dict.ContainsKey("period")) dict.Add("period", Period);
            else dict["period"] = Period;

            foreach (var item in ResultPoints)
            {
                // Keeps only result points that are flagged for saving and whose SaveKey passes
                // the name check. All others are dropped without notice.
                if (!item.isNeedtoSave) continue;
                if (!CheckExpandoVariableName(item.SaveKey))
                {
                    continue;
                }
                if (!dict.ContainsKey(item.SaveKey))
                {
                    dict.Add(item.SaveKey, item.Value);
                }
                else dict[item.SaveKey] = item.Value;
            }
            return dict;
        }

        /// <summary>
        /// Accepts identifier-like names: "flow_1" and "_x" pass, while "1flow", "a-b", the empty
        /// string and null fail. In .NET, \w also matches Unicode letters and digits, so non-ASCII
        /// characters after the first one are accepted.
        /// </summary>
        private bool CheckExpandoVariableName(string name)
        {
            if (name == null) return false;
            // 这是一个简单的正则表达式,确保名字以字母开头,并且只包含字母、数字和下划线
            string pattern = @"^[a-zA-Z_]\w*$";
            return System.Text.RegularExpressions.Regex.IsMatch(name, pattern);
        }

        /// <summary>
        /// Clears the lists in place instead of nulling them, so the object stays usable
        /// afterwards. dict_Scada_key and the scalar fields are not touched.
        /// </summary>
        public void Dispose()
        {
            results?.Clear();
            ScadaPoints?.Clear();
            ConfigPoints?.Clear();
            ResultPoints?.Clear();
            onFinish = null;
        }

    }

    /// <summary>
    /// Pairs a trial vector and its chromosome with the settings to apply. setVars starts as an
    /// empty list, not null.
    /// </summary>
    public class calcParam
    {

        public double[] vars;

        public Guid ID;

        public IChromosome chromosome;

        public List<SetVar> setVars = new List<SetVar>();


    }
    public class SetVar
    {
        /// <summary>
        /// NAME
        /// </summary>
        public string ID;

        public bool isNode = true;

        public int type;
        public float value;

        public SetVar(string ID, bool isNode, int type, float value)
        {
            this.ID = ID;
            this.isNode = isNode;
            this.type = type;
            this.value = value;
        }
    }

    /// <summary>
    /// 设定值的计算方式
    /// </summary>
    public enum SettingCalcType
    {
        /// <summary>
        /// Add is the only mode, and it is TimePoint's default CType.
        /// </summary>
        Add
    }

    [Serializable]
    public class TimePoint
    {
        public string Name;
        /// <summary>
        /// 搜索的key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 目标模式系数
        /// </summary>
        public double Value { get; set; }
        public double[] Pattern { get; set; } = null;
        public string ModelObjectID { get; set; }

        public DateTime ValueTime { get; set; }

        public SettingCalcType CType { get; set; } = SettingCalcType.Add;
        /// <summary>
        /// 搜索范围
        /// </summary>
        public double SearchRange = 0;

        public bool isNeedtoSave = false;
        /// <summary>
        /// 需要保存的变量名称
        /// </summary>
        public string SaveKey = null;
        /// <summary>
        /// Produces Name, the bracketed Key and Value separated by tabs, e.g. "P1\t[k1]\t0.8".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}\t[{1}]\t{2}", Name, Key, Value);
        }
        public TimePoint() { }
        public TimePoint(string key, double value)
        {
            this.Key = key;
            this.Value = value;
        }
    }

    [Serializable]
    public class LogicModelParams
    {
        /// <summary>
        /// 求解编码
        /// </summary>
        public System.Guid ID = new Guid();
        /// <summary>
        /// Excluded from serialization by [NonSerialized], so it must be rebuilt with buildDict
        /// after data is loaded. dict_ID is not excluded.
        /// </summary>
        [NonSerialized] public Dictionary<string, variable> dict_Name;
        public Dictionary<int, variable> dict_ID;

        /// <summary>
        /// Builds a new list on every read from 变量, 初始条件, 下阶段条件 and 表达式, in that order. Editing the
        /// returned list does not change the model.
        /// </summary>
        public 
        List<variable> 接口变量 {
            get
            {
                List<variable> lstVars = new List<variable>();
                lstVars.AddRange(变量);
                lstVars.AddRange(初始条件);
                lstVars.AddRange(下阶段条件);

                lstVars.AddRange(表达式);
                return lstVars;
            }
        }

        /// <summary>
        /// Only the initial and next-stage conditions, again as a new list on each read.
        /// </summary>
        public List<variable> 设定变量
        {
            get
            {
                List<variable> lstVars = new List<variable>();
           

           
                lstVars.AddRange(初始条件);
                lstVars.AddRange(下阶段条件);
           
                return lstVars;
            }
        }

        /// <summary>
        /// Rebuilt on every read. 水量分配变量 and 预处理插件 are not included, so buildDict never indexes
        /// them. The objective's variable is appended last, and only when it exists.
        /// </summary>
        public List<variable> 变量全集
        {
            get
            {
                List<variable> lstVars = new List<variable>();


                lstVars.AddRange(初始条件);
                lstVars.AddRange(下阶段条件);
                lstVars.AddRange(变量);
                lstVars.AddRange(试算变量);
                lstVars.AddRange(集合);
                lstVars.AddRange(表达式);
                lstVars.AddRange(约束变量);
            
                if (OFunction?.variable != null) lstVars.Add(OFunction.variable);
                return lstVars;
            }
        }

        /// <summary>
        /// 建立字典
        /// </summary>
        public void buildDict()
        {
            // Both maps are rebuilt from scratch. The first variable with a given name or ID wins,
            // in 变量全集 order; for example, an initial condition shadows an expression with the same
            // ID. Variables with a null or empty name are left out of dict_Name but are still
            // indexed by ID.
            dict_Name = new Dictionary<string, variable>();
            dict_ID = new Dictionary<int, variable>();

            this.变量全集.ForEach(vv =>
            {
                if (!string.IsNullOrEmpty(vv.Name) && !dict_Name.ContainsKey(vv.Name)) dict_Name.Add(vv.Name, vv);
            });

            // 变量全集 is built a second time here, because the property returns a fresh list on each
            // read.
            this.变量全集.ForEach(vv =>
            {
                if (!dict_ID.ContainsKey(vv.ID)) dict_ID.Add(vv.ID, vv);
            });
        }

        /// <summary>
        /// clone一个新的值,带有结果
        /// </summary>
        /// <returns></returns>
        public LogicModelParams CloneResult()
        {
            // Copies only ID, CalcValue, LogicValue and objListString into new variable objects.
            // Names are not copied, so the clone's dict_Name ends up empty. 预处理插件, 时间刻度, results
            // and ChildParam are not carried over.
            LogicModelParams param_new = new LogicModelParams();

            初始条件.ForEach(v => param_new.初始条件.Add(new variable() { ID = v.ID, CalcValue = v.CalcValue, LogicValue = v.LogicValue,objListString=v.objListString }));
            下阶段条件.ForEach(v => param_new.下阶段条件.Add(new variable() { ID = v.ID, CalcValue = v.CalcValue, LogicValue = v.LogicValue, objListString = v.objListString }));

            约束变量.ForEach(v => param_new.约束变量.Add(new variable() { ID = v.ID, CalcValue = v.CalcValue, LogicValue = v.LogicValue, objListString = v.objListString }));
            试算变量.ForEach(v => param_new.试算变量.Add(new variable() { ID = v.ID, CalcValue = v.CalcValue, LogicValue = v.LogicValue, objListString = v.objListString }));
            水量分配变量.ForEach(v => param_new.水量分配变量.Add(new variable() { ID = v.ID, CalcValue = v.CalcValue, LogicValue = v.LogicValue, objListString = v.objListString }));
            变量.ForEach(v => param_new.变量.Add(new variable() { ID = v.ID, CalcValue = v.CalcValue, LogicValue = v.LogicValue, objListString = v.objListString }));
            集合.ForEach(v => param_new.集合.Add(new variable() { ID = v.ID, CalcValue = v.CalcValue, LogicValue = v.LogicValue, objListString = v.objListString }));
            表达式.ForEach(v => param_new.表达式.Add(new variable() { ID = v.ID, CalcValue = v.CalcValue, LogicValue = v.LogicValue, objListString = v.objListString }));
         
            // OFunction must be non-null at this point. Its value and a slim copy of its variable
            // are carried over; its other fields keep their defaults.
            param_new.OFunction = new OBJFunction();
            param_new.OFunction.value = OFunction.value;
            param_new.OFunction.variable = OFunction.variable == null ? null : new variable() { ID = OFunction.variable.ID, CalcValue = OFunction.variable.CalcValue, LogicValue = OFunction.variable.LogicValue, objListString = OFunction.variable.objListString };
          
            // After this rebuild, dict_ID points at the slim copies, not at the source variables.
            param_new.buildDict();

            return param_new;
        }

        public List<variable> 集合 = new List<variable>();

       

        public List<variable> 初始条件 = new List<variable>();

   
        public List<variable> 下阶段条件 = new List<variable>();

        public List<variable> 约束变量 = new List<variable>();



        public List<variable> 试算变量 = new List<variable>();
        /// <summary>
        /// 水量分配
        /// </summary>
        public List<variable> 水量分配变量 = new List<variable>();

        public List<variable> 变量 = new List<variable>();
       


        public List<variable> 表达式 = new List<variable>();
        /// <summary>
        /// 预处理插件
        /// </summary>
        public List<variable> 预处理插件 = new List<variable>();
        public OBJFunction OFunction;

        /// <summary>
        /// Excluded from serialization. It starts as an empty map on construction.
        /// </summary>
        [NonSerialized] public Dictionary<string, childSolutionParam> ChildParam = new Dictionary<string, childSolutionParam>();

        public EN_Times 时间刻度;


        public List<System.Drawing.PointF> results = new List<PointF>();

        public int times;
    }

    public class childSolutionParam
    {
        public WdnmoParam wParam;

        public List<variable> childVars_In;
        public List<variable> childVars_Out;
        public string childSaveName;
        public variable childFitness_Out;
    }

    public class EN_Times
    {
        public int duration;

        public int step;

        public int Ntimes;
    }

    [Serializable]
    public class variable
    {
        public int maxTimes = 1;

        /// <summary>
        /// The variables this one depends on, read by Level. Null means it has no dependencies.
        /// </summary>
        [NonSerialized]
        public List<variable> Vars = null;

        public int ID;
        public String modelObjectID;

        public String Name;
        public Nullable<double> accuracy = null;

        public int modelIndex = 0;

        public bool isNode;

        public dynamic Type=null;
        public dynamic resultType = null;

        /// <summary>
        /// 求解范围
        /// </summary>
        public DRange doubleRange;

        public Nullable<double> LogicValue = null;
        public double[] LogicPattern = null;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        Nullable<double> bq = null;
        /// <summary>
        /// A write-only setter that locks on the variable, matching the lock GetValue takes before
        /// it reads CalcValue for 子方案值 and 目标函数 variables. The CalcValue property itself takes no
        /// lock.
        /// </summary>
        public double CalcValue_Set { set { lock(this) { this.CalcValue = value; } } }
        public Nullable<double> CalcValue { get { return bq; } set { bq = value; } }
        public double[] CalcValue_Arr = null;
        public int 小数位数 = 3;
        /// <summary>
        /// 关联模型对象高程 未使用
        /// </summary>
        public double elevation = -9099; //高程.11.20断开模型是 不需要高程值,-9099无效值标志

        public int sort = 0;


        #region Manager定义
        public String expressString = null;
        public String expressType;

        public string childSolution = "";
        public string childTag = "";
        public string childType = "传入";
        #endregion

        #region 求解类型

        public String defineType;
        #endregion

        #region 指标类型
        public String IndicatorType;
        #endregion
        public double SearchRange = -1;
        public int ObjType;

        public bool isNeedToSave = false;
        /// <summary>
        /// 需要保存的变量名称
        /// </summary>
        public string SaveKey = null;

        public string logicType;

        public bool virturl = false;
        [NonSerialized]
        public object Eval = null;
        /// <summary>
        /// 记录初始值..变化量则被带入
        /// </summary>
        public double CalcValue_Init;

        public string objListString;

        /// <summary>
        /// 当前子表达式级数.
        /// </summary>
        private int _level = 0;
        /// <summary>
        /// GetValue returns this in place of a missing LogicValue for input-type variables.
        /// </summary>
        public double ErrNum = -9999999;

        /// <summary>
        /// GetCalcValue chooses its branch by index into this list, so the order of the three
        /// entries matters.
        /// </summary>
        public static List<string> listUsedInitValue = new List<string>() { "初始计算值", "变化值", "绝对变化值" };

        /// <summary>
        /// Variables whose expressType is in this list are read from LogicValue rather than
        /// computed. 定义值 appears twice, which does not affect the IndexOf tests.
        /// </summary>
        public static List<string> list_输入值 = new List<string>() { "基准值(界面)", "定义值", "基准值(接口)", "定义值" };

        public static List<string> listUsedScadaValue = new List<string>() { "定义值", "基准值(接口)" };

        public static List<string> list_接口输出值 = new List<string>() { "表达式计算", "计算值", "变化值", "初始计算值", "子方案值" };

        public static List<string> list_接口输入值 = new List<string>() { "基准值(接口)", "模式系数(接口)" };

        public static List<string> list_NoNeedModelIndex = new List<string>() { "基准值(界面)", "定义值", "基准值(接口)", "模式系数(界面)", "模式系数(接口)" };

        /// <summary>
        /// 计算前
        /// 计算时级数.用以排序.计算完毕消除.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public int Level
        {
            get
            {
                // Depth in the dependency tree: 1 when there are no Vars, otherwise one more than
                // the deepest dependency. Example: A depends on B and B on C, with C having no
                // Vars, gives C=1, B=2, A=3. The first result is cached in _level, and a computed
                // level is never 0, so later changes to Vars are not reflected. Vars must not form
                // a cycle, because each level is found by recursion.
                if (_level != 0) return _level;

                int level = 1;
                if (Vars != null)
                {
                    foreach (variable v in Vars)
                    {
                        if (level < v.Level + 1) level = v.Level + 1;
                    }
                }
                _level = level;
                return _level;
            }
        }

        public int VirtualClassIndex = 0;
        public string obj_Best;

        public override string ToString()
        {
            // Shows CalcValue when it is set and LogicValue otherwise, e.g. "[Q1]12.5". When both
            // are null, nothing follows the name, because a null Nullable formats as an empty
            // string.
            var obj = this.CalcValue != null ? this.CalcValue : this.LogicValue;
            return "[" + Name + "]" + obj.ToString();

        }

        public Nullable<double> GetLogicValue()
        {

            if (this.LogicValue != null) return Convert.ToDouble(this.LogicValue);
            else return null;
        }

        /// <summary>
        /// 获取单次时刻的结果值
        /// </summary>
        /// <param name="GetCalcValue"></param>
        /// <returns></returns>
        public double GetValue(Func<variable, double> GetCalcValue = null, int? period = 0, bool is清除缓存 = false)
        {

            // Chooses the source by expressType. 子方案值 and 目标函数 read the stored CalcValue under a
            // lock and throw if it is unset. Types not in list_输入值 go through GetCalcValue, which
            // computes and caches. Input types return LogicValue, or ErrNum when it is null.
            variable v = this;
            double _v;
            if (v.expressType == "子方案值" || v.expressType == "目标函数")
            {
                lock (v)
                {
                    if (v.CalcValue is null) throw new Exception("异常");
                    _v = (double)v.CalcValue;
                }
            }
            else if (variable.list_输入值.IndexOf(v.expressType) < 0)
            {

                // The callback, period and cache flag are passed through unchanged; GetCalcValue
                // does not use period.
                _v = v.GetCalcValue(GetCalcValue, period, is清除缓存);
            }
            else
            {
                var logic = v.GetLogicValue();

                if (logic is null) _v = ErrNum;
                else _v = v.GetLogicValue() ?? ErrNum;
            }

            return _v;

        }

        /// <summary>
        /// 获取计算值,按表达式类型处理初始值和变化值
        /// </summary>
        /// <param name="GetCalcValue"></param>
        /// <returns></returns>
        public double GetCalcValue(Func<variable, double> GetCalcValue = null, int? period = 0, bool is清除缓存 = false)
        {
            // With is清除缓存 set, the cached value is dropped and recomputed. Otherwise a cached
            // CalcValue returns at once, so the callback runs at most once per cached value.
            if (is清除缓存) this.CalcValue = null;
            else if (this.CalcValue != null) return (double)this.CalcValue;

            double result;
            // 初始计算值 returns the stored initial value. 变化值 returns the callback result minus
            // CalcValue_Init, 绝对变化值 returns the absolute difference, and any other type returns
            // the raw callback result. Example: callback 7.5 with CalcValue_Init 10 gives -2.5 for
            // 变化值 and 2.5 for 绝对变化值.
            if (expressType == listUsedInitValue[0])
            {
                result = CalcValue_Init;
            }
            else if (expressType == listUsedInitValue[1])
            {
                // Inside this method, GetCalcValue names the delegate parameter, not the method.
                // It must be non-null for every branch except the first.
                result = GetCalcValue(this) - CalcValue_Init;
            }
            else if (expressType == listUsedInitValue[2])
            {
                result = GetCalcValue(this) - CalcValue_Init;
                if (result < 0) result *= -1;
            }
            else
            {
                result = GetCalcValue(this);
            }
            // Every result is cached here, including the 初始计算值 case.
            this.CalcValue = result;
            return result;
        }

        /// <summary>
        /// 获取显示值
        /// </summary>
        /// <returns></returns>
        public double[] GetShowValue_Arr()
        {
            // Both branches return CalcValue_Arr, so the expressType test does not change the
            // result.
            if (variable.list_输入值.IndexOf(this.expressType) < 0)
                return CalcValue_Arr;
            else  return CalcValue_Arr;

        }

        /// <summary>
        /// 获取显示值字符串
        /// </summary>
        /// <returns></returns>
        public string GetShowValue(bool showString =false)
        {
            // Input-type variables show LogicValue and all others show CalcValue. The value is
            // rounded to 小数位数 places, or shown as "-" when it is null.
            var temp = variable.list_输入值.IndexOf(this.expressType) < 0 ? this.CalcValue : this.LogicValue;

            var str = temp != null ? Math.Round(double.Parse(temp.ToString()), this.小数位数).ToString() : "-";
            // With showString set, obj_Best is appended in brackets when present. Otherwise a
            // "|colour" suffix is added: White for computed values, Blue for input values.
            // Example: CalcValue 3.14159 with 3 places gives "3.142|White".
            if (showString)
            {
                if (!string.IsNullOrEmpty(obj_Best))
                {
                    str += " [" + obj_Best + "]";
                }
            }
            else
            {
                // Type is dynamic and must be non-null here. For "initstatus" in any letter case,
                // the text becomes 关|Yellow when the value is 0 and 开|DarkGreen otherwise,
                // including when the value is null, since a null compared to 0 is false.
                if (this.Type.ToString().ToLower() == "initstatus")
                {

                    str = temp == 0 ? "关|Yellow" : "开|DarkGreen";
                }
                else
                {
                    str += variable.list_输入值.IndexOf(this.expressType) < 0 ? "|White" : "|Blue";

                }
            }
            return str;
        }

    }



    /// <summary>
    /// An objective definition: its text forms, option flags, a tolerance range and the variable
    /// that holds its value. eval is excluded from serialization.
    /// </summary>
    [Serializable]
    public class OBJFunction
    {

        public string Text_origin;
        public string Text_change;
        public string Text;
        public bool isUseOriginValue = false;
        public Nullable<bool> isUseExpression = true;
        public bool isUseScadaValue = false;

        public string ExpressType;

        public string Name;
        public double value;

        public DRange tolerance;
        public variable variable;

        public List<variable> paramVariables;

        public List<double> paramValues;

        [NonSerialized]
        public object eval;
    }
}
