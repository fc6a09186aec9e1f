using UnityEngine;

/// <summary>
/// A piece of equipment in the EquipmentDatabase: a gun, grenade, special weapon, tower or
/// helicopter. It is owned (unlocked) when the database says so; it may be researched through a
/// Researchable somewhere under the database, and upgraded through the ResearchTree15 and
/// EquipmentStat children it carries. An item bought for a limited time (SetExpiration) stops being
/// owned once the time is up. The expiry is saved with the profile under the item's name.
/// </summary>
public class Equipment : MonoBehaviour
{
	public enum eType
	{
		PRIMARY = 0,
		SECONDARY,
		GRENADE,
		SPECIAL,
		TOWER,
		HELICOPTER
	}

	public eType m_type = eType.PRIMARY;
	public string m_niceName = string.Empty;

	/// <summary>
	/// Price in credits.
	/// </summary>
	public int m_cost = 0;

	/// <summary>
	/// Research points the item takes to unlock; an item that costs none is owned from the start,
	/// as is one marked m_unlockFromStart.
	/// </summary>
	public int m_researchPointCost = 0;
	public bool m_unlockFromStart = false;

	/// <summary>
	/// The share of the price given back when the item is sold.
	/// </summary>
	public float m_sellingPriceScale = 0.5f;

	/// <summary>
	/// CurrentTime seconds at which a time-limited item stops being owned; 0 for no limit.
	/// </summary>
	private double m_expiryTime = 0.0;

	private Researchable m_researchable = null;
	private bool m_researchableFound = false;

	public string GetNiceName()
	{
		return string.IsNullOrEmpty(m_niceName) ? name : m_niceName;
	}

	public int GetSellingPrice()
	{
		return Mathf.FloorToInt(m_cost * m_sellingPriceScale);
	}

	public bool IsUnlocked()
	{
		return EquipmentDatabase.Instance() != null && EquipmentDatabase.Instance().IsOwned(this);
	}

	/// <summary>
	/// Not owned yet, and there is research that unlocks it.
	/// </summary>
	public bool IsResearchable()
	{
		return !IsUnlocked() && GetResearchable() != null;
	}

	/// <summary>
	/// The research that unlocks this item, looked for once under the database; null if there is
	/// none.
	/// </summary>
	public Researchable GetResearchable()
	{
		if (!m_researchableFound && EquipmentDatabase.Instance() != null)
		{
			foreach (Researchable researchable in EquipmentDatabase.Instance().GetComponentsInChildren<Researchable>(true))
			{
				if (researchable.m_itemToResearch == gameObject)
				{
					m_researchable = researchable;
					break;
				}
			}
			m_researchableFound = true;
		}
		return m_researchable;
	}

	/// <summary>
	/// Limits ownership to the given number of days from now.
	/// </summary>
	public void SetExpiration(float days)
	{
		m_expiryTime = CurrentTime.GetCurrentTimeInSecondsUnsafe() + days * 24.0 * 60.0 * 60.0;
	}

	public bool HasExpired()
	{
		return m_expiryTime > 0.0 && CurrentTime.GetCurrentTimeInSecondsUnsafe() >= m_expiryTime;
	}

	/// <summary>
	/// Back to no time limit.
	/// </summary>
	public void OnResetProfile()
	{
		m_expiryTime = 0.0;
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_expiryTime", ref m_expiryTime);
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		m_expiryTime = 0.0;
		profile.SerialiseValue("m_expiryTime", ref m_expiryTime);
	}
}
