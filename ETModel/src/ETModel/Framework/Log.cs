using System;

namespace ETModel
{
	/// <summary>
	/// Project log over UnityEngine.Debug. Messages below the level set by SetDebugLevel are
	/// dropped (Debug &lt; Info &lt; Warning &lt; Error; everything is written until it is set).
	/// </summary>
	public static class Log
	{
		public enum EM_DebugLevel
		{
			Debug,
			Info,
			Warning,
			Error,
		}

		private static EM_DebugLevel s_Level = EM_DebugLevel.Debug;

		public static void SetDebugLevel(EM_DebugLevel level)
		{
			s_Level = level;
		}

		public static void Debug(string msg)
		{
			if (s_Level <= EM_DebugLevel.Debug)
			{
				UnityEngine.Debug.Log(msg);
			}
		}

		public static void Info(string msg)
		{
			if (s_Level <= EM_DebugLevel.Info)
			{
				UnityEngine.Debug.Log(msg);
			}
		}

		public static void Warning(string msg)
		{
			if (s_Level <= EM_DebugLevel.Warning)
			{
				UnityEngine.Debug.LogWarning(msg);
			}
		}

		public static void Error(string msg)
		{
			UnityEngine.Debug.LogError(msg);
		}

		/// <summary>
		/// An error with the exception (type, message and stack) after msg.
		/// </summary>
		public static void Exp(string msg, Exception e)
		{
			UnityEngine.Debug.LogError(msg + " " + e);
		}

		/// <summary>
		/// For messages that came from Unity's own log (Application.logMessageReceived): written to
		/// stderr, never back through UnityEngine.Debug, which would raise that event again.
		/// </summary>
		public static void UnityError(string msg)
		{
			Console.Error.WriteLine(msg);
		}
	}
}
