// Stand-in for Unity's UnityEngine.Debug: prints each message to the console and, for messages
// logged on the main thread, raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every call ends in Emit. Write turns a null message into "Null", and for warnings and errors
    /// only it takes a stack trace that starts at the caller of the Log method.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Emit(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            string condition = message == null ? "Null" : message.ToString();
            string stackTrace = type == LogType.Log ? "" : new System.Diagnostics.StackTrace(2, false).ToString();
            Emit(condition, stackTrace, type);
        }

        static void Emit(string condition, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Log:
                    Console.WriteLine(condition);
                    break;
                case LogType.Exception:
                    Console.WriteLine("[" + type + "] " + condition + Environment.NewLine + stackTrace);
                    break;
                default:
                    Console.WriteLine("[" + type + "] " + condition);
                    break;
            }
            if (Engine.IsMainThread)
            {
                Application.RaiseLog(condition, stackTrace, type);
            }
        }
    }
}
