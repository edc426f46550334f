/*
 * Describes a calculation scheme: its name, enabled flag, parallel count and storage options, laid
 * out with System.ComponentModel attributes for property-grid editing. Its length and range lists
 * live in a nested SaveSettings object that is hidden from the grid. They are edited through the
 * list_Length and list_Range strings, which create that object when needed.
 */
using System;
using System.Linq;

namespace Hydro.CommonBase
{
    public class Solution
    {
        public Solution(string f,int n)
        {
            // 名称 and 存储表名 both start as f; 启用 and 是否存储 stay false until set.
            this.名称 = 存储表名 =f;
            this.并行数 = n;
        }
        /// <summary>
        /// 方案编码
        /// </summary>
        [System.ComponentModel.Category("1、方案信息")]
        [System.ComponentModel.Description("方案名称")]
        [System.ComponentModel.DisplayName("1、方案编码")]
        public string 名称 { get; set; }
        /// <summary>
        /// 是否启动
        /// </summary>
        [System.ComponentModel.Category("1、方案信息")]
        [System.ComponentModel.Description("启动/禁用")]
        [System.ComponentModel.DisplayName("2、是否启用")]
        public bool 启用 { get; set; }
        /// <summary>
        /// 并行计算数
        /// </summary>
        [System.ComponentModel.Category("1、方案信息")]
        [System.ComponentModel.Description("该型号子方案计算器的数量")]
        [System.ComponentModel.DisplayName("3、并行数")]
        public int 并行数 { get; set; }

        /// <summary>
        /// 是否储存
        /// </summary>
        [System.ComponentModel.Category("2、存储")]
        [System.ComponentModel.Description("存储/不存储")]
        [System.ComponentModel.DisplayName("2、是否存储")]
        public bool 是否存储 { get; set; }
        /// <summary>
        /// 储存表名
        /// </summary>
        [System.ComponentModel.Category("2、存储")]
        [System.ComponentModel.Description("方案的名称，必填；")]
        [System.ComponentModel.DisplayName("1、方案名称")]
        public string 存储表名 { get; set; }
        /// <summary>
        /// 存储位置
        /// </summary>
        [System.ComponentModel.Category("2、存储")]
        [System.ComponentModel.Description("文件的存储位置")]
        [System.ComponentModel.DisplayName("3、文件存储位置")]
        public string 存储位置 { get; set; }
        /// <summary>
        /// 一组自然数值，表示每一位向量的二进制长度，用“,”隔开
        /// </summary>
        [System.ComponentModel.Category("2、存储")]
        [System.ComponentModel.Description("一组自然数值，表示每一位向量的二进制长度，用“,”隔开")]
        [System.ComponentModel.DisplayName("4、长度组")]
        public string list_Length
        {
            // Returns null until settings exists and holds a length list; setting "4,4" reads back
            // as "4,4".
            get { if (settings == null || settings.Length_Ds == null) return null; else return string.Join(",", settings.Length_Ds); }
            // settings is created before parsing, so a failed parse such as "4,x" on a Solution
            // without settings still leaves an empty SaveSettings whose lists are null. An
            // existing list survives a failed parse, and null is ignored without creating
            // anything. list_Range follows the same rules with the "min,max|min,max" form.
            set { try { if (value == null) return; if (settings == null) settings = new SaveSettings(); settings.Length_Ds = value.Split(',').ToList().Select(n => int.Parse(n)).ToList(); } catch { } }
        }
        /// <summary>
        /// 一组Range值，表示每一位向量的范围，举例：1,2|2,3|0.3,0.4
        /// </summary>
        [System.ComponentModel.Category("2、存储")]
        [System.ComponentModel.Description("一组Range值，表示每一位向量的范围，举例：1,2|2,3|0.3,0.4")]
        [System.ComponentModel.DisplayName("5、范围组")]
        public string list_Range { get { if (settings == null || settings.list_Range == null) return null; else return string.Join("|", settings.list_Range.Select(n => string.Format("{0},{1}", n.Min, n.Max))); } set { try { if (value == null) return; if (settings == null) settings = new SaveSettings(); settings.list_Range = value.Split('|').ToList().Select(n => new DRange(double.Parse(n.Split(',')[0]), double.Parse(n.Split(',')[1]) )).ToList(); } catch { } } }
        /// <summary>
        /// 一组Range值，表示每一位向量的范围，举例：{1,2},{2,3}
        /// </summary>
        [System.ComponentModel.Category("2、存储")]
        [System.ComponentModel.Description("一组Range值，表示每一位向量的范围，举例：{1,2},{2,3}")]
        [System.ComponentModel.DisplayName("6、闪存设置")]
        [System.ComponentModel.Browsable(false)]
        public SaveSettings settings { get; set; }
    }
}
