using System;

namespace ETModel
{
	/// <summary>
	/// The log BuryingPoint writes through once BRDataManager.Start has run: ETModel.Log, so the
	/// socket threads' messages land in the game's own log. A log that fails is dropped:
	/// SocketManager also logs from its finalizer, when the console may already be closed, and a
	/// throw there ends the process.
	/// </summary>
	internal sealed class BRLogger : BuryingPoint.ILogger
	{
		public void Verbose(string content, params object[] args)
		{
			Write(Log.Debug, content, args);
		}

		public void Info(string content, params object[] args)
		{
			Write(Log.Info, content, args);
		}

		public void Warning(string content, params object[] args)
		{
			Write(Log.Warning, content, args);
		}

		public void Error(string content, params object[] args)
		{
			Write(Log.Error, content, args);
		}

		public void Exception(string content, Exception exp, params object[] args)
		{
			Write(msg => Log.Exp(msg, exp), content, args);
		}

		private static void Write(Action<string> log, string content, object[] args)
		{
			try
			{
				log(args == null || args.Length == 0 ? content : string.Format(content, args));
			}
			catch (Exception)
			{
			}
		}
	}
}
