// Stand-in for the host's logger (IKiesLogger): appends time-stamped lines to a log file in the host's data folder.
using System;
using System.IO;
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class KiesLogger : IKiesLogger
    {
        private readonly object _lock = new object();
        private readonly string _filePath;

        public KiesLogger(string filePath)
        {
            _filePath = filePath;
        }

        public void Log(string message)
        {
            lock (_lock)
            {
                File.AppendAllText(_filePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
            }
        }
    }
}
