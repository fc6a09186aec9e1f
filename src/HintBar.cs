/*
 * Shows a timed hint in a bar that animates in and out. ShowHelp only stores the message and time
 * and activates the object. The next Update that finds the animation stopped sets the label,
 * starts the ticker and plays the pop-up forward. It also starts a coroutine that plays the
 * animation backward after the given time and then deactivates the object. Start hides the bar.
 */
using UnityEngine;
using System.Collections;

public class HintBar : MonoBehaviour
{
	private UILabel m_text;
	private UILabelTicker m_textTicker;

	/// <summary>
	/// Null when no message is waiting. A second ShowHelp call before Update runs overwrites the
	/// first message.
	/// </summary>
	private string m_pendingMessage;

	private AnimationState m_anim;

	private float m_pendingMessageTime;

	private static HintBar g_instance = null;
	public static HintBar Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void Start()
	{
		m_text = gameObject.GetComponentInChildren(typeof(UILabel)) as UILabel;
		m_textTicker = gameObject.GetComponentInChildren(typeof(UILabelTicker)) as UILabelTicker;

		m_anim = gameObject.animation["SmallPopUpAnim"];


		KillMessage();
	}

	public bool IsShowingMessage()
	{
		return gameObject.activeInHierarchy;
	}

	public void ShowHelp(string message, float time)
	{
		m_pendingMessage = message;
		m_pendingMessageTime = time;
		gameObject.SetActive(true);
	}

	public void Update()
	{
		// Waiting for the animation to stop holds back a message that arrives while the bar is
		// still animating in or out.
		if (m_pendingMessage != null && !gameObject.animation.isPlaying) {
			Debug.Log ("Check special weapon tutorial is not showing");
			m_text.text = m_pendingMessage;
			m_textTicker.Setup(m_text);

			GameObjectUtils.SetActiveRecursively(gameObject, true);

			m_anim.time = 0.0f;
			m_anim.speed = 1.0f;
			gameObject.animation.Play();

			// Cancels any earlier hide timer, so the new message gets its full display time.
			StopAllCoroutines();
			StartCoroutine(DisableAfterTime(m_pendingMessageTime));

		    m_pendingMessage = null;
		}
	
	}

	public void KillMessage()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}

	IEnumerator DisableAfterTime(float time)
	{
		yield return new WaitForSeconds(time);
		
		// Starting at the clip's end with speed -1 plays the pop-up in reverse to hide it.
		m_anim.time = m_anim.length;
		m_anim.speed = -1.0f;
		gameObject.animation.Play();

		while(gameObject.animation.isPlaying)
			yield return 0;

		gameObject.SetActive(false);	
	}
}
