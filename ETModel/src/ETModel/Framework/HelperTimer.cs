using System;
using ETModel.Third;

namespace ETModel
{
	/// <summary>
	/// One-shot callbacks after a number of seconds, run by TimerHeap.Tick.
	/// </summary>
	public static class HelperTimer
	{
		/// <summary>
		/// Returns the timer's id (never 0) for Kill.
		/// </summary>
		public static uint Wait(float seconds, Action action)
		{
			return TimerHeap.AddTimer((long)(seconds * 1000), action);
		}

		/// <summary>
		/// Cancels a timer that has not run yet; 0 or an unknown id does nothing.
		/// </summary>
		public static void Kill(uint id)
		{
			TimerHeap.DelTimer(id);
		}
	}
}
