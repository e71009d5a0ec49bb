using System;
using System.Collections;
using UnityEngine;

namespace ETModel
{
	/// <summary>
	/// Runs a coroutine for code that is not a MonoBehaviour (or must not depend on its own object
	/// being active). All runners share one hidden "[TaskRunner]" object, kept across scene loads
	/// and made again if destroyed. A runner runs one routine at a time.
	/// </summary>
	public class TaskRunner
	{
		/// <summary>
		/// The component the coroutines run on.
		/// </summary>
		private sealed class RunnerBehaviour : MonoBehaviour
		{
		}

		private static RunnerBehaviour sRunner;

		private Coroutine mCoroutine;

		private static RunnerBehaviour Runner
		{
			get
			{
				if (sRunner == null)
				{
					GameObject go = new GameObject("[TaskRunner]");
					UnityEngine.Object.DontDestroyOnLoad(go);
					sRunner = go.AddComponent<RunnerBehaviour>();
				}
				return sRunner;
			}
		}

		/// <summary>
		/// Stops this runner's previous routine, then starts routine; done runs after it ends (not
		/// when it is stopped).
		/// </summary>
		public void Run(IEnumerator routine, Action done)
		{
			Stop();
			mCoroutine = Runner.StartCoroutine(Wrap(routine, done));
		}

		public void Stop()
		{
			if (mCoroutine != null && sRunner != null)
			{
				sRunner.StopCoroutine(mCoroutine);
			}
			mCoroutine = null;
		}

		private IEnumerator Wrap(IEnumerator routine, Action done)
		{
			yield return routine;
			mCoroutine = null;
			done?.Invoke();
		}
	}
}
