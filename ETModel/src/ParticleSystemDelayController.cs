using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a group of particle systems DelayTimeSecond after it is asked to (on Awake when
/// DelayOnAwake), and stops them at once. Asking again restarts the delay.
/// </summary>
public class ParticleSystemDelayController : MonoBehaviour
{
	public bool DelayOnAwake = true;
	public float DelayTimeSecond = 0f;
	public bool PlayWithChildren = true;
	public bool StopWithChildren = true;
	public ParticleSystem[] DelayParticleSystems;

	private Coroutine mDelayedPlay;

	private void Awake()
	{
		if (DelayOnAwake)
		{
			PlayParticleSystem();
		}
	}

	/// <summary>
	/// Plays the systems after the delay; with no delay, plays them now.
	/// </summary>
	public void PlayParticleSystem()
	{
		CancelDelayedPlay();
		if (DelayTimeSecond <= 0f)
		{
			PlayNow();
			return;
		}
		mDelayedPlay = StartCoroutine(PlayAfterDelay());
	}

	/// <summary>
	/// Stops the systems now and drops a play still waiting for its delay.
	/// </summary>
	public void StopParticleSystem()
	{
		CancelDelayedPlay();
		if (DelayParticleSystems == null)
		{
			return;
		}
		foreach (ParticleSystem ps in DelayParticleSystems)
		{
			if (ps != null)
			{
				ps.Stop(StopWithChildren);
			}
		}
	}

	private IEnumerator PlayAfterDelay()
	{
		yield return new WaitForSeconds(DelayTimeSecond);
		mDelayedPlay = null;
		PlayNow();
	}

	private void PlayNow()
	{
		if (DelayParticleSystems == null)
		{
			return;
		}
		foreach (ParticleSystem ps in DelayParticleSystems)
		{
			if (ps != null)
			{
				ps.Play(PlayWithChildren);
			}
		}
	}

	private void CancelDelayedPlay()
	{
		if (mDelayedPlay != null)
		{
			StopCoroutine(mDelayedPlay);
			mDelayedPlay = null;
		}
	}
}
