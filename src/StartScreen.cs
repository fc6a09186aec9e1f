/*
 * Opening screen that starts a camera move on its first Update and accepts the thumb-scan button
 * only after that move has finished. The scan opens the slider, plays a sound and hands control to
 * the profile select screen.
 */
using System;
using UnityEngine;

public class StartScreen : MonoBehaviour
{
    private float m_timer;
	private bool m_introPlayed;

	void Awake()
	{
		gameObject.SetActive(false);
	}

    void Update()
    {
		if(!m_introPlayed)
	    {
	        float t = m_timer;
	        m_timer += Time.deltaTime;

	        // True only on the first frame with a positive delta time, so the camera move is
	        // started exactly once.
	        if (t <= 0.0f && m_timer > 0.0f)
	        {
	            FrontEndAnimations.Instance().MoveCameraFromFrontToSlider(true);
	        }
	        else if (m_timer > 0.0f && FrontEndAnimations.Instance().IsCameraMoving() == false)
	        {
				m_introPlayed = true;
	        }
	    }
    }

	public void OnButtonPressed(String buttonName)
	{
		// Presses that arrive before the intro has finished are ignored.
		if(m_introPlayed && buttonName == "ThumbScan")
		{
            FrontEndAnimations.Instance().OpenSlider(true);
			FrontEndAudioManager.Instance().OnThumbPrintScan();
			ProfileSelectScreen screen = FrontEndScreens.Instance().GetScreen<ProfileSelectScreen>();
			// The slider animation and the sound play even when the profile screen cannot be
			// found.
			if(screen != null)
			{                
                FrontEndAnimations.Instance().MoveCameraFromSliderToLid(true);
				gameObject.SetActive(false);
				screen.gameObject.SetActive(true);
			}
		}
	}

	public void OnEnable()
	{
		GameObjectUtils.EnableRecursive(transform, true);
	}

	void OnDisable()
	{
		GameObjectUtils.EnableRecursive(transform, false);
	}
}
