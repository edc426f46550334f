/*
 * Holds the program's base directory and derives fixed subfolders from it, and each folder getter
 * creates its folder when missing. The Path setter adds a trailing backslash, and each getter
 * appends \name\. A base of C:\app therefore becomes C:\app\, and configPath returns
 * C:\app\\config\, a doubled separator that Windows accepts.
 */
namespace Hydro.CommonBase
{
    public class GlobalPath
    {
        private static string path;
        public static string Path  //主程序目录，以“\”结尾
        {
            get { return path; }

            set {
                path = value;
                // Null or empty values are stored as given, with no separator added.
                if (string.IsNullOrEmpty(path)) return;//不处理赋空值
                // C:\app becomes C:\app\; a value already ending in \ is left alone.
                if (path[path.Length-1] != '\\') path += "\\";
            }
        }
        
        public static string configPath {  //配置文件目录

            get {
                // With Path still null, the result is \config\, rooted at the current drive.
                string cpath = Path + "\\config\\";
                if (!System.IO.Directory.Exists(cpath))
                    System.IO.Directory.CreateDirectory(cpath);
                return cpath;
            }
        }

        public static string modelPath //模型文件目录
        {
            get
            {
                string path = GlobalPath.Path + "\\model\\";
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string resultPath //模型结果文件目录
        {
            get
            {
                string path = GlobalPath.Path + "\\result\\";
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string savePath //模型保存文件目录
        {
            get
            {
                string path = GlobalPath.Path + "\\save\\";
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string bakPath //配置备份目录
        {
            get
            {
                string cpath = Path + "\\config_bk\\";
                if (!System.IO.Directory.Exists(cpath))
                    System.IO.Directory.CreateDirectory(cpath);
                return cpath;
            }
        }

        public static string recordPath //操作记录目录
        {
            get
            {
                string cpath = Path + "\\Record\\";
                if (!System.IO.Directory.Exists(cpath))
                    System.IO.Directory.CreateDirectory(cpath);
                return cpath;
            }
        }
    }
}
