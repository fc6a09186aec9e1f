using UnityEngine;

/// <summary>
/// The upgrade tree of a piece of equipment, a child of it. The Researchable nodes below it are laid
/// out as the tree is drawn: a node's children are researched after it.
/// </summary>
public class ResearchTree15 : MonoBehaviour
{
	/// <summary>
	/// Every node that researches something is unlocked.
	/// </summary>
	public bool IsFullyUnlocked()
	{
		foreach (Researchable researchable in gameObject.GetComponentsInChildren<Researchable>(true))
		{
			if (researchable.m_itemToResearch != null && researchable.GetState() != Researchable.eState.UNLOCKED)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Some node can be researched now and the player has the research points it costs.
	/// </summary>
	public bool IsAnythingAffordable()
	{
		int researchPoints = PlayerData15.Instance().GetNumResearchPoints();
		foreach (Researchable researchable in gameObject.GetComponentsInChildren<Researchable>(true))
		{
			if (researchable.m_itemToResearch != null
			    && researchable.GetState() == Researchable.eState.RESEARCHABLE
			    && researchable.m_researchPoints <= researchPoints)
			{
				return true;
			}
		}
		return false;
	}
}
