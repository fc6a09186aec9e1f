/*
 * Keeps the default animation clip advancing while Time.timeScale is zero, stepping it by the real
 * time measured between frames.
 */
using UnityEngine;

public class PlayAnimationWhenPaused : MonoBehaviour
{
	private Animation m_anim;
	private AnimationState m_state;
	private float m_timeAtLastFrame;
	private float m_timeAtCurrentFrame;
	private float m_deltaTime;
	
	private void Awake()
	{
		m_anim = gameObject.GetComponent<Animation>();
	}
	
	// Called on menu open
	private void OnEnable()
	{
		// Resets the reference time so the first paused frame after enabling doesn't count time
		// spent disabled.
		m_timeAtLastFrame = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		// Only do stuff when game is paused
		if (Time.timeScale > float.Epsilon) { return; }	// Unpaused!
		
		m_timeAtCurrentFrame = Time.realtimeSinceStartup;
		m_deltaTime = m_timeAtCurrentFrame - m_timeAtLastFrame;
		m_timeAtLastFrame = m_timeAtCurrentFrame;

		if ((m_anim != null) && (m_anim.isPlaying))
		{
			AnimationState state = GetState();
			
			float newTime = state.time + (m_deltaTime * state.speed);

			// Example: time 0.5, delta 0.02, speed 1 and length 2 give 0.52 / 2 = 0.26.
			state.normalizedTime = newTime / state.length;
		}
		else
		{
			// Cleared while nothing plays, so GetState fetches the state afresh next time.
			m_state = null;
		}
	}
	
	private AnimationState GetState()
	{
		if ((m_state == null) && (m_anim != null))
		{
			AnimationClip clip = m_anim.clip;
			
			if (clip)
			{
				m_state = m_anim[clip.name];
			}
		}
		
		return m_state;
	}
}
