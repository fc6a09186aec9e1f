using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vertical list: its active children are laid out top down, m_itemHeight apart, and dragging
/// scrolls them within the visible height (items pass their drags on through OnDrag).
/// </summary>
public class UIScrollableList : MonoBehaviour
{
	public float m_itemHeight = 60.0f;
	/// <summary>
	/// Height of the window the list shows through; the list scrolls only as far as the items
	/// go beyond it.
	/// </summary>
	public float m_visibleHeight = 300.0f;

	private float m_offset = 0.0f;

	/// <summary>
	/// Dragging up scrolls the list up, showing later items.
	/// </summary>
	public void OnDrag(Vector2 delta)
	{
		m_offset = Mathf.Clamp(m_offset + delta.y, 0.0f, GetMaxOffset());
		Layout();
	}

	/// <summary>
	/// Back to the top.
	/// </summary>
	public void ResetOffset()
	{
		m_offset = 0.0f;
		Layout();
	}

	void LateUpdate()
	{
		m_offset = Mathf.Clamp(m_offset, 0.0f, GetMaxOffset());
		Layout();
	}

	private List<Transform> GetItems()
	{
		List<Transform> items = new List<Transform>(transform.childCount);
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf)
			{
				items.Add(child);
			}
		}
		return items;
	}

	private float GetMaxOffset()
	{
		return Mathf.Max(0.0f, GetItems().Count * m_itemHeight - m_visibleHeight);
	}

	private void Layout()
	{
		List<Transform> items = GetItems();
		for (int i = 0; i < items.Count; ++i)
		{
			Vector3 position = items[i].localPosition;
			position.y = m_offset - i * m_itemHeight;
			items[i].localPosition = position;
		}
	}
}
