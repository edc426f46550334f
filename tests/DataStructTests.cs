/*
 * Builds the data classes in memory and checks their derived views. It covers the search and
 * result dictionaries of WdnmoParam, what Quene.Dispose releases, and how LogicModelParams merges
 * its variable lists and settles duplicate IDs. It also checks how a variable computes and caches
 * its value, how deep copies detach nested lists, and how storage settings parse their comma
 * lists. Only the copy test touches disk, through a temp file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace Hydro.CommonBase.Tests
{
    public class DataStructTests
    {
        [Fact]
        public void WdnmoParam_search_and_result_keys()
        {
            var p = new WdnmoParam { Period = 10 };
            p.ScadaPoints.Add(new TimePoint("a", 50) { SearchRange = 4 });
            p.ScadaPoints.Add(new TimePoint("b", 7));
            p.ResultPoints.Add(new TimePoint("x", 1) { isNeedtoSave = true, SaveKey = "saved_1" });
            p.ResultPoints.Add(new TimePoint("y", 2) { isNeedtoSave = true, SaveKey = "1bad" });
            p.ResultPoints.Add(new TimePoint("z", 3) { SaveKey = "unsaved" });
            var search = p.ToSearchDict();
            // SearchRange 4 around the value 50 gives the span 48..52, and Period 10 is given the
            // span 2..18.
            Assert.Equal(new[] { 48.0, 52.0 }, search["a"]);
            Assert.Equal(new[] { 2.0, 18.0 }, search["period"]);
            // One tab-separated name/value line per scada point, then the period line, each ending
            // in NewLine.
            Assert.Equal("a\t50" + Environment.NewLine + "b\t7" + Environment.NewLine + "period\t10" + Environment.NewLine, p.ToSearchSring());
            var result = p.ToResultDict();
            // Result keys are the scada names, then period, then only marked result points; "1bad"
            // stays out although marked, and the unmarked z is left out too.
            Assert.Equal(new[] { "a", "b", "period", "saved_1" }, result.Keys);
            // The value stored under a SaveKey is the point's value, not its name.
            Assert.Equal(1, result["saved_1"]);
            // a scada point named "period" gives way to Period in the result keys only
            p.ScadaPoints.Add(new TimePoint("period", 3));
            Assert.Equal(10, p.ToResultDict()["period"]);
            Assert.Contains("period\t3", p.ToSearchSring());
        }

        [Fact]
        public void Quene_Dispose_clears_shared_collections()
        {
            // Dispose sets the three collections to null and empties the dictionary itself, so
            // another holder of that same dictionary (hash) sees it empty, while BestResult is
            // kept.
            var q = new Quene { RequestQueues = new Queue<WdnmoParam>(), ResultHash = new Dictionary<ulong, double> { { 1, 2 } }, TimePoints = new List<TimePoint>(), BestResult = 5 };
            var hash = q.ResultHash;
            q.Dispose();
            Assert.Null(q.RequestQueues);
            Assert.Null(q.ResultHash);
            Assert.Null(q.TimePoints);
            Assert.Empty(hash);
            Assert.Equal(5, q.BestResult);
        }

        /// <summary>
        /// ID 1 sits in both 变量 and 表达式, so building the dictionaries meets a duplicate ID with
        /// different values.
        /// </summary>
        static LogicModelParams Model()
        {
            var m = new LogicModelParams();
            m.变量.Add(new variable { ID = 1, Name = "v", LogicValue = 2, expressType = "定义值", objListString = "{}" });
            m.初始条件.Add(new variable { ID = 2, Name = "init", CalcValue = 3 });
            m.下阶段条件.Add(new variable { ID = 3, Name = "next" });
            m.表达式.Add(new variable { ID = 1, Name = "v", CalcValue = 9 });
            m.OFunction = new OBJFunction { value = 7, variable = new variable { ID = 4, Name = "obj" } };
            return m;
        }

        [Fact]
        public void LogicModelParams_lists_dicts_and_clone()
        {
            var m = Model();
            // 接口变量 joins 变量, 初始条件, 下阶段条件 and 表达式 in that order, while 设定变量 holds only the two
            // condition lists.
            Assert.Equal(new[] { 1, 2, 3, 1 }, m.接口变量.Select(v => v.ID));
            Assert.Equal(new[] { 2, 3 }, m.设定变量.Select(v => v.ID));
            // dict_ID and dict_Name are filled only by buildDict, so it must run before they are
            // read.
            m.buildDict();
            // duplicates keep the earlier variable of 变量全集: 初始条件, 下阶段条件, 变量, ... 表达式
            Assert.Equal(2, m.dict_ID[1].LogicValue);
            // Each name appears once in first-seen order, and the objective's variable "obj" comes
            // last.
            Assert.Equal(new[] { "init", "next", "v", "obj" }, m.dict_Name.Keys);
            var clone = m.CloneResult();
            Assert.Equal(7, clone.OFunction.value);
            Assert.Equal(4, clone.OFunction.variable.ID);
            Assert.Equal(3, clone.dict_ID[2].CalcValue);
            Assert.Equal("{}", clone.dict_ID[1].objListString);
            Assert.Empty(clone.dict_Name);
            m.OFunction = null;
            Assert.Throws<NullReferenceException>(() => m.CloneResult());
        }

        [Fact]
        public void Variable_values_by_express_type_and_level()
        {
            var input = new variable { expressType = "定义值", LogicValue = 1.23456, Type = "initstatus" };
            // For 定义值 the value is LogicValue, and an unset LogicValue reads as −9999999.
            Assert.Equal(1.23456, input.GetValue());
            Assert.Equal(-9999999, new variable { expressType = "定义值" }.GetValue());
            // An initstatus variable shows as text plus a colour after "|", and passing true shows
            // the number at three decimals instead: 1.23456 → "1.235".
            Assert.Equal("开|DarkGreen", input.GetShowValue());
            Assert.Equal("1.235", input.GetShowValue(true));
            var change = new variable { expressType = "绝对变化值", CalcValue_Init = 5, Type = "x" };
            // 绝对变化值 gives the size of the change from CalcValue_Init: |3 − 5| = 2; 变化值 keeps the
            // sign: −90 − 5 = −95.
            Assert.Equal(2, change.GetValue(v => 3));
            // cached until the cache is cleared
            Assert.Equal(2, change.GetCalcValue(v => 100));
            Assert.Equal(-95, new variable { expressType = "变化值", CalcValue_Init = 5 }.GetCalcValue(v => -90));
            // The third argument true skips the cached 2 and recomputes: |100 − 5| = 95.
            Assert.Equal(95, change.GetCalcValue(v => 100, 0, true));
            Assert.Equal("95|White", change.GetShowValue());
            // 初始计算值 needs no function and returns CalcValue_Init.
            Assert.Equal(5, new variable { expressType = "初始计算值", CalcValue_Init = 5 }.GetCalcValue());
            Assert.Throws<Exception>(() => new variable { expressType = "目标函数" }.GetValue());
            var a = new variable();
            var b = new variable { Vars = new List<variable> { a } };
            var c = new variable { Vars = new List<variable> { a, b } };
            // Level is the longest chain of Vars plus one: a is 1, b holding a is 2, and c holding
            // a and b is 3.
            Assert.Equal(3, c.Level);
        }

        [Fact]
        public void DeepCopy_by_fields_by_binary_and_to_file()
        {
            var p = new WdnmoParam { Period = 4 };
            p.ScadaPoints.Add(new TimePoint("a", 1));
            // Both copies are taken before the original's point changes to 9, so either one
            // keeping 1 shows the nested list was copied too.
            var bin = p.DeepCopyByBin();
            var fields = (WdnmoParam)p.DeepCopy();
            p.ScadaPoints[0].Value = 9;
            Assert.Equal(1, bin.ScadaPoints[0].Value);
            Assert.Equal(1, fields.ScadaPoints[0].Value);
            Assert.Equal(4, fields.Period);
            // the entries of a Dictionary subclass live in its base class's private fields
            var indexed = new IndexedDictionary<string, int>();
            indexed.Add("a", 1);
            Assert.Equal(1, ((IndexedDictionary<string, int>)indexed.DeepCopy())[0]);
            var file = Path.GetTempFileName();
            // The file is written after the change, so BinaryFormatter reads back 9.
            p.SerialToFile(file);
            using (var fs = File.OpenRead(file))
                Assert.Equal(9, ((WdnmoParam)new BinaryFormatter().Deserialize(fs)).ScadaPoints[0].Value);
            // A Db instance makes SerialToFile throw SerializationException.
            Assert.Throws<SerializationException>(() => new Db().SerialToFile(file));
        }

        [Fact]
        public void Storage_settings_parse_lengths_and_ranges()
        {
            var s = new Solution("plan", 2);
            // list_Length stays null until it is set.
            Assert.Null(s.list_Length);
            s.list_Length = "3,5,8";
            s.list_Range = "1,2|0.3,0.4";
            // SumLength adds the lengths (3 + 5 + 8 = 16), and COUNT_D counts them (3).
            Assert.Equal(16, s.settings.SumLength);
            Assert.Equal(3, s.settings.COUNT_D);
            Assert.Equal("1,2|0.3,0.4", s.settings.str_list_Range);
            // a malformed entry keeps the earlier value
            s.list_Length = "4,,4";
            // A range without the "|" part is rejected just like the length list with an empty
            // entry.
            s.settings.str_list_Range = "1";
            Assert.Equal("3,5,8", s.settings.str_list_Length);
            Assert.Equal("1,2|0.3,0.4", s.list_Range);
            var empty = new SaveSettings();
            // Without a length list SumLength is −1; "2,2" then gives 4.
            Assert.Equal(-1, empty.SumLength);
            empty.str_list_Length = "2,2";
            Assert.Equal(4, empty.SumLength);
        }
    }
}
