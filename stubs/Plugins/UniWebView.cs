// Stand-in for the UniWebView plug-in's logger: the UniWebViewLogger singleton with its level
// threshold and an installable IUniWebViewLogger that receives what passes the threshold
// (UnityEngine.Debug when none is installed).

/// <summary>Where UniWebViewLogger sends a message that passes its level.</summary>
public interface IUniWebViewLogger
{
    void Log(UniWebViewLogger.Level level, string message);
}

public class UniWebViewLogger
{
    public enum Level
    {
        Verbose = 0,
        Debug = 10,
        Info = 20,
        Critical = 80,
        Off = 99
    }

    private static readonly UniWebViewLogger instance = new UniWebViewLogger();

    public static UniWebViewLogger Instance
    {
        get { return instance; }
    }

    /// <summary>Messages below this level are dropped; Off drops everything.</summary>
    public Level LogLevel { get; set; }

    /// <summary>Receiver of the messages; null writes them to UnityEngine.Debug.</summary>
    public IUniWebViewLogger Logger { get; set; }

    private UniWebViewLogger()
    {
        LogLevel = Level.Critical;
    }

    /// <summary>The plug-in's one way to log: passes the message on when level is at least LogLevel.</summary>
    public void Log(Level level, string message)
    {
        if (LogLevel == Level.Off || level < LogLevel)
        {
            return;
        }
        if (Logger != null)
        {
            Logger.Log(level, message);
        }
        else if (level >= Level.Critical)
        {
            UnityEngine.Debug.LogError("[UniWebView] " + message);
        }
        else
        {
            UnityEngine.Debug.Log("[UniWebView] " + message);
        }
    }
}
