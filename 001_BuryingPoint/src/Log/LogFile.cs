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
                // File.Create returns an open stream that is not disposed here, so the file may
                // stay locked until that stream is collected.
                File.Create(outPath);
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
            // The line is built as "type:   time:message" with a CRLF but is not passed to Write.
            string logTxt = logType.ToString() + ":   " + System.DateTime.Now.ToString() + ":" + msg + "\r\n";
        }

        private void Write(string content)
        {
            File.AppendAllText(outPath, content);
        }

    }
}
