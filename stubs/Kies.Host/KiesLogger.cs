// Stand-in for the host's logger (IKiesLogger): appends time-stamped lines to a log file in the host's data folder.
using System;
using System.IO;
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class KiesLogger : IKiesLogger
    {
        private readonly object _lock = new object();

        public KiesLogger(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        public void Log(string message)
        {
            lock (_lock)
            {
                File.AppendAllText(FilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
            }
        }
    }
}
