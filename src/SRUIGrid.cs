/*
 * Lays out this object's children in fixed-size cells, filling rows (Horizontal) or columns
 * (Vertical), and links them to an enclosing draggable panel. Items arrive through AddItem or by
 * plain parenting. Update reacts to a changed child count or to the repositionNow flag by calling
 * Reposition, which places the children and then calls Refresh to toggle the surrounding panels so
 * they redraw. With sorted set, the order comes from the comparer given to SetSortFunction rather
 * than from the hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// When you want auto-positioning widgets, use this script. Attaching it to a game object will
/// make it so that the child widgets will always be arranged within the specified bounds.
/// Note that this script neither builds nor enables panels, so that has to be done manually.
/// </summary>
 
[ExecuteInEditMode]
public class SRUIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }
    public Arrangement arrangement = Arrangement.Horizontal;

	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>
	/// Cells per row or column before wrapping; 0 or less keeps all children on one line.
	/// </summary>
	public int maxPerLine = 0;
	
	public bool hideInactive = true;
	public bool repositionNow = false;
	public bool sorted = false;

    UIDraggablePanel m_dragPanel;
	UIPanel m_uiPanelClipped;
	UIPanel m_uiPanelWindow;
	
	System.Comparison<Transform> m_comparer;
	List<Transform> m_items = new List<Transform>();
	
	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	void Awake()
	{
		m_dragPanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		m_uiPanelClipped = GameObjectUtils.FindComponentInParents(transform, typeof(UIPanel)) as UIPanel;
		
		if(m_dragPanel)
		{
			// The window panel is the one that holds the scroll bar, with the vertical bar
			// preferred; it stays null when there is no drag panel or no bar.
			UIScrollBar bar = m_dragPanel.verticalScrollBar ?? m_dragPanel.horizontalScrollBar;
			if(bar)
			{
				m_uiPanelWindow = GameObjectUtils.FindComponentInParents(bar.transform, typeof(UIPanel)) as UIPanel;
			}
		}
	}
	
	void Start()
	{
		Reposition();	
	}

    void OnEnable()
    {
		Reposition();
		Vector3 pos = transform.localPosition;
		pos.y = 0f;
		transform.localPosition = pos;
    }
	
	public void DestroyItems()
	{
		for(int i = transform.childCount-1; i >= 0; --i)
		{
			Destroy(transform.GetChild(i).gameObject);	
		}
	}
	
	public void SetSortFunction(System.Comparison<Transform> compareFunc)
	{
		m_comparer = compareFunc;
		sorted = true;
	}
	
	public void AddItem(Transform item)
	{	
		m_items.Add(item);
		item.parent = transform;
		item.localScale = Vector3.one;
		item.localPosition = Vector3.zero;	
		
		SetupDraggable(item);
		
		repositionNow = true;
	}
	
	private void SetupDraggable(Transform item)
	{
		if(m_dragPanel != null)
		{
			Collider[] cols = item.gameObject.GetComponentsInChildren<Collider>(true);
			foreach(Collider c in cols)
			{
				// Only trigger colliders on the grid's layer get a UIDragPanelContents. One is
				// created if absent and pointed at the drag panel, so dragging the item scrolls
				// the panel.
				if(c.isTrigger && c.gameObject.layer == gameObject.layer)
				{
					UIDragPanelContents content = c.gameObject.GetComponent<UIDragPanelContents>();
					if(content == null)
					{
						content = c.gameObject.AddComponent<UIDragPanelContents>();
					}
					content.draggablePanel = m_dragPanel;
				}
			}
		}
	}

    void Update()
    {
		Transform t = transform;
		// The tracked list only grows through AddItem and the sorted rebuild, so children parented
		// any other way make the counts differ. In that case every child is set up for dragging
		// and the grid is laid out again.
		if(m_items.Count != transform.childCount)
		{
			for(int i = 0, imax = t.childCount; i < imax; ++i)
			{
				SetupDraggable(t.GetChild(i));
			}
			Reposition();
		}
		else if(repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
    }
	
	public void Reposition()
	{
		Transform t = transform;
		
		int x = 0;
		int y = 0;
		
		if(sorted)
		{
			m_items.Clear();
			for(int i = 0, imax = t.childCount; i < imax; ++i)
			{
				m_items.Add(t.GetChild(i));
			}
			m_items.Sort(m_comparer);
			for(int i = 0, imax = m_items.Count; i < imax; ++i)
			{
				Transform child = m_items[i];
				// With hideInactive set, inactive children are skipped and do not take up a cell.
				if(!child.gameObject.activeInHierarchy && hideInactive) continue;
				
				// Horizontal fills across and wraps downward: with maxPerLine 3 and 200-unit
				// cells, the fourth child lands at (0, -200). Vertical swaps the axes, so the same
				// child lands at (200, 0).
				child.localPosition = (arrangement == Arrangement.Horizontal ?
					new Vector3(cellWidth * x, -cellHeight * y, 0f) :
					new Vector3(cellWidth * y, -cellHeight * x, 0f));
	
	            if (++x >= maxPerLine && maxPerLine > 0)
	            {
	                x = 0;
	                ++y;
	            }
			}			
		}
		else
		{
			for(int i = 0; i < t.childCount; ++i)
			{
				Transform child = t.GetChild(i);
				if(!child.gameObject.activeInHierarchy && hideInactive) continue;
				
				child.localPosition = (arrangement == Arrangement.Horizontal ?
					new Vector3(cellWidth * x, -cellHeight * y, 0f) :
					new Vector3(cellWidth * y, -cellHeight * x, 0f));
	
	            if (++x >= maxPerLine && maxPerLine > 0)
	            {
	                x = 0;
	                ++y;
	            }
			}
		}
		
        Refresh();
	}
	
	public void Refresh(bool resetPosition = false)
	{
		if(m_uiPanelClipped != null)
		{
			// Disabling and re-enabling each panel makes it rebuild with the new positions.
			m_uiPanelClipped.enabled = false;
			m_uiPanelClipped.enabled = true;	
		}
		if(m_uiPanelWindow != null)
		{
			m_uiPanelWindow.enabled = false;
			m_uiPanelWindow.enabled = true;	
		}
		// With resetPosition, both scroll bars return to zero and the drag panel goes back to its
		// start.
		if(m_dragPanel && resetPosition)
		{
			if(m_dragPanel.verticalScrollBar)
			{
				m_dragPanel.verticalScrollBar.scrollValue = 0;
			}
			if(m_dragPanel.horizontalScrollBar)
			{
				m_dragPanel.horizontalScrollBar.scrollValue = 0;
			}
			m_dragPanel.UpdateScrollbars(true);
			m_dragPanel.ResetPosition();
		}
	}

}
