// Stand-in for the BestHTTP plug-in's logging hook: HTTPManager.Logger, the ILogger interface a
// project logger implements, and its Loglevels threshold. No plug-in code logs here.

namespace BestHTTP.Logger
{
    /// <summary>Lowest level a logger lets through.</summary>
    public enum Loglevels : byte
    {
        Error = 3,
    }

    public interface ILogger
    {
        /// <summary>Messages below this level are dropped.</summary>
        Loglevels Level { get; set; }
    }
}

namespace BestHTTP
{
    public static class HTTPManager
    {
        /// <summary>The logger every request writes to.</summary>
        public static Logger.ILogger Logger { get; set; }
    }
}
