using UnityEngine;

/// <summary>
/// Shows the time to extraction. It deactivates itself when the scene has no GameModeTimer.
/// </summary>
class MissionTimerWidget : MonoBehaviour {
	private GameModeTimer m_timer;
    private UILabel m_label;
	
	void Start()
	{
        m_label = gameObject.GetComponentInChildren<UILabel>();

        // Since we don't actually require the extra object for functionality, turn off this widget.
        m_timer = ((GameModeTimer)GameObject.FindObjectOfType(typeof(GameModeTimer)));
		if(m_timer == null)
		{
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
	}
	
	void Update()
	{
		m_label.text = m_timer.NiceTime( m_timer.GetTimeToExtraction() );
	}
}
