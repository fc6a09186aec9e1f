/*
 * Shows a modal help message that pauses the game until the player dismisses it. Awake caches the
 * label, the ticker and the fade animation, then hides the object. ShowMessage plays the fade-up,
 * fills the label, clears 3D messages and adds a zero time-scale pause request. A press while the
 * pop-up shows either advances the ticker or, once all text is shown, closes it. Closing removes
 * the pause request and deactivates the object.
 */
using UnityEngine;
using System.Collections;

class HudHelpPopUp : MonoBehaviour
{
	private UILabel 				m_helpText;
	private UILabelTicker 			m_helpTextTicker;
	
	private static HudHelpPopUp 	g_instance = null;
	
	AnimationState m_anim;
	
	void Awake()
	{
		g_instance = this;
		
		m_helpText = gameObject.GetComponentInChildren(typeof(UILabel)) as UILabel;
		m_helpTextTicker = gameObject.GetComponentInChildren(typeof(UILabelTicker)) as UILabelTicker;
		
		m_anim = gameObject.animation["FadeUp"];
		
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}

	/// <summary>
	/// Deactivation always clears the guard, so the pop-up can be closed again the next time it is
	/// shown.
	/// </summary>
	void OnDisable()
	{
		m_isClosing = false;
	}

	public void ShowMessage(string message, bool theBoss = false)
	{
		m_anim.time = 0.0f;
		m_anim.speed = 1.0f;
		gameObject.animation.Play();
		
		GameObjectUtils.SetActiveRecursively(gameObject, true);
		
		m_helpText.text = message;
		m_helpTextTicker.Setup(m_helpText);

		MessageManager3d.Instance().Clear();

		TimeScaleController.Instance().AddPauseRequest(gameObject, 0.0f);
	}
	
	public bool IsShowing()
	{
		return gameObject.activeInHierarchy;
	}
	
	/// <summary>
	/// Stops Close from starting a second close while one is already running.
	/// </summary>
	bool m_isClosing = false;
	public void Close()
	{
		if(m_isClosing)
		{
			return;
		}
		
		StartCoroutine(ClosePopup());
	}
	
	void OnPress(bool isPressed)
	{
		if(isPressed && IsShowing())
		{
			if(m_helpTextTicker.AllTextDisplayed())
			{
				Close();
			}
			else
			{
				// Unfinished text is advanced instead of closed. A first press reveals the text,
				// and a later press closes the pop-up.
				m_helpTextTicker.FastForward(5.0f);
			}
		}
	}
	
	IEnumerator ClosePopup()
	{
		m_isClosing = true;
		
		gameObject.animation.Stop();
		
		TimeScaleController.Instance().RemovePauseRequest(gameObject);
		
		
		m_anim.time = 0.0f;
		gameObject.SetActive(false);


		
		m_isClosing = false;
		yield break;
	}
	
	public static HudHelpPopUp Instance()
	{
		return g_instance;
	}
}
