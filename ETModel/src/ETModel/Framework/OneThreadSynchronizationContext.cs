using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ETModel
{
	/// <summary>
	/// Brings await continuations back to the main thread (the thread that first used Instance):
	/// posted from there they run at once, from other threads they wait for Update. A throwing
	/// callback is logged.
	/// </summary>
	public class OneThreadSynchronizationContext : SynchronizationContext
	{
		public static OneThreadSynchronizationContext Instance { get; } = new OneThreadSynchronizationContext();

		private readonly int mainThreadId = Thread.CurrentThread.ManagedThreadId;
		private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

		public void Update()
		{
			Action action;
			while (this.queue.TryDequeue(out action))
			{
				Invoke(action);
			}
		}

		public override void Post(SendOrPostCallback callback, object state)
		{
			if (Thread.CurrentThread.ManagedThreadId == this.mainThreadId)
			{
				Invoke(() => callback(state));
				return;
			}
			this.queue.Enqueue(() => callback(state));
		}

		private static void Invoke(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Log.Exp("OneThreadSynchronizationContext exp:", e);
			}
		}
	}
}
