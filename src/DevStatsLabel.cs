/*
 * In non-release builds, shows the current difficulty after a two-finger touch or a right mouse
 * click; release builds destroy the label's object.
 */
using UnityEngine;

internal class DevStatsLabel : MonoBehaviour
{
	private UILabel m_label = null;
	#region unity
	private void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();
		m_label.text = string.Empty;
		if(BuildSettings.IsRelease())
			Destroy(gameObject);
	}

	void OnEnable()
	{
		// The label is hidden on each enable, so a new gesture is needed after reactivation.
		m_label.enabled = false;
	}

	private void Update()
	{
		if( m_label.enabled == false )
		{
			if( Input.touchCount == 2 || Input.GetMouseButtonDown(1) ) 
			{
				m_label.text = "Difficulty=" + InGameProgressionData.Instance().GetDifficulty();
				m_label.enabled = true;
			}
		}
	}
	#endregion
}
