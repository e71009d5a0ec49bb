// Stand-in for the BestHTTP plug-in's logging hook: HTTPManager.Logger, the ILogger interface a
// project logger implements, the Loglevels threshold, and a default logger that writes through
// UnityEngine.Debug.
using System;

namespace BestHTTP.Logger
{
    /// <summary>Lowest level a logger lets through; None lets nothing through.</summary>
    public enum Loglevels : byte
    {
        All,
        Information,
        Warning,
        Error,
        Exception,
    }

    public interface ILogger
    {
        /// <summary>Messages below this level are dropped.</summary>
        Loglevels Level { get; set; }

        void Verbose(string division, string msg);
        void Information(string division, string msg);
        void Warning(string division, string msg);
        void Error(string division, string msg);
        void Exception(string division, string msg, Exception ex);
    }

    /// <summary>The logger HTTPManager starts with: "[division] msg" to UnityEngine.Debug.</summary>
    public class DefaultLogger : ILogger
    {
        public Loglevels Level { get; set; }

        public DefaultLogger()
        {
            Level = Loglevels.Error;
        }

        public void Verbose(string division, string msg)
        {
            if (Level <= Loglevels.All)
            {
                UnityEngine.Debug.Log(Format(division, msg));
            }
        }

        public void Information(string division, string msg)
        {
            if (Level <= Loglevels.Information)
            {
                UnityEngine.Debug.Log(Format(division, msg));
            }
        }

        public void Warning(string division, string msg)
        {
            if (Level <= Loglevels.Warning)
            {
                UnityEngine.Debug.LogWarning(Format(division, msg));
            }
        }

        public void Error(string division, string msg)
        {
            if (Level <= Loglevels.Error)
            {
                UnityEngine.Debug.LogError(Format(division, msg));
            }
        }

        public void Exception(string division, string msg, Exception ex)
        {
            if (Level <= Loglevels.Exception)
            {
                UnityEngine.Debug.LogError(Format(division, msg) + (ex != null ? " " + ex : ""));
            }
        }

        private static string Format(string division, string msg)
        {
            return "[" + division + "] " + msg;
        }
    }
}

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static Logger.ILogger logger = new Logger.DefaultLogger();

        /// <summary>The logger every request writes to; setting null restores the default one.</summary>
        public static Logger.ILogger Logger
        {
            get { return logger; }
            set { logger = value ?? new Logger.DefaultLogger(); }
        }
    }
}
