using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every piece of equipment in the game, as Equipment children of this object, and which of them
/// the player owns (has unlocked: free or start items, researched items, mission rewards and
/// purchases). Soldiers buy their own guns from the owned ones. Research under way runs here on
/// game time. Ownership and research are saved with the profile.
/// </summary>
public class EquipmentDatabase : MonoBehaviour
{
	private static EquipmentDatabase g_instance = null;

	private List<Equipment> m_items = new List<Equipment>(64);
	private List<Researchable> m_researchables = new List<Researchable>(128);

	/// <summary>
	/// Names of the owned items.
	/// </summary>
	private List<string> m_ownedItems = new List<string>(64);

	public static EquipmentDatabase Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;

		m_items.AddRange(gameObject.GetComponentsInChildren<Equipment>(true));
		m_researchables.AddRange(gameObject.GetComponentsInChildren<Researchable>(true));
	}

	#region Profile
	/// <summary>
	/// A new profile owns what is free or unlocked from the start.
	/// </summary>
	private void OnResetProfile()
	{
		m_ownedItems.Clear();
		foreach (Equipment item in m_items)
		{
			if (item.m_unlockFromStart || item.m_researchPointCost == 0)
			{
				m_ownedItems.Add(item.name);
			}
		}
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_ownedItems", ref m_ownedItems);

		foreach (Researchable researchable in m_researchables)
		{
			profile.PushPath(GetResearchablePath(researchable));
			researchable.SaveToProfile(profile);
			profile.PopPath();
		}
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		OnResetProfile();
		profile.SerialiseValue("m_ownedItems", ref m_ownedItems);

		foreach (Researchable researchable in m_researchables)
		{
			profile.PushPath(GetResearchablePath(researchable));
			researchable.LoadFromProfile(profile);
			profile.PopPath();
		}
	}

	/// <summary>
	/// A node's names from below this object down to it, which stay the same from run to run.
	/// </summary>
	private string GetResearchablePath(Researchable researchable)
	{
		string path = researchable.name;
		for (Transform t = researchable.transform.parent; t != null && t != transform; t = t.parent)
		{
			path = t.name + "/" + path;
		}
		return path;
	}
	#endregion

	/// <summary>
	/// Game time passes for the research under way.
	/// </summary>
	private void OnApplyTimeLapse(float dt)
	{
		foreach (Researchable researchable in GetActiveResearchables())
		{
			researchable.ApplyTimeLapse(dt);
		}
	}

	#region Items
	/// <summary>
	/// The item of that name, or null.
	/// </summary>
	public Equipment FindEquipment(string equipmentName)
	{
		if (string.IsNullOrEmpty(equipmentName))
		{
			return null;
		}

		foreach (Equipment item in m_items)
		{
			if (item.name == equipmentName)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Adds every item of the type to the list.
	/// </summary>
	public void GetAllItems(Equipment.eType type, ref List<Equipment> items)
	{
		foreach (Equipment item in m_items)
		{
			if (item.m_type == type)
			{
				items.Add(item);
			}
		}
	}

	/// <summary>
	/// Adds the owned items of the type to the list.
	/// </summary>
	public void GetOwnedItems(Equipment.eType type, ref List<Equipment> items)
	{
		foreach (Equipment item in m_items)
		{
			if (item.m_type == type && IsOwned(item))
			{
				items.Add(item);
			}
		}
	}

	/// <summary>
	/// Adds the items of the type that are not owned and whose research can be started or is under
	/// way.
	/// </summary>
	public void GetResearchableItems(Equipment.eType type, ref List<Equipment> items)
	{
		foreach (Equipment item in m_items)
		{
			if (item.m_type != type || !item.IsResearchable())
			{
				continue;
			}

			Researchable.eState state = item.GetResearchable().GetState();
			if (state == Researchable.eState.RESEARCHABLE || state == Researchable.eState.RESEARCHING)
			{
				items.Add(item);
			}
		}
	}

	/// <summary>
	/// Adds the owned items of the type with an upgrade the player can pay for now.
	/// </summary>
	public void GetUpgradableAndAffordableItems(Equipment.eType type, ref List<Equipment> items)
	{
		foreach (Equipment item in m_items)
		{
			if (item.m_type == type && IsUpgradableAndAffordable(item))
			{
				items.Add(item);
			}
		}
	}

	public int GetNumUpgradableAndAffordable()
	{
		int count = 0;
		foreach (Equipment item in m_items)
		{
			if (IsUpgradableAndAffordable(item))
			{
				++count;
			}
		}
		return count;
	}

	private bool IsUpgradableAndAffordable(Equipment item)
	{
		if (!IsOwned(item))
		{
			return false;
		}

		ResearchTree15 tree = item.GetComponentInChildren<ResearchTree15>();
		return tree != null && tree.IsAnythingAffordable();
	}

	public static int SortByCost(Equipment a, Equipment b)
	{
		return a.m_cost.CompareTo(b.m_cost);
	}
	#endregion

	#region Ownership
	/// <summary>
	/// A time-limited item that has run out stops being owned here.
	/// </summary>
	public bool IsOwned(Equipment item)
	{
		if (item == null || !m_ownedItems.Contains(item.name))
		{
			return false;
		}

		if (item.HasExpired())
		{
			m_ownedItems.Remove(item.name);
			item.OnResetProfile();
			return false;
		}
		return true;
	}

	public bool IsOwned(string equipmentName)
	{
		return IsOwned(FindEquipment(equipmentName));
	}

	public void MakeOwned(Equipment item)
	{
		if (item != null && !m_ownedItems.Contains(item.name))
		{
			m_ownedItems.Add(item.name);
		}
	}
	#endregion

	#region Research
	/// <summary>
	/// How many research nodes are being researched.
	/// </summary>
	public int GetNumActiveResearchables()
	{
		return GetActiveResearchables().Count;
	}

	/// <summary>
	/// The research under way at the index, 0 to GetNumActiveResearchables - 1.
	/// </summary>
	public Researchable GetResearchable(int index)
	{
		List<Researchable> active = GetActiveResearchables();
		return (index >= 0 && index < active.Count) ? active[index] : null;
	}

	private List<Researchable> GetActiveResearchables()
	{
		List<Researchable> active = new List<Researchable>();
		foreach (Researchable researchable in m_researchables)
		{
			if (researchable.GetState() == Researchable.eState.RESEARCHING)
			{
				active.Add(researchable);
			}
		}
		return active;
	}
	#endregion
}
