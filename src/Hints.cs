using UnityEngine;

/// <summary>
/// Gameplay hints given during a mission, on the player's squad: while enabled, the next hint is
/// shown every m_timeBetweenHints seconds, in order, each once. They show on the hint bar, or,
/// after UseTheBoss, as the commander's help popup, which holds play until it is pressed. Hints are
/// localisation keys when the build uses localised strings.
/// </summary>
public class Hints : MonoBehaviour
{
	public string[] m_hints = new string[0];
	public float m_timeBetweenHints = 30.0f;
	/// <summary>
	/// Seconds a hint stays on the hint bar.
	/// </summary>
	public float m_hintBarTime = 5.0f;

	private int m_nextHint = 0;
	private float m_timeToNextHint = 0.0f;
	private bool m_useTheBoss = false;

	void OnEnable()
	{
		m_timeToNextHint = m_timeBetweenHints;
	}

	/// <summary>
	/// The commander gives the hints from now on.
	/// </summary>
	public void UseTheBoss()
	{
		m_useTheBoss = true;
	}

	void Update()
	{
		if( m_nextHint >= m_hints.Length )
		{
			return;
		}

		m_timeToNextHint -= Time.deltaTime;
		if( m_timeToNextHint > 0.0f )
		{
			return;
		}

		string hint = m_hints[m_nextHint];
		if( BuildSettings.UseLocalisedStrings() )
		{
			hint = Localization.instance.Get( hint );
		}

		if( m_useTheBoss )
		{
			// A popup already up (a story message) is not covered; the hint waits for it.
			if( HudHelpPopUp.Instance() == null || HudHelpPopUp.Instance().IsShowing() )
			{
				return;
			}
			HudHelpPopUp.Instance().ShowMessage( hint, true );
		}
		else
		{
			if( HintBar.Instance() == null )
			{
				return;
			}
			HintBar.Instance().ShowHelp( hint, m_hintBarTime );
		}

		++m_nextHint;
		m_timeToNextHint = m_timeBetweenHints;
	}
}
