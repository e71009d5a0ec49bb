/*
 * Gives awaitable waits in real milliseconds. WaitAsync stores a due time with an incomplete task,
 * and each frame the Update system calls Update, which removes every entry whose due time has
 * passed and then completes its task.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ETModel
{
	[ObjectSystem]
	public class TimerComponentUpdateSystem : UpdateSystem<TimerComponent>
	{
		public override void Update(TimerComponent self)
		{
			self.Update();
		}
	}

	/// <summary>
	/// Awaitable waits in real milliseconds, completed from the component's Update system.
	/// </summary>
	public class TimerComponent : Component
	{
		private readonly List<KeyValuePair<long, TaskCompletionSource<bool>>> timers = new List<KeyValuePair<long, TaskCompletionSource<bool>>>();

		internal static long NowMs()
		{
			// The divisor is Stopwatch ticks per millisecond; e.g. a frequency of 10,000,000 gives
			// 10,000.
			return Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
		}

		public Task WaitAsync(long time)
		{
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			// Even a wait of zero or less completes only at the next Update.
			this.timers.Add(new KeyValuePair<long, TaskCompletionSource<bool>>(NowMs() + time, tcs));
			return tcs.Task;
		}

		public void Update()
		{
			long now = NowMs();
			List<TaskCompletionSource<bool>> due = new List<TaskCompletionSource<bool>>();
			this.timers.RemoveAll(t =>
			{
				if (t.Key > now)
				{
					return false;
				}
				due.Add(t.Value);
				return true;
			});
			// Tasks complete only after RemoveAll finishes, so a continuation that runs inline and
			// calls WaitAsync adds to the list afterwards.
			foreach (TaskCompletionSource<bool> tcs in due)
			{
				tcs.SetResult(true);
			}
		}

		/// <summary>
		/// Pending waits are dropped and never complete.
		/// </summary>
		public override void Dispose()
		{
			if (this.IsDisposed)
			{
				return;
			}
			base.Dispose();
			this.timers.Clear();
		}
	}
}
