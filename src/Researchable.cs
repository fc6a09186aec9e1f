using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of a research tree: researching it unlocks m_itemToResearch, which is a piece of
/// equipment (it becomes owned), an EquipmentStat (the stat goes up a level) or nothing (a node that
/// only groups the nodes under it). A node can be researched once the node above it in the tree is
/// unlocked, or, at the top of a tree, once the equipment carrying the tree is owned; a node that
/// appears in other nodes' m_auxiliaryUnlocks needs those unlocked as well. Research is paid for in
/// research points by the caller, then takes m_hoursToResearch of game time (time passes through
/// the EquipmentDatabase) or finishes at once for zomberries.
/// </summary>
public class Researchable : MonoBehaviour
{
	public enum eState
	{
		LOCKED = 0,
		RESEARCHABLE,
		RESEARCHING,
		UNLOCKED
	}

	public GameObject m_itemToResearch;
	public int m_researchPoints = 100;
	public float m_hoursToResearch = 1.0f;
	public Researchable[] m_auxiliaryUnlocks = new Researchable[0];

	private bool m_isResearching = false;
	private float m_timeRemaining = 0.0f;

	/// <summary>
	/// Set once research of a stat or grouping node has finished; equipment counts as researched
	/// while it is owned.
	/// </summary>
	private bool m_researched = false;

	/// <summary>
	/// The nodes that list this one in their m_auxiliaryUnlocks, found on first use.
	/// </summary>
	private List<Researchable> m_auxiliaryPrerequisites = null;

	public eState GetState()
	{
		if (m_isResearching)
		{
			return eState.RESEARCHING;
		}

		if (IsResearched())
		{
			return eState.UNLOCKED;
		}

		return ArePrerequisitesUnlocked() ? eState.RESEARCHABLE : eState.LOCKED;
	}

	/// <summary>
	/// Starts the research; refused unless the node can be researched now. A node with no research
	/// time finishes at once.
	/// </summary>
	public bool StartResearch()
	{
		if (GetState() != eState.RESEARCHABLE)
		{
			return false;
		}

		m_isResearching = true;
		m_timeRemaining = GetResearchTime();

		if (m_timeRemaining <= 0.0f)
		{
			FinishResearch();
		}
		return true;
	}

	/// <summary>
	/// Game time passes for research under way.
	/// </summary>
	public void ApplyTimeLapse(float dt)
	{
		if (!m_isResearching)
		{
			return;
		}

		m_timeRemaining -= dt;
		if (m_timeRemaining <= 0.0f)
		{
			FinishResearch();
		}
	}

	/// <summary>
	/// Finishes the research under way at once. With payWithZomberries the zomberries it costs are
	/// taken here, and without enough of them nothing happens; without it the caller has paid.
	/// </summary>
	public bool InstantFinish(bool payWithZomberries)
	{
		if (!m_isResearching)
		{
			return false;
		}

		if (payWithZomberries && !PlayerData15.Instance().SpendZomberries(GetNumZomberriesToFinish(), "Finish Research " + GetItemName()))
		{
			return false;
		}

		FinishResearch();
		return true;
	}

	/// <summary>
	/// Game seconds until the research under way finishes; 0 when none is.
	/// </summary>
	public float GetRemainingTime()
	{
		return m_isResearching ? Mathf.Max(0.0f, m_timeRemaining) : 0.0f;
	}

	/// <summary>
	/// How far the research under way has got, 0..1.
	/// </summary>
	public float GetUpgradeTimePercentage()
	{
		float total = GetResearchTime();
		if (!m_isResearching || total <= 0.0f)
		{
			return 0.0f;
		}
		return Mathf.Clamp01(1.0f - m_timeRemaining / total);
	}

	public int GetNumZomberriesToFinish()
	{
		return ZomberriesButton.GetNumZomberriesForTime(GetRemainingTime());
	}

	public string GetItemName()
	{
		return (m_itemToResearch != null) ? m_itemToResearch.name : name;
	}

	public bool IsItemEquipment()
	{
		return GetItemEquipment() != null;
	}

	/// <summary>
	/// Which unlock of its tree this is: one more than the nodes of the tree already unlocked.
	/// </summary>
	public int GetResearchableNumber()
	{
		ResearchTree15 tree = GameObjectUtils.FindComponentInParents(transform, typeof(ResearchTree15)) as ResearchTree15;
		if (tree == null)
		{
			return 1;
		}

		int number = 1;
		foreach (Researchable researchable in tree.GetComponentsInChildren<Researchable>(true))
		{
			if (researchable != this && researchable.m_itemToResearch != null && researchable.GetState() == eState.UNLOCKED)
			{
				++number;
			}
		}
		return number;
	}

	#region Profile
	private void OnResetProfile()
	{
		m_isResearching = false;
		m_timeRemaining = 0.0f;
		m_researched = false;
	}

	/// <summary>
	/// Written under a path the EquipmentDatabase gives each node, as node names repeat from tree
	/// to tree.
	/// </summary>
	public void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_isResearching", ref m_isResearching);
		profile.SerialiseValue("m_timeRemaining", ref m_timeRemaining);
		profile.SerialiseValue("m_researched", ref m_researched);
	}

	public void LoadFromProfile(LoadProfileUtil profile)
	{
		OnResetProfile();
		profile.SerialiseValue("m_isResearching", ref m_isResearching);
		profile.SerialiseValue("m_timeRemaining", ref m_timeRemaining);
		profile.SerialiseValue("m_researched", ref m_researched);
	}
	#endregion

	private float GetResearchTime()
	{
		return MathUtils.HoursToSeconds(m_hoursToResearch);
	}

	private Equipment GetItemEquipment()
	{
		return (m_itemToResearch != null) ? m_itemToResearch.GetComponent<Equipment>() : null;
	}

	private bool IsResearched()
	{
		Equipment equipment = GetItemEquipment();
		if (equipment != null)
		{
			return equipment.IsUnlocked();
		}
		return m_researched;
	}

	/// <summary>
	/// The node above in the tree must be unlocked (nodes without a Researchable in between are
	/// skipped); at the top of a tree the equipment carrying it must be owned. Every node listing
	/// this one as an auxiliary unlock must be unlocked too.
	/// </summary>
	private bool ArePrerequisitesUnlocked()
	{
		Researchable parent = null;
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			parent = t.GetComponent<Researchable>();
			if (parent != null || t.GetComponent<ResearchTree15>() != null)
			{
				break;
			}
		}

		if (parent != null)
		{
			if (parent.GetState() != eState.UNLOCKED)
			{
				return false;
			}
		}
		else
		{
			Equipment owner = GameObjectUtils.FindComponentInParents(transform, typeof(Equipment)) as Equipment;
			if (owner != null && owner != GetItemEquipment() && !owner.IsUnlocked())
			{
				return false;
			}
		}

		foreach (Researchable prerequisite in GetAuxiliaryPrerequisites())
		{
			if (prerequisite.GetState() != eState.UNLOCKED)
			{
				return false;
			}
		}
		return true;
	}

	private List<Researchable> GetAuxiliaryPrerequisites()
	{
		if (m_auxiliaryPrerequisites == null)
		{
			m_auxiliaryPrerequisites = new List<Researchable>();

			Transform root = transform;
			if (EquipmentDatabase.Instance() != null)
			{
				root = EquipmentDatabase.Instance().transform;
			}
			else
			{
				while (root.parent != null)
				{
					root = root.parent;
				}
			}
			foreach (Researchable researchable in root.GetComponentsInChildren<Researchable>(true))
			{
				if (researchable.m_auxiliaryUnlocks != null && System.Array.IndexOf(researchable.m_auxiliaryUnlocks, this) >= 0)
				{
					m_auxiliaryPrerequisites.Add(researchable);
				}
			}
		}
		return m_auxiliaryPrerequisites;
	}

	/// <summary>
	/// Equipment becomes owned and OnEquipmentResearched is signalled; a stat goes up a level and
	/// OnEquipmentUpgraded is signalled with the equipment it belongs to.
	/// </summary>
	private void FinishResearch()
	{
		m_isResearching = false;
		m_timeRemaining = 0.0f;

		Equipment equipment = GetItemEquipment();
		if (equipment != null)
		{
			EquipmentDatabase.Instance().MakeOwned(equipment);
			SigslotController.SendSignal("OnEquipmentResearched", equipment);
			return;
		}

		m_researched = true;

		if (m_itemToResearch != null)
		{
			Equipment owner = GameObjectUtils.FindComponentInParents(m_itemToResearch.transform, typeof(Equipment)) as Equipment;
			if (owner != null)
			{
				SigslotController.SendSignal("OnEquipmentUpgraded", owner);
			}
		}
	}
}
