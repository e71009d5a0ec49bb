/*
 * Each level method pairs its EM_LOG_LEVEL with a LogType and hands off to write, which filters,
 * formats and forwards the text. ERROR and EXCEPTION share LogError.
 */
using System;

namespace BuryingPoint.Log
{
    /// <summary>
    /// The default Common.Log: writes each message at or above Threshold through LogFile.
    /// </summary>
    public sealed class LogFileLogger : ILogger
    {
        private const EM_LOG_LEVEL Threshold = EM_LOG_LEVEL.INFO;

        public void Verbose(string content, params object[] args) { write(EM_LOG_LEVEL.VERBOSE, LogType.Log, content, args); }
        public void Info(string content, params object[] args) { write(EM_LOG_LEVEL.INFO, LogType.Log, content, args); }
        public void Warning(string content, params object[] args) { write(EM_LOG_LEVEL.WARNING, LogType.LogWarnning, content, args); }
        public void Error(string content, params object[] args) { write(EM_LOG_LEVEL.ERROR, LogType.LogError, content, args); }

        public void Exception(string content, Exception exp, params object[] args)
        {
            write(EM_LOG_LEVEL.EXCEPTION, LogType.LogError, content, args, exp);
        }

        private void write(EM_LOG_LEVEL level, LogType logType, string content, object[] args, Exception exp = null)
        {
            // This uses the enum's value order: with Threshold at INFO, Verbose calls return here
            // and nothing is written.
            if (level < Threshold)
            {
                return;
            }
            // With no arguments the content goes out as is, so braces in it need no escaping; with
            // arguments, string.Format throws on a malformed format.
            string msg = args == null || args.Length == 0 ? content : string.Format(content, args);
            if (exp != null)
            {
                // The exception's ToString, stack trace included, follows after one space.
                msg += " " + exp;
            }
            LogFile.Instance.Log(msg, logType);
        }
    }
}
