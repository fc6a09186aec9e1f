/*
 * Shows the app's unique id and the player name once a two-finger touch or right mouse hold has
 * lasted over two seconds; the label is hidden again on each enable.
 */
using UnityEngine;

internal class DeviceIDLabel : MonoBehaviour
{
	private UILabel m_label = null;
	/// <summary>
	/// Real time at which the current hold began, or -1 when nothing is held.
	/// </summary>
	private float m_downTime = -1;

	#region unity
	private void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();
		m_label.text = R2Settings.Instance().AppUid() + "\n" + ProfileManager.Instance().GetPlayerName();
	}

	void OnEnable()
	{
		m_label.enabled = false;
	}

	private void Update()
	{
		if( m_label.enabled == false )
		{
			if( Input.touchCount == 2 || Input.GetMouseButton(1) ) 
			{
				if( m_downTime < 0 )
					m_downTime = Time.realtimeSinceStartup;
			}
			else
				m_downTime = -1;
		}
		// realtimeSinceStartup keeps counting even when the time scale is zero, so the hold is
		// still measured then.
		if( m_downTime > 0 && Time.realtimeSinceStartup - m_downTime > 2 )
			m_label.enabled = true;
	}
	#endregion
}
