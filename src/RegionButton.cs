/*
 * List entry for one child region: a tap makes LeaderboardScreen load that region, while a drag
 * scrolls the parent list and cancels the tap.
 */
using UnityEngine;

class RegionButton : MonoBehaviour
{
	LeaderboardScreen m_learderboardScreen = null;
	UIScrollableList  m_list = null;
	RegionData        m_region = null;
	UILabel           m_nameLabel = null;
    GameObject        m_star = null;


	bool m_isPlayerInRegion = false;
	bool m_isBeingDragged = false;

	void Awake()
    {
		m_nameLabel = gameObject.GetComponentInChildren<UILabel>();
        m_star = GameObjectUtils.FindChildGameObject(transform, "Star");
	}


	void Start()
	{
		m_learderboardScreen = GameObjectUtils.FindComponentInParents(transform, typeof(LeaderboardScreen)) as LeaderboardScreen;
		m_list = GameObjectUtils.FindComponentInParents(transform, typeof(UIScrollableList)) as UIScrollableList;
	}


    /// <summary>
    /// Reapplies the stored star state whenever the button is enabled, since recursive activation
    /// turns the star on as well.
    /// </summary>
    void OnEnable()
    {
	    GameObjectUtils.SetActiveRecursively(m_star, m_isPlayerInRegion);
    }


	public void SetRegion(RegionData region, bool playerHasScoreInRegion)
	{
		m_region = region;
		m_nameLabel.text = region.m_name;
		m_isPlayerInRegion = playerHasScoreInRegion;

        GameObjectUtils.SetActiveRecursively(m_star, m_isPlayerInRegion);
	}

	
	/// <summary>
	/// Press-down clears the drag flag; on release the region is chosen only if no drag came
	/// between.
	/// </summary>
	void OnPress(bool down)
	{
		if(down)
		{
			m_isBeingDragged = false;
		}
		else if(m_isBeingDragged == false)
		{
			m_learderboardScreen.SetCurrentRegion(m_region);
		}
	}

	/// <summary>
	/// Forwards the drag so the list still scrolls when the drag starts on a button.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		m_isBeingDragged = true;
		m_list.OnDrag(delta);
	}
}
