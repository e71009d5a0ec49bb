/*
 * Runs work on thread-pool threads and hands callbacks back to the Unity main thread through two
 * locked queues: one for immediate items and one for items due at a later millisecond time on a
 * shared stopwatch. RunCallBackOnMainThread drains both queues and must be called once per frame
 * from the main thread, as Init.Update does. The same file holds AudioController, a component that
 * plays one clip on its AudioSource. For a non-looping clip it runs both a per-frame countdown and
 * a coroutine, and whichever finishes first clears the clip and invokes ReleaseAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Eldeto;
using Lunity;

namespace ETModel
{
	public class AsyncModel : Singleton<AsyncModel>
	{
		private int maxThreads = 8;//最大线程数目
		
		/// <summary>
		/// Counts tasks queued by RunAsync that have not yet finished, not pool threads. It is
		/// raised before queuing and lowered in runTask's finally block, so a task that throws
		/// still lowers it.
		/// </summary>
		private int numThreads;//当前线程数目

		/// <summary>
		/// action holds either an Action or an Action&lt;object&gt;; para is passed only when it is
		/// the latter.
		/// </summary>
		public class QueueItem
		{
			public object action;
			public object para;
		}

		public class DelayedQueueItem
		{
			/// <summary>
			/// Due time in milliseconds on clock, set to submit time plus the requested delay.
			/// </summary>
			public float time;
			public object action;
			public object para;
		}

		/// <summary>
		/// Written from any thread, always under a lock on the list itself.
		/// </summary>
		private List<QueueItem> _actions = new List<QueueItem>();
		private List<DelayedQueueItem> _delayed = new List<DelayedQueueItem>();
		// Milliseconds since start-up: the clock that delayed items are due by.
		private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		/// <summary>
		/// Scratch buffers used only by RunCallBackOnMainThread. Callbacks run from these copies
		/// outside the locks, so a callback that submits more work adds it to the shared lists, and
		/// that work runs on the next drain.
		/// </summary>
		private List<QueueItem> m_CurrentActions = new List<QueueItem>();
		private List<DelayedQueueItem> m_CurrentDelayed = new List<DelayedQueueItem>();

		/// <summary>
		/// Runs asyncTask on the pool and always posts CbInMain to the main thread, whether the
		/// task returned or threw. After an exception the callback receives default(T), for example
		/// 0 for int or null for a reference type.
		/// </summary>
		public void RunAsyncWithCB<T>(Func<T> asyncTask, Action<T> CbInMain)
		{
			RunAsync(delegate()
			{
				T value = default(T);
				try
				{
					value = asyncTask();
				}
				catch (Exception e)
				{
					Log.Error(e + " RunAsyncWithCB<T> asyncTask exp " + "\n" + e.StackTrace);
				}
				finally
				{
					if (CbInMain != null)
					{
						// No delay is given, so the callback runs on the next drain.
						SubmitTaskToMainThread(delegate
						{
							try
							{
								CbInMain(value);
							}
							catch (Exception e)
							{
								Log.Error(e + " RunAsyncWithCB<T> CbInMain exp  " + "\n" + e.StackTrace);
							}
						});
					}
				}
			});
		}

		/// <summary>
		/// Runs an asynchronous task in the background
		/// </summary>
		/// <param name="asyncTask">task to execute</param>
		public void RunAsync(Action asyncTask)
		{
			Interlocked.Increment(ref numThreads);
			// The state is packed as a one-element array, which runTask reads as a parameterless
			// Action.
			ThreadPool.QueueUserWorkItem(runTask, new object[] { asyncTask });
		}

		public void RunAsync(Action<object> asyncTask,object para)
		{
			Interlocked.Increment(ref numThreads);
			// This array always has two elements, even when para is null, so runTask picks the
			// Action<object> branch.
			ThreadPool.QueueUserWorkItem(runTask, new object[] { asyncTask,para });
		}

		private void runTask(object state)
		{
			try
			{
				object[] arr = (object[])state;
				// The array length alone tells the two RunAsync overloads apart.
				if (arr.Length == 1)
				{
					Action action = (Action)arr[0];
					action();
				}
				else
				{
					Action<object> action = (Action<object>)arr[0];
					action(arr[1]);
				}
			}
			finally
			{
				Interlocked.Decrement(ref numThreads);
			}
		}

		/// <summary>
		/// Runs pending actions in the update loop sequentially, but no time consuming checking, that is, all the pending actions will runed at update stage.
		/// </summary>
		public void RunCallBackOnMainThread()
		{
			// Loop and execute pending actions
			lock (_actions)
			{
				// Copy and clear inside the lock so producers are held only briefly.
				m_CurrentActions.Clear();
				m_CurrentActions.AddRange(_actions);
				_actions.Clear();
			}

			for (int i = 0; i < m_CurrentActions.Count; i++)
			{
				QueueItem item = m_CurrentActions[i];
	
				// The action's own type picks the call, so an Action<object> may take a null para.
				// A throwing callback is logged and the rest of the batch still runs.
				try
				{
					if (item.action is Action<object>)
					{
						((Action<object>)(item.action))(item.para);
					}
					else
					{
						((Action)(item.action))();
					}
				}
				catch (Exception e)
				{
					Log.Exp("RunCallBackOnMainThread exp:", e);
				}
			}

			// Due items are first collected and removed under the lock, then run outside it.
			// Example: an item submitted at 1000 ms with a delay of 500 is due at 1500; a drain at
			// 1490 leaves it, and a drain at 1510 runs it. Due items run in the order they were
			// submitted, not in due-time order.
			lock (_delayed)
			{
				m_CurrentDelayed.Clear();
				// Due times are on the elapsed clock, in milliseconds.
				long time = clock.ElapsedMilliseconds;
				for (int i = 0; i < _delayed.Count; i++)
				{
					DelayedQueueItem delayedItem = _delayed[i];
					if (delayedItem != null && delayedItem.time <= time)
					{
						m_CurrentDelayed.Add(delayedItem);
					}
				}
				for (int i = 0; i < m_CurrentDelayed.Count; i++)
				{
					DelayedQueueItem delayedItem = m_CurrentDelayed[i];
					// Removes by reference, taking out the first matching occurrence.
					_delayed.Remove(delayedItem);
				}
			}

			for (int i = 0; i < m_CurrentDelayed.Count; i++)
			{
				DelayedQueueItem delayedItem = m_CurrentDelayed[i];
				try
				{
					if (delayedItem.action is Action<object>)
					{
						((Action<object>)delayedItem.action)(delayedItem.para);
					}
					else
					{
						((Action)(delayedItem.action))();
					}
				}
				catch (Exception e)
				{
					Log.Exp("RunCallBackOnMainThread delayed exp:", e);
				}
			}
		}

		/// <summary>
		/// A delay of zero or less queues for the next drain; positive delays are in milliseconds
		/// on the elapsed clock.
		/// </summary>
		public void SubmitTaskToMainThread(Action callBack, float delayTime = 0)
		{
			// The delay is in milliseconds, not seconds.
			if (delayTime > 0)
			{
				lock (_delayed)
				{
					_delayed.Add(new DelayedQueueItem { time = clock.ElapsedMilliseconds + delayTime, action = callBack, para = null});
				}
			}
			else
			{
				lock (_actions)
				{
					_actions.Add(new QueueItem{action = callBack, para = null });
				}
			}
		}

		/// <summary>
		/// 提交一个任务到主线程中运行
		/// </summary>
		/// <param name="callBack">回调</param>
		/// <param name="time_">延迟时间</param>
		/// <param name="paraes">参数</param>
		public void SubmitTaskToMainThread(Action<object> callBack, float time_, object paraes)
		{
			// Same rule as the overload above: a delay of zero or less goes to the immediate
			// queue, and para is stored for the callback.
			if (time_ > 0)
			{
				lock (_delayed)
				{
					_delayed.Add(new DelayedQueueItem { time = clock.ElapsedMilliseconds + time_, action = callBack, para=paraes });
				}
			}
			else
			{
				lock (_actions)
				{
					_actions.Add(new QueueItem { action = callBack,para=paraes });
				}
			}
        }
    }

	/// <summary>
	/// ReleaseAction tells the owner the controller is free again. It is invoked when a clip ends,
	/// and also by StopAndRelease and Stop(string).
	/// </summary>
	[LuaCallCS]
	public class AudioController : MonoBehaviour
	{
		public AudioSource AudioSource;
		/// <summary>
		/// Seconds left for a non-looping clip, counted down by Update.
		/// </summary>
		private float duration = 0f;
		// Set by Pause and cleared by UnPause and the plays: a paused sound has not finished.
		private bool paused = false;
		public string AudioName;
		public SoundType SoundsType;
		public System.Action ReleaseAction;
		public bool NeedStopBeforePlay = false;
		void Awake()
		{
			if (AudioSource == null)
			{
				AudioSource = GetComponent<AudioSource>();
			}
		}

		/// <summary>
		/// Stopping and clearing the clip here means StopAndRelease and DelayRelease later find no
		/// clip and do not invoke ReleaseAction.
		/// </summary>
		void OnDisable()
		{
			AudioSource.Stop();
			AudioSource.clip = null;
		}

		void OnDestroy()
		{
			AudioSource.clip = null;
			AudioSource = null;
		}

    	/// <summary>
    	/// The countdown only advances while the clip is playing and not looping, so a paused clip
    	/// keeps its remaining time. Example: a 2.5 s clip at 40 frames per second (deltaTime
    	/// 0.025) goes below zero after about 101 frames.
    	/// </summary>
    	void Update()
		{
			if (!AudioSource.isPlaying) return;

			if (AudioSource.loop) return;

			duration -= Time.deltaTime;

			if (duration < 0f){
				duration = 0f;
				StopAndRelease();
			}
		}

		public void Play(string audioName, AudioClip clip, SoundType soundType, float volume = 1.0f, bool loop = false)
		{
			// Asking to play the same name while it is playing is a no-op. A paused clip with that
			// name is not playing, so it restarts from the beginning.
			if (AudioSource.clip != null && AudioSource.clip.name == audioName && AudioSource.isPlaying) {
				return;
			}
			SoundsType = soundType;
			AudioName = audioName;
			AudioSource.playOnAwake = true;
			AudioSource.enabled = true;
			AudioSource.clip = clip;
			AudioSource.loop = loop;
			// In Unity 0 is the highest priority and 255 the lowest.
			AudioSource.priority = 255;
			AudioSource.volume = volume;
			AudioSource.Play();
			paused = false;
			duration = AudioSource.clip.length;
			if (!AudioSource.loop)
			{
				// Whichever finishes first, this coroutine or Update's countdown, clears the clip.
				// The other then sees a null clip and does nothing, so ReleaseAction fires once
				// per play.
				StartCoroutine(DelayRelease(AudioSource.clip.length));
			}
		}

		IEnumerator DelayRelease(float time)
		{
			yield return new WaitForSeconds(time);
			// A sound paused or still playing then is waited out until it has really stopped.
			while (AudioSource.clip != null && (paused || AudioSource.isPlaying))
			{
				yield return null;
			}

			if (AudioSource.clip != null && !AudioSource.isPlaying)
			{
				AudioSource.clip = null;
				ReleaseAction?.Invoke();
			}
		}

		public bool StopAndRelease()
		{
			// Returns false, with no release, when there is no clip or the object is inactive.
			if (AudioSource.clip != null && gameObject.activeSelf)
			{
				AudioSource.Stop();
				AudioSource.clip = null;
				ReleaseAction?.Invoke();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears the clip but does not invoke ReleaseAction.
		/// </summary>
		public bool Stop()
		{
			if (AudioSource.clip != null && gameObject.activeSelf)
			{
				AudioSource.Stop();
				AudioSource.clip = null;
				return true;
			}

			return false;
		}

		public bool Stop(string audioName)
		{
			if (string.IsNullOrEmpty(audioName))
			{
				return false;
			}

			// Keeps the clip assigned but still invokes ReleaseAction.
			if (AudioSource.clip != null && AudioSource.clip.name == audioName && AudioSource.isPlaying)
			{
				AudioSource.Stop();
				ReleaseAction?.Invoke();
				return true;
			}

			return false;
		}

		public bool Pause(string audioName)
		{
			if (string.IsNullOrEmpty(audioName))
			{
				return false;
			}

			if (AudioSource.clip != null && AudioSource.clip.name == audioName && AudioSource.isPlaying)
			{
				AudioSource.Pause();
				paused = true;
				return true;
			}

			return false;

		}
		public bool UnPause(string audioName)
		{
			if (string.IsNullOrEmpty(audioName))
			{
				return false;
			}

			if (AudioSource.clip != null && AudioSource.clip.name == audioName && !AudioSource.isPlaying)
			{
				AudioSource.UnPause();
				paused = false;
				return true;
			}

			return false;

		}

		/// <summary>
		/// Returns true whenever a clip is set, even if the call changes nothing.
		/// </summary>
		public bool Pause(bool pause)
		{
			if (AudioSource.clip == null)
			{
				return false;
			}
			if (pause && AudioSource.isPlaying)
			{
				AudioSource.Pause();
				paused = true;
				return true;
			}
			else if (!pause && !AudioSource.isPlaying)
			{
				AudioSource.UnPause();
				paused = false;
				return true;
			}

			return true;
		}

		/// <summary>
		/// Leaves the clip assigned so PlayWithClip can restart it.
		/// </summary>
		public bool StopWithoutReleaseClip()
		{
			if (AudioSource.clip != null && gameObject.activeSelf)
			{
				AudioSource.Stop();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Restarts the assigned clip from the beginning at the background-music volume. No
		/// DelayRelease coroutine is started here, so only Update's countdown ends a non-looping
		/// replay.
		/// </summary>
		public bool PlayWithClip()
		{
			if (AudioSource.clip != null && gameObject.activeSelf)
			{
				if (AudioSource.isPlaying)
				{
					AudioSource.Stop();
				}
				AudioSource.volume = Singleton<AudioManager>.Instance.BgMusicVolume;

				AudioSource.Play();
				paused = false;
				// The replay is timed from its own start.
				duration = AudioSource.clip.length;
				return true;
			}
			return false;
		}

	}
}
