/*
 * Displays the player's XP boost as a whole percentage on the label under the "XP" child,
 * refreshed each time the object is enabled or Refresh is called through the static instance.
 */
using UnityEngine;

internal class BoostStatusWidget : MonoBehaviour
{
	UILabel m_xpLabel;

	#region unity
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened instance.
	/// </summary>
	static BoostStatusWidget g_instance = null;
	public static BoostStatusWidget Instance() { return g_instance; }

	void Awake()
	{
		g_instance = this;
		Transform transformXP = transform.FindChild("XP");
		m_xpLabel = transformXP.gameObject.GetComponentInChildren<UILabel>();
	}

	void OnEnable()
	{
		Refresh();
	}
	
	void OnDestroy()
	{
		g_instance = null;
	}
	#endregion

	public void Refresh()
	{
		if(PlayerData15.Instance())
		{
			float boostXP = PlayerData15.Instance().GetBoostAmount(PlayerData15.eBoostType.XP);
			// The boost is a fraction: 0.255 becomes "+25%" because FloorToInt truncates.
			m_xpLabel.text = "+" + Mathf.FloorToInt(boostXP*100.0f) + "%";
		}
	}

}
