using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One upgradable stat of a piece of equipment, a child named after the stat (Damage, Accuracy,
/// Firerate, Range, Ammo, StartAmmo). Its level is m_startLevel plus one for every finished
/// Researchable in the equipment's upgrade tree whose item is this stat, so it follows the saved
/// research and needs no state of its own.
/// </summary>
public class EquipmentStat : MonoBehaviour
{
	public int m_startLevel = 0;

	private List<Researchable> m_upgrades = null;

	public int GetLevel()
	{
		int level = m_startLevel;
		foreach (Researchable upgrade in GetUpgrades())
		{
			if (upgrade.GetState() == Researchable.eState.UNLOCKED)
			{
				++level;
			}
		}
		return level;
	}

	/// <summary>
	/// The level once every upgrade of this stat is researched.
	/// </summary>
	public int GetMaxLevel()
	{
		return m_startLevel + GetUpgrades().Count;
	}

	/// <summary>
	/// The research nodes that upgrade this stat, looked for once under the equipment it belongs
	/// to.
	/// </summary>
	private List<Researchable> GetUpgrades()
	{
		if (m_upgrades == null)
		{
			m_upgrades = new List<Researchable>();

			Component owner = GameObjectUtils.FindComponentInParents(transform, typeof(Equipment));
			Transform root = (owner != null) ? owner.transform : transform;
			foreach (Researchable researchable in root.GetComponentsInChildren<Researchable>(true))
			{
				if (researchable.m_itemToResearch == gameObject)
				{
					m_upgrades.Add(researchable);
				}
			}
		}
		return m_upgrades;
	}
}
