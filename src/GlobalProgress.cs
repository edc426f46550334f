/*
 * Shared progress and status values for long-running work. Every member except Instance is static,
 * so all code reads and writes one set of values, and Instance holds no state of its own; NeedStop
 * is only a flag here.
 */
namespace Hydro.CommonBase
{
    public class GlobalProgress
    {
        public static GlobalProgress Instance=new GlobalProgress();
        /// <summary>
        /// 是否隐藏
        /// </summary>
        public static bool Hide { get; set; } = false;
        /// <summary>
        /// 状态文本
        /// </summary>
        public static string stateText { get; set; }
        /// <summary>
        /// 是否需要关闭
        /// </summary>
        public static bool NeedStop { get; set; } = false;

        public static int mode { get; set; } = 0;
        public static int MaxNum { get; set; }
        public static int CurrentNum { get; set; }
        public static int ChildMaxNum { get; set; }
        public static int ChildCurrentNum { get; set; }
        public static string ChildText { get; set; }
    }
}
