using System;

namespace ETModel
{
	/// <summary>
	/// The log BuryingPoint writes through once BRDataManager.Start has run: ETModel.Log, so the
	/// socket threads' messages land in the game's own log. Warnings have no level of their own
	/// there and go out as Info.
	/// </summary>
	internal sealed class BRLogger : BuryingPoint.ILogger
	{
		public void Verbose(string content, params object[] args)
		{
			Log.Debug(Format(content, args));
		}

		public void Info(string content, params object[] args)
		{
			Log.Info(Format(content, args));
		}

		public void Warning(string content, params object[] args)
		{
			Log.Info("[Warning] " + Format(content, args));
		}

		public void Error(string content, params object[] args)
		{
			Log.Error(Format(content, args));
		}

		public void Exception(string content, Exception exp, params object[] args)
		{
			Log.Exp(Format(content, args), exp);
		}

		private static string Format(string content, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return content;
			}
			return string.Format(content, args);
		}
	}
}
