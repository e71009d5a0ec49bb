namespace Debugger
{
	/// <summary>
	/// Sends UniWebView's log through ETModel.Log, as "UniWebView|message": Verbose and Debug as
	/// debug, Info as info, Critical as error. UniWebViewLogger has already applied its level.
	/// </summary>
	public class ETUniWebViewLogger : IUniWebViewLogger
	{
		public void Log(UniWebViewLogger.Level level, string message)
		{
			string text = "UniWebView|" + message;
			switch (level)
			{
				case UniWebViewLogger.Level.Verbose:
				case UniWebViewLogger.Level.Debug:
					ETModel.Log.Debug(text);
					break;
				case UniWebViewLogger.Level.Info:
					ETModel.Log.Info(text);
					break;
				default:
					ETModel.Log.Error(text);
					break;
			}
		}
	}
}
