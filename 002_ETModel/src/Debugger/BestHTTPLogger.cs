using System;
using BestHTTP.Logger;
using ETModel;

namespace Debugger
{
	/// <summary>
	/// Sends BestHTTP's log through ETModel.Log, as "BestHTTP|division|msg". Messages below Level
	/// are dropped; warnings go out as info.
	/// </summary>
	public class BestHTTPLogger : ILogger
	{
		public Loglevels Level { get; set; } = Loglevels.Error;

		public void Verbose(string division, string msg)
		{
			if (Level <= Loglevels.All)
			{
				Log.Debug(Format(division, msg));
			}
		}

		public void Information(string division, string msg)
		{
			if (Level <= Loglevels.Information)
			{
				Log.Info(Format(division, msg));
			}
		}

		public void Warning(string division, string msg)
		{
			if (Level <= Loglevels.Warning)
			{
				Log.Info(Format(division, msg));
			}
		}

		public void Error(string division, string msg)
		{
			if (Level <= Loglevels.Error)
			{
				Log.Error(Format(division, msg));
			}
		}

		public void Exception(string division, string msg, Exception ex)
		{
			if (Level <= Loglevels.Exception)
			{
				Log.Exp(Format(division, msg), ex);
			}
		}

		private static string Format(string division, string msg)
		{
			return "BestHTTP|" + division + "|" + msg;
		}
	}
}
