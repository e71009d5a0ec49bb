using System;
using System.IO;

namespace BuryingPoint.Log
{
    public sealed class LogFile  //Singleton
    {
        public const string outPath = @"C:\Users\Administrator\Desktop\Log.txt";

        private static readonly object m_lock = new object();
        private static LogFile _instance = null;
        private LogFile()
        {
            if (!File.Exists(outPath))
            {
                File.Create(outPath).Dispose();
            }
        }

        public static LogFile Instance
        {
            get
            {
                // Double-checked locking: the unlocked test avoids the lock after creation, and
                // the second test stops two threads from both creating an instance.
                if (_instance == null)
                {
                    lock (m_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new LogFile();
                        }
                    }
                }
                return _instance;
            }
        }

        public void Log(string msg, LogType logType = LogType.Log)
        {
            // The line is built as "type:   time:message" with a CRLF.
            string logTxt = logType.ToString() + ":   " + System.DateTime.Now.ToString() + ":" + msg + "\r\n";
            Write(logTxt);
        }

        private void Write(string content)
        {
            // The socket threads log at the same time; the file takes one writer at a time.
            lock (m_lock)
            {
                File.AppendAllText(outPath, content);
            }
        }

    }
}
