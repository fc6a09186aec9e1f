/*
 * Animates the displayed credit count toward the player's current credits with a one-second number
 * ticker whenever the balance changes.
 */
using UnityEngine;

internal class CreditsLabel : MonoBehaviour
{
	UILabelNumberTicker m_numberTicker;
	int m_showingNum;

	#region unity
	private void Awake()
	{
		m_numberTicker = gameObject.AddComponent<UILabelNumberTicker>();
		m_numberTicker.m_time = 1.0f;
		// The ticker works on credits scaled by 1000, while m_showingNum keeps the unscaled value
		// for change detection.
		m_numberTicker.Set(PlayerData15.Instance().GetNumCredits() * 1000);
		m_showingNum = PlayerData15.Instance().GetNumCredits();
	}
	
	private void Update()
	{
		int credit = PlayerData15.Instance().GetNumCredits();
		if (m_showingNum != credit)
		{
			// Ticks from the last value seen, not from wherever the ticker currently is.
			m_numberTicker.Go(m_showingNum * 1000, credit * 1000);
			m_showingNum = credit;
		}
	}
	#endregion
}
