/*
 * Keeps the scrolling list of region buttons: Awake takes the first RegionButton child as a hidden
 * template, Add clones it into the list, and Clear destroys every clone and scrolls back to the
 * start.
 */
using System.Collections.Generic;
using UnityEngine;

class SelectableLocationWidget : MonoBehaviour
{
	UIScrollableList      m_list = null;
	GameObject            m_buttonPrefab;

	List<RegionButton>    m_usedRegionButtons = new List<RegionButton>(64);

	void Awake()
    {
		m_list = gameObject.GetComponentInChildren<UIScrollableList>();
		m_buttonPrefab = gameObject.GetComponentInChildren<RegionButton>().gameObject;
		GameObjectUtils.SetActiveRecursively(m_buttonPrefab, false);
	}


	/// <summary>
	/// Keeps the template hidden each time the widget is enabled.
	/// </summary>
	void OnEnable()
    {
      	GameObjectUtils.SetActiveRecursively(m_buttonPrefab, false);
    }


	public void Clear()
	{
		m_list.ResetOffset();

		foreach(RegionButton button in m_usedRegionButtons)
		{
			// Destroy waits until the end of the frame, so each button is moved out of the list
			// and hidden first.
			button.transform.parent = transform;
			GameObjectUtils.SetActiveRecursively(button.gameObject, false);
			GameObject.Destroy(button.gameObject);
		}
		m_usedRegionButtons.Clear();
	}


	public void Add(RegionData region, bool playerHasScoreInRegion)
	{
		GameObject regionButton = GameObject.Instantiate(m_buttonPrefab) as GameObject;
		GameObjectUtils.SetActiveRecursively(regionButton, true);
		RegionButton button = regionButton.GetComponent<RegionButton>();
		
		m_usedRegionButtons.Add(button);

		button.SetRegion(region, playerHasScoreInRegion);
		// Assigning parent keeps world position, so scale and local position are reset afterwards.
		button.transform.parent = m_list.transform;
		button.transform.localScale = Vector3.one;
		button.transform.localPosition = Vector3.zero;
	}
}
