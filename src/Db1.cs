using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Hydro.CommonBase
{
    public class Db1
    {
        private static string path = null;  //模型参数路径

        private static Stack<String> stack = new Stack<string>(); //备份记录

        public static IDbConnection Connection; //参数文件连接与命令

        public static void Init(string path0 = null)
        {

            path = path0;
            // BaseDirectory ends with a separator, so the default path is the program folder plus
            // config.wdb.
            if (path == null) path = AppDomain.CurrentDomain.BaseDirectory + "config.wdb";

            //复制默认数据库
            if (!File.Exists(path)) File.WriteAllBytes(path, Properties.Resources.Db);

            //打开数据库
            Connection
                = new SQLiteConnection("Data Source=" + path + ";Pooling=true;FailIfMissing=false");
            Connection.Open();
        }

        public static void Save()
        {
            // "backup" is relative to the current directory, not to the database folder.
            if (!Directory.Exists("backup"))
            {
                Directory.CreateDirectory("backup");
            }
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

        public static void Undo()
        {
            if (CanUndo())
            {
                // Pops the last backup before saving the current state, so the file is restored
                // to the saved state and the current one can be redone.
                var redofile = stack.Pop();
                Save();
                if (File.Exists(redofile))
                {
                    File.Copy(redofile, path, true);
                }
            }
        }

        public static void Redo()
        {
            if (CanRedo())
            {
                var redofile = stack.Pop();
                Save();
                if (File.Exists(redofile))
                {
                    File.Copy(redofile, path, true);
                }
            }
        }

        public static bool CanUndo()
        {
            return stack.Count > 0;
        }

        public static bool CanRedo()
        {
            // Redo is offered only while more than one backup is kept.
            return stack.Count > 1;
        }

        public static void ClearBackup()
        {
            if (Directory.Exists("backup"))
            {
                // Deletes every backup in the folder, including those of other databases.
                Directory.Delete("backup", true);
               
            }
            stack.Clear();
        }
    }
}
