/*
 * Opens a SQLite parameter file and keeps file-level undo and redo through timestamped copies.
 * Init picks the path, defaulting to config.wdb in the application base directory, sets
 * GlobalPath.Path from it when unset, writes the embedded sample file if none exists, clears
 * read-only and opens Connection. Save copies the current file into a relative backup folder and
 * pushes its name on a stack. Undo and Redo both pop a name, save the current file, then copy the
 * popped backup over it. Save copies nothing until Init has set path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Hydro.CommonBase
{
    public class Db
    {
        public static Db Instance;

        private string path = null;  //模型参数路径默认应用程序根目录

        /// <summary>
        /// Backup file names, newest on top; Save pushes and both Undo and Redo pop.
        /// </summary>
        private Stack<String> stack = new Stack<string>(); //备份记录

        public IDbConnection Connection; //参数文件连接与命令


        public Db() { }


        //查找参数文件：WDB，初始化数据连接
        public void Init(string path0 = null)
        {
            //获取模型配置文件位置
            path = path0;

            //如果参数文件未定义，则默认为当前程序目录下config.wdb
            if (path == null) path = AppDomain.CurrentDomain.BaseDirectory + "config.wdb";

            #region 配置文件目录

            // An earlier GlobalPath setting wins; otherwise the database file's folder becomes the
            // base directory.
            if (GlobalPath.Path == null)
            {
                FileInfo fi = new FileInfo(path);
                GlobalPath.Path = fi.DirectoryName;
            }


            #endregion

            //如果参数文件不存在,则从程序中取出样本文件进行释放
            if (!File.Exists(path)) File.WriteAllBytes(path, Properties.Resources.Db);

            //如果文件是只读文件，修改为可读写文件
            var attribute = File.GetAttributes(path);
            // Only the ReadOnly bit is cleared; other attributes are kept.
            attribute &= ~FileAttributes.ReadOnly;
            File.SetAttributes(path, attribute);


            //********初始化连接字符串连接**************************///
            Connection
                = new SQLiteConnection("Data Source=" + path + ";Pooling=true;FailIfMissing=false");
            Connection.Open();  //为了下面能读参数，这里需要打开数据库
            //******************************************************///
        }

        public void Close()
        {
            if (Connection != null)
                Connection.Close();
        }

        public void Save()
        {
            // backup is relative, so it resolves against the current working directory, not
            // against path.
            if (!Directory.Exists("backup"))
            {
                Directory.CreateDirectory("backup");
            }
            // If the name already exists, "_" goes before .bak, so x.bak becomes x_.bak, then
            // x__.bak.
            string bakfile
                = string.Format("backup/{0}.{1:yyyy-MM-dd_HH-mm-ss-fff}.bak", Path.GetFileName(path), DateTime.Now);
            // A backup popped by Undo or Redo may still hold this millisecond's name.
            while (File.Exists(bakfile)) bakfile = bakfile.Insert(bakfile.Length - ".bak".Length, "_");
            if (File.Exists(path))
            {
                File.Copy(path, bakfile);
                stack.Push(bakfile);
            }

        }

        public void Undo()
        {
            if (CanUndo())
            {
                // Pops the last backup before pushing a copy of the current file, so the restore
                // brings back the saved state and the current one can be redone.
                var redofile = stack.Pop();
                // Example: with backups [A, B], B on top, Undo pops B, pushes a copy C of the
                // current file and restores B, leaving [A, C].
                Save();
                if (File.Exists(redofile))
                {
                    File.Copy(redofile, path, true);
                }
            }
        }

        public void Redo()
        {
            if (CanRedo())
            {
                // Same steps as Undo: after [A, C], Redo pops C, saves the current file as D and
                // restores C, leaving [A, D].
                var redofile = stack.Pop();
                Save();
                if (File.Exists(redofile))
                {
                    File.Copy(redofile, path, true);
                }
            }
        }

        public bool CanUndo()
        {
            return stack.Count > 0;
        }

        public bool CanRedo()
        {
            // Redo is offered only while more than one backup is kept.
            return stack.Count > 1;
        }

        /// <summary>
        /// Deletes every backup file, subfolders included, and empties the stack so no name points
        /// at a deleted file.
        /// </summary>
        public void ClearBackup()
        {
            if (Directory.Exists("backup"))
            {
                Directory.Delete("backup", true);
            }
            stack.Clear();
        }
    }
}
