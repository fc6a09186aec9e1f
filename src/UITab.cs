using UnityEngine;

/// <summary>
/// One tab of a UITabGroup (found among its parents). Clicking it selects it; the group shows
/// the selected look (m_selectedState) on the chosen tab and the normal look
/// (m_unselectedState) on the others.
/// </summary>
public class UITab : MonoBehaviour
{
	public GameObject m_selectedState;
	public GameObject m_unselectedState;

	void OnClick()
	{
		UITabGroup group = GameObjectUtils.FindComponentInParents(transform, typeof(UITabGroup)) as UITabGroup;
		if (group != null)
		{
			group.SelectTab(this);
		}
	}

	/// <summary>
	/// Shows the selected or the normal look.
	/// </summary>
	public void SetSelected(bool selected)
	{
		GameObjectUtils.SetActiveRecursively(m_selectedState, selected);
		GameObjectUtils.SetActiveRecursively(m_unselectedState, !selected);
	}
}
