using UnityEngine;

public class GameModeTimer : MonoBehaviour
{
	/// <summary>
	/// Remaining seconds. It keeps counting down past zero, so it can go negative.
	/// </summary>
	private float 	m_timeToExtraction = 5 * 60.0f; // 5mins, matches m_extractionTime default

	// bool determining wether the timer has started or not
	private bool m_isStarted = false;

	// time the player has to stay alive for. Set by miissions
	private float m_extractionTime = 5 * 60.0f; // 5mins

	/**
	 * Sets the time the player is alive for in mission mode.
	 * 
	 * @param modeTime In seconds
	 **/
	public void SetTime(float modeTime)
	{
		m_extractionTime 	= modeTime;
		m_timeToExtraction 	= modeTime;
	}

	/// <summary>
	/// Counts down only while started. Stopping freezes the remaining time and the elapsed time.
	/// </summary>
	private void Update()
	{
		if(m_isStarted == true)
		{
			m_timeToExtraction -= Time.deltaTime;
		}
	}
	
	public string NiceTime(float time)
	{
		// Zero, or a negative time from an overrun countdown, shows as all zeros.
		if(time <= 0)
		{
			return "00:00:00";
		}
		
		// Above 0
		int minutes = Mathf.FloorToInt(time / 60);
		int seconds = Mathf.FloorToInt(time - minutes * 60);
		// The third field is hundredths of a second. For example, 125.37 gives 2 minutes, 5
		// seconds and 37, shown as "02:05:37".
		int milliseconds = Mathf.FloorToInt((time - seconds - (minutes * 60)) * 100);
		
		string niceTime = string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, milliseconds);
		
		return niceTime;
	}

	public float GetTimeToExtraction()
	{
		return m_timeToExtraction;
	}

	public float GetTimeElapsed()
	{
		// Example: SetTime(300) with 120 seconds remaining gives 180 seconds elapsed.
		return m_extractionTime - m_timeToExtraction;
	}

	public void StartTimer()
	{
		m_isStarted = true;
	}
	
	public void StopTimer()
	{
		m_isStarted = false;
	}
}
