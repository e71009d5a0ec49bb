// Stand-in for the UniWebView plug-in's logger: the UniWebViewLogger singleton with its level
// threshold (LogLevel) and an installable IUniWebViewLogger (Logger); no plug-in code logs here.

/// <summary>Where UniWebViewLogger sends a message that passes its level.</summary>
public interface IUniWebViewLogger
{
}

public class UniWebViewLogger
{
    public enum Level
    {
        Critical = 80
    }

    private static readonly UniWebViewLogger instance = new UniWebViewLogger();

    public static UniWebViewLogger Instance
    {
        get { return instance; }
    }

    /// <summary>Messages below this level are dropped.</summary>
    public Level LogLevel { get; set; }

    /// <summary>Receiver of the messages.</summary>
    public IUniWebViewLogger Logger { get; set; }

    private UniWebViewLogger()
    {
        LogLevel = Level.Critical;
    }
}
