namespace Debugger
{
	/// <summary>
	/// UniWebView's logger as Init installs it.
	/// </summary>
	public class ETUniWebViewLogger : IUniWebViewLogger
	{
	}
}
