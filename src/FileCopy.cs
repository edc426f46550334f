using System;
using System.IO;

namespace Hydro.CommonBase
{
    public static class FileCopy
    {
        /// <summary>
        /// Returns silently when the source is missing, or when the target exists and isOverWrite
        /// is false; any other copy failure is thrown. A missing target folder is created.
        /// </summary>
        public static void Copy(string source, string destination, bool isOverWrite = true)
        {
            if (!File.Exists(source)) return;
            var theSourceFileInfo = new FileInfo(source);
            //去除只读属性
            if (theSourceFileInfo.IsReadOnly) theSourceFileInfo.IsReadOnly = false;

            var theDirectory = Path.GetDirectoryName(destination);
            try
            {
                if (!string.IsNullOrEmpty(theDirectory)) Directory.CreateDirectory(theDirectory);
                File.Copy(source, destination, isOverWrite);
            }
            catch (IOException) when (!isOverWrite && File.Exists(destination)) { }
        }
    }
}
