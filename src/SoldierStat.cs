/*
 * Tracks one soldier stat's upgrade level, kept as a SecureInt and saved and loaded under the
 * "m_level" key. Start looks up the owning SoldierData among the parents, which IsUpgradable and
 * CanAfford rely on. The maximum level is the upgrade curve's m_maxX. The cost is the curve's
 * value at the current level, rounded down to a multiple of 500.
 */
using UnityEngine;

/// <summary>
/// Handles the upgrading of a single soldier stat
/// </summary>
public class SoldierStat : MonoBehaviour
{
	public eSoldierStat	m_type;

	private SoldierData	m_parent = null;

	public float[]					m_hoursToUpgrade	= new float[] { 0.25f, 0.25f, 0.25f, 0.25f };
	public NormalisedAnimationCurve m_xpToUpgrade		= new NormalisedAnimationCurve();

	private SecureInt				m_level				= 0;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () 
	{
		m_parent = GameObjectUtils.FindComponentInParents( transform, typeof(SoldierData) ) as SoldierData;
	}

	public void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue( "m_level", ref m_level );
	}

	public void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue( "m_level", ref m_level );
	}

	public void SetLevel(int level)
	{
		m_level = level;
	}

	public int GetLevel()
	{
		return (int)m_level;
	}

	public float GetNormalisedLevel()
	{
		return (float)(int)m_level / GetMaxLevel();
	}

	public int GetMaxLevel()
	{
		return (int)m_xpToUpgrade.m_maxX;
	}

	public bool IsMaxedOut()
	{
		return GetLevel() == GetMaxLevel();
	}

	public bool IsUpgradable()
	{
		if (IsMaxedOut())
		{
			return false;
		}

		int maxLevelUpgrades = m_parent.GetLevel() / 3;
		// The cap is the parent's level divided by three, but never below two: level 4 gives 1,
		// raised to 2, and level 9 gives 3.
		int numUpgradesAllowed = Mathf.Max(maxLevelUpgrades, 2);
		
		return (int)m_level < numUpgradesAllowed;

	}

	public int GetUpgradeCost()
	{
		// round the result down to a multiple of 500
		int upgradeCost = (int)m_xpToUpgrade.Evaluate( m_level );
		// Integer division truncates, so 1749 becomes 3 here and 1500 below.
		upgradeCost = upgradeCost / 500;
		upgradeCost = upgradeCost * 500;
		return upgradeCost;		
	}

	public bool CanAfford()
	{
		return m_parent.GetAvailableXP() >= GetUpgradeCost();
	}

	public float GetTimeToTrain()
	{
		return -1.0f;
	}

	public void StatUpgraded()
	{
		m_level++;
	}
}
