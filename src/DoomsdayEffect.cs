/*
 * Plays a warning "blip" (a sound plus the child animations) as the stage timer runs down. Awake
 * stops every child Animation and hides the children. Once under five minutes remain, Update
 * starts a single blip every seven seconds, and under thirty seconds it starts a looped blip that
 * runs until time is up. Update stops any running coroutine before starting the next one.
 * OnDisable stops the sound and animations and disables the children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


class DoomsdayEffect : MonoBehaviour
{
	/// <summary>
	/// Three hundred seconds: blips begin once the stage timer drops below five minutes.
	/// </summary>
	private const float TIME_TO_START_BLIP = 5.0f * 60.0f; 
	private const float TIME_TO_START_BLIP_RECIP = 1.0f / TIME_TO_START_BLIP;

	private Animation[] m_animations;
	/// <summary>
	/// Update starts no blip until Time.time passes this; float.MaxValue stops Update from
	/// restarting the loop.
	/// </summary>
	private float m_nextBlipTime = 1.0f;

	void Awake()
	{
		// Passing true also finds animations under inactive children; the array is reused for
		// every later stop and play.
		m_animations = gameObject.GetComponentsInChildren<Animation>(true);
		foreach( Animation anim in m_animations )
		{
			anim.Stop();
		}

		GameObjectUtils.EnableChildren( transform, false, true );
	}

	void Start()
	{
		m_nextBlipTime = Time.time + 5.0f;
	}

	void OnEnable()
	{
		// Resumes the loop only between 2 and 30 seconds left; above 30, Update handles single
		// blips.
		if( TimeData.Instance().GetTimeRemaining() > 2.0f
			&& TimeData.Instance().GetTimeRemaining() < 30.0f )
		{
			StartCoroutine( PlayAnimationsLooped() );
		}
	}

	void OnDisable()
	{ 
		if( GeneralAudioManager.Instance() )
		{
			GeneralAudioManager.Instance().StopClip( "DoomsdayBlip" );
		}
		foreach( Animation anim in m_animations )
		{	
			if ( anim != null )
				anim.Stop();
		}

		

		GameObjectUtils.EnableChildren( transform, false, false );
	}

	void Update()
	{
		float timeRemaining = TimeData.Instance().GetTimeRemaining();

		if( timeRemaining > 0.0f )
		{
			// Example: with 120 s left and the deadline passed, one blip plays and the next is due
			// 7 s later; with 25 s left the loop starts.
			if( timeRemaining < TIME_TO_START_BLIP
				&& Time.time > m_nextBlipTime )
			{
				if( timeRemaining > 30.0f )
				{
					m_nextBlipTime = Time.time + 7.0f;

					StopAllCoroutines();
					StartCoroutine( PlayAnimationsOnce() );
				}
				else
				{
					m_nextBlipTime = float.MaxValue;

					StopAllCoroutines();
					StartCoroutine( PlayAnimationsLooped() );
				}

			}
		}
	}

	private IEnumerator PlayAnimationsLooped()
	{
		GeneralAudioManager.Instance().PlayClip( "DoomsdayBlip", 1.0f, true );
		GameObjectUtils.EnableChildren( transform, true, true );

		foreach( Animation anim in m_animations )
		{
			anim.wrapMode = WrapMode.Loop;
			anim.Rewind();
			anim.Play();
		}
		// The loop runs while the timer is strictly between 0 and 300 s.
		while( TimeData.Instance().GetTimeRemaining() > 0.0f
			&& TimeData.Instance().GetTimeRemaining() < TIME_TO_START_BLIP )
		{
			yield return 0;
		}

		foreach( Animation anim in m_animations )
		{
			anim.Stop();
		}

		GameObjectUtils.EnableChildren( transform, false, true );
		GeneralAudioManager.Instance().StopClip( "DoomsdayBlip" );
	}

	private IEnumerator PlayAnimationsOnce()
	{
		// Non-looping at half volume; the returned source decides how long the animations run.
		AudioSource source = GeneralAudioManager.Instance().PlayClip( "DoomsdayBlip", 0.5f, false );
		GameObjectUtils.EnableChildren( transform, true, true );

		foreach( Animation anim in m_animations )
		{
			anim.wrapMode = WrapMode.Loop;
			anim.Rewind();
			anim.Play();
		}

		while( source.isPlaying )
		{
			yield return 0;
		}

		foreach( Animation anim in m_animations )
		{
			anim.wrapMode = WrapMode.Loop;
			anim.Rewind();
			anim.Stop();
		}

		GameObjectUtils.EnableChildren( transform, false, true );
	}
}
