/*
 * Checks small helpers: Parts word splitting, TStringList, IndexedDictionary, QuickListTreat
 * matching, FileCopy, DRange, the static Log and message.show. Log keeps static switches and
 * writes under the current folder, so that test works in a temp folder and resets everything in
 * finally. The message checks answer a real modal box through a WinForms timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Hydro.CommonBase.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Parts_splits_on_a_lone_semicolon_with_negative_indexes_after_it()
        {
            // Words split on spaces and tabs; the three before the lone ";" get indexes 0..2, the
            // words after it are read with −1 and −2, and anything out of range gives null.
            var p = new Parts("a\t2  true ; c 1.5");
            Assert.Equal(3, p.Length);
            Assert.Equal("c", p[-1]);
            Assert.Equal("1.5", p[-2]);
            Assert.Null(p[-3]);
            Assert.Null(p[3]);
            // ToInt parses "2" at index 1, and "a" at index 0 falls back to the default 7.
            Assert.Equal(2, p.ToInt(1, 0));
            Assert.Equal(7, p.ToInt(0, 7));
            Assert.True(p.ToBool(2, false));
            Assert.Equal(1.5f, p.ToFloat(-2, 0));
            Assert.Equal("d", p.ToString(9, "d"));
            p[0] = "z";
            Assert.Equal("z", p[0]);
            // A ";" at the very start is kept as an ordinary first word.
            Assert.Equal(";", new Parts("; a")[0]);
            Assert.Equal(2, new Parts(new[] { "x", "y" }).Count);
        }

        [Fact]
        public void TStringList_keeps_strings_and_objects()
        {
            var list = new TStringList(new object[] { "a", "a", null, 3 });
            // A repeated "a" becomes "a1", null becomes "" and 3 becomes "3", while the objects
            // stay reachable by index.
            Assert.Equal(new[] { "a", "a1", "", "3" }, list.ToDict().Keys);
            Assert.Equal(3, list.Objects(3));
            Assert.Equal(3, list.Values.Objects(3));
            list.Add("b", 1);
            list.Add("b", 2);
            Assert.Equal(2, list[4]);
            list.Remove(0);
            // Both adds of "b" are kept: 4 + 2 entries, less the removed one, leaves 5.
            Assert.Equal(5, list.Count);
            var copy = new TStringList();
            copy.Assign(list);
            Assert.Null(copy[0]);
            // SetText replaces the content and drops the empty line between x and y.
            copy.SetText("x" + Environment.NewLine + Environment.NewLine + "y");
            Assert.Equal(2, copy.Count);
        }

        [Fact]
        public void IndexedDictionary_indexes_by_insertion_order()
        {
            var d = new IndexedDictionary<string, int>();
            d.Add("b", 1);
            d.Add("a", 2);
            d.Add("c", 3);
            // Removing the middle key shifts positions, so index 1 then reads c.
            Assert.True(d.Remove("a"));
            Assert.False(d.Remove("a"));
            Assert.Equal(3, d[1]);
            d[0] = 5;
            Assert.Equal(5, d["b"]);
            // A duplicate Add throws and leaves the positional order untouched.
            Assert.Throws<ArgumentException>(() => d.Add("b", 9));
            Assert.Equal(3, d[1]);
            d.Clear();
            // After Clear, setting a new key by indexer puts it at position 0, and Add follows at
            // 1.
            d["x"] = 1;
            d.Add("y", 2);
            Assert.Equal(2, d[1]);
        }

        [Fact]
        public void MatchAndTreat_pairs_equal_keys_once()
        {
            var a = new List<dynamic> { Kv(3, "a3"), Kv(1, "a1"), Kv(1, "a1b"), Kv(5, "a5") };
            var b = new List<dynamic> { Kv(1, "b1"), Kv(4, "b4"), Kv(3, "b3") };
            var pairs = new List<string>();
            QuickListTreat.MatchAndTreat(a, b, (x, y) => pairs.Add(x.Value + y.Value));
            // Keys are paired in ascending order (1 before 3) although a lists 3 first; key 1 is
            // used once, so "a1b" is not paired, and 5 and 4 have no partner.
            Assert.Equal(new[] { "a1b1", "a3b3" }, pairs);
        }

        static KeyValuePair<int, string> Kv(int k, string v) => new KeyValuePair<int, string>(k, v);

        [Fact]
        public void FileCopy_overwrites_clears_read_only_and_ignores_a_missing_source()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string src = Path.Combine(dir, "a.txt"), dst = Path.Combine(dir, "b.txt");
            File.WriteAllText(src, "new");
            File.WriteAllText(dst, "old");
            // A read-only source is copied too, and Copy leaves it writable.
            new FileInfo(src).IsReadOnly = true;
            FileCopy.Copy(src, dst);
            Assert.Equal("new", File.ReadAllText(dst));
            Assert.False(new FileInfo(src).IsReadOnly);
            File.WriteAllText(src, "newer");
            // With false an existing target is kept, so b.txt still holds "new".
            FileCopy.Copy(src, dst, false);
            Assert.Equal("new", File.ReadAllText(dst));
            // A missing source throws nothing and creates no file.
            FileCopy.Copy(Path.Combine(dir, "none"), dst);
            Assert.Equal(2, Directory.GetFiles(dir).Length);
            // A missing target folder is created.
            FileCopy.Copy(src, Path.Combine(dir, "sub", "c.txt"));
            Assert.Equal("newer", File.ReadAllText(Path.Combine(dir, "sub", "c.txt")));
        }

        [Fact]
        public void DRange_union_and_inside()
        {
            // The union spans 1..5, Length 4, and includes its end 5.
            var r = DRange.Union(new DRange(1, 3), new DRange(2, 5));
            Assert.Equal(4, r.Length);
            Assert.True(r.IsInside(5));
            Assert.False(r.IsInside(0.9));
            // A range is valid when its start does not exceed its end, so 2..2 passes.
            Assert.True(new DRange(2, 2).isValid);
            Assert.False(new DRange(3, 2).isValid);
        }

        [Fact]
        public void Log_collects_entries_writes_them_and_rolls_over()
        {
            var old = Directory.GetCurrentDirectory();
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            try
            {
                // Entries added before Enable are dropped, so "ignored" never reaches any file.
                Log.Add("ignored");
                Log.Enable = true;
                // Per the pattern below, level 1 opens a "{" block, the fourth argument 1 indents
                // "inner" inside it, and level 2 closes it, with "end" marked by ">".
                Log.Add("start", "calc", 1);
                Log.Add("inner", "calc", 0, 1);
                Log.Add("end", "calc", 2);
                Log.Output();
                // a line with the time of day is put in whenever the second changes
                var text = Regex.Replace(File.ReadAllText(Path.Combine("Log\\", "log_calc.lua")), "\r\n\\d\\d:\\d\\d:\\d\\d", "");
                Assert.Matches("\\{\\d{3}\tstart\t\\(\\S+\\)\r\n\t\\d{3}\tinner\t\\(\\S+\\)\r\n\\}\r\n>\\d{3}\tend\t", text);
                Log.OpenFile();
                // With a 10-character limit the next Output finds log_.lua too long, moves it to a
                // log__bk_ backup and starts it again with just a newline.
                Log.LengthLimit = 10;
                Log.Add("x");
                Log.Output();
                Log.Output();
                var backup = File.ReadAllText(Directory.GetFiles("Log\\", "log__bk_*.lua").Single());
                Assert.Contains("\tx\t", backup);
                Assert.DoesNotContain("ignored", backup);
                Assert.Equal(Environment.NewLine, File.ReadAllText(Path.Combine("Log\\", "log_.lua")));
            }
            finally
            {
                // Log is static and tests run one at a time, so restoring the defaults here keeps
                // later tests unaffected.
                Log.Clear();
                Log.Enable = false;
                Log.LengthLimit = 1000 * 100;
                Directory.SetCurrentDirectory(old);
            }
        }

        [Fact]
        public void Message_show_is_true_only_for_OK_or_Yes()
        {
            Assert.True(Answer(MessageBoxButtons.OKCancel, DialogResult.OK));
            Assert.False(Answer(MessageBoxButtons.OKCancel, DialogResult.Cancel));
            Assert.True(Answer(MessageBoxButtons.YesNo, DialogResult.Yes));
            Assert.False(Answer(MessageBoxButtons.YesNo, DialogResult.No));
        }

        // answers the box in place of a person, from a timer that runs inside its modal loop
        static bool Answer(MessageBoxButtons buttons, DialogResult answer)
        {
            using (var timer = new Timer { Interval = 100 })
            {
                // Setting DialogResult closes a form and changes OpenForms, so the forms are
                // copied to a list first.
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.DialogResult = answer; };
                timer.Start();
                return message.show("caption", "content", buttons);
            }
        }
    }
}
