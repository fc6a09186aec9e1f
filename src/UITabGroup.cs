using UnityEngine;

/// <summary>
/// A row of UITabs under this object, of which one at a time is selected.
/// </summary>
public class UITabGroup : MonoBehaviour
{
	/// <summary>
	/// Makes tab the selected one and every other tab of the group unselected.
	/// </summary>
	public void SelectTab(UITab tab)
	{
		foreach (UITab other in gameObject.GetComponentsInChildren<UITab>(true))
		{
			other.SetSelected(other == tab);
		}
	}
}
