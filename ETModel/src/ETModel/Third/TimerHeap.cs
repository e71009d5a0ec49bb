using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ETModel.Third
{
	/// <summary>
	/// A min-heap of one-shot timers by due value (milliseconds or ticks, as its owner counts).
	/// Thread-safe; callbacks run outside the lock and a throwing one is logged.
	/// </summary>
	internal sealed class TimerQueue
	{
		private sealed class Timer
		{
			public uint Id;
			public long Due;
			public Action Action;
		}

		private readonly List<Timer> heap = new List<Timer>();
		private readonly Dictionary<uint, Timer> byId = new Dictionary<uint, Timer>();
		private uint lastId;

		public uint Add(long due, Action action)
		{
			lock (this.heap)
			{
				do
				{
					this.lastId++;
				}
				while (this.lastId == 0 || this.byId.ContainsKey(this.lastId));

				Timer timer = new Timer { Id = this.lastId, Due = due, Action = action };
				this.byId.Add(timer.Id, timer);
				this.heap.Add(timer);
				int i = this.heap.Count - 1;
				while (i > 0 && this.heap[(i - 1) / 2].Due > timer.Due)
				{
					this.heap[i] = this.heap[(i - 1) / 2];
					i = (i - 1) / 2;
				}
				this.heap[i] = timer;
				return timer.Id;
			}
		}

		/// <summary>
		/// The timer stays in the heap without its action until it comes due.
		/// </summary>
		public void Remove(uint id)
		{
			lock (this.heap)
			{
				Timer timer;
				if (this.byId.TryGetValue(id, out timer))
				{
					timer.Action = null;
					this.byId.Remove(id);
				}
			}
		}

		/// <summary>
		/// Adds delta to every due value (the order is unchanged).
		/// </summary>
		public void Shift(long delta)
		{
			lock (this.heap)
			{
				foreach (Timer timer in this.heap)
				{
					timer.Due += delta;
				}
			}
		}

		/// <summary>
		/// Runs, earliest first, every timer due at or before now.
		/// </summary>
		public void Run(long now)
		{
			while (true)
			{
				Action action;
				lock (this.heap)
				{
					if (this.heap.Count == 0 || this.heap[0].Due > now)
					{
						return;
					}
					Timer timer = this.Pop();
					action = timer.Action;
					this.byId.Remove(timer.Id);
				}
				if (action == null)
				{
					continue;
				}
				try
				{
					action();
				}
				catch (Exception e)
				{
					Log.Exp("timer exp:", e);
				}
			}
		}

		private Timer Pop()
		{
			Timer top = this.heap[0];
			Timer last = this.heap[this.heap.Count - 1];
			this.heap.RemoveAt(this.heap.Count - 1);
			int count = this.heap.Count;
			if (count > 0)
			{
				int i = 0;
				while (true)
				{
					int child = i * 2 + 1;
					if (child >= count)
					{
						break;
					}
					if (child + 1 < count && this.heap[child + 1].Due < this.heap[child].Due)
					{
						child++;
					}
					if (this.heap[child].Due >= last.Due)
					{
						break;
					}
					this.heap[i] = this.heap[child];
					i = child;
				}
				this.heap[i] = last;
			}
			return top;
		}
	}

	/// <summary>
	/// Timers due after a number of real milliseconds, run by Tick (Init ticks it every 0.02 s).
	/// The time the application spends paused does not count.
	/// </summary>
	public static class TimerHeap
	{
		private static readonly TimerQueue s_Queue = new TimerQueue();
		private static long s_PausedAt = -1;

		private static long NowMs()
		{
			return Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
		}

		/// <summary>
		/// Returns the timer's id (never 0) for DelTimer.
		/// </summary>
		public static uint AddTimer(long delayMs, Action action)
		{
			return s_Queue.Add(NowMs() + delayMs, action);
		}

		public static void DelTimer(uint id)
		{
			s_Queue.Remove(id);
		}

		public static void Tick()
		{
			s_Queue.Run(NowMs());
		}

		/// <summary>
		/// On resume every pending timer is moved later by the time since the pause.
		/// </summary>
		public static void OnApplicationPause(bool pause)
		{
			if (pause)
			{
				s_PausedAt = NowMs();
			}
			else if (s_PausedAt >= 0)
			{
				s_Queue.Shift(NowMs() - s_PausedAt);
				s_PausedAt = -1;
			}
		}
	}

	/// <summary>
	/// Timers due after a number of Ticks.
	/// </summary>
	public static class FrameTimerHeap
	{
		private static readonly TimerQueue s_Queue = new TimerQueue();
		private static long s_Ticks;

		public static void Tick()
		{
			s_Queue.Run(++s_Ticks);
		}
	}
}
