/*
 * Holds the settings for one calculation run as mutable members with defaults. These cover
 * population and iteration counts, a thread limit, and flags for storage, enumeration,
 * hydrodynamic or water-quality calculation, logging and command sending. The rest are
 * water-distribution parameters and linked child solutions. No member checks or relates the
 * values, so each setting stands alone and callers must keep combinations consistent.
 */
using System.Windows.Forms;
using Hydro.CommonBase;

namespace Hydro.CommonBase
{
    public class CalcExt
    {
        /// <summary>
        /// 计算参数
        /// </summary>
        public int populationNum { get; set; } = 50;
        /// <summary>
        /// Iteration count that pairs with populationNum; the _full pair below starts from the same
        /// defaults, 50 and 20, but is set separately.
        /// </summary>
        public int iterationNum { get; set; } = 20;
        public int populationNum_full { get; set; } = 50;
        public int iterationNum_full { get; set; } = 20;
        public int iterationNum_Min { get; set; } = 1;
        public int MaxThread { get; set; } = 4;
        public int MultiTimes { get; set; } = 0;
        public bool ShowOnlyBest { get; set; } = true;
        /// <summary>
        /// 计算结束后优化策略集
        /// </summary>
        public bool 是否优选方案 { get; set; } = true;
        /// <summary>
        /// 列存数据库存储
        /// </summary>
        public bool 启用数据库存储 { get; set; } = false;
        /// <summary>
        /// 列存内存存储
        /// </summary>
        public bool 启用内存存储 { get; set; } = false;
        /// <summary>
        /// 遍历枚举所有情况
        /// </summary>
        public bool 是否枚举 { get; set; } = false;
        /// <summary>
        /// 水动力调度计算
        /// </summary>
        public bool isWaterModelCalc { get; set; } = true;
        /// <summary>
        /// 水质调度计算
        /// </summary>
        public bool isQualityCalc { get; set; } = false;
        /// <summary>
        /// 显示详细计算日志
        /// </summary>
        public bool 显示详细日志 { get; set; } = false;
        /// <summary>
        /// 效率输出模块运行情况
        /// </summary>
        public bool 输出运行情况 { get; set; } = false;
        /// <summary>
        /// 效率自动发送指令
        /// </summary>
        public bool 自动发送指令 { get; set; } = false;
        /// <summary>
        /// 效率指令接口地址
        /// </summary>
        public string OrderUrl { get; set; } = "";
        /// <summary>
        /// 效率指令接口地址
        /// </summary>
        public string AlarmUrl { get; set; } = "";
        /// <summary>
        /// TimeStep, TimeDuration and PeriodCount are plain fields with no initializer, so they
        /// start at zero until assigned.
        /// </summary>
        public int TimeStep;
        public int TimeDuration;
        public int PeriodCount;
        /// <summary>
        /// 优化目标之水量分配相关参数
        /// </summary>
        public bool 方案择优 { get; set; } = false;
        public bool waterdistribute { get; set; } = false;
        public int waterdistributeMode { get; set; } = 0;
        public float Distribution_TotalDemand { get; set; } = 25f;
        public bool isDistributionStepCalc { get; set; } = true;
        public float DistributionCalcStep { get; set; } = 1f;
        /// <summary>
        /// 指标数，水量分配方式
        /// </summary>
        public double Distribution_OverAvgFactor { get; set; } = 2;
        /// <summary>
        /// Three default unit demands; nothing here ties the array length to any other setting.
        /// </summary>
        public float[] Distribution_UnitDemands { get; set; } = new float[] { 0.36f, 0.54f, 0.72f };
        /// <summary>
        /// 关联组件计算
        /// </summary>
        private string[] ChildSolutions = new string[0];
        /// <summary>
        /// Starts as an empty array rather than null, so a loop over it runs zero times without a
        /// null check.
        /// </summary>
        public Solution[] ChildSolutionArr = new Solution[0];
    }
}
