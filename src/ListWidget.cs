/*
 * Stacks child transforms down a vertical list. Each added element is parented here and centered
 * in its own slot below the previous one. Clear destroys every child and starts again from the
 * top.
 */
using UnityEngine;

public class ListWidget : MonoBehaviour
{
	private Transform m_transform;
	
	private Vector3 m_currentOffset = Vector3.zero;
	
	private void Awake()
	{
		m_transform = transform;
	}

	public void AddElement(Transform elementTransform, float elementSize)
	{
		elementTransform.parent = m_transform;
		// Centers the element in its slot: with offset 0 and size 40, it lands at y = -20, and the
		// offset then moves to -40.
		elementTransform.localPosition = m_currentOffset + Vector3.down * elementSize * 0.5f;
		m_currentOffset += Vector3.down * elementSize;
	}

	public void Clear()
	{
		// Iterates from the last child to the first.
		for(int i=m_transform.childCount-1;i>=0;--i)
		{
			Destroy(m_transform.GetChild(i).gameObject);
		}

		m_currentOffset = Vector3.zero;
	}
}
