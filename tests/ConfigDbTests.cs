/*
 * xUnit tests for config storage: GeneticParams building its settings from a config file or from
 * an earlier instance, Db and Db1 snapshot undo/redo, and GlobalPath folder creation. Each test
 * works in its own random temporary folder. Value and Set read and write FValue of the
 * GlobalConfig row in MyConfig through Dapper, which lets a test see which snapshot an undo or
 * redo restored. GlobalPath and Db1 are used through static members, so these tests share that
 * state.
 */
using System.Data;
using System.IO;
using System.Linq;
using Dapper;
using Xunit;

namespace Hydro.CommonBase.Tests
{
    public class ConfigDbTests
    {
        /// <summary>
        /// A random name gives each test a new folder, so no test sees another test's config.wdb.
        /// </summary>
        static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Returns null when the GlobalConfig row is missing.
        /// </summary>
        static string Value(IDbConnection c) => c.QueryFirstOrDefault<string>("SELECT FValue FROM MyConfig WHERE FKey='GlobalConfig'");

        static void Set(IDbConnection c, string v) => c.Execute("UPDATE MyConfig SET FValue=@v WHERE FKey='GlobalConfig'", new { v });

        [Fact]
        public void GeneticParams_creates_config_from_template_and_sets_program_folder()
        {
            var dir = NewDir();
            var path = Path.Combine(dir, "config.wdb");
            // Starts from null so the check below shows GeneticParams set the path to the config
            // file's folder plus a trailing backslash.
            GlobalPath.Path = null;
            var p = new GeneticParams(path, null);
            Assert.True(File.Exists(path));
            Assert.Equal(dir + "\\", GlobalPath.Path);
            Assert.Equal(50, p.GlobalConfig.Ext.populationNum);
            Assert.NotNull(p.Quene);
            p.Dispose();
            Assert.Null(p.Db);
        }

        [Fact]
        public void GeneticParams_shares_the_callers_db_and_reads_ExtJson()
        {
            var dir = NewDir();
            var first = new GeneticParams(Path.Combine(dir, "config.wdb"), null);
            // The stored value is JSON whose ExtJson field is itself a JSON string; its
            // populationNum of 80 should apply while iterationNum keeps its default of 20.
            Set(first.Db.Connection, "{\"ExtJson\":\"{\\\"populationNum\\\":80}\"}");
            var oldQuene = first.Quene;
            // A non-null queue here lets the later check show that building from first set
            // RequestQueues to null.
            oldQuene.RequestQueues = new System.Collections.Generic.Queue<WdnmoParam>();
            var again = new GeneticParams(null, first);
            Assert.Same(first.Db, again.Db);
            Assert.Null(oldQuene.RequestQueues);
            Assert.Equal(80, again.GlobalConfig.Ext.populationNum);
            Assert.Equal(20, again.GlobalConfig.Ext.iterationNum);
            // with no GlobalConfig row the defaults are used
            first.Db.Connection.Execute("DELETE FROM MyConfig WHERE FKey='GlobalConfig'");
            Assert.Equal(50, new GeneticParams(null, first).GlobalConfig.Ext.populationNum);
            again.Dispose();
        }

        [Fact]
        public void Db_backups_undo_and_redo()
        {
            var db = new Db();
            db.Init(Path.Combine(NewDir(), "config.wdb"));
            // Removes any leftover snapshots so CanUndo starts false.
            db.ClearBackup();
            Assert.False(db.CanUndo());
            db.Save();
            Set(db.Connection, "B");
            db.Save();
            Set(db.Connection, "C");
            // Trace: Save stores the starting value, Set writes B, Save stores B, Set writes C.
            // Undo restores the latest snapshot, B, and leaves C available to Redo.
            db.Undo();
            Assert.Equal("B", Value(db.Connection));
            Assert.True(db.CanRedo());
            db.Redo();
            Assert.Equal("C", Value(db.Connection));
            db.ClearBackup();
            Assert.False(db.CanUndo());
            // The relative path is checked against the current working directory.
            Assert.False(Directory.Exists("backup"));
            db.Close();
        }

        [Fact]
        public void Db1_backup_and_undo()
        {
            Db1.Init(Path.Combine(NewDir(), "config.wdb"));
            Db1.ClearBackup();
            Db1.Save();
            Set(Db1.Connection, "B");
            Assert.True(Db1.CanUndo());
            Assert.False(Db1.CanRedo());
            Db1.Undo();
            // "{}" is the value the new config held when Save ran, before B was written.
            Assert.Equal("{}", Value(Db1.Connection));
            Db1.ClearBackup();
            Assert.False(Db1.CanUndo());
            Db1.Connection.Close();
        }

        [Fact]
        public void Save_and_undo_back_to_back_keep_the_saved_state()
        {
            var db = new Db();
            db.Init(Path.Combine(NewDir(), "config.wdb"));
            Db1.Init(Path.Combine(NewDir(), "config.wdb"));
            Set(db.Connection, "B");
            Set(Db1.Connection, "B");
            // Undo's own Save often falls in the millisecond of the backup it has just popped.
            for (int i = 0; i < 10; i++)
            {
                // Each Save and Undo pair must leave B in place, and ten rounds make the
                // millisecond clash described above likely to occur.
                db.Save();
                db.Undo();
                Db1.Save();
                Db1.Undo();
            }
            Assert.Equal("B", Value(db.Connection));
            Assert.Equal("B", Value(Db1.Connection));
            db.ClearBackup();
            Db1.ClearBackup();
            db.Close();
            Db1.Connection.Close();
        }

        [Fact]
        public void GlobalPath_creates_its_folders_under_the_program_folder()
        {
            var dir = NewDir();
            GlobalPath.Path = dir;
            var subs = new[] { GlobalPath.configPath, GlobalPath.modelPath, GlobalPath.resultPath, GlobalPath.savePath, GlobalPath.bakPath, GlobalPath.recordPath };
            Assert.All(subs, sub => Assert.True(Directory.Exists(sub)));
            // Folder names are found by removing the dir prefix and the backslashes around each
            // name.
            Assert.Equal(new[] { "config", "model", "result", "save", "config_bk", "Record" }, subs.Select(sub => sub.Substring(dir.Length).Trim('\\')));
            // An empty string should be stored exactly as given.
            GlobalPath.Path = "";
            Assert.Equal("", GlobalPath.Path);
        }
    }
}
