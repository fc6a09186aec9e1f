/*
 * Types text into a UILabel one character at a time, pausing longer after sentence endings and at
 * line breaks, and hides the label once all the text has shown. Timing runs in FixedUpdate. It
 * also runs in Update with real time, but only while time is paused and m_animateWhenPaused is
 * set. SetText restarts from an empty label; AddText queues more lines behind the current ones.
 */
using UnityEngine;

//attach this to a label to make it display stuff, one letter at a time
//drag this and the label itself into the MessageTicker at the bottom of the hierarchy - missions
[RequireComponent(typeof(UILabel))]
public class UILabelTicker : MonoBehaviour
{
	public int m_charsPerSecond = 20;
	public float m_newLinePauseSeconds = 3f;
	public float m_disableAfterSeconds = 4f;
	public bool m_animateWhenPaused = false;
	
	private string m_text = string.Empty;
	private UILabel m_label;
	private int m_offset;
	private float m_speed = 1f;
	private float m_waitTime;
	private float m_timeAtLastFrame;
	private float m_timeAtCurrentFrame;
	private float m_realDeltaTime;

	// Use this for initialization
	void Awake()
	{
		m_charsPerSecond = (int)(Mathf.Max(1, m_charsPerSecond));
		Setup(GetComponent<UILabel>());
	}
	
	public void Setup(UILabel label)
	{
		m_label = label;
		
		if((m_label != null) && m_label.text.Length > 0)
		{
			if(Localization.instance != null)
			{
				UILocalize uiLocalizeComponent = GetComponent<UILocalize>();
				if(uiLocalizeComponent != null)
				{
					uiLocalizeComponent.Localize();
				}
			}
			
			SetText(m_label.text);
		}
		else
		{
			enabled = false;
		}
	}
	
	public void AddText(string text)
	{
		// When the ticker has finished, and has therefore disabled itself, or when the text is
		// empty, the new text replaces the old instead of being appended.
		if(!enabled || text.Length == 0)
		{
			SetText(text);
		}
		else
		{
			m_text = m_text + '\n' + text;
		}
	}

	public void SetText(string text)
	{
		if(m_label == null)
		{
			Setup(GetComponent<UILabel>());
		}
		
		m_label.text = string.Empty;
		m_text = text;
		m_offset = 0;
		m_waitTime = 0;
		enabled = true;
		m_label.enabled = true;
		m_speed = 1;
	}
	
	public string GetText()
	{
		return m_text;
	}
	
	public bool AllTextDisplayed()
	{
		return m_offset >= m_text.Length;
	}
	
	public void FastForward(float speed)
	{
		m_speed = speed;
	}
	
	void OnEnable()
	{
		m_timeAtLastFrame = Time.realtimeSinceStartup;
	}
	
	void UpdateRealDeltaTime()
	{
		m_timeAtCurrentFrame = Time.realtimeSinceStartup;
		m_realDeltaTime = m_timeAtCurrentFrame - m_timeAtLastFrame;
		m_timeAtLastFrame = m_timeAtCurrentFrame;
	}
	
	void Update()
	{
		UpdateRealDeltaTime();
		if(Time.deltaTime == 0 && m_animateWhenPaused)
		{
			UpdateTicker(m_realDeltaTime);	
		}
	}
	
	void FixedUpdate()
	{
		UpdateTicker(Time.fixedDeltaTime);
	}

	void UpdateTicker (float dt)
	{
		if(!m_label.enabled)
		{
			return;	
		}
	
		m_waitTime -= dt * m_speed;

		while (m_waitTime <= 0f && enabled)
		{
			if (m_offset < m_text.Length)
			{
				// At the default 20 characters per second each character waits 0.05 seconds, and
				// 0.2 seconds after '.', '!' or '?'.
				float waitTime = 1f / m_charsPerSecond;
				
				char c = m_text[m_offset];
				if(c == '.' || c == '!' || c == '?')
				{
					waitTime *= 4.0f;
				}
				

				m_label.text = m_text.Substring(0, ++m_offset);
				
				if(c == '\n' )
				{
					// Text up to and including the line break is dropped, so each line shows on
					// its own, followed by the newline pause at normal speed.
					m_text = m_text.Substring(m_offset);
					m_offset = 0;
					waitTime = m_newLinePauseSeconds;
					m_speed = 1.0f;
				}
				
				if (m_offset >= m_text.Length)
				{
					//This is the last character, make it disappear faster
					waitTime = m_disableAfterSeconds;
				}
				
				m_waitTime += waitTime;
			}
			else
			{
				// If m_disableAfterSeconds is zero or less, the final text stays visible and only
				// the component stops.
				if(m_disableAfterSeconds > 0f)
				{
					m_label.enabled = false;
				}
				enabled = false;
			}
		}
	}
}
