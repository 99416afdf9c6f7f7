// Stand-in for the host's static logger (Kies.Interface.Util): appends lines to %APPDATA%/MusicHost/kies.log.
using System;
using System.IO;

namespace Kies.Interface.Util
{
    public static class KiesLogger
    {
        private static readonly object _lock = new object();

        public static string LogFilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MusicHost", "kies.log"); }
        }

        public static void Log(string message)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
            }
        }
    }
}
