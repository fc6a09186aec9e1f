/*
 * Animates a UILabel from one number to another over m_time seconds of real time. Each step is
 * formatted with thousands separators between m_preText and m_postText.
 */
using UnityEngine;

//add to a textlabel to make it fill text out over X time.
//useful when the text is a number and should fade into a new number
public class UILabelNumberTicker : MonoBehaviour
{
	public string m_preText = string.Empty;
	public string m_postText = string.Empty;
	public float m_time = 1f;
	
	
	private UILabel m_label;
	
	private bool m_updating;
	private float m_fraction;
	
	private float m_currentStart;
	private float m_currentEnd;

	void Awake()
	{
		m_label = GetComponent<UILabel>();
	}
	
	public void Set(string text)
	{
		m_label.text = text;
	}
	
	public void Set(int num)
	{
		m_label.text = m_preText + NGUIUtils.GetNiceNumber(num) + m_postText;
	}
	
	
	public void Go(int startNum, int endNum)
	{
		// While a run is in progress only the target changes; the run keeps its start value and
		// its current progress.
		if(m_updating)
		{
			m_currentEnd = endNum;
		}
		else
		{
			m_currentStart = startNum;
			m_currentEnd = endNum;
			
			StartCoroutine(UpdateTicker());
		}
	}
	
	public bool IsUpdating()
	{
		return m_updating;
	}
	
	public float GetFraction()
	{
		return m_fraction;	
	}
	
	private System.Collections.IEnumerator UpdateTicker()
	{
		float previousTime = Time.realtimeSinceStartup;
		
		m_updating = true;
		
		float rate = 1.0f / m_time;
		m_fraction = 0f;
		// Progress grows by real elapsed time divided by m_time, so the time scale does not affect
		// it. Holding the left mouse button triples it each frame to skip ahead. The loop stops at
		// 0.99, and the exact final value is then written.
		while(m_fraction < 0.99f)
		{		
			m_label.text = m_preText + NGUIUtils.GetNiceNumber(Mathf.FloorToInt(Mathf.Lerp(m_currentStart, m_currentEnd, m_fraction))) + m_postText;
			
			float dt = Time.realtimeSinceStartup - previousTime;
			previousTime = Time.realtimeSinceStartup;
			m_fraction += dt * rate;
			
			//FF
			if(Input.GetMouseButton(0)) m_fraction *= 3f;
			
			yield return 0;
		}
		
		m_fraction = 1f;		
		m_label.text = m_preText + NGUIUtils.GetNiceNumber(Mathf.FloorToInt(m_currentEnd)) + m_postText;
		
		m_updating = false;
	}
}
